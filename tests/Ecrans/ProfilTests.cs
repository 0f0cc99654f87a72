/*
 * Tests for the Profil screens. Each test builds a ProgrammeTest, fetches the screen's view model
 * and the screens that listen to it from prog.Locator, then calls Connecter so the view models
 * load the user's files. It then drives commands and properties as the view would. The results are
 * checked in three places: the records read back through the shared XML service, the lists of the
 * listening screens, and the messages collected by prog.MessageBox. Refused input is checked by
 * the exact message sequence and by the file staying empty. When a test watches PropertyChanged,
 * Notifications.Suivre is called before the step whose notifications it checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using ITallaVo.Services.Interfaces;
using TallaVo.Languages;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Encodages;
using TallaVo.ViewModel.Profil;
using Xunit;

namespace TallaVo.Tests.Ecrans
{
    /// <summary>
    /// Menu Profil : ce que chaque écran écrit dans les fichiers de l'utilisateur, ce qu'en reçoivent
    /// les écrans qui l'écoutent, et l'erreur montrée pour une saisie refusée (rien n'est écrit).
    /// </summary>
    public class ProfilTests
    {
        /// <summary>
        /// Static accessor for the XML service held by ViewModelLocator. Every test reads files
        /// back through it after the screen has written them.
        /// </summary>
        private static IFileXmlHandlerService Xml { get { return ViewModelLocator.ServiceFileXMLHandler; } }

        [Fact]
        public void ComptesAjoutesEtSupprimesDansLeFichierEtChezLEncodage_MontantVideRefuse()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                GestionComptesViewModel vm = prog.Locator.ComptesHandler;
                EncodageMvtBancaireViewModel mvt = prog.Locator.EncodageMvtBancaire;
                // Starts recording property names before Connecter, so the notification raised
                // while loading the accounts at connection is captured.
                List<string> noms = Notifications.Suivre(vm);
                prog.Connecter();
                Assert.Contains("ListeComptesAffiches", noms);

                // L'écran s'ouvre sur "Choisir un compte..." : rien à supprimer
                vm.SupprCompte.Execute(null);
                // A name without an amount. This second step adds the second expected message,
                // ErrorNoAccountAmountFound.
                vm.NameAccount = "Courant";
                vm.AjouterCompte.Execute(null);
                // Un montant illisible est effacé : l'ajout le dit manquant
                vm.Montant = "abc";
                vm.AjouterCompte.Execute(null);
                // The four messages come from four steps in order: deleting the placeholder,
                // adding without an amount, the unreadable "abc" being rejected on assignment,
                // then adding again with the cleared amount.
                Assert.Equal(new[] { lang.ErrorAccountCantBeDeleted, lang.ErrorNoAccountAmountFound, "Le montant n'est pas un nombre!", lang.ErrorNoAccountAmountFound },
                    prog.MessageBox.Messages);
                Assert.Empty(Xml.ReadComptesBancaires());

                vm.Montant = "500";
                vm.NumCompte = "BE01";
                vm.AjouterCompte.Execute(null);
                vm.NameAccount = "Epargne";
                vm.Montant = "100";
                vm.IsCheckedPlacement = true;
                vm.AjouterCompte.Execute(null);
                // In the expected "Epargne 100  True", the double space is an empty account
                // number. It shows that "BE01" typed for Courant is not carried into the second
                // account.
                Assert.Equal(new[] { "Courant 500 BE01 False", "Epargne 100  True" },
                    Xml.ReadComptesBancaires().Values.Select(c => c.Name + " " + c.SoldeActu + " " + c.NumeroCompte + " " + c.IsPlacement));
                // Un compte de placement n'est pas proposé à l'encodage
                Assert.Equal(new[] { AccountsManager.CHOOSE_ACCOUNT, "Courant" }, mvt.ListeComptes.Keys);

                // Selecting by key picks the account to delete. The deleted account is removed
                // from the accounts file and appended to the deleted-accounts file with today's
                // date.
                vm.SelectedAccountKey = "Courant";
                vm.SupprCompte.Execute(null);
                Assert.Equal(new[] { "Epargne" }, Xml.ReadComptesBancaires().Keys);
                CompteBancaireSupprime supprime = Xml.ReadComptesBancairesSupprimes().Values.Single();
                // Comparing object arrays checks name, number and the day of deletion in one
                // assertion. Only the date part is compared, so the time of deletion does not
                // matter.
                Assert.Equal(new object[] { "Courant", "BE01", DateTime.Today }, new object[] { supprime.Name, supprime.NumeroCompte, supprime.DateSuppression.Date });
                // The encoding screen is left with only its placeholder, because Epargne is a
                // savings account and was never listed there.
                Assert.Equal(new[] { AccountsManager.CHOOSE_ACCOUNT }, mvt.ListeComptes.Keys);
                Assert.Equal(lang.MsgConfirmAccountDeleted, vm.MsgConfirm);
            }
        }

        [Fact]
        public void TemplateSupprimeReecritLeFichierEtQuitteLEncodage_AucuneSelectionRefusee()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                // L'hôte suit l'utilisateur connecté : ses fichiers peuvent alors être écrits
                prog.Connecter();
                // Two ordinary templates are written straight to disk before the screens exist.
                // "Gaz" is also used for a vehicle template, so deleting one kind can be checked
                // against the other.
                Xml.WriteInFileTemplateOpeBancaire(new TemplateOperationBancaire { NomTemplate = "Loyer", Montant = 700, NomCompteBancaire = "Courant" });
                Xml.WriteInFileTemplateOpeBancaire(new TemplateOperationBancaire { NomTemplate = "Gaz", Montant = 60, NomCompteBancaire = "Courant" });
                Xml.WriteInFileTemplateOpeBancaireAuto(new TemplateOperationBancaireAuto { NomTemplate = "Gaz", Montant = 50, NomCompteBancaire = "Courant", ModeleVoiture = "Clio" });
                GestionTemplateBancaireViewModel vm = prog.Locator.TemplateBancaireManagerVM;
                EncodageMvtBancaireViewModel mvt = prog.Locator.EncodageMvtBancaire;
                OperationAutoViewModel auto = prog.Locator.OperationAutoVM;
                // Connecting again after the three view models are fetched is the point where they
                // pick up the templates written above.
                prog.Connecter();

                // With no template selected, the delete is refused with ErrorNoTemplateSelected
                // and both templates stay in the file.
                vm.DeleteTemplOpeBanc.Execute(null);
                Assert.Equal(new[] { lang.ErrorNoTemplateSelected }, prog.MessageBox.Messages);
                Assert.Equal(2, Xml.ReadTemplatesOperationsBancaires().Count);

                // Index 1 is the first entry after the placeholder, "Loyer" here, as the
                // confirmation message "TemplateDeleted: Loyer" confirms.
                vm.IndexTemplateOperation = 1;
                vm.DeleteTemplOpeBanc.Execute(null);
                Assert.Equal(new[] { "Gaz" }, Xml.ReadTemplatesOperationsBancaires().Keys);
                // The encoding screen's list is rebuilt as the placeholder followed by the
                // remaining names.
                Assert.Equal(new[] { "Choisir un template...", "Gaz" }, mvt.TemplatesOperations);
                Assert.Equal(lang.TemplateDeleted + ": Loyer", vm.MsgConfirm);

                // Le template véhicule du même nom ne quitte que l'encodage véhicule
                vm.IndexTemplateOperationAuto = 1;
                vm.DeleteTemplOpeBancAuto.Execute(null);
                Assert.Equal(new[] { "Choisir un template...", "Gaz" }, mvt.TemplatesOperations);
                // Only one entry is left in the vehicle screen's list after its "Gaz" is removed.
                // The ordinary "Gaz" checked just above is untouched.
                Assert.Single(auto.TemplatesOperations);
            }
        }

        [Fact]
        public void VehiculeAjouteEtSupprimeDansLeFichierEtChezLOperationAuto_KilometrageVideRefuse()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                GestionVoituresViewModel vm = prog.Locator.CarsHandler;
                OperationAutoViewModel auto = prog.Locator.OperationAutoVM;
                // Notifications are recorded from before connection. The final Superset check
                // includes names raised both by loading and by the commands.
                List<string> noms = Notifications.Suivre(vm);
                prog.Connecter();

                // L'écran s'ouvre sur "Choisir un véhicule..." : rien à supprimer
                vm.SupprVoiture.Execute(null);
                vm.ModeleCar = "Clio";
                vm.AjouterVoiture.Execute(null);
                // Un kilométrage illisible est effacé : l'ajout le dit manquant
                vm.Kilometrage = "abc";
                vm.AjouterVoiture.Execute(null);
                // As for accounts: delete on the placeholder, add without mileage, the "abc"
                // rejection, then add again with the cleared mileage.
                Assert.Equal(new[] { lang.ErrorVehicleCantBeDeleted, lang.ErrorNoMileageForVehicle, "Le kilométrage n'est pas un nombre!", lang.ErrorNoMileageForVehicle },
                    prog.MessageBox.Messages);
                Assert.Empty(Xml.ReadVoitures());

                vm.Kilometrage = "1500";
                vm.Immatriculation = "1-ABC-123";
                vm.AjouterVoiture.Execute(null);
                // The file is keyed by model name. "Clio" is the key, and mileage and plate are
                // checked on the stored record.
                Voiture clio = Xml.ReadVoitures()["Clio"];
                Assert.Equal("1500 1-ABC-123", clio.KmParcourus + " " + clio.PlaqueImmatriculation);
                // The vehicle operation screen receives the new car after its own placeholder,
                // CarsManager.CHOOSE_CAR.
                Assert.Equal(new[] { CarsManager.CHOOSE_CAR, "Clio" }, auto.ListeVoitures.Keys);

                vm.SelectedCarKey = "Clio";
                vm.SupprVoiture.Execute(null);
                Assert.Empty(Xml.ReadVoitures());
                // Deleting moves the car into the deleted-cars file with its plate and today's
                // date. The cars file becomes empty.
                VoitureSupprimee supprimee = Xml.ReadVoituresSupprimes().Values.Single();
                Assert.Equal(new object[] { "Clio", "1-ABC-123", DateTime.Today }, new object[] { supprimee.Modele, supprimee.PlaqueImmatriculation, supprimee.DateSuppression.Date });
                Assert.Equal(new[] { CarsManager.CHOOSE_CAR }, auto.ListeVoitures.Keys);
                Assert.Equal(lang.MsgConfirmVehicleDeleted, vm.MsgConfirm);
                // La vue reçoit chaque changement sous le nom de la propriété
                Assert.Superset(new HashSet<string> { "ListeVoituresAffiches", "SelectedCarKey", "MsgImmCar", "Kilometrage", "ModeleCar", "Immatriculation", "MsgConfirm" },
                    new HashSet<string>(noms));
            }
        }

        [Fact]
        public void CategoriesTrieesAjouteesEtSupprimeesChezLEncodage_NomVideRefuse()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                GestionCategoriesViewModel vm = prog.Locator.CatHandler;
                EncodageMvtBancaireViewModel mvt = prog.Locator.EncodageMvtBancaire;
                List<string> noms = Notifications.Suivre(vm);
                prog.Connecter();
                // The category list is announced to the view when the connection loads it.
                Assert.Contains("ListeCategories", noms);

                // L'écran s'ouvre sur "Choisir une catégorie..." : rien à supprimer, l'entrée reste
                vm.SupprCategorie.Execute(null);
                vm.AjouterCategorie.Execute(null);
                // The same message appears twice: once for deleting the placeholder and once for
                // adding with no name.
                Assert.Equal(new[] { lang.ErrorCategoryNotMentionned, lang.ErrorCategoryNotMentionned }, prog.MessageBox.Messages);
                // The encoding screen keeps only CategoriesManager.CHOOSE_CATEGORY, so no
                // placeholder or empty name was written or forwarded.
                Assert.Equal(new[] { CategoriesManager.CHOOSE_CATEGORY }, mvt.MyCategories);
                Assert.Empty(Xml.ReadCategories());

                vm.NomCategorie = "Loyer";
                vm.AjouterCategorie.Execute(null);
                vm.NomCategorie = "Auto";
                vm.AjouterCategorie.Execute(null);
                // "Loyer" was added before "Auto", yet both the file and the encoding list come
                // out in alphabetical order.
                Assert.Equal(new[] { "Auto", "Loyer" }, Xml.ReadCategories());
                Assert.Equal(new[] { CategoriesManager.CHOOSE_CATEGORY, "Auto", "Loyer" }, mvt.MyCategories);

                vm.SelectedCategorie = "Loyer";
                vm.SupprCategorie.Execute(null);
                Assert.Equal(new[] { "Auto" }, Xml.ReadCategories());
                Assert.Equal(new[] { CategoriesManager.CHOOSE_CATEGORY, "Auto" }, mvt.MyCategories);
            }
        }

        [Fact]
        public void ParametresDechetsEcritsEtRecusParLesLevees_TaxeNegativeRemiseAZero()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                // Les levées lisent les paramètres que cet écran leur envoie à la connexion : il la reçoit d'abord
                GestionDechetsViewModel vm = prog.Locator.DechetsHandler;
                EncodageLeveesViewModel levees = prog.Locator.EncodageLeveeVM;
                List<string> noms = Notifications.Suivre(vm);
                prog.Connecter();

                // A negative tax is refused when it is assigned, not when Modifier runs. The
                // message is shown, the field is set back to "0", and no parameter file is
                // created.
                vm.TaxeCommunale = "-5";
                Assert.Equal(new[] { "La taxe doit être positive!" }, prog.MessageBox.Messages);
                Assert.Equal("0", vm.TaxeCommunale);
                // The parameter file path is the user's parameter folder, then the file name, then
                // the XML extension. Its absence proves nothing was written.
                Assert.False(File.Exists(FilesManager.GetPathUserParametres() + FilesManager.FILEPARAMLEVEEPOUBELLE + FilesManager.XML_CODE));

                vm.NbPassagesAn = "12";
                vm.NbKgAn = "100";
                vm.SupplKg = "2";
                vm.SupplLevee = "5";
                vm.TaxeCommunale = "50";
                // Modifier writes all five fields at once. They are read back in the order
                // passages, kg, extra kg price, extra pick-up price, tax.
                vm.Modifier.Execute(null);
                LeveePoubelle lue = Xml.ReadParametresLeveePoubelle();
                Assert.Equal("12 100 2 5 50", lue.NbPassages + " " + lue.NbKg + " " + lue.PrixKgSuppl + " " + lue.PrixPassageSuppl + " " + lue.TaxeCommunale);
                // The pick-up screen's global cost line ends with 0 plus the tax of 50. This shows
                // the new tax reached that screen with no pick-up cost yet.
                Assert.EndsWith(" 0 + 50 = 50 €", levees.CoutGlobal);
                // Besides the parameter file, the tax is stored for the current year, and that
                // per-year value is read here.
                Assert.Equal(50, Xml.ReadTaxeCommunaleLeveesPoubelles(DateTime.Now.Year));
                Assert.Equal(lang.MsgConfirmParamsUpdated, vm.MsgConfirm);

                // Une taxe nulle ne remplace pas celle déjà enregistrée pour l'année
                vm.TaxeCommunale = "0";
                vm.Modifier.Execute(null);
                Assert.Equal(50, Xml.ReadTaxeCommunaleLeveesPoubelles(DateTime.Now.Year));

                // Un point sépare les décimales ; un montant illisible est remis à zéro
                vm.SupplKg = "3.5";
                vm.SupplLevee = "abc";
                // The unreadable extra pick-up price is reset to "0" as soon as it is assigned, so
                // Modifier saves 0 for it.
                Assert.Equal("0", vm.SupplLevee);
                vm.Modifier.Execute(null);
                lue = Xml.ReadParametresLeveePoubelle();
                // "3.5" is read with a point as decimal separator and stored as 3.5.
                Assert.Equal("3.5 0", lue.PrixKgSuppl + " " + lue.PrixPassageSuppl);
                // La vue reçoit les valeurs lues à la connexion et le message sous le nom de leur propriété
                Assert.Superset(new HashSet<string> { "NbPassagesAn", "NbKgAn", "SupplKg", "SupplLevee", "TaxeCommunale", "DateDeb", "MsgConfirm" },
                    new HashSet<string>(noms));
            }
        }

        [Fact]
        public void DepensePrevueAjouteeSurUnCompteCreeEtSupprimee_FormulaireVideRefuse()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                GestionComptesViewModel comptes = prog.Locator.ComptesHandler;
                GestionDepensesPrevuesViewModel vm = prog.Locator.DepensesPrevueManagerVM;
                // Recording starts before connection, so ListeDepensesAffichees, raised when the
                // planned expenses are loaded, is captured.
                List<string> noms = Notifications.Suivre(vm);
                prog.Connecter();
                Assert.Contains("ListeDepensesAffichees", noms);

                // Un montant illisible est effacé : l'ajout le dit manquant
                vm.Montant = "abc";
                vm.AjouterDepense.Execute(null);
                // The first message rejects "abc". The second lists every missing field under
                // CheckValuesErrorTitle, one per line with "\n- ": name, amount and account.
                Assert.Equal(new[] { "Le montant n'est pas un nombre!", lang.CheckValuesErrorTitle + "\n- le nom de la dépense\n- le montant\n- le nom du compte\n" }, prog.MessageBox.Messages);
                Assert.Empty(Xml.ReadDepensesPrevues());

                // Le compte créé sur son écran arrive ici par MAJ_COMPTES
                comptes.NameAccount = "Courant";
                comptes.Montant = "500";
                comptes.NumCompte = "BE01";
                comptes.AjouterCompte.Execute(null);
                vm.NomDepense = "Assurance";
                // The amount is typed as an expression. "-100/4" is expected to show as "25",
                // positive.
                vm.Montant = "-100/4";
                // The frequency text "4 fois/an" is saved as a count of 4 per year.
                vm.CountYear = "4 fois/an";
                vm.SelectedAccountKey = "Courant";
                // Choosing the account fills MsgNumCompte with that account's number, BE01.
                Assert.Equal(new[] { "25", "BE01" }, new[] { vm.Montant, vm.MsgNumCompte });
                // Un montant épargné illisible est effacé : la dépense part sans épargne
                vm.MontantEco = "50";
                vm.MontantEco = "abc";
                vm.AjouterDepense.Execute(null);
                DepensePrevue lue = Xml.ReadDepensesPrevues().Single();
                Assert.Equal("Assurance 25 4 Courant", lue.NomDepense + " " + lue.ExpectedAmount + " " + lue.CountByYears + " " + lue.AccountName);
                // A current amount of 0 confirms the cleared savings amount was not saved.
                Assert.Equal(0, lue.CurrentAmount);

                // La dépense choisie montre sa fréquence ; la modifier la garde, et le "+" de tête
                // seul part du montant
                vm.SelectedDepenseKey = "Assurance";
                // Selecting a saved expense refills the form. The frequency comes back as the text
                // "4 fois/an" from the stored count 4.
                Assert.Equal("4 fois/an", vm.CountYear);
                // After the leading "+" is dropped, "10+15" evaluates to 25. The saved expected
                // amount is therefore still 25.
                vm.Montant = "+10+15";
                vm.EditerDepense.Execute(null);
                lue = Xml.ReadDepensesPrevues().Single();
                Assert.Equal("Assurance 25 4 Courant", lue.NomDepense + " " + lue.ExpectedAmount + " " + lue.CountByYears + " " + lue.AccountName);

                // Modifier refuse un montant vidé, puis le nom d'une autre dépense et un compte non choisi :
                // rien n'est écrit
                vm.NomDepense = "Eau";
                vm.Montant = "30";
                vm.SelectedAccountKey = "Courant";
                // A second expense, "Eau", is added so a rename onto an existing name can be
                // tried.
                vm.AjouterDepense.Execute(null);
                vm.SelectedDepenseKey = "Eau";
                vm.Montant = "";
                vm.EditerDepense.Execute(null);
                // Editing with an emptied amount reports only the amount, because name and account
                // are still valid.
                Assert.Equal(lang.CheckValuesErrorTitle + "\n- le montant\n", prog.MessageBox.Messages.Last());
                vm.Montant = "40";
                vm.NomDepense = "Assurance";
                vm.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
                vm.EditerDepense.Execute(null);
                // Renaming "Eau" to "Assurance" clashes with the existing expense, and the
                // placeholder account counts as no account. Both reasons are listed and neither
                // expense changes.
                Assert.Equal(lang.CheckValuesErrorTitle + "\n- ce nom existe déjà pour une dépense prévue\n- le nom du compte\n", prog.MessageBox.Messages.Last());
                Assert.Equal(new[] { "Assurance 25", "Eau 30" }, Xml.ReadDepensesPrevues().Select(d => d.NomDepense + " " + d.ExpectedAmount));
                // Renommée, la dépense est réécrite sous son nouveau nom
                vm.NomDepense = "Gaz";
                vm.SelectedAccountKey = "Courant";
                // With a free name and a real account, the selected "Eau" is replaced by "Gaz"
                // with amount 40.
                vm.EditerDepense.Execute(null);
                Assert.Equal(new[] { "Assurance 25", "Gaz 40" }, Xml.ReadDepensesPrevues().Select(d => d.NomDepense + " " + d.ExpectedAmount));

                vm.SelectedDepenseKey = "Gaz";
                vm.SupprDepense.Execute(null);
                vm.SelectedDepenseKey = "Assurance";
                vm.SupprDepense.Execute(null);
                Assert.Empty(Xml.ReadDepensesPrevues());
                // After both deletions, the displayed list keeps only
                // SpendingManager.CHOOSE_SPENDING.
                Assert.Equal(new[] { SpendingManager.CHOOSE_SPENDING }, vm.ListeDepensesAffichees);
                Assert.Equal("La dépense a été supprimée.", vm.MsgConfirm);
            }
        }

        [Fact]
        public void PretAjouteDansLeFichierEtChezLEncodage_FormulaireVideRefuse()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                GestionPretsViewModel vm = prog.Locator.GestionPretsVM;
                EncodageMvtBancaireViewModel mvt = prog.Locator.EncodageMvtBancaire;
                prog.Connecter();

                // Validating an empty form lists the four required fields. Paid balance and paid
                // instalments are not among them.
                vm.Valider.Execute(null);
                Assert.Equal(new[] { lang.CheckValuesErrorTitle + "\n- le nom du prêt n'est pas mentionné\n- le montant emprunté n'est pas mentionné\n"
                    + "- la mensualité théorique n'est pas mentionnée\n- la durée du prêt n'est pas mentionnée\n" }, prog.MessageBox.Messages);
                Assert.Empty(Xml.ReadAllPrets());

                // Une saisie illisible est effacée : la validation la dit manquante
                vm.NomPret = "Maison";
                vm.MontantEmprunte = "abc";
                vm.MensualiteTh = "abc";
                // "1.5" is not a whole number of months, so the duration is cleared like the "abc"
                // fields.
                vm.DureeMoisPret = "1.5";
                vm.SoldePaye = "abc";
                vm.NbMensPayees = "abc";
                vm.Valider.Execute(null);
                // The name is given, so only amount, instalment and duration are reported. The
                // unreadable optional fields add no line.
                Assert.Equal(lang.CheckValuesErrorTitle + "\n- le montant emprunté n'est pas mentionné\n- la mensualité théorique n'est pas mentionnée\n"
                    + "- la durée du prêt n'est pas mentionnée\n", prog.MessageBox.Messages.Last());
                Assert.Empty(Xml.ReadAllPrets());

                // Annuler vide le formulaire ; la vue le reçoit sous le nom de chaque propriété
                List<string> noms = Notifications.Suivre(vm);
                vm.Cancel.Execute(null);
                Assert.Superset(new HashSet<string> { "NomPret", "MontantEmprunte", "MensualiteTh", "DureeMoisPret", "DateDeb", "SoldePaye", "NbMensPayees", "MsgConfirm" },
                    new HashSet<string>(noms));

                vm.NomPret = "Maison";
                // Worked value: 1000*100 + 20000 = 120000, which is the MontantEmprunt expected
                // below.
                vm.MontantEmprunte = "+1000*100+20000";
                vm.MensualiteTh = "1100";
                vm.DureeMoisPret = "120";
                vm.Valider.Execute(null);
                PretFinancier lu = Xml.ReadAllPrets().Single();
                // A new loan is saved as ongoing, shown by IsEnCours True.
                Assert.Equal("Maison 120000 1100 120 True", lu.NomPret + " " + lu.MontantEmprunt + " " + lu.MensualiteTh + " " + lu.DureeNbMois + " " + lu.IsEnCours);
                Assert.Equal(new[] { "Choisir un prêt...", "Maison" }, mvt.ListePretsAffichees);
                Assert.Equal("Le prêt a bien été créé!", vm.MsgConfirm);

                // À la connexion suivante, ALL_PRETS apporte le prêt relu dans le fichier
                PretFinancier envoye = mvt.ListePrets["Maison"];
                prog.Connecter();
                // NotSame proves that reconnection replaced the loan with a newly read object
                // rather than keeping the sent one.
                Assert.NotSame(envoye, mvt.ListePrets["Maison"]);
                Assert.Equal(new[] { "Choisir un prêt...", "Maison" }, mvt.ListePretsAffichees);
            }
        }
    }
}
