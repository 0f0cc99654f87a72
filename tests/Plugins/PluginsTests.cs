/*
 * Tests the notes, patch and placement plug-ins by calling their view models and entry classes
 * directly, as the host would. xUnit builds a new instance for each test, so every test gets its
 * own ProgrammeTest: a fresh container and Messenger, a temporary root, and a created and
 * connected user. Results are checked by reading the written files back, through
 * IFileXmlHandlerService or the notes plug-in's own FileHandler. Dialogs go to MessageBoxTest,
 * which records each message and returns the prepared answer. Dispose deletes the root, so nothing
 * written by one test is seen by the next.
 */
using ITallaVo.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Services;
using PluginNotes.DataAccess;
using PluginNotes.ViewModel;
using PluginPatchTallaVo.Model;
using PluginPlacement.ViewModel;
using ITallaVo.Services.Interfaces;
using TallaVo.Tests.Outils;
using Xunit;

namespace TallaVo.Tests.Plugins
{
    /// <summary>
    /// Les trois plug-ins par leurs propres classes, comme l'hôte les appelle.
    /// </summary>
    public class PluginsTests : IDisposable
    {
        /// <summary>
        /// Field initializers run in declaration order and before the constructor body, so the
        /// program and its user exist before Connecter is called and before the service below is
        /// looked up.
        /// </summary>
        private readonly ProgrammeTest programme = new ProgrammeTest();
        private readonly IFileXmlHandlerService xml = ServiceProvider.GetService<IFileXmlHandlerService>();

        public PluginsTests()
        {
            // Each test runs with the created user logged in, as the host has it before any
            // plug-in screen is opened.
            this.programme.Connecter();
        }

        public void Dispose()
        {
            // Deleting the temporary root removes every file the test wrote; the SMTP settings
            // changed by ProgrammeTest are reloaded as well.
            this.programme.Dispose();
        }

        /// <summary>
        /// Le PDF que l'hôte demande au plug-in est écrit dans le dossier de sortie de l'utilisateur.
        /// </summary>
        private void PdfEcrit(IPlugin plugin, string nom)
        {
            // The assertion relies on the plug-in asking for the file name through AskInfosToUser,
            // which MessageBoxTest answers with ReponseTexte. For example, "Note" must give
            // FolderOutput + "Note.pdf", in the Sorties folder set up by CreerUtilisateur.
            this.programme.MessageBox.ReponseTexte = nom;
            plugin.PrintPdf();
            Assert.True(File.Exists(this.programme.Utilisateur.FolderOutput + nom + ".pdf"));
        }

        [Fact]
        public void Notes_AjoutModificationSuppressionEtPdf()
        {
            // A note with content but no title is refused. Exactly one message must be shown, and
            // the notes XML file must not exist yet.
            NotesManagerViewModel vm = new NotesManagerViewModel();
            vm.Contenu = "pain";
            vm.Ajouter.Execute(null);
            Assert.Contains("- le titre de la note est vide", this.programme.MessageBox.Messages.Single());
            Assert.False(File.Exists(FilesManager.GetPathUserParametres() + FileHandler.FILENOTES + FilesManager.XML_CODE));

            vm.TitreNotes = "Courses";
            vm.Ajouter.Execute(null);
            // Tracking starts after the note has been added, so the assertion below sees only the
            // names announced by selecting the row and modifying the note.
            List<string> noms = Notifications.Suivre(vm);
            vm.IndexToDelete = 0;
            vm.Contenu = "lait";
            vm.Modifier.Execute(null);
            // La sélection remplit le formulaire et la remise à zéro le vide, toutes deux annoncées
            Assert.Equal(new[] { "Contenu", "IndexToDelete", "TitreNotes" }, noms.Distinct().OrderBy(n => n));
            // Single() proves that Modifier replaced the stored note instead of adding a second
            // one.
            var note = new FileHandler().ReadFileXMLNotes().Single();
            Assert.Equal("Courses", note.Titre);
            Assert.Equal("lait", note.Contenu);

            // The row is selected again because the modification emptied the form. The PDF is then
            // printed while one note still exists, and Supprimer must leave the notes file empty.
            vm.IndexToDelete = 0;
            this.PdfEcrit(new global::PluginNotes.Model.PluginNotes(), "Note");
            vm.Supprimer.Execute(null);
            Assert.Empty(new FileHandler().ReadFileXMLNotes());
        }

        [Fact]
        public void Patch_DesinscritChaqueUtilisateurOuInformeSeulement()
        {
            string fichierUsers = FilesManager.GetPathFichiers() + FilesManager.FILEUSERS + FilesManager.XML_CODE;
            // Two users are both registered by mail. After HandleUsersProperties, each must read
            // back from disk with IsRegisteredByMail set to false.
            this.xml.WriteInFileAllUsers(new List<User> { new User("Anne", "Anne") { IsRegisteredByMail = true }, new User("Paul", "Paul") { IsRegisteredByMail = true } });
            PatchManager.HandleUsersProperties();
            Assert.Equal(new[] { false, false }, this.xml.ReadUsers().Values.Select(u => u.IsRegisteredByMail));

            File.Delete(fichierUsers);
            // With the users file gone, the patch only informs the user. Messages must hold
            // exactly the first call's confirmation and then this "no user" notice, in that order,
            // and the file must not be recreated.
            PatchManager.HandleUsersProperties();
            Assert.Equal(new[] { "Mise à jour terminée du fichier des utilisateurs.\nL'application est prête!", "Pas d'utilisateur détecté.\nL'application est prête!" }, this.programme.MessageBox.Messages);
            Assert.False(File.Exists(fichierUsers));
        }

        private void Comptes(double courant, double epargne)
        {
            // Courant is a plain account and Epargne a placement account. "Placement" is the only
            // category, which later tests select.
            this.xml.WriteFileComptes(new List<CompteBancaire> { new CompteBancaire("Courant", courant), new CompteBancaire("Epargne", epargne) { IsPlacement = true } });
            this.xml.WriteFileCategories(new List<string> { "Placement" });
        }

        private void Soldes(double courant, double epargne)
        {
            // Balances are read back from the file by account name, so they show what the plug-in
            // saved, not what the view model holds.
            Dictionary<string, CompteBancaire> comptes = this.xml.ReadComptesBancaires();
            Assert.Equal(courant, comptes["Courant"].SoldeActu);
            Assert.Equal(epargne, comptes["Epargne"].SoldeActu);
        }

        [Fact]
        public void EncodagePlacement_ChampsManquantsPuisNouveauPlacement()
        {
            // Courant starts at 1000 and Epargne at 0.
            this.Comptes(1000, 0);
            EncodagePlacementViewModel vm = new EncodagePlacementViewModel();
            List<string> noms = Notifications.Suivre(vm);
            // Only the amount is filled in. The single message must start with the list of missing
            // fields, the credit account and then the debit account, and no placement may be
            // written.
            vm.Montant = "200";
            vm.Valider.Execute(null);
            Assert.StartsWith("Certains champs obligatoires n'ont pas été remplis correctement:\n- le compte bancaire à créditer\n- le compte bancaire à débiter\n", this.programme.MessageBox.Messages.Single());
            Assert.Empty(this.xml.ReadPlacementsBancaires());

            // With every field filled in, 200 moves from Courant into a new placement on Epargne.
            vm.Nom = "Livret";
            vm.DateFin = vm.DateDeb.AddYears(1);
            vm.SelectedAccountKeyDebit = "Courant";
            vm.SelectedAccountKeyCredit = "Epargne";
            vm.SelectedCategory = "Placement";
            vm.Valider.Execute(null);

            // The placement is stored with an invested amount and a current value of 200 each.
            // Today's only operation is a debit of 200 on Courant with a balance after of 1000 -
            // 200 = 800. The saved balances become 800 and 200.
            PlacementBancaire placement = this.xml.ReadPlacementsBancaires().Single();
            Assert.Equal(new object[] { "Livret", 200.0, 200.0, "Epargne" }, new object[] { placement.NomPlacement, placement.Montant, placement.ValeurActu, placement.NomCompte });
            OperationBancaire ope = this.xml.ReadOperationsBancaires(DateTime.Now, DateTime.Now).Single();
            Assert.Equal(new object[] { "Courant", false, 200.0, "Placement", 800.0 }, new object[] { ope.NomCompteBancaire, ope.IsCredite, ope.Montant, ope.Categorie, ope.SoldeCompteBancaire });
            this.Soldes(800, 200);
            // Assert.Superset passes when each of the five listed names was announced at least
            // once; other names may be announced too.
            Assert.Superset(new HashSet<string> { "ListeDepensesAffichees", "CanBeEdited", "VisibilityDates", "Montant", "MsgConfirm" }, new HashSet<string>(noms));

            // Le compte débité choisi à nouveau offre toujours de payer toutes les dépenses
            vm.SelectedAccountKeyDebit = "Courant";
            // Choosing the same debit account again must still offer the entry for paying all
            // spendings.
            Assert.Contains(ITallaVo.Model.Managers.SpendingManager.PAYMENT_ALL_SPENDINGS, vm.ListeDepensesAffichees);

            // Un nouveau placement d'un nom déjà pris, puis un montant vide : refusés sans rien écrire
            vm.Nom = "Livret";
            vm.DateFin = vm.DateDeb.AddYears(1);
            vm.SelectedAccountKeyCredit = "Epargne";
            vm.SelectedCategory = "Placement";
            vm.Montant = "50";
            // Each refusal is checked on the last message. After both refusals, the file must
            // still hold one placement and the balances must still be 800 and 200.
            vm.Valider.Execute(null);
            Assert.Contains("- ce nom existe déjà pour un placement\n", this.programme.MessageBox.Messages.Last());
            vm.Montant = string.Empty;
            vm.Valider.Execute(null);
            Assert.Contains("- le montant investi\n", this.programme.MessageBox.Messages.Last());
            Assert.Single(this.xml.ReadPlacementsBancaires());
            this.Soldes(800, 200);
        }

        [Fact]
        public void GestionPlacements_PdfPuisClotureVersLeCompteChoisi()
        {
            // Livret was invested at 200 and is now worth 250, on Epargne, whose saved balance is
            // 0.
            this.Comptes(1000, 0);
            this.xml.WriteInFilePlacements(new PlacementBancaire("Livret", DateTime.Today, DateTime.Today.AddYears(1), 200, 250, "Epargne"));
            GestionPlacementsViewModel vm = new GestionPlacementsViewModel();
            // "Voir le PDF" a une règle : WPF ne la relit que pour une commande de CommandWpf
            Assert.IsType<GalaSoft.MvvmLight.CommandWpf.RelayCommand>(vm.SeePDF);
            // The placements plug-in must write Placements.pdf into the user's output folder.
            this.PdfEcrit(new global::PluginPlacement.Model.PluginPlacement(), "Placements");

            // Closing row 0 into Courant credits the current value, 250, not the invested 200.
            // Courant goes to 1000 + 250 = 1250, and Epargne stays at 0.
            vm.IndexToDelete = 0;
            vm.SelectedOtherAccountKey = "Courant";
            vm.SelectedCategory = "Placement";
            vm.Supprimer.Execute(null);

            Assert.Empty(this.xml.ReadPlacementsBancaires());
            OperationBancaire ope = this.xml.ReadOperationsBancaires(DateTime.Now, DateTime.Now).Single();
            Assert.Equal(new object[] { "Courant", true, 250.0, "Placement", 1250.0 }, new object[] { ope.NomCompteBancaire, ope.IsCredite, ope.Montant, ope.Categorie, ope.SoldeCompteBancaire });
            this.Soldes(1250, 0);
        }

        [Fact]
        public void GestionPlacements_ChampsVidesNomsPrisChangementDeCompteEtCloture()
        {
            // Livret (200 invested, worth 250) and Bon (100, worth 100) both start on Epargne.
            // Actions is a second, empty placement account.
            this.xml.WriteFileComptes(new List<CompteBancaire> { new CompteBancaire("Courant", 1000), new CompteBancaire("Epargne", 0) { IsPlacement = true }, new CompteBancaire("Actions", 0) { IsPlacement = true } });
            this.xml.WriteFileCategories(new List<string> { "Placement" });
            this.xml.WriteInFilePlacements(new PlacementBancaire("Livret", DateTime.Today, DateTime.Today.AddYears(1), 200, 250, "Epargne"));
            this.xml.WriteInFilePlacements(new PlacementBancaire("Bon", DateTime.Today, DateTime.Today.AddYears(1), 100, 100, "Epargne"));
            GestionPlacementsViewModel vm = new GestionPlacementsViewModel();

            // Montant et valeur actuelle vides, puis un nom déjà pris à l'ajout et à la modification
            vm.Nom = "Obligation";
            vm.SelectedAccountKey = "Epargne";
            vm.DateFin = vm.DateDeb.AddYears(1);
            // Amount and current value are both empty, so the message lists them together, one
            // after the other.
            vm.Ajouter.Execute(null);
            Assert.Contains("- le montant investi\n- la valeur actuelle\n", this.programme.MessageBox.Messages.Last());
            vm.Nom = "Livret";
            vm.Montant = "10";
            vm.ValeurActu = "10";
            vm.Ajouter.Execute(null);
            Assert.Contains("- ce nom existe déjà pour un placement\n", this.programme.MessageBox.Messages.Last());
            // Row 1 is Bon. Renaming it Livret is refused, and the file keeps the names Livret and
            // Bon in their original order.
            vm.IndexToDelete = 1;
            vm.Nom = "Livret";
            vm.Modifier.Execute(null);
            Assert.Contains("- ce nom existe déjà pour un placement\n", this.programme.MessageBox.Messages.Last());
            Assert.Equal(new[] { "Livret", "Bon" }, this.xml.ReadPlacementsBancaires().Select(p => p.NomPlacement));

            // Le placement passe sur un autre compte : sa valeur quitte son ancien compte
            vm.IndexToDelete = 0;
            // Moving Livret from Epargne to Actions leaves Epargne at 100, Bon's value, and
            // Actions at 250, Livret's value.
            vm.SelectedAccountKey = "Actions";
            vm.Modifier.Execute(null);
            Dictionary<string, CompteBancaire> comptes = this.xml.ReadComptesBancaires();
            Assert.Equal(new[] { 100.0, 250.0 }, new[] { comptes["Epargne"].SoldeActu, comptes["Actions"].SoldeActu });

            // Clôture avec le compte de destination choisi avant la ligne
            vm.SelectedOtherAccountKey = "Courant";
            // The destination is chosen before the row. Closing Livret then credits its 250 to
            // Courant, which ends at 1000 + 250 = 1250.
            vm.IndexToDelete = 0;
            vm.SelectedCategory = "Placement";
            vm.Supprimer.Execute(null);
            OperationBancaire ope = this.xml.ReadOperationsBancaires(DateTime.Now, DateTime.Now).Single();
            Assert.Equal(new object[] { "Courant", 1250.0 }, new object[] { ope.NomCompteBancaire, ope.SoldeCompteBancaire });
        }
    }
}
