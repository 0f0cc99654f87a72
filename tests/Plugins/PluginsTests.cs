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
using TallaVo.Tests.Outils;
using Xunit;

namespace TallaVo.Tests.Plugins
{
    /// <summary>
    /// Les trois plug-ins par leurs propres classes, comme l'hôte les appelle.
    /// </summary>
    public class PluginsTests : IDisposable
    {
        private readonly EnvironnementTest env = new EnvironnementTest();

        public void Dispose()
        {
            this.env.Dispose();
        }

        /// <summary>
        /// Le PDF que l'hôte demande au plug-in est écrit dans le dossier de sortie de l'utilisateur.
        /// </summary>
        private void PdfEcrit(IPlugin plugin, string nom)
        {
            this.env.Hote.Utilisateur.FolderOutput = FilesManager.GetPathUser();
            this.env.MessageBox.ReponseTexte = nom;
            plugin.PrintPdf();
            Assert.True(File.Exists(FilesManager.GetPathUser() + nom + ".pdf"));
        }

        [Fact]
        public void Notes_AjoutModificationSuppressionEtPdf()
        {
            NotesManagerViewModel vm = new NotesManagerViewModel();
            vm.Contenu = "pain";
            vm.Ajouter.Execute(null);
            Assert.Contains("- le titre de la note est vide", this.env.MessageBox.Messages.Single());
            Assert.False(File.Exists(FilesManager.GetPathUserParametres() + FileHandler.FILENOTES + FilesManager.XML_CODE));

            vm.TitreNotes = "Courses";
            vm.Ajouter.Execute(null);
            vm.IndexToDelete = 0;
            vm.Contenu = "lait";
            vm.Modifier.Execute(null);
            var note = new FileHandler().ReadFileXMLNotes().Single();
            Assert.Equal("Courses", note.Titre);
            Assert.Equal("lait", note.Contenu);

            vm.IndexToDelete = 0;
            this.PdfEcrit(new global::PluginNotes.Model.PluginNotes(), "Note");
            vm.Supprimer.Execute(null);
            Assert.Empty(new FileHandler().ReadFileXMLNotes());
        }

        [Fact]
        public void Patch_DesinscritChaqueUtilisateurOuInformeSeulement()
        {
            PatchManager.HandleUsersProperties();
            Assert.Equal("Pas d'utilisateur détecté.\nL'application est prête!", this.env.MessageBox.Messages.Single());
            Assert.False(File.Exists(FilesManager.GetPathFichiers() + FilesManager.FILEUSERS + FilesManager.XML_CODE));

            this.env.Xml.WriteInFileAllUsers(new List<User> { new User("Anne", "Anne") { IsRegisteredByMail = true }, new User("Paul", "Paul") { IsRegisteredByMail = true } });
            PatchManager.HandleUsersProperties();
            Assert.Equal(new[] { false, false }, this.env.Xml.ReadUsers().Values.Select(u => u.IsRegisteredByMail));
        }

        private void Comptes(double courant, double epargne)
        {
            this.env.Xml.WriteFileComptes(new List<CompteBancaire> { new CompteBancaire("Courant", courant), new CompteBancaire("Epargne", epargne) { IsPlacement = true } });
            this.env.Xml.WriteFileCategories(new List<string> { "Placement" });
        }

        private void Soldes(double courant, double epargne)
        {
            Dictionary<string, CompteBancaire> comptes = this.env.Xml.ReadComptesBancaires();
            Assert.Equal(courant, comptes["Courant"].SoldeActu);
            Assert.Equal(epargne, comptes["Epargne"].SoldeActu);
        }

        [Fact]
        public void EncodagePlacement_ChampsManquantsPuisNouveauPlacement()
        {
            this.Comptes(1000, 0);
            EncodagePlacementViewModel vm = new EncodagePlacementViewModel();
            vm.Montant = "200";
            vm.Valider.Execute(null);
            Assert.StartsWith("Certains champs obligatoires n'ont pas été remplis correctement:\n- le compte bancaire à créditer\n- le compte bancaire à débiter\n", this.env.MessageBox.Messages.Single());
            Assert.Empty(this.env.Xml.ReadPlacementsBancaires());

            vm.Nom = "Livret";
            vm.DateFin = vm.DateDeb.AddYears(1);
            vm.SelectedAccountKeyDebit = "Courant";
            vm.SelectedAccountKeyCredit = "Epargne";
            vm.SelectedCategory = "Placement";
            vm.Valider.Execute(null);

            PlacementBancaire placement = this.env.Xml.ReadPlacementsBancaires().Single();
            Assert.Equal(new object[] { "Livret", 200.0, 200.0, "Epargne" }, new object[] { placement.NomPlacement, placement.Montant, placement.ValeurActu, placement.NomCompte });
            OperationBancaire ope = this.env.Xml.ReadOperationsBancaires(DateTime.Now, DateTime.Now).Single();
            Assert.Equal(new object[] { "Courant", false, 200.0, "Placement", 800.0 }, new object[] { ope.NomCompteBancaire, ope.IsCredite, ope.Montant, ope.Categorie, ope.SoldeCompteBancaire });
            this.Soldes(800, 200);
        }

        [Fact]
        public void GestionPlacements_PdfPuisClotureVersLeCompteChoisi()
        {
            this.Comptes(1000, 0);
            this.env.Xml.WriteInFilePlacements(new PlacementBancaire("Livret", DateTime.Today, DateTime.Today.AddYears(1), 200, 250, "Epargne"));
            GestionPlacementsViewModel vm = new GestionPlacementsViewModel();
            this.PdfEcrit(new global::PluginPlacement.Model.PluginPlacement(), "Placements");

            vm.IndexToDelete = 0;
            vm.SelectedOtherAccountKey = "Courant";
            vm.SelectedCategory = "Placement";
            vm.Supprimer.Execute(null);

            Assert.Empty(this.env.Xml.ReadPlacementsBancaires());
            OperationBancaire ope = this.env.Xml.ReadOperationsBancaires(DateTime.Now, DateTime.Now).Single();
            Assert.Equal(new object[] { "Courant", true, 250.0, "Placement", 1250.0 }, new object[] { ope.NomCompteBancaire, ope.IsCredite, ope.Montant, ope.Categorie, ope.SoldeCompteBancaire });
            this.Soldes(1250, 0);
        }
    }
}
