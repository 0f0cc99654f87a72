/*
 * Declares an XML file store. ExistsFile and CreateXmlFile address a file by a separate path and
 * fileName, and the two deletions match IFileHandlerService. The remaining members repeat
 * IDatabaseManager's reads and writes under the same names, with one differing signature.
 */
using System;
using System.Collections.Generic;
using ITallaVo.Model;

namespace ITallaVo.Services.Interfaces
{
    public interface IFileXmlHandlerService
    {
        void DeleteUserFileWithDate(String fileName, int year);
        void DeleteUserFile(String fileName);
        Boolean ExistsFile(string path, string fileName);
        /// <summary>
        /// CreateXmlFile takes a startElement string alongside the path and file name, which are
        /// passed as separate arguments here as in ExistsFile.
        /// </summary>
        void CreateXmlFile(string path, string fileName, string startElement);
        Version ReadVersionAppComtaGen();
        /// <summary>
        /// This read differs from IDatabaseManager.ReadVoituresSupprimes: it takes no userId, and
        /// its values are VoitureSupprimee rather than Voiture.
        /// </summary>
        Dictionary<String, VoitureSupprimee> ReadVoituresSupprimes();
        Dictionary<String, CompteBancaireSupprime> ReadComptesBancairesSupprimes();
        List<PlacementBancaire> ReadPlacementsBancaires();
        List<int> ReadYearsOfLeveesPoubelles();
        double ReadTaxeCommunaleLeveesPoubelles(int year);
        List<LeveePoubelle> ReadLeveesPoubelles(int year);
        Model.LeveePoubelle ReadParametresLeveePoubelle();
        /// <summary>
        /// The dictionary-returning reads are keyed by String; which field supplies the key is set
        /// by the implementation.
        /// </summary>
        Dictionary<String, CompteBancaire> ReadComptesBancaires();
        Dictionary<String, Voiture> ReadVoitures();
        List<String> ReadCategories();
        Dictionary<String, User> ReadUsers();
        List<OperationBancaire> ReadOperationsBancaires(DateTime dateDeb, DateTime dateFin);
        List<OperationBancaireAuto> ReadOperationsBancairesAuto(DateTime dateDeb, DateTime dateFin);
        Dictionary<String, TemplateOperationBancaire> ReadTemplatesOperationsBancaires();
        Dictionary<String, TemplateOperationBancaireAuto> ReadTemplatesOperationsBancairesAuto();
        Dictionary<String, OperationBancaireInterne> ReadTemplatesOperationsBancairesInternes();

        List<DepensePrevue> ReadDepensesPrevues();
        List<PretFinancier> ReadAllPrets();
        /// <summary>
        /// As in IDatabaseManager, the Vacances reads take a user string besides the two dates.
        /// </summary>
        List<OpeBancaireVacances> ReadOperationsBancairesVacances(DateTime dateDeb, DateTime dateFin, string user);
        List<OpeBancaireAutoVacances> ReadOperationsBancairesAutoVacances(DateTime dateDeb, DateTime dateFin, string user);

        void WriteFileVersionAppTallaVo(Version ver);
        void WriteInFileVoituresDeleted(VoitureSupprimee car);
        void WriteInFileCompteBancairesDeleted(CompteBancaireSupprime cpte);
        void WriteInFilePlacements(PlacementBancaire placement);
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
        /// <summary>
        /// WriteInFileAllUsers takes a whole List&lt;User&gt;, while WriteInFileUsers takes a
        /// single User, although both share the WriteInFile prefix.
        /// </summary>
        void WriteInFileAllUsers(List<User> listUsers);
        void WriteInFileUsers(User newUser);
        void WriteInFileDepensesPrevues(DepensePrevue depense);
        void WriteFileDepensesPrevues(List<DepensePrevue> listeDepensePrevue);
        void WriteFilePrets(List<PretFinancier> listePrets);
        void WriteInFilePrets(PretFinancier pret);
        void WriteInFileOpeBancaireVacances(OpeBancaireVacances opeBanc);
        void WriteInFileOpeBancaireAutoVacances(OpeBancaireAutoVacances opeBanc);
   
    }
}
