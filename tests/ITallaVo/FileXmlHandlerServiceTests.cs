/*
 * Round-trip tests for the XML file service. Each record kind is written, either directly or
 * through a manager, read back, and compared property by property with Pareil. xUnit builds a new
 * instance per test, so each test gets its own ProgrammeTest connected in the constructor and
 * disposed in Dispose. JOUR gives every record a fixed date, so the year-based files and date
 * filters behave the same on each run. Ope fills the fields shared by every operation kind and
 * returns the same object, so subclasses can be filled and cast back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using ITallaVo.Services.Interfaces;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using Xunit;

namespace TallaVo.Tests.Bibliotheque
{
    /// <summary>
    /// Chaque sorte d'enregistrement écrite puis relue par FileXmlHandlerService, par les appels du
    /// programme (directs ou par les managers).
    /// </summary>
    public class FileXmlHandlerServiceTests : IDisposable
    {
        /// <summary>
        /// A new program per test, so files written by one test are never seen by another.
        /// </summary>
        private readonly ProgrammeTest programme = new ProgrammeTest();
        private readonly IFileXmlHandlerService xml = ViewModelLocator.ServiceFileXMLHandler;
        /// <summary>
        /// Fixed reference time, 15 March 2023 at 10:30. Operation dates are derived from it.
        /// </summary>
        private static readonly DateTime JOUR = new DateTime(2023, 3, 15, 10, 30, 0);

        public FileXmlHandlerServiceTests()
        {
            // Connecting sets up the user whose folders the service reads and writes.
            this.programme.Connecter();
        }

        public void Dispose()
        {
            this.programme.Dispose();
        }

        /// <summary>
        /// Toutes les propriétés relues valent celles écrites.
        /// </summary>
        private static void Pareil(object attendu, object lu)
        {
            // Properties come from the expected object's runtime type, so the read object must be
            // that type or a subtype. Values are compared with object.Equals, which also matches
            // two nulls.
            foreach (PropertyInfo p in attendu.GetType().GetProperties())
            {
                // The failure text names the property and shows the expected and read values
                // separated by " / ".
                Assert.True(Equals(p.GetValue(attendu), p.GetValue(lu)), p.Name + " : " + p.GetValue(attendu) + " / " + p.GetValue(lu));
            }
        }

        private static OperationBancaire Ope(OperationBancaire ope, int annee, string pdf)
        {
            // The date moves by annee - 2023 years. For 2022 this gives 15 March 2022 at 10:30,
            // which lands the operation in that year's file.
            ope.Montant = 12.5; ope.DateOperation = JOUR.AddYears(annee - 2023); ope.IsCredite = true; ope.Categorie = "Courses";
            ope.Lieu = "Namur"; ope.Commentaire = "note"; ope.NomCompteBancaire = "Courant"; ope.SoldeCompteBancaire = 100.25; ope.PdfLinked = pdf;
            return ope;
        }

        [Fact]
        public void Comptes_PlaceholderEnTeteEtComptesSupprimes()
        {
            // Reading the accounts always starts with the placeholder, even when no account exists
            // yet.
            Dictionary<string, CompteBancaire> comptes = AccountsManager.ReadAllAccounts();
            Assert.Equal(new[] { AccountsManager.CHOOSE_ACCOUNT }, comptes.Keys);
            CompteBancaire compte = new CompteBancaire("Courant", 150.5) { NumeroCompte = "BE12", IsCredit = true };
            comptes.Add(compte.Name, compte);
            // The dictionary written still holds the placeholder, but the file read back holds
            // only "Courant". ReadAllAccounts adds the placeholder again in front.
            AccountsManager.WriteAllAccounts(comptes);

            Assert.Equal(new[] { "Courant" }, this.xml.ReadComptesBancaires().Keys);
            comptes = AccountsManager.ReadAllAccounts();
            Assert.Equal(new[] { AccountsManager.CHOOSE_ACCOUNT, "Courant" }, comptes.Keys);
            Pareil(compte, comptes["Courant"]);

            CompteBancaireSupprime supprime = new CompteBancaireSupprime("Ancien", "BE34") { SoldeActu = 3, IsPlacement = true, DateSuppression = JOUR };
            this.xml.WriteInFileCompteBancairesDeleted(supprime);
            // Deleted accounts are keyed by name.
            Pareil(supprime, this.xml.ReadComptesBancairesSupprimes()["Ancien"]);

            // Un même nom supprimé une seconde fois : la dernière suppression est relue
            CompteBancaireSupprime encore = new CompteBancaireSupprime("Ancien", "BE56") { DateSuppression = JOUR.AddDays(1) };
            this.xml.WriteInFileCompteBancairesDeleted(encore);
            Pareil(encore, this.xml.ReadComptesBancairesSupprimes()["Ancien"]);
        }

        [Fact]
        public void Voitures_PlaceholderEnTeteEtVoituresSupprimees()
        {
            Dictionary<string, Voiture> voitures = CarsManager.ReadAllCars();
            Assert.Equal(CarsManager.CHOOSE_CAR, voitures.Single().Value.Modele);
            Voiture voiture = new Voiture() { Modele = "Clio", PlaqueImmatriculation = "1-ABC-123", KmParcourus = 12000.5 };
            voitures.Add(voiture.Modele, voiture);
            CarsManager.WriteAllCars(voitures);

            Assert.Equal(new[] { "Clio" }, this.xml.ReadVoitures().Keys);
            Pareil(voiture, CarsManager.ReadAllCars()["Clio"]);

            VoitureSupprimee supprimee = new VoitureSupprimee("Golf", 80000, "2-DEF-456") { DateSuppression = JOUR };
            this.xml.WriteInFileVoituresDeleted(supprimee);
            Pareil(supprimee, this.xml.ReadVoituresSupprimes()["Golf"]);

            // Un même modèle supprimé une seconde fois : la dernière suppression est relue
            VoitureSupprimee encore = new VoitureSupprimee("Golf", 1500, "3-GHI-789") { DateSuppression = JOUR.AddDays(1) };
            this.xml.WriteInFileVoituresDeleted(encore);
            Pareil(encore, this.xml.ReadVoituresSupprimes()["Golf"]);
        }

        [Fact]
        public void OperationsBancaires_UnFichierParAnneeLuSurDeuxAnnees()
        {
            OperationBancaire ope2022 = Ope(new OperationBancaire(), 2022, null);
            OperationBancaire ope2023 = Ope(new OperationBancaire(), 2023, "facture.pdf");
            this.xml.WriteInFileOpeBancaire(ope2022);
            this.xml.WriteInFileOpeBancaire(ope2023);

            // One file per year, named "OpesBancaires_" plus the year.
            Assert.True(File.Exists(FilesManager.GetPathUserParametres() + "OpesBancaires_2022.xml"));
            // Neither operation falls between 1 December 2022 and 1 January 2023, yet both come
            // back, 2022 first. The bounds are expected to pick the 2022 and 2023 files by year.
            List<OperationBancaire> lues = this.xml.ReadOperationsBancaires(new DateTime(2022, 12, 1), new DateTime(2023, 1, 1));
            Pareil(ope2022, lues[0]);
            Pareil(ope2023, lues[1]);
            // With both bounds in 2023, only the 2023 operation is returned.
            Assert.Single(this.xml.ReadOperationsBancaires(JOUR, JOUR));
        }

        [Fact]
        public void OperationsVehicule_RelueAvecLeVehicule()
        {
            OperationBancaireAuto ope = (OperationBancaireAuto)Ope(new OperationBancaireAuto(), 2023, "ticket.pdf");
            ope.ModeleVoiture = "Clio"; ope.LitresAchetes = 40.5; ope.KmCompteur = 12345;
            this.xml.WriteInFileOpeBancaireAuto(ope);

            // The vehicle operation is read back with its model, litres and odometer reading.
            Pareil(ope, this.xml.ReadOperationsBancairesAuto(JOUR, JOUR).Single());
        }

        [Fact]
        public void OperationsVacances_DossierCommunFiltreParUtilisateur()
        {
            // The shared holidays folder is created first. Holiday operations of all users go
            // there.
            Directory.CreateDirectory(FilesManager.GetPathHolidays());
            OpeBancaireVacances jean = (OpeBancaireVacances)Ope(new OpeBancaireVacances(), 2023, null);
            jean.NameUser = "Jean";
            OpeBancaireVacances anne = (OpeBancaireVacances)Ope(new OpeBancaireVacances(), 2023, "pdf");
            anne.NameUser = "Anne";
            OpeBancaireAutoVacances auto = (OpeBancaireAutoVacances)Ope(new OpeBancaireAutoVacances(), 2023, "pdf");
            auto.ModeleVoiture = "Clio"; auto.LitresAchetes = 30; auto.KmCompteur = 500; auto.NameUser = "Anne";
            this.xml.WriteInFileOpeBancaireVacances(jean);
            this.xml.WriteInFileOpeBancaireVacances(anne);
            this.xml.WriteInFileOpeBancaireAutoVacances(auto);

            // One folder for all users: each read filters by NameUser, so Anne and Jean get only
            // their own record.
            Pareil(anne, this.xml.ReadOperationsBancairesVacances(JOUR, JOUR, "Anne").Single());
            Pareil(jean, this.xml.ReadOperationsBancairesVacances(JOUR, JOUR, "Jean").Single());
            Pareil(auto, this.xml.ReadOperationsBancairesAutoVacances(JOUR, JOUR, "Anne").Single());
            // Jean has no vehicle holiday operation, so the filter returns an empty list for him.
            Assert.Empty(this.xml.ReadOperationsBancairesAutoVacances(JOUR, JOUR, "Jean"));
        }

        [Fact]
        public void Templates_LesTroisSortes()
        {
            // An ordinary template is built from a filled operation plus template name and linked
            // names.
            TemplateOperationBancaire template = new TemplateOperationBancaire(Ope(new OperationBancaire(), 2023, null), "Loyer", "Vacances", "Maison");
            TemplateOperationBancaireAuto templateAuto = (TemplateOperationBancaireAuto)Ope(new TemplateOperationBancaireAuto(), 2023, null);
            templateAuto.ModeleVoiture = "Clio"; templateAuto.LitresAchetes = 1; templateAuto.KmCompteur = 2;
            templateAuto.NomTemplate = "Plein"; templateAuto.NomDepensePrevue = "Pneus"; templateAuto.NomPret = "Auto";
            OperationBancaireInterne interne = (OperationBancaireInterne)Ope(new OperationBancaireInterne(), 2023, null);
            interne.NomCompteCredite = "Epargne"; interne.NomTemplate = "Virement"; interne.NomDepensePrevue = "Noël";
            this.xml.WriteInFileTemplateOpeBancaire(template);
            this.xml.WriteInFileTemplateOpeBancaireAuto(templateAuto);
            this.xml.WriteInFileTemplateOpeInterne(interne);

            // Each of the three kinds lives in its own store keyed by template name.
            Pareil(template, this.xml.ReadTemplatesOperationsBancaires()["Loyer"]);
            Pareil(templateAuto, this.xml.ReadTemplatesOperationsBancairesAuto()["Plein"]);
            Pareil(interne, this.xml.ReadTemplatesOperationsBancairesInternes()["Virement"]);
        }

        [Fact]
        public void DepensesPrevues_ParNomAvecPlaceholderEtMisesAJour()
        {
            DepensePrevue pneus = new DepensePrevue("Pneus", JOUR, 400, 50, 1, "Courant") { LastSpending = JOUR };
            DepensePrevue noel = new DepensePrevue("Noël", JOUR, 300, 0, 1, "Courant") { LastSpending = JOUR };
            SpendingManager.WriteSpending(pneus);
            SpendingManager.WriteSpending(noel);

            Dictionary<string, DepensePrevue> depenses = SpendingManager.ReadAllSpendings();
            // The placeholder comes first, followed by the expenses in the order they were
            // written.
            Assert.Equal(new[] { SpendingManager.CHOOSE_SPENDING, "Pneus", "Noël" }, depenses.Keys);
            Pareil(pneus, depenses["Pneus"]);

            // An update carrying only the name and a current amount changes that amount and sets
            // the last spending date to today. The expected amount, 400, stays as written.
            SpendingManager.UpdateSpending(new DepensePrevue("Pneus") { CurrentAmount = 80 });
            DepensePrevue lue = SpendingManager.ReadAllSpendings()["Pneus"];
            Assert.Equal(80, lue.CurrentAmount);
            Assert.Equal(DateTime.Today, lue.LastSpending.Date);
            Assert.Equal(400, lue.ExpectedAmount);

            DepensePrevue noelModifie = new DepensePrevue("Noël", JOUR, 350, 20, 2, "Epargne") { LastSpending = JOUR };
            // UpdateSpendingDatas replaces every field of the expense with the given name, as
            // Pareil shows.
            SpendingManager.UpdateSpendingDatas(noelModifie);
            depenses = SpendingManager.ReadAllSpendings();
            Pareil(noelModifie, depenses["Noël"]);

            depenses.Remove("Pneus");
            // The dictionary still holds the placeholder, yet only "Noël" is found in the file.
            SpendingManager.WriteAllSpendings(depenses);
            Assert.Equal(new[] { "Noël" }, this.xml.ReadDepensesPrevues().Select(d => d.NomDepense));
        }

        [Fact]
        public void Prets_AjoutEtReecriture()
        {
            PretFinancier maison = new PretFinancier("Maison", 150000, 700.5, 240, true, 7005, 10, JOUR);
            PretFinancier auto = new PretFinancier("Auto", 10000, 200, 48, false, 9600, 48, JOUR);
            this.xml.WriteInFilePrets(maison);
            this.xml.WriteInFilePrets(auto);
            // WriteInFilePrets appends, so the second loan is at index 1.
            Pareil(auto, this.xml.ReadAllPrets()[1]);

            // WriteFilePrets rewrites the whole file from the list, leaving only "Maison".
            this.xml.WriteFilePrets(new List<PretFinancier> { maison });
            Pareil(maison, this.xml.ReadAllPrets().Single());
        }

        [Fact]
        public void Placements_Relus()
        {
            PlacementBancaire placement = new PlacementBancaire("Bon d'État", JOUR, JOUR.AddYears(5), 1000, 1050.5, "Epargne") { PdfLinked = "bon.pdf" };
            this.xml.WriteInFilePlacements(placement);

            Pareil(placement, this.xml.ReadPlacementsBancaires().Single());
        }

        [Fact]
        public void LeveesPoubelles_TaxeAnnuelleEtAnnees()
        {
            LeveePoubelle levee = new LeveePoubelle(12.5, JOUR) { CoutLevee = 3.2 };
            // A pick-up dated a year earlier creates a 2022 entry. The 2023 pick-up is written
            // twice around the tax.
            this.xml.WriteInFileLeveesPoubelles(new LeveePoubelle(8, JOUR.AddYears(-1)));
            this.xml.WriteInFileLeveesPoubelles(levee);
            this.xml.WriteTaxeCommunaleInFileLeveesPoubelles(45.5, 2023);
            this.xml.WriteInFileLeveesPoubelles(levee);

            // Years are returned in ascending order, one per year that has pick-ups.
            Assert.Equal(new[] { 2022, 2023 }, this.xml.ReadYearsOfLeveesPoubelles());
            Assert.Equal(45.5, this.xml.ReadTaxeCommunaleLeveesPoubelles(2023));
            List<LeveePoubelle> levees = this.xml.ReadLeveesPoubelles(2023);
            // Both 2023 writes are kept as separate entries. The tax written between them does not
            // count as a pick-up.
            Assert.Equal(2, levees.Count);
            Pareil(levee, levees[1]);
        }

        [Fact]
        public void VersionApplication_000SansFichier()
        {
            // Le démarrage a écrit la version ; sans ce fichier, la version lue est 0.0.0
            File.Delete(FilesManager.GetPathFichiers() + FilesManager.FILEPARAMAPP + FilesManager.XML_CODE);

            Assert.Equal(new Version(0, 0, 0), this.xml.ReadVersionAppComtaGen());
        }
    }
}
