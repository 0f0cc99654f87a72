/*
 * Drives the encoding screens, the calculators and the support form through their view models, the
 * way the UI would, by setting properties and executing commands on a test host. Results are
 * checked by reading back the XML files, the account and car managers, and the messages the host's
 * message box collected. Each test opens a ProgrammeTest and connects, so the screens receive the
 * user. Preparer seeds one account holding 500, one category and a car at 10000 km. Tests connect
 * again after fetching their view model so that it receives these seeds, and every amount asserted
 * below is worked out from them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Interfaces;
using TallaVo.Languages;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Encodages;
using TallaVo.ViewModel.Outils;
using TallaVo.ViewModel.Profil;
using Xunit;

namespace TallaVo.Tests.Ecrans
{
    /// <summary>
    /// Écrans d'encodage, calculateurs, PDF de la monnaie et refus du mail au support.
    /// </summary>
    public class EncodageOutilsTests
    {
        /// <summary>
        /// Une première connexion fait connaître l'utilisateur à l'hôte, pour écrire ses comptes,
        /// catégories et véhicule ; les écrans de gestion les diffusent à la connexion qui suit (les
        /// dépenses prévues passent par le récapitulatif).
        /// </summary>
        private static IFileXmlHandlerService Preparer(ProgrammeTest p)
        {
            p.Connecter();
            IFileXmlHandlerService xml = ViewModelLocator.ServiceFileXMLHandler;
            // The account starts at 500, the base from which every balance asserted in these tests
            // is derived.
            xml.WriteFileComptes(new List<CompteBancaire> { new CompteBancaire("Courant", 500) });
            xml.WriteFileCategories(new List<string> { "Courses" });
            // The car's 10000 km is the reading the fuel tests subtract from to get the distance
            // travelled.
            xml.WriteFileVoitures(new List<Voiture> { new Voiture { Modele = "Clio", KmParcourus = 10000 } });
            return xml;
        }

        /// <summary>
        /// Covers validation of an untouched form, evaluation of the amount as an expression, a
        /// debit that also saves a template, and replaying that template.
        /// </summary>
        [Fact]
        public void MvtBancaire_DebitEcritOperationSoldeEtTemplate_LeTemplateRefaitLOperation_FormulaireVideRefuse()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                IFileXmlHandlerService xml = Preparer(p);
                EncodageMvtBancaireViewModel vm = p.Locator.EncodageMvtBancaire;
                // Connecting after the view model is fetched lets it receive the seeded account
                // and category.
                p.Connecter();

                vm.Valider.Execute(null);
                // An untouched form fails on three fields at once, gathered into a single message
                // after the title, in the order account, amount, category, one per line.
                Assert.Equal(lang.CheckValuesErrorTitle + "\n- " + lang.TheAccount + "\n- " + lang.InvalidAmount + "\n- " + lang.TheCategory + "\n",
                    p.MessageBox.Messages.Single());
                // A failed validation writes no operation.
                Assert.Empty(xml.ReadOperationsBancaires(DateTime.Today, DateTime.Today));
                // Un "+" de tête marque un crédit et seul part de l'expression
                vm.Montant = "+10+5";
                // The expression 10+5 is evaluated, so the field shows "15" rather than the typed
                // text.
                Assert.Equal(new object[] { "15", true }, new object[] { vm.Montant, vm.IsCredite });
                // Reset so that the sign of the next amount decides the sense.
                vm.IsCredite = false;

                vm.IndexCompte = 1;
                vm.SelectedAccountKey = "Courant";
                // -20*2 evaluates to -40, a debit of 40, which takes the balance from 500 to 460.
                vm.Montant = "-20*2";
                vm.SelectedCategory = "Courses";
                vm.IsNewTemplateOperation = true;
                // This reply text answers the template name prompt, so the template is saved under
                // "Courses".
                p.MessageBox.ReponseTexte = "Courses";
                vm.Valider.Execute(null);
                // Le template remplit le formulaire sans sens : la question répond « débit »
                vm.IndexTemplateOperation = 1;
                vm.IndexCompte = 1;
                // The template fills in the amount 40 and the category, and the sense question
                // turns it into a second debit of 40, from 460 to 420.
                vm.Valider.Execute(null);

                // Both operations are dated today and are read back in the order written, each
                // carrying the balance after it: 500-40=460, then 460-40=420.
                Assert.Equal(new[] { "Courant False 40 460 Courses", "Courant False 40 420 Courses" },
                    xml.ReadOperationsBancaires(DateTime.Today, DateTime.Today)
                        .Select(o => o.NomCompteBancaire + " " + o.IsCredite + " " + o.Montant + " " + o.SoldeCompteBancaire + " " + o.Categorie));
                Assert.Equal(420, AccountsManager.ReadAllAccounts()["Courant"].SoldeActu);
                Assert.Equal(40, xml.ReadTemplatesOperationsBancaires()["Courses"].Montant);
                // Messages so far: index 0 is the validation error, 1 the template name prompt, 2
                // the debit or credit question.
                Assert.Equal(lang.TemplateName, p.MessageBox.Messages[1]);
                Assert.StartsWith(lang.ErrorTransactionNotDebitOrCredit, p.MessageBox.Messages[2]);
                Assert.Equal(lang.MsgConfirmTransactionMade + " Courant", vm.MsgConfirm);

                // Un texte qui n'est pas un nombre est effacé : la validation le refuse
                vm.Montant = "douze";
                vm.SelectedCategory = "Courses";
                vm.Valider.Execute(null);
                // Only the amount is reported this time, because the account is still selected and
                // the category was set again.
                Assert.Equal(lang.CheckValuesErrorTitle + "\n- " + lang.InvalidAmount + "\n", p.MessageBox.Messages.Last());
            }
        }

        /// <summary>
        /// Covers planned expenses on the bank screen: a credit spread over all of them, a credit
        /// to a single one, a template linked to one, and a debit of all of them.
        /// </summary>
        [Fact]
        public void MvtBancaire_DepensesPrevues_CreditRepartiSensDemandeTemplateEtDebitDeToutes()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                IFileXmlHandlerService xml = Preparer(p);
                // Both planned expenses start on the first of the current month, so they count as
                // due now.
                DateTime mois = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                // Mensuelles : 30 € et 50 € (60 € moins 10 € déjà épargnés) à payer ce mois-ci
                xml.WriteInFileDepensesPrevues(new DepensePrevue("Eau", mois, 30, 0, 12, "Courant"));
                xml.WriteInFileDepensesPrevues(new DepensePrevue("Gaz", mois, 60, 10, 12, "Courant"));
                OperationBancaire ancienne = new OperationBancaire { NomCompteBancaire = "Courant", Montant = 5, Categorie = "Courses", Lieu = "", Commentaire = "" };
                // The template points to the planned expense "Supprimée", which is not among the
                // planned expenses written above; the first check relies on this.
                xml.WriteInFileTemplateOpeBancaire(new TemplateOperationBancaire(ancienne, "Ancien", "Supprimée", "Choisir un prêt..."));
                EncodageMvtBancaireViewModel vm = p.Locator.EncodageMvtBancaire;
                p.Connecter();
                // Returns the saved amount of each planned expense in file order, Eau then Gaz.
                Func<string> epargnes = () => string.Join(" ", xml.ReadDepensesPrevues().Select(d => d.CurrentAmount));
                // Sets only the expense, amount and category before validating; the account and
                // sense are left as they stand.
                Action<string, string> valider = (depense, montant) =>
                {
                    vm.SelectedDepenseKey = depense;
                    vm.Montant = montant;
                    vm.SelectedCategory = "Courses";
                    vm.Valider.Execute(null);
                };

                // Un template dont la dépense prévue n'existe plus laisse le choix de la dépense
                vm.IndexTemplateOperation = 1;
                Assert.Equal(SpendingManager.CHOOSE_SPENDING, vm.SelectedDepenseKey);

                // Le total, rechargé à chaque changement, n'est listé et compté qu'une fois
                vm.IndexCompte = 1;
                vm.SelectedAccountKey = "Courant";
                vm.IsCredite = true;
                Assert.Equal(new[] { SpendingManager.CHOOSE_SPENDING, "Eau", "Gaz", SpendingManager.PAYMENT_ALL_SPENDINGS }, vm.ListeDepensesAffichees);
                vm.SelectedDepenseKey = SpendingManager.PAYMENT_ALL_SPENDINGS;
                // 80 is what remains to be paid: 30 for Eau plus 60-10 for Gaz.
                Assert.Equal("A payer: 80 €", vm.SoldeSelectedDepense);

                // Un crédit trop court ne répartit que ce qui est crédité, dans l'ordre : 30 € couvrent l'Eau
                valider(SpendingManager.PAYMENT_ALL_SPENDINGS, "30");
                // The 30 are used up by Eau's 30, so Gaz keeps its earlier 10.
                Assert.Equal("30 10", epargnes());
                // puis 20 € s'ajoutent à ce que le Gaz avait déjà
                vm.IsCredite = true;
                valider(SpendingManager.PAYMENT_ALL_SPENDINGS, "20");
                // Eau is already full, so all 20 go to Gaz: 10+20=30.
                Assert.Equal("30 30", epargnes());

                // Sans sens choisi, la réponse « crédit » garde la dépense prévue choisie
                p.MessageBox.Reponse = CustomDialogResults.No;
                valider("Gaz", "5");
                // The 5 go to Gaz: 30+5=35.
                Assert.Equal("30 35", epargnes());
                // Restores the default reply for the questions that follow.
                p.MessageBox.Reponse = CustomDialogResults.Yes;

                // Le nouveau template garde la dépense prévue de l'opération
                vm.IsNewTemplateOperation = true;
                p.MessageBox.ReponseTexte = "Facture gaz";
                // -60 debits Gaz by its full planned amount: 35-60 leaves -25.
                valider("Gaz", "-60");
                Assert.Equal("30 -25", epargnes());
                Assert.Equal("Gaz", xml.ReadTemplatesOperationsBancaires()["Facture gaz"].NomDepensePrevue);

                // Le débit de toutes les dépenses attend la somme des montants prévus
                vm.SelectedDepenseKey = SpendingManager.PAYMENT_ALL_SPENDINGS;
                // For a debit, the expected total is the sum of the full planned amounts,
                // 30+60=90, not the 80 still to pay that a credit shows.
                Assert.Equal("A épargner: 90 €", vm.SoldeSelectedDepense);
                valider(SpendingManager.PAYMENT_ALL_SPENDINGS, "-90");
                // Each planned expense loses its full planned amount: 30-30=0 for Eau and
                // -25-60=-85 for Gaz.
                Assert.Equal("0 -85", epargnes());
            }
        }

        /// <summary>
        /// Covers the car screen: an untouched form, a fuel purchase that updates the balance and
        /// the mileage, and a template created from the form.
        /// </summary>
        [Fact]
        public void OperationAuto_PleinEcritOperationSoldeEtKm_CreateTemplate_FormulaireVideRefuse()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                IFileXmlHandlerService xml = Preparer(p);
                OperationAutoViewModel vm = p.Locator.OperationAutoVM;
                p.Connecter();

                vm.Valider.Execute(null);
                // An untouched form lists five failures: the type, the account, the vehicle, the
                // amount and the kilometres.
                Assert.Equal(lang.CheckValuesErrorTitle + "\n- " + lang.OtherType + "\n- " + lang.TheAccount + "\n- " + lang.TheVehicle + "\n- " + lang.InvalidAmount + "\n- " + lang.NoKmTraveled + "\n",
                    p.MessageBox.Messages.Single());
                // The amount is evaluated here as on the bank screen: "+10+5" becomes "15" and is
                // marked as a credit.
                vm.Montant = "+10+5";
                Assert.Equal(new object[] { "15", true }, new object[] { vm.Montant, vm.IsCredite });
                vm.IsCredite = false;

                vm.IndexVoiture = 1;
                vm.SelectedCarKey = "Clio";
                vm.IndexCompte = 1;
                vm.SelectedAccountKey = "Courant";
                // Choosing fuel makes the litres and the odometer reading count toward the
                // consumption.
                vm.IsCarburant = true;
                vm.IsAutre = false;
                vm.Montant = "-60";
                vm.LitresAchetes = "40";
                vm.KMParcourus = "10500";
                // Consumption is litres over distance: 40 l over 10500-10000=500 km gives 8 l/100
                // km.
                string conso = lang.Consumption + " 8 l/100 km";
                Assert.Equal(conso, vm.MsgConso);
                p.MessageBox.ReponseTexte = "Plein";
                // The template is created before validation, from the values the form holds at
                // that moment, under the name "Plein".
                vm.CreateTemplate.Execute(null);
                vm.Valider.Execute(null);

                OperationBancaireAuto ope = xml.ReadOperationsBancairesAuto(DateTime.Today, DateTime.Today).Single();
                // A debit of 60 leaves 500-60=440, and the consumption message becomes the
                // operation's comment.
                Assert.Equal("Carburant Clio 60 40 10500 440 " + conso,
                    string.Join(" ", ope.Categorie, ope.ModeleVoiture, ope.Montant, ope.LitresAchetes, ope.KmCompteur, ope.SoldeCompteBancaire, ope.Commentaire));
                Assert.Equal(440, AccountsManager.ReadAllAccounts()["Courant"].SoldeActu);
                // The car's mileage becomes the odometer reading that was entered.
                Assert.Equal(10500, CarsManager.ReadAllCars()["Clio"].KmParcourus);
                TemplateOperationBancaireAuto template = xml.ReadTemplatesOperationsBancairesAuto()["Plein"];
                Assert.Equal("Carburant Clio Courant 60 40", string.Join(" ", template.Categorie, template.ModeleVoiture, template.NomCompteBancaire, template.Montant, template.LitresAchetes));
                // The kilometres field keeps its value after validation.
                Assert.Equal("10500", vm.KMParcourus);
            }
        }

        /// <summary>
        /// Covers the car screen's rejections: a missing vehicle, text where numbers are expected,
        /// empty kilometres, and a minus sign that overrides an earlier credit.
        /// </summary>
        [Fact]
        public void OperationAuto_MontantNegatifApresCreditDebite_TextesInvalidesEtKmVideRefuses_CarburantSansVehiculeRefuse()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                IFileXmlHandlerService xml = Preparer(p);
                OperationAutoViewModel vm = p.Locator.OperationAutoVM;
                p.Connecter();
                string titre = lang.CheckValuesErrorTitle + "\n- ";

                // Un plein débité sans véhicule choisi
                vm.IsCarburant = true;
                vm.IsAutre = false;
                vm.IsDebite = true;
                vm.KMParcourus = "10500";
                vm.Valider.Execute(null);
                // Only the vehicle error is checked here; the same message may list other missing
                // fields too.
                Assert.Contains("- " + lang.TheVehicle + "\n", p.MessageBox.Messages.Last());

                vm.IndexVoiture = 1;
                vm.SelectedCarKey = "Clio";
                vm.IndexCompte = 1;
                vm.SelectedAccountKey = "Courant";
                vm.IsCarburant = false;
                vm.IsAutre = true;
                vm.SelectedEntretien = "Achat véhicule";
                // Un texte qui n'est pas un nombre est vidé : le formulaire le refuse
                vm.Montant = "dix";
                vm.Valider.Execute(null);
                // Only the amount is reported, because the type, account, vehicle and kilometres
                // are all set by now.
                Assert.Equal(titre + lang.InvalidAmount + "\n", p.MessageBox.Messages.Last());
                vm.Montant = "30";
                vm.KMParcourus = string.Empty;
                vm.Valider.Execute(null);
                Assert.Equal(titre + lang.NoKmTraveled + "\n", p.MessageBox.Messages.Last());
                vm.KMParcourus = "dix";
                vm.Valider.Execute(null);
                // Both empty kilometres and text that is not a number give the same kilometres
                // error.
                Assert.Equal(titre + lang.NoKmTraveled + "\n", p.MessageBox.Messages.Last());

                // Un plein débité, km toujours vide
                vm.IsCarburant = true;
                vm.IsAutre = false;
                vm.LitresAchetes = "dix";
                // Un montant négatif tapé après un crédit en fait un débit
                vm.Montant = "+10";
                vm.Montant = "-60";
                vm.Valider.Execute(null);
                // The kilometres still hold "dix" from before, so the error about zero litres
                // comes with the kilometres error.
                Assert.Equal(titre + lang.PurchasedLitersEqualsZero + "\n- " + lang.NoKmTraveled + "\n", p.MessageBox.Messages.Last());
                vm.KMParcourus = "10500";
                vm.LitresAchetes = "40";
                vm.Valider.Execute(null);

                OperationBancaireAuto ope = xml.ReadOperationsBancairesAuto(DateTime.Today, DateTime.Today).Single();
                // A debit of 60 from 500 leaves 440, which shows that the minus sign overrode the
                // earlier credit.
                Assert.Equal("False 60 440", string.Join(" ", ope.IsCredite, ope.Montant, ope.SoldeCompteBancaire));
            }
        }

        /// <summary>
        /// Covers planned expenses on the car screen: paying all of them with less than is due, a
        /// credit to one, a debit that must match its planned amount, and a debit of all of them.
        /// </summary>
        [Fact]
        public void OperationAuto_DepensesPrevues_PayerToutAvecMoinsQueDu_CreditEtDebitDUneDepenseEtDeToutes()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                IFileXmlHandlerService xml = Preparer(p);
                // Deux dépenses mensuelles dues ce mois-ci, 50 et 30 à épargner
                DateTime mois = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                xml.WriteInFileDepensesPrevues(new DepensePrevue("Loyer", mois, 50, 0, 12, "Courant"));
                xml.WriteInFileDepensesPrevues(new DepensePrevue("Gaz", mois, 30, 0, 12, "Courant"));
                OperationAutoViewModel vm = p.Locator.OperationAutoVM;
                p.Connecter();
                vm.IndexVoiture = 1;
                vm.SelectedCarKey = "Clio";
                vm.IndexCompte = 1;
                vm.SelectedAccountKey = "Courant";

                // La liste rechargée n'a qu'une fois l'entrée « payer tout », de 80 sur un crédit
                vm.IsCredite = true;
                Assert.Equal(new[] { SpendingManager.CHOOSE_SPENDING, "Loyer", "Gaz", SpendingManager.PAYMENT_ALL_SPENDINGS }, vm.ListeDepensesAffichees);
                // The monthly amount of the pay-all entry is the sum 50+30.
                Assert.Equal("80 €", vm.ListeDepenses[SpendingManager.PAYMENT_ALL_SPENDINGS].SpendingMonthly);

                // 50 reçus sur 80 dus : le loyer reçoit ses 50, le gaz rien
                vm.SelectedEntretien = "Parking";
                vm.SelectedDepenseKey = SpendingManager.PAYMENT_ALL_SPENDINGS;
                vm.Montant = "50";
                vm.Valider.Execute(null);
                // The credit is spread in list order: Loyer takes all 50, leaving nothing for Gaz,
                // and the balance becomes 550.
                Assert.Equal(new[] { 50d, 0d }, xml.ReadDepensesPrevues().Select(d => d.CurrentAmount));

                // Un crédit sur une dépense l'augmente
                vm.SelectedEntretien = "Parking";
                vm.IsCredite = true;
                vm.SelectedDepenseKey = "Gaz";
                vm.Montant = "20";
                vm.Valider.Execute(null);
                // The 20 go to Gaz alone, and the balance becomes 570.
                Assert.Equal(new[] { 50d, 20d }, xml.ReadDepensesPrevues().Select(d => d.CurrentAmount));

                // Sans sens choisi, la question répond « débit » et la dépense choisie reste : le
                // montant payé est comparé au montant prévu puis retiré de l'épargne
                vm.SelectedEntretien = "Parking";
                vm.SelectedDepenseKey = "Loyer";
                vm.Montant = "40";
                vm.Valider.Execute(null);
                // 40 does not match Loyer's planned 50, so the operation is refused and Loyer
                // keeps its 50.
                Assert.StartsWith("Le montant de l'opération débitée ne correspond pas", p.MessageBox.Messages.Last());
                vm.Montant = "50";
                vm.Valider.Execute(null);
                Assert.Equal(new[] { 0d, 20d }, xml.ReadDepensesPrevues().Select(d => d.CurrentAmount));
                // 500+50+20-50 = 520; the refused debit of 40 changed nothing.
                Assert.Equal(520, AccountsManager.ReadAllAccounts()["Courant"].SoldeActu);

                // Le débit de toutes les dépenses attend la somme des montants prévus
                vm.SelectedEntretien = "Parking";
                vm.IsDebite = true;
                vm.SelectedDepenseKey = SpendingManager.PAYMENT_ALL_SPENDINGS;
                // A debit of all expenses expects the full planned amounts, 50+30=80.
                Assert.Equal("A épargner: 80 €", vm.SoldeSelectedDepense);
                vm.Montant = "80";
                vm.Valider.Execute(null);
                // Each loses its planned amount: 0-50=-50 for Loyer and 20-30=-10 for Gaz.
                Assert.Equal(new[] { -50d, -10d }, xml.ReadDepensesPrevues().Select(d => d.CurrentAmount));
            }
        }

        /// <summary>
        /// Covers choosing a template by its displayed position after one is deleted and another
        /// added, and a template created at validation that keeps the chosen loan.
        /// </summary>
        [Fact]
        public void OperationAuto_TemplateChoisiApresSuppressionEtAjout_EstCeluiAffiche_TemplateALaValidationGardeLePret()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                IFileXmlHandlerService xml = Preparer(p);
                xml.WriteInFileTemplateOpeBancaireAuto(new TemplateOperationBancaireAuto { NomTemplate = "Parking", Montant = 5, NomCompteBancaire = "Courant", ModeleVoiture = "Clio" });
                xml.WriteInFileTemplateOpeBancaireAuto(new TemplateOperationBancaireAuto { NomTemplate = "Péage", Montant = 8, NomCompteBancaire = "Courant", ModeleVoiture = "Clio" });
                // Writes a loan named "Voiture" for the form to select later.
                xml.WriteFilePrets(new List<PretFinancier> { new PretFinancier("Voiture", 10000, 200, 60, true, 2000, 10, DateTime.Today) });
                GestionTemplateBancaireViewModel gestion = p.Locator.TemplateBancaireManagerVM;
                OperationAutoViewModel vm = p.Locator.OperationAutoVM;
                p.Connecter();

                // Le template ajouté après une suppression est choisi sous le nom affiché
                gestion.IndexTemplateOperationAuto = 1;
                gestion.DeleteTemplOpeBancAuto.Execute(null);
                vm.Montant = "12";
                p.MessageBox.ReponseTexte = "Lavage";
                vm.CreateTemplate.Execute(null);
                // Lavage is added at the end of the list, after Péage.
                Assert.Equal(new[] { "Choisir un template...", "Péage", "Lavage" }, vm.TemplatesOperations);

                vm.IndexTemplateOperation = 2;
                // Index 2 picks Lavage as it is displayed, and its amount 12 fills the form.
                Assert.Equal("12", vm.Montant);

                // Le template demandé à la validation garde le prêt choisi
                vm.IndexVoiture = 1;
                vm.SelectedCarKey = "Clio";
                vm.IndexCompte = 1;
                vm.SelectedAccountKey = "Courant";
                vm.SelectedEntretien = "Parking";
                vm.Montant = "-5";
                vm.SelectedPretKey = "Voiture";
                vm.IsNewTemplateOperation = true;
                p.MessageBox.ReponseTexte = "Mensualité";
                vm.Valider.Execute(null);
                // The template created at validation carries the loan selected on the form.
                Assert.Equal("Voiture", xml.ReadTemplatesOperationsBancairesAuto()["Mensualité"].NomPret);
            }
        }

        /// <summary>
        /// Covers adding, costing and deleting weighings, with the year's file rewritten after each
        /// change.
        /// </summary>
        [Fact]
        public void Levees_AjoutsCalculentPoidsEtCout_PoidsVideRefuse()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                p.Connecter();
                // 100 kg et 1 passage compris, 2 € le kg et 3 € le passage en plus, taxe de 50 €
                ViewModelLocator.ServiceFileXMLHandler.WriteFileParametresLeveePoubelle(new LeveePoubelle(1, 100, 2, 3) { TaxeCommunale = 50 });
                // L'écran des paramètres reçoit la connexion avant les levées et les leur envoie
                EncodageLeveesViewModel vm = p.Locator.EncodageLeveeVM;
                // Collects the name of each property the view model notifies.
                List<string> noms = Notifications.Suivre(vm);
                p.Connecter();

                vm.Ajouter.Execute(null);
                // Adding with no weight gives the empty-bin error and writes nothing for the year.
                Assert.Equal(lang.ErrorEmptyTrash, p.MessageBox.Messages.Single());
                Assert.Empty(ViewModelLocator.ServiceFileXMLHandler.ReadLeveesPoubelles(DateTime.Now.Year));

                // The weighings are added out of date order: 40 kg on 20 January, then 80 kg on 10
                // January.
                vm.DatePesee = new DateTime(DateTime.Now.Year, 1, 20);
                vm.Pesee = "40";
                vm.Ajouter.Execute(null);
                vm.DatePesee = new DateTime(DateTime.Now.Year, 1, 10);
                vm.Pesee = "80";
                vm.Ajouter.Execute(null);

                // The list is sorted by date with running totals. 80 kg falls within the 100 kg
                // and the one included passage, so it costs 0. Adding 40 kg reaches 120 kg, and
                // the 20 kg over at 2 € each plus a second passage at 3 € give 43.
                Assert.Equal(new[] { "80 80 0", "40 120 43" }, vm.ListePesees.Select(l => l.NbKg + " " + l.KgTotal + " " + l.CoutLevee));
                // The 43 in extra costs plus the 50 € municipal tax make 93.
                Assert.Equal(lang.SupplAndMunicipalTax + " 43 + 50 = 93 €", vm.CoutGlobal);
                // Le fichier de l'année est réécrit, sans doublons des levées déjà enregistrées
                Assert.Equal(new[] { "80 0", "40 43" }, ViewModelLocator.ServiceFileXMLHandler.ReadLeveesPoubelles(DateTime.Now.Year).Select(l => l.NbKg + " " + l.CoutLevee));

                // Sans la première pesée, la seconde ne coûte plus rien, dans le fichier aussi
                vm.IndexToDelete = 0;
                // Index 0 is the 80 kg weighing, the first by date.
                vm.Delete.Execute(null);
                // Left alone, 40 kg in one passage is within the allowance, so it costs 0.
                Assert.Equal(new[] { "40 40 0" }, vm.ListePesees.Select(l => l.NbKg + " " + l.KgTotal + " " + l.CoutLevee));
                Assert.Equal(new[] { "40 0" }, ViewModelLocator.ServiceFileXMLHandler.ReadLeveesPoubelles(DateTime.Now.Year).Select(l => l.NbKg + " " + l.CoutLevee));

                // Une pesée décimale tapée avec un point garde sa valeur
                vm.DatePesee = new DateTime(DateTime.Now.Year, 2, 1);
                vm.Pesee = "12.5";
                vm.Ajouter.Execute(null);
                // The dot is read as the decimal separator.
                Assert.Equal(12.5, vm.ListePesees.Last().NbKg);
                Assert.All(new[] { "ListePesees", "CoutGlobal", "Pesee" }, n => Assert.Contains(n, noms));

                // Un poids refusé vide le champ et l'annonce
                noms.Clear();
                vm.Pesee = "abc";
                Assert.Equal(new[] { string.Empty, "Pesee" }, new[] { vm.Pesee, noms.Single() });
            }
        }

        /// <summary>
        /// Covers the coin and note calculator's total and its rejection of a negative count.
        /// </summary>
        [Fact]
        public void Monnaie_TotalDesComptes_ValeurNegativeRemiseAZero()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                CalculateurMonnaieViewModel vm = p.Locator.CalculateurMonnaieVM;
                List<string> noms = Notifications.Suivre(vm);
                vm.Billet20 = 2;
                vm.Piece050 = 3;
                // 2×20 + 3×0.50 = 41.5; adding " €" to a double formats it with the current
                // culture, the same way the view model is expected to.
                Assert.Equal(41.5 + " €", vm.MsgSolde);

                vm.Billet500 = -1;
                Assert.Equal("Valeur incorrecte!", p.MessageBox.Messages.Single());
                // The negative count is refused with a message and reset to 0, so the total is
                // unchanged.
                Assert.Equal(0, vm.Billet500);
                Assert.Equal(41.5 + " €", vm.MsgSolde);
                // Les nombres, le refusé remis à zéro compris, et le total sont annoncés
                Assert.All(new[] { "Billet20", "Piece050", "Billet500", "MsgSolde" }, n => Assert.Contains(n, noms));
            }
        }

        /// <summary>
        /// Covers writing the cash count to a PDF: nothing is written without a file name, and a
        /// name with special characters is made fit for use as a file name.
        /// </summary>
        [Fact]
        public void MonnaieCreatePDF_EcritLePdfDansLeDossierDeSortie_SansNomRienNEstEcrit()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                CalculateurMonnaieViewModel vm = p.Locator.CalculateurMonnaieVM;
                p.Connecter();
                vm.Billet10 = 1;

                vm.CreatePDF();
                // With no reply text, the name prompt is followed by the missing-name error.
                Assert.Equal(new[] { lang.AskFileName + " ", lang.ErrorNoFileName }, p.MessageBox.Messages);
                // The output folder stays empty after the refusal.
                Assert.Empty(Directory.GetFiles(p.Utilisateur.FolderOutput));

                p.MessageBox.ReponseTexte = "Monnaie_1/2 10:30";
                vm.CreatePDF();
                Assert.Equal(lang.PdfFileAvailableThere + "\n" + p.Utilisateur.FolderOutput, p.MessageBox.Messages.Last());
                string pdf = Directory.GetFiles(p.Utilisateur.FolderOutput).Single();
                // The slash becomes a dash, the colon an underscore, and ".pdf" is added.
                Assert.Equal("Monnaie_1-2 10_30.pdf", Path.GetFileName(pdf));
                // The file starts with the PDF header.
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            }
        }

        /// <summary>
        /// Covers the net salary calculator for a single private-sector employee and a married
        /// public-sector one, and its refusal to run before the options are ticked.
        /// </summary>
        [Fact]
        public void SalaireNet_PriveIsoleEtPublicMarie_SansParametresRefuse()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                CalculateurSalaireNetViewModel vm = p.Locator.CalculateurSalaireVM;
                vm.SalaireBrut = "3000";
                vm.CalculSalaireNet.Execute(null);
                // A gross salary alone is not enough; a sector and a status must also be ticked,
                // and the net stays empty.
                Assert.Equal("Veuillez remplir un salaire > 0,00 € et cocher les paramètres qui vous correspondent.", p.MessageBox.Messages.Single());
                Assert.Equal(string.Empty, vm.SalaireNet);

                vm.IsPrive = true;
                vm.IsIsole = true;
                vm.CalculSalaireNet.Execute(null);
                // Social contributions are 13.07% of 3000, which is 392.1, and the taxable income
                // is 3000-392.1 = 2607.9.
                Assert.Equal(new[] { 392.1, 2607.9, 650.52, 27.51, 1929.88 }.Select(m => m + " €"),
                    new[] { vm.CotisationSociales, vm.RevenuBrutImposable, vm.PrecomptePro, vm.CotisationSpeSecuSociales, vm.SalaireNet });

                // Marié au public : la cotisation spéciale de la tranche basse a son minimum de 9,30
                vm.IsPrive = false;
                vm.IsPublique = true;
                vm.IsIsole = false;
                vm.IsMarie = true;
                vm.SalaireBrut = "2000";
                vm.CalculSalaireNet.Execute(null);
                // Contributions are 11.05% of 2000, which is 221, and the net is 1779-483.87-9.3 =
                // 1285.83.
                Assert.Equal(new[] { 221, 1779, 483.87, 9.3, 1285.83 }.Select(m => m + " €"),
                    new[] { vm.CotisationSociales, vm.RevenuBrutImposable, vm.PrecomptePro, vm.CotisationSpeSecuSociales, vm.SalaireNet });

                // Un petit salaire : le précompte ne dépasse pas le brut imposable, le net n'est pas négatif
                vm.SalaireBrut = "300";
                vm.CalculSalaireNet.Execute(null);
                // From 300, the contributions of 33.15 (the same 11.05%) leave 266.85 taxable; the
                // withholding stops at that amount, so the net is 0.
                Assert.Equal(new[] { 266.85, 266.85, 0 }.Select(m => m + " €"), new[] { vm.RevenuBrutImposable, vm.PrecomptePro, vm.SalaireNet });
            }
        }

        /// <summary>
        /// Covers the support form's refusal to send a mail with no content, and cancelling, which
        /// empties the form.
        /// </summary>
        [Fact]
        public void Support_MailSansContenuRefuse_AnnulerVideLeFormulaire()
        {
            using (ProgrammeTest p = new ProgrammeTest())
            {
                var vm = p.Locator.ContactSupportVM;
                p.Connecter();
                vm.FromMail = "jean@exemple.be";
                vm.SubjectMail = "Question";

                vm.SendToSupport.Execute(null);
                Assert.Equal("Veuillez ajouter un contenu au mail!", p.MessageBox.Messages.Single());
                // The refused send leaves the subject in place.
                Assert.Equal("Question", vm.SubjectMail);

                vm.Cancel.Execute(null);
                Assert.Equal("Le mail a bien été annulé!", vm.MsgConfirm);
                // Cancel clears all three fields to empty strings.
                Assert.Equal(new[] { "", "", "" }, new[] { vm.FromMail, vm.SubjectMail, vm.ContentMail });
            }
        }
    }
}
