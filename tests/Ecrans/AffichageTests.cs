/*
 * Runs the display and history screens from end to end through ProgrammeTest. Each test writes the
 * connected user's files through the XML handler, then logs in again so that the view models
 * reload them. It then sets the search fields, runs the commands and checks the lists, totals,
 * property notifications and message-box texts. Holiday expenses are entered through the real
 * encoding screens under a chosen user by Vacances, while ordinary operations are written straight
 * to the files. Every fixture date is in the previous year, so a range from D(1, 1) to D(12, 31)
 * covers them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Interfaces;
using TallaVo.Languages;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Affichage;
using TallaVo.ViewModel.Encodages;
using TallaVo.ViewModel.Historique;
using Xunit;

namespace TallaVo.Tests.Ecrans
{
    /// <summary>
    /// Menus Affichage et Historique : ce que chaque écran calcule, après le login et après sa
    /// recherche, à partir des fichiers que le test écrit d'abord (opérations de l'an passé).
    /// </summary>
    public class AffichageTests
    {
        /// <summary>
        /// The previous year, so every date built by D is in the past and falls inside one
        /// full-year search.
        /// </summary>
        private static readonly int An = DateTime.Now.Year - 1;

        /// <summary>
        /// Writes go to the folder of whichever user is connected at the time, so each test writes
        /// only after the matching Connecter.
        /// </summary>
        private static IFileXmlHandlerService Xml { get { return ViewModelLocator.ServiceFileXMLHandler; } }

        /// <summary>
        /// Jean et Marie créés par l'écran de création ; un premier login pour que l'hôte donne le
        /// dossier où écrire les fichiers.
        /// </summary>
        private static ProgrammeTest Demarrer()
        {
            // The program is disposed by the using block of each test.
            ProgrammeTest prog = new ProgrammeTest();
            prog.CreerUtilisateur("Marie");
            prog.Connecter();
            return prog;
        }

        private static DateTime D(int mois, int jour) { return new DateTime(An, mois, jour); }

        // Un montant négatif est un débit
        private static OperationBancaire Ope(string compte, string categorie, DateTime date, double montant)
        {
            // The sign of montant chooses credit or debit and only the magnitude is stored, so
            // -200 gives Montant 200 with IsCredite false, and Lieu and Commentaire are empty
            // strings rather than null.
            return new OperationBancaire { NomCompteBancaire = compte, Categorie = categorie, DateOperation = date, Montant = Math.Abs(montant), IsCredite = montant > 0, Lieu = "", Commentaire = "" };
        }

        private static OperationBancaireAuto Auto(string compte, string modele, DateTime date, double debit)
        {
            // A fuel operation of the given debit in CARBURANT_AUTO, with every trailing numeric
            // field set to 0.
            return new OperationBancaireAuto(DicoCategories.CARBURANT_AUTO, "", date, "", debit, compte, modele, 0, 0, 0);
        }

        /// <summary>
        /// Une dépense des vacances encodée sous l'utilisateur nommé, qui reçoit d'abord ce compte, la
        /// catégorie et le véhicule : par l'écran classique en "Courses", ou par celui des véhicules
        /// en carburant quand un modèle est donné. Jean est reconnecté ensuite ; le test écrit ses
        /// fichiers après ces encodages.
        /// </summary>
        private static void Vacances(ProgrammeTest prog, string nom, string compte, DateTime date, double debit, string modele = null)
        {
            // The first login gives the writes below that user's folder.
            prog.Connecter(nom);
            Xml.WriteFileComptes(new List<CompteBancaire> { new CompteBancaire(compte, 0) });
            Xml.WriteFileCategories(new List<string> { "Courses" });
            Xml.WriteFileVoitures(new List<Voiture> { new Voiture { Modele = modele ?? "Clio" } });
            // Logs in again so that the screens read the account, category and car just written.
            prog.Connecter(nom);
            if (modele == null)
            {
                EncodageMvtBancaireViewModel vm = prog.Locator.EncodageMvtBancaire;
                // Index 1 is the first real account after the placeholder; the key is then set to
                // match.
                vm.IndexCompte = 1;
                vm.SelectedAccountKey = compte;
                vm.SelectedCategory = "Courses";
                // The amount is typed as text with a minus sign, so a debit of 30 is entered as
                // "-30".
                vm.Montant = "-" + debit;
                vm.DateOperation = date;
                vm.IsVacances = true;
                vm.Valider.Execute(null);
            }
            else
            {
                OperationAutoViewModel vm = prog.Locator.OperationAutoVM;
                vm.IndexVoiture = 1;
                vm.SelectedCarKey = modele;
                vm.IndexCompte = 1;
                vm.SelectedAccountKey = compte;
                vm.IsCarburant = true;
                vm.IsAutre = false;
                vm.Montant = "-" + debit;
                // These litres and kilometres are what the vehicle details later show as "Litres
                // achetés: 20" and "Km au compteur: 500".
                vm.LitresAchetes = "20";
                vm.KMParcourus = "500";
                vm.DateOperation = date;
                vm.IsVacances = true;
                vm.Valider.Execute(null);
            }
            // Logs the default user back in; the caller writes that user's files after this.
            prog.Connecter();
        }

        [Fact]
        public void SituationFinances_TotauxMensuelsDeLAnneeChoisie()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                Vacances(prog, "Jean", "Courant", D(5, 10), 30);
                // Visa is a credit account, so it gets its own table and stays out of the monthly
                // totals.
                Xml.WriteFileComptes(new List<CompteBancaire> { new CompteBancaire("Courant", 800), new CompteBancaire("Visa", -50) { IsCredit = true } });
                Xml.WriteInFileOpeBancaire(Ope("Courant", "Salaire", D(3, 5), 1000));
                Xml.WriteInFileOpeBancaire(Ope("Courant", "Courses", D(3, 20), -200));
                Xml.WriteInFileOpeBancaireAuto(Auto("Courant", "Clio", D(5, 2), 50));
                // The view model is taken before the login, so that it exists when the login is
                // announced.
                SituationFinancesViewModel vm = prog.Locator.SituationFin;
                prog.Connecter();

                vm.ChoosenDate = D(6, 1);

                // One value per month. March is 1000 - 200 = 800, and May is the 30 holiday
                // expense plus the 50 of fuel, giving -80.
                Assert.Equal(new double[] { 0, 0, 800, 0, -80, 0, 0, 0, 0, 0, 0, 0 }, vm.ValuesGraphique.Select(v => v.Value));
                Assert.Equal(new[] { "Janvier", "Mars 800 €", "Mai -80 €" }, new[] { vm.ValuesGraphique[0].Key, vm.ValuesGraphiqueAffichees[2].Name + " " + vm.ValuesGraphiqueAffichees[2].SoldeAffiche, vm.ValuesGraphiqueAffichees[4].Name + " " + vm.ValuesGraphiqueAffichees[4].SoldeAffiche });
                // 720 € is 800 - 80, the sum of the year's monthly values.
                Assert.Equal(new[] { "720 €", "Année " + An }, new[] { vm.MsgSolde, vm.AnneeEnCours });
                // Le choix "Choisir un compte..." n'est pas montré, une ligne vide précède le total ;
                // un compte de crédit a sa table
                Assert.Equal(new[] { "Courant", "", "Total " }, vm.ListeComptes.Select(c => c.Name));
                Assert.Equal(new[] { "Visa" }, vm.ListeComptesCredit.Select(c => c.Name));
                // The total shows only the current account's 800, with the credit account's -50
                // left out.
                Assert.Equal("800 €", vm.Total.SoldeAffiche);
                Assert.Empty(prog.MessageBox.Messages);
            }
        }

        [Fact]
        public void ParamsPdf_SituationOuvreLeDialogueQuiEcritLeTableau()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                Xml.WriteFileComptes(new List<CompteBancaire> { new CompteBancaire("Courant", 800) });
                SituationFinancesViewModel situation = prog.Locator.SituationFin;
                WindowParamsPDFViewModel dialogue = prog.Locator.WindowParamsPdfVM;
                List<string> noms = Notifications.Suivre(dialogue);
                prog.Connecter();
                bool ouvert = false;
                // The screen asks for the PDF dialogue through this message instead of opening it
                // itself.
                Messenger.Default.Register<int>(this, "Param PDF opened", x => ouvert = true);
                situation.CreatePDF();
                Assert.True(ouvert);

                dialogue.IsCheckedTable = true;
                // Valider stays disabled while the file name is empty.
                Assert.False(dialogue.Valider.CanExecute(null));
                dialogue.NomFichier = "Situation 01/02";
                dialogue.Valider.Execute(null);

                // The slash in the typed name becomes a hyphen in the file name.
                Assert.True(System.IO.File.Exists(prog.Utilisateur.FolderOutput + "Situation 01-02.pdf"));
                Assert.Equal(string.Empty, dialogue.NomFichier);
                // La remise à blanc des choix et du nom est annoncée
                Assert.All(new[] { "IsCheckedTable", "IsCheckedGraph", "NomFichier" }, n => Assert.Contains(n, noms));
            }
        }

        [Fact]
        public void Statistiques_TotauxParCategorieEtDetailsDeLaLigneChoisie()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                Vacances(prog, "Jean", "Courant", D(6, 1), 30);
                // The category list is written again after Vacances, because Vacances wrote only
                // "Courses".
                Xml.WriteFileCategories(new List<string> { "Courses", "Salaire" });
                Xml.WriteInFileOpeBancaire(Ope("Courant", "Courses", D(3, 20), -80));
                Xml.WriteInFileOpeBancaire(Ope("Courant", "Salaire", D(3, 5), 1000));
                Xml.WriteInFileOpeBancaire(Ope("Courant", "Courses", D(2, 1), -20));
                Xml.WriteInFileOpeBancaireAuto(Auto("Courant", "Clio", D(4, 1), 60));
                StatistiquesViewModel vm = prog.Locator.StatsVM;
                DetailsCategorieViewModel details = prog.Locator.DetailsCatVM;
                prog.Connecter();
                vm.DateDeb = D(1, 1);
                vm.DateFin = D(12, 31);
                vm.IsVacances = true;
                List<string> noms = Notifications.Suivre(vm);

                // Search announces the three totals, which the assertion checks against the names
                // the notifications produced.
                vm.Search.Execute(null);

                Assert.All(new[] { "TotalCredit", "TotalDepenses", "TotalGlobal" }, nom => Assert.Contains(nom, noms));

                // Le carburant n'est dans aucune liste de catégories : il a sa ligne à la fin ; la
                // dépense des vacances a la sienne, une seule
                Assert.Equal(new[] { "Courses -100 €", "Salaire 1000 €", "Carburant -60 €", lang.Holidays + " - Courses -30 €" },
                    vm.ListeCategoriesAffichees.Where(c => c.TotalGlobal != "0 €").Select(c => c.NomCategorie + " " + c.TotalGlobal));
                Assert.Single(vm.ListeCategoriesAffichees, c => c.NomCategorie.EndsWith(" - Courses"));
                // Credits are 1000. Spending is -100 for groceries, -60 for fuel and -30 for the
                // holiday, so -190; 1000 - 190 = 810.
                Assert.Equal(new[] { "1000 €", "-190 €", "810 €" }, new[] { vm.TotalCredit, vm.TotalDepenses, vm.TotalGlobal });

                vm.SelectedIndexCategory = 0;
                vm.SearchDetails.Execute(null);

                // Les détails reprennent les périodes choisies, vacances comprises
                Assert.Equal(new[] { -20d, -80d, -30d }, details.ListeComptesAffiches.Select(o => o.Montant));
                // -20 on 2/1, -80 on 3/20 and -30 on the holiday of 6/1 sum to -130.
                Assert.Equal("Total: -130 €", details.MontantGlobal);
                Assert.Empty(prog.MessageBox.Messages);

                // La déconnexion donne une liste vide, que la vue doit suivre
                prog.Main.IsLogin = false;
                Assert.Contains("ListeCategoriesAffichees", noms);
            }
        }

        [Fact]
        public void DetailsCategorie_OperationsDesVacancesAvecUnUtilisateurLie()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                Vacances(prog, "Jean", "Courant", D(7, 1), 30);
                // The second user's holiday expense is stored in that user's own files.
                Vacances(prog, "Marie", "Courant", D(1, 2), 20);
                Xml.WriteInFileOpeBancaire(Ope("Courant", "Courses", D(3, 1), -80));
                Xml.WriteInFileOpeBancaire(Ope("Courant", "Salaire", D(3, 5), 1000));
                DetailsCategorieViewModel vm = prog.Locator.DetailsCatVM;
                prog.Connecter();
                vm.SelectedCategory = "Courses";
                vm.DateDeb = D(1, 1);
                vm.DateFin = D(12, 31);
                vm.IsVacances = true;
                // Choosing the linked user adds their holiday expenses to the connected user's
                // operations.
                vm.UserSelectedKey = "Marie";

                vm.Search.Execute(null);

                // In date order: the linked user's -20 on 1/2, then -80 on 3/1, then the connected
                // user's -30 on 7/1.
                Assert.Equal(new[] { -20d, -80d, -30d }, vm.ListeComptesAffiches.Select(o => o.Montant));
                Assert.Equal("Total: -130 €", vm.MontantGlobal);
                Assert.Empty(prog.MessageBox.Messages);
            }
        }

        [Fact]
        public void DetailsCategorie_DetailsDuCarburantChoisi()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                // Un plein, un plein des vacances, puis un plein plus ancien encodé en dernier
                Xml.WriteInFileOpeBancaireAuto(Auto("Courant", "Clio", D(4, 1), 60));
                Xml.WriteInFileOpeBancaireAutoVacances(new OpeBancaireAutoVacances(lang.Holidays + " - " + DicoCategories.CARBURANT_AUTO, "", D(5, 1), "", 40, "Courant", "Clio", 0, 0, 0, "Jean"));
                Xml.WriteInFileOpeBancaireAuto(Auto("Courant", "Clio", D(2, 1), 25));
                DetailsCategorieViewModel vm = prog.Locator.DetailsCatVM;
                List<string> noms = Notifications.Suivre(vm);
                prog.Connecter();
                vm.SelectedCategory = DicoCategories.CARBURANT_AUTO;
                vm.DateDeb = D(1, 1);
                vm.DateFin = D(12, 31);
                vm.IsVacances = true;
                vm.Search.Execute(null);

                // Chaque ligne montre son propre détail, le plein des vacances aussi quand les
                // autres pleins sont passés
                foreach (int ligne in new[] { 0, 2 })
                {
                    vm.SelectedOpeIndex = ligne;
                    vm.MoreInfos.Execute(null);
                }
                // Only the first line of each message is compared, which is enough to show which
                // operation it describes.
                Assert.Equal(new[] { D(2, 1), D(5, 1) }.Select(d => "Date: " + d.ToShortDateString()), prog.MessageBox.Messages.Select(m => m.Split('\n')[0]));

                // La déconnexion remplace la liste montrée : la vue en est avertie
                Messenger.Default.Send(1, MessengerManager.LOGOUT);
                Assert.Contains("ListeComptesAffiches", noms);
            }
        }

        [Fact]
        public void DepensesPrevues_EpargneDuMoisPuisMiseAJour()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                // The first day of the current month, so the planned expense is due now rather
                // than in the past year.
                DateTime mois = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                Xml.WriteInFileDepensesPrevues(new DepensePrevue("Loyer", mois, 50, 0, 12, "Courant"));
                RecapDepensesFuturesViewModel vm = prog.Locator.RecapDepensesFutures;
                SituationFinancesViewModel situation = prog.Locator.SituationFin;
                prog.Connecter();

                // The monthly share is 50 with nothing saved yet, and the first date shown is next
                // month.
                DepensePrevueAffichee loyer = vm.ListeDepenses.Single();
                Assert.Equal(new[] { "50 €", "0 €" }, new[] { loyer.SpendingMonthly, loyer.CurrentAmountAffiche });
                Assert.Equal(mois.AddMonths(1), loyer.DateFirstTime);
                Assert.Equal("Total de l'épargne sur la période: 50 €", vm.MsgDepensesMonth);
                Assert.Equal("Montant à économiser ce mois-ci: 50 €", situation.MsgAmountToSpend);

                // Refusé : rien n'est épargné
                loyer.MustBeUpdated = true;
                // Cancel must leave the stored amount at 0.
                prog.MessageBox.Reponse = CustomDialogResults.Cancel;
                vm.UpdateSelection.Execute(null);
                Assert.Equal(0, Xml.ReadDepensesPrevues().Single().CurrentAmount);

                prog.MessageBox.Reponse = CustomDialogResults.Ok;
                vm.UpdateSelection.Execute(null);

                // Ok adds the month's 50 to the stored amount.
                Assert.Equal(50, Xml.ReadDepensesPrevues().Single().CurrentAmount);
                // Le mois de la dernière épargne n'en demande plus
                Assert.Equal(new[] { "0 €", "50 €" }, new[] { vm.ListeDepenses.Single().SpendingMonthly, vm.ListeDepenses.Single().CurrentAmountAffiche });
                // Two message-box entries are expected in all after the two executions.
                Assert.Equal(2, prog.MessageBox.Messages.Count);

                // Une recherche annonce la nouvelle liste et son total
                List<string> noms = Notifications.Suivre(vm);
                vm.Search.Execute(null);
                // Assert.Subset checks that both property names are among those notified.
                Assert.Subset(new HashSet<string>(noms), new HashSet<string> { "ListeDepenses", "MsgDepensesMonth" });
            }
        }

        [Fact]
        public void DepensesPrevues_EpargneAjouteeAuSoldeEnregistre()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                DateTime mois = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                // Un découvert de 20 €, puis 100 € épargnés, pour 50 € chaque mois
                Xml.WriteInFileDepensesPrevues(new DepensePrevue("Loyer", mois, 50, -20, 12, "Courant"));
                Xml.WriteInFileDepensesPrevues(new DepensePrevue("Eau", mois, 50, 100, 12, "Courant"));
                RecapDepensesFuturesViewModel vm = prog.Locator.RecapDepensesFutures;
                prog.Connecter();
                prog.MessageBox.Reponse = CustomDialogResults.Ok;

                // Le découvert se montre à 0 €, l'épargne s'ajoute pourtant au découvert
                DepensePrevueAffichee loyer = vm.ListeDepenses.Single(d => d.NomDepense == "Loyer");
                // The stored -20 is displayed as 0 €, yet the monthly 50 is still asked.
                Assert.Equal(new[] { "50 €", "0 €" }, new[] { loyer.SpendingMonthly, loyer.CurrentAmountAffiche });
                loyer.MustBeUpdated = true;
                vm.UpdateSelection.Execute(null);
                // The update adds the 50 to the stored -20, giving 30.
                Assert.Equal(30, Xml.ReadDepensesPrevues().Single(d => d.NomDepense == "Loyer").CurrentAmount);

                // Le mois prochain montre le solde après la dépense de ce mois-ci ; l'épargne s'ajoute aux 100 € enregistrés
                vm.StartPeriod = vm.AllMois.Keys.ElementAt(DateTime.Now.Month % 12);
                vm.Search.Execute(null);
                DepensePrevueAffichee eau = vm.ListeDepenses.Single(d => d.NomDepense == "Eau");
                // The amount shown for next month is 100 - 50 = 50, after this month's share has
                // been spent.
                Assert.Equal(new[] { "50 €", "50 €" }, new[] { eau.SpendingMonthly, eau.CurrentAmountAffiche });
                eau.MustBeUpdated = true;
                vm.UpdateSelection.Execute(null);
                // The update adds 50 to the stored 100, not to the 50 shown, giving 150.
                Assert.Equal(150, Xml.ReadDepensesPrevues().Single(d => d.NomDepense == "Eau").CurrentAmount);
            }
        }

        [Fact]
        public void DepensesPrevues_ProchaineEcheanceApresLeMoisMontre()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                // Trimestrielle, due pour la première fois il y a onze mois
                DateTime premiere = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 15).AddMonths(-11);
                Xml.WriteInFileDepensesPrevues(new DepensePrevue("Assurance", premiere, 90, 0, 4, "Courant"));
                prog.Connecter();

                // With a payment every three months from eleven months ago, the due dates run at
                // +3, +6, +9 and +12 months. +9 is already past, so +12, next month, is the next
                // one.
                Assert.Equal(premiere.AddMonths(12), prog.Locator.RecapDepensesFutures.ListeDepenses.Single().DateFirstTime);
            }
        }

        [Fact]
        public void Prets_EnCoursAuRecapitulatifEtFinisALHistorique()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                Xml.WriteFilePrets(new List<PretFinancier>
                {
                    new PretFinancier("Voiture", 10000, 200, 60, true, 2000, 10, D(1, 1)),
                    new PretFinancier("Travaux", 5000, 100, 50, true, 0, 0, D(2, 1)),
                    new PretFinancier("Maison", 1000, 50, 20, false, 1000, 20, new DateTime(2012, 3, 5))
                });
                RecapPretsViewModel recap = prog.Locator.RecapPrets;
                HistoriquePretsViewModel histo = prog.Locator.HistoriquePretsVM;
                List<string> noms = Notifications.Suivre(recap);
                prog.Connecter();

                Assert.All(new[] { "ListePretsAffichees", "MsgPretGlobal", "MsgMensualiteGlobale" }, nom => Assert.Contains(nom, noms));

                // Only the two loans whose flag is true are listed on the summary.
                Assert.Equal(new[] { "Voiture 12000 €", "Travaux 5000 €" }, recap.ListePretsAffichees.Select(p => p.NomPret + " " + p.MontantGlobalAffiche));
                // The monthly total is 200 + 100 = 300.
                Assert.Equal(new[] { "Mensualité globale: 300 €", "Prêt global: 15000 €" }, new[] { recap.MsgMensualiteGlobale, recap.MsgPretGlobal });
                // The finished loan appears in the history and shows its details there.
                histo.SelectedPretKey = "Maison";
                Assert.Equal("Nom du prêt: Maison\nMontant emprunté: 1000 €\nMontant remboursé: 1000 €\nMensualité: 50 €\nContracté le: 5/3/2012"
                    + "\nNombre de mensualités payés: 20/20 mensualités prévues", histo.DetailsPret);

                // La dernière mensualité de Travaux l'arrête : il quitte le récapitulatif pour l'historique
                Messenger.Default.Send(new PretFinancier("Travaux", 5000, 100, 50, false, 5000, 50, D(2, 1)), MessengerManager.PRET_UPDATED);

                // Once the updated Travaux is finished, only Voiture stays and the monthly total
                // drops to 200.
                Assert.Equal(new[] { "Voiture" }, recap.ListePretsAffichees.Select(p => p.NomPret));
                Assert.Equal("Mensualité globale: 200 €", recap.MsgMensualiteGlobale);
                // Skip(1) leaves out the first entry of the history list.
                Assert.Equal(new[] { "Maison", "Travaux" }, histo.ListePretsAffichees.Skip(1));
            }
        }

        [Fact]
        public void DetailsCompteEtHistoriqueDuCompteSupprime()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                Vacances(prog, "Jean", "Courant", D(4, 1), 30);
                Vacances(prog, "Marie", "Courant", D(2, 2), 10);
                Vacances(prog, "Marie", "Ancien", D(6, 1), 40, "Clio");
                // The savings account is marked as an investment, which keeps it off the details
                // screen.
                Xml.WriteFileComptes(new List<CompteBancaire> { new CompteBancaire("Courant", 0), new CompteBancaire("Epargne", 0) { IsPlacement = true } });
                Xml.WriteInFileCompteBancairesDeleted(new CompteBancaireSupprime("Ancien", "BE99"));
                Xml.WriteInFileOpeBancaire(Ope("Courant", "Salaire", D(3, 5), 1000));
                Xml.WriteInFileOpeBancaire(Ope("Ancien", "Courses", D(2, 1), -20));
                Xml.WriteInFileOpeBancaireAuto(Auto("Courant", "Clio", D(1, 3), 60));
                DetailsCompteViewModel details = prog.Locator.DetailsCpteVM;
                HistoriqueCompteViewModel histo = prog.Locator.HistoriqueCpteVM;
                prog.Connecter();
                // The history screen reads the deleted accounts only when this message arrives.
                Messenger.Default.Send(1, MessengerManager.READ_OLDACCOUNTS);

                // Un compte de placement n'a pas de détails
                Assert.Equal(new[] { AccountsManager.CHOOSE_ACCOUNT, "Courant" }, details.ListeComptes.Keys);
                details.SelectedAccountKey = "Courant";
                details.DateDeb = D(1, 1);
                details.DateFin = D(12, 31);
                details.IsVacances = true;
                details.UserSelectedKey = "Marie";
                details.Search.Execute(null);

                // In date order: fuel -60 on 1/3, the linked user's holiday -10 on 2/2, salary
                // 1000 on 3/5, holiday -30 on 4/1, for a total of 900.
                Assert.Equal(new[] { -60d, -10d, 1000d, -30d }, details.ListeComptesAffiches.Select(o => o.Montant));
                Assert.Equal("Total: 900 €", details.MontantGlobal);

                Assert.Equal(new[] { AccountsManager.CHOOSE_ACCOUNT, "Ancien" }, histo.ListeComptes.Keys);
                histo.SelectedAccountKey = "Ancien";
                histo.DateDeb = D(1, 1);
                histo.DateFin = D(12, 31);
                histo.IsVacances = true;
                histo.UserSelectedKey = "Marie";
                histo.Search.Execute(null);

                // The deleted account holds -20 on 2/1 and the linked user's holiday fuel -40 on
                // 6/1, for a total of -60.
                Assert.Equal(new[] { -20d, -40d }, histo.ListeComptesAffiches.Select(o => o.Montant));
                Assert.Equal(new[] { "BE99", lang.Total + ": -60 €" }, new[] { histo.MsgNumCompte, histo.MontantGlobal });
                Assert.Empty(prog.MessageBox.Messages);

                // Le carburant des vacances de Marie a son détail
                histo.SelectedOpeIndex = 1;
                histo.MoreInfos.Execute(null);
                Assert.StartsWith("Date: " + D(6, 1).ToShortDateString() + "\nCatégorie: " + lang.Holidays + " - Carburant\nMontant: -40 €\nCompte: Ancien", prog.MessageBox.Messages.Single());
            }
        }

        [Fact]
        public void DetailsCompteEtHistorique_DetailsDeLaLigneChoisie()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                Xml.WriteFileComptes(new List<CompteBancaire> { new CompteBancaire("Courant", 0) });
                Xml.WriteInFileCompteBancairesDeleted(new CompteBancaireSupprime("Ancien", "BE99"));
                // Une vidange des vacances, un plein, un plein des vacances, puis un plein plus
                // ancien encodé en dernier
                foreach (string compte in new[] { "Courant", "Ancien" })
                {
                    Xml.WriteInFileOpeBancaireAutoVacances(new OpeBancaireAutoVacances(lang.Holidays + " - Vidange", "", D(3, 1), "", 50, compte, "Clio", 0, 0, 0, "Jean"));
                    Xml.WriteInFileOpeBancaireAuto(Auto(compte, "Clio", D(4, 1), 60));
                    Xml.WriteInFileOpeBancaireAutoVacances(new OpeBancaireAutoVacances(lang.Holidays + " - " + DicoCategories.CARBURANT_AUTO, "", D(5, 1), "", 40, compte, "Clio", 0, 0, 0, "Jean"));
                    Xml.WriteInFileOpeBancaireAuto(Auto(compte, "Clio", D(2, 1), 25));
                }
                DetailsCompteViewModel details = prog.Locator.DetailsCpteVM;
                HistoriqueCompteViewModel histo = prog.Locator.HistoriqueCpteVM;
                List<string> noms = Notifications.Suivre(details);
                List<string> nomsHisto = Notifications.Suivre(histo);
                prog.Connecter();
                // The deleted accounts are read before "Ancien" can be chosen on the history
                // screen.
                Messenger.Default.Send(1, MessengerManager.READ_OLDACCOUNTS);
                details.SelectedAccountKey = "Courant";
                histo.SelectedAccountKey = "Ancien";
                details.DateDeb = histo.DateDeb = D(1, 1);
                details.DateFin = histo.DateFin = D(12, 31);
                details.IsVacances = histo.IsVacances = true;
                details.Search.Execute(null);
                histo.Search.Execute(null);

                // Lignes : le plein du 2/1, la vidange, le plein du 4/1 et celui des vacances ;
                // chacune montre son propre détail
                foreach (int ligne in new[] { 0, 1, 3 })
                {
                    // Both screens share an index, so the messages arrive in pairs: one from
                    // details, then one from history.
                    details.SelectedOpeIndex = histo.SelectedOpeIndex = ligne;
                    details.MoreInfos.Execute(null);
                    histo.MoreInfos.Execute(null);
                }
                Assert.Equal(new[] { D(2, 1), D(2, 1), D(3, 1), D(3, 1), D(5, 1), D(5, 1) }.Select(d => "Date: " + d.ToShortDateString()),
                    prog.MessageBox.Messages.Select(m => m.Split('\n')[0]));

                // La déconnexion remplace la liste montrée : la vue en est avertie, comme du total
                Messenger.Default.Send(1, MessengerManager.LOGOUT);
                // Logging out must announce the emptied list and its total.
                Assert.All(new[] { "ListeComptesAffiches", "MontantGlobal" }, nom => Assert.Contains(nom, noms));
                Assert.Contains("ListeComptesAffiches", nomsHisto);
            }
        }

        [Fact]
        public void DetailsVoitureEtHistoriqueDuVehiculeSupprime()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                Vacances(prog, "Jean", "Courant", D(2, 1), 40, "Clio");
                Xml.WriteFileVoitures(new List<Voiture> { new Voiture { Modele = "Clio", PlaqueImmatriculation = "1-ABC-123" } });
                Xml.WriteInFileVoituresDeleted(new VoitureSupprimee("Twingo", 90000, "2-XYZ-789"));
                Xml.WriteInFileOpeBancaireAuto(Auto("Courant", "Clio", D(3, 1), 60));
                Xml.WriteInFileOpeBancaireAuto(Auto("Courant", "Twingo", D(1, 1), 25));
                DetailsVoitureViewModel details = prog.Locator.DetailsCarVM;
                HistoriqueVoitureViewModel histo = prog.Locator.HistoriqueCarVM;
                prog.Connecter();
                // The history screen reads the deleted vehicles only when this message arrives.
                Messenger.Default.Send(1, MessengerManager.READ_OLDCARS);

                // Le PDF demandé avant toute recherche est un rapport sans opérations
                prog.MessageBox.ReponseTexte = "Details";
                details.CreatePDF();
                prog.MessageBox.ReponseTexte = "Historique";
                histo.CreatePDF();
                Assert.True(System.IO.File.Exists(prog.Utilisateur.FolderOutput + "Details.pdf") && System.IO.File.Exists(prog.Utilisateur.FolderOutput + "Historique.pdf"));
                // Cleared so that the later checks see only the messages from the searches.
                prog.MessageBox.Messages.Clear();

                details.SelectedCarKey = "Clio";
                details.DateDeb = D(1, 1);
                details.DateFin = D(12, 31);
                details.IsVacances = true;
                details.Search.Execute(null);

                // The holiday fuel of -40 on 2/1 comes first, then -60 on 3/1.
                Assert.Equal(new[] { -40d, -60d }, details.ListeComptesAffiches.Select(o => o.Montant));
                // The current car's plate and its total of -40 - 60 = -100.
                Assert.Equal(new[] { "1-ABC-123", "Total: -100 €" }, new[] { details.MsgImmCar, details.MontantGlobal });

                histo.SelectedCarKey = "Twingo";
                histo.DateDeb = D(1, 1);
                histo.DateFin = D(12, 31);
                histo.Search.Execute(null);

                // The deleted car has only its -25 on 1/1.
                Assert.Equal(new[] { -25d }, histo.ListeComptesAffiches.Select(o => o.Montant));
                Assert.Equal(new[] { "2-XYZ-789", lang.Total + ": -25 €" }, new[] { histo.MsgImmCar, histo.MontantGlobal });
                Assert.Empty(prog.MessageBox.Messages);

                // "Plus d'infos" sur la dépense des vacances montre son détail
                details.SelectedOpeIndex = 0;
                details.MoreInfos.Execute(null);
                Assert.Equal("Date: " + D(2, 1).ToShortDateString() + "\nCatégorie: " + lang.Holidays + " - Carburant\nMontant: -40 €\nCompte: Courant"
                    + "\nVéhicule: Clio\nKm au compteur: 500\nLitres achetés: 20\nLieu: ", prog.MessageBox.Messages.Single());

                // La déconnexion donne aux deux écrans une liste vide, que la vue doit suivre
                List<string> nomsDetails = Notifications.Suivre(details);
                List<string> nomsHisto = Notifications.Suivre(histo);
                prog.Main.IsLogin = false;
                Assert.Contains("ListeComptesAffiches", nomsDetails);
                Assert.Contains("ListeComptesAffiches", nomsHisto);
            }
        }

        [Fact]
        public void DetailsVoitureEtHistorique_PlusDInfosSurChaqueLigne()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                Vacances(prog, "Jean", "Courant", D(3, 1), 40, "Clio");
                Vacances(prog, "Marie", "Courant", D(1, 5), 10, "Clio");
                // L'ancienne Clio, remplacée par une autre Clio
                Xml.WriteInFileVoituresDeleted(new VoitureSupprimee("Clio", 90000, "2-XYZ-789"));
                // Écrites de la plus récente à la plus ancienne
                foreach (int jour in new[] { 30, 20, 10 })
                {
                    // Each amount equals its day, so the operation on 1/20 costs 20.
                    Xml.WriteInFileOpeBancaireAuto(Auto("Courant", "Clio", D(1, jour), jour));
                }
                DetailsVoitureViewModel details = prog.Locator.DetailsCarVM;
                HistoriqueVoitureViewModel histo = prog.Locator.HistoriqueCarVM;
                prog.Connecter();
                Messenger.Default.Send(1, MessengerManager.READ_OLDCARS);
                details.SelectedCarKey = "Clio";
                details.DateDeb = D(1, 1);
                details.DateFin = D(12, 31);
                details.IsVacances = true;
                details.UserSelectedKey = "Marie";
                details.Search.Execute(null);
                histo.SelectedCarKey = "Clio";
                histo.DateDeb = D(1, 1);
                histo.DateFin = D(12, 31);
                histo.IsVacances = true;
                histo.UserSelectedKey = "Marie";
                histo.Search.Execute(null);
                // In date order: the linked user's 1/5, then the days 10, 20 and 30, then the
                // holiday of 3/1.
                Assert.Equal(new[] { -10d, -10d, -20d, -30d, -40d }, details.ListeComptesAffiches.Select(o => o.Montant));

                for (int ligne = 0; ligne < 5; ligne++)
                {
                    details.SelectedOpeIndex = ligne;
                    details.MoreInfos.Execute(null);
                    histo.SelectedOpeIndex = ligne;
                    histo.MoreInfos.Execute(null);
                }

                // Chaque ligne montre son opération, même placée plus loin dans sa liste que dans l'affichage
                Assert.Equal(new[] { D(1, 5), D(1, 10), D(1, 20), D(1, 30), D(3, 1) }.SelectMany(d => new[] { d, d }).Select(d => "Date: " + d.ToShortDateString()),
                    prog.MessageBox.Messages.Select(m => m.Split('\n')[0]));
            }
        }

        [Fact]
        public void DetailsLevees_RangEtKilosCumulesEtCoutDeLAnnee()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                // The municipal tax of 80 for the fixture year is added to the cost of the
                // pick-ups.
                Xml.WriteTaxeCommunaleInFileLeveesPoubelles(80, An);
                Xml.WriteInFileLeveesPoubelles(new LeveePoubelle(10, D(3, 1)) { CoutLevee = 2 });
                Xml.WriteInFileLeveesPoubelles(new LeveePoubelle(15, D(2, 1)) { CoutLevee = 3 });
                DetailsLeveePoubelleViewModel vm = prog.Locator.DetailsPoubelleVM;
                List<string> noms = Notifications.Suivre(vm);
                prog.Connecter();
                // Ce que le menu envoie avant d'afficher l'écran
                Messenger.Default.Send(1, MessengerManager.DETAILS_LEVEE_INIT);

                // Le PDF demandé avant toute recherche est un tableau vide
                prog.MessageBox.ReponseTexte = "Levees";
                vm.CreatePDF();
                Assert.True(System.IO.File.Exists(prog.Utilisateur.FolderOutput + "Levees.pdf"));

                vm.Rechercher.Execute(null);

                // The search announces the date, the years, the weighings and the cost.
                Assert.All(new[] { "DatePesee", "ListeAnnees", "ListePesees", "CoutGlobal" }, nom => Assert.Contains(nom, noms));

                Assert.Equal(new[] { An }, vm.ListeAnnees);
                // Sorted by date, with a running total of kilograms: 15 on 2/1, then 15 + 10 = 25
                // on 3/1.
                Assert.Equal(new[] { "1 15 15", "2 10 25" }, vm.ListePesees.Select(l => l.NbPassages + " " + l.NbKg + " " + l.KgTotal));
                // The supplements are 3 + 2 = 5, plus the tax of 80, giving 85.
                Assert.Equal("Suppléments + taxe communale: 5 + 80 = 85 €", vm.CoutGlobal);
            }
        }

        [Fact]
        public void RecherchesSansChoixMontrentLeurMessage()
        {
            using (ProgrammeTest prog = Demarrer())
            {
                StatistiquesViewModel stats = prog.Locator.StatsVM;
                ICommand[] recherches =
                {
                    stats.Search, prog.Locator.DetailsCatVM.Search, prog.Locator.DetailsCpteVM.Search,
                    prog.Locator.DetailsCarVM.Search, prog.Locator.HistoriqueCpteVM.Search, prog.Locator.HistoriqueCarVM.Search
                };
                prog.Connecter();
                // With both period types off, the statistics search reports that none was chosen.
                stats.IsOtherPeriods = false;

                foreach (ICommand recherche in recherches)
                {
                    recherche.Execute(null);
                }

                // One message per search, in the order the commands ran.
                Assert.Equal(new[]
                {
                    "Certains champs obligatoires n'ont pas été remplis:\n\n- Vous devez sélectionner au moins un type de périodes:\n-- Vacances et/ou autres périodes.",
                    "Aucune catégorie n'a été sélectionnée.",
                    "Aucun compte n'a été sélectionné.",
                    // Le texte de l'écran des véhicules parle aussi d'un compte
                    "Aucun compte n'a été sélectionné.",
                    lang.ErrorNoAccountSelected,
                    lang.ErrorNoVehicleSelected
                }, prog.MessageBox.Messages);

                // Un rapport avant toute recherche est un rapport vide
                prog.MessageBox.Messages.Clear();
                prog.MessageBox.ReponseTexte = "Rapport";
                prog.Locator.DetailsCatVM.CreatePDF();
                prog.Locator.DetailsCpteVM.CreatePDF();
                prog.Locator.HistoriqueCpteVM.CreatePDF();
                // Each of the three reports produces a message naming the output folder.
                Assert.Equal(3, prog.MessageBox.Messages.Count(m => m.Contains(prog.Utilisateur.FolderOutput)));
            }
        }
    }
}
