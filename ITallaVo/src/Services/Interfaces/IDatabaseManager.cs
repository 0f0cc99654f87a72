/*
 * Declares the data-access contract for the application's records, from Voiture, CompteBancaire
 * and their deleted forms through PlacementBancaire, LeveePoubelle, categories and users, to bank
 * operations, templates, DepensePrevue, PretFinancier and Vacances operations. Reads return lists
 * or String-keyed dictionaries. Writes come in two shapes: WriteFile members take a whole list,
 * and WriteInFile members mostly take one item. The member set closely tracks
 * IFileXmlHandlerService, which has no InitializeTallaVoDatabase and adds file deletion, existence
 * checks and creation.
 */
using System;
using System.Collections.Generic;
using ITallaVo.Model;

namespace ITallaVo.Services.Interfaces
{
    public interface IDatabaseManager
    {
        void InitializeTallaVoDatabase();
        Version ReadVersionAppComtaGen();
        /// <summary>
        /// Unlike the other reads, this one takes a userId and yields Voiture values; the
        /// IFileXmlHandlerService read of the same name takes no argument and yields
        /// VoitureSupprimee.
        /// </summary>
        Dictionary<String, Voiture> ReadVoituresSupprimes(String userId);
        Dictionary<String, CompteBancaireSupprime> ReadComptesBancairesSupprimes();
        List<PlacementBancaire> ReadPlacementsBancaires();
        /// <summary>
        /// Three of the four LeveePoubelle reads involve a year: this one returns years as ints,
        /// and the next two each take one; ReadParametresLeveePoubelle takes none.
        /// </summary>
        List<int> ReadYearsOfLeveesPoubelles();
        double ReadTaxeCommunaleLeveesPoubelles(int year);
        List<LeveePoubelle> ReadLeveesPoubelles(int year);
        LeveePoubelle ReadParametresLeveePoubelle();
        Dictionary<String, CompteBancaire> ReadComptesBancaires();
        Dictionary<String, Voiture> ReadVoitures();
        List<String> ReadCategories();
        Dictionary<String, User> ReadUsers();
        /// <summary>
        /// Both operation reads take a dateDeb/dateFin pair; whether the bounds are inclusive is
        /// left to the implementation.
        /// </summary>
        List<OperationBancaire> ReadOperationsBancaires(DateTime dateDeb, DateTime dateFin);
        List<OperationBancaireAuto> ReadOperationsBancairesAuto(DateTime dateDeb, DateTime dateFin);
        Dictionary<String, TemplateOperationBancaire> ReadTemplatesOperationsBancaires();
        Dictionary<String, TemplateOperationBancaireAuto> ReadTemplatesOperationsBancairesAuto();
        Dictionary<String, OperationBancaireInterne> ReadTemplatesOperationsBancairesInternes();

        /// <summary>
        /// Eléments dépenses prévues
        /// </summary>
        List<DepensePrevue> ReadDepensesPrevues();
        /// <summary>
        /// Eléments prets financiers
        /// </summary>
        List<PretFinancier> ReadAllPrets();
        
        /// <summary>
        /// Eléments Vacances
        /// </summary>
        List<OpeBancaireVacances> ReadOperationsBancairesVacances(DateTime dateDeb, DateTime dateFin,string user);
        /// <summary>
        /// The Vacances reads add a user string to the date range, which the non-Vacances operation
        /// reads above do not take.
        /// </summary>
        List<OpeBancaireAutoVacances> ReadOperationsBancairesAutoVacances(DateTime dateDeb, DateTime dateFin,string user);

        /// <summary>
        /// WriteFileVersionAppTallaVo takes the same System.Version type that
        /// ReadVersionAppComtaGen returns.
        /// </summary>
        void WriteFileVersionAppTallaVo(Version ver);
        void WriteInFileVoituresDeleted(VoitureSupprimee car);
        void WriteInFileCompteBancairesDeleted(CompteBancaireSupprime cpte);
        void WriteInFilePlacements(PlacementBancaire placement);
        /// <summary>
        /// The tax write takes the year explicitly, matching the int argument of
        /// ReadTaxeCommunaleLeveesPoubelles.
        /// </summary>
        void WriteTaxeCommunaleInFileLeveesPoubelles(double taxe, int year);
        void WriteInFileLeveesPoubelles(Model.LeveePoubelle levee);
        void WriteFileParametresLeveePoubelle(Model.LeveePoubelle levee);
        void WriteFileComptes(List<CompteBancaire> listeComptes);
        void WriteFileVoitures(List<Voiture> listeVoitures);
        void WriteFileCategories(List<String> listeCategories);
        void WriteInFileOpeBancaire(OperationBancaire opeBanc);
        void WriteInFileOpeBancaireAuto(OperationBancaireAuto opeBanc);
        void WriteInFileTemplateOpeBancaire(TemplateOperationBancaire opeBanc);
        void WriteInFileTemplateOpeBancaireAuto(TemplateOperationBancaireAuto opeBanc);
        void WriteInFileTemplateOpeInterne(OperationBancaireInterne opeBanc);
        void WriteInFileAllUsers(List<User> listUsers);
        void WriteInFileUsers(User newUser);

        /// <summary>
        /// Dépenses prévues
        /// </summary>
        void WriteInFileDepensesPrevues(DepensePrevue depense);
        /// <summary>
        /// This is the list-taking counterpart of WriteInFileDepensesPrevues; WriteFilePrets and
        /// WriteInFilePrets below follow the same pairing.
        /// </summary>
        void WriteFileDepensesPrevues(List<DepensePrevue> listeDepensePrevue);

        /// <summary>
        /// prets financiers
        /// </summary>
        void WriteFilePrets(List<PretFinancier> listePrets);
        void WriteInFilePrets(PretFinancier pret);
                
        /// <summary>
        /// Opérations bancaires VACANCES
        /// </summary>
        void WriteInFileOpeBancaireVacances(OpeBancaireVacances opeBanc);
        /// <summary>
        /// Neither Vacances write takes the user or date range that the matching reads require.
        /// </summary>
        void WriteInFileOpeBancaireAutoVacances(OpeBancaireAutoVacances opeBanc);
   
    }
}
