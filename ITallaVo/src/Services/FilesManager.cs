using System;
using System.IO;
using ITallaVo.Model;
using ITallaVo.Services.Interfaces;

namespace ITallaVo.Services
{
    /// <summary>
    /// Noms des fichiers de données et chemins des dossiers. Chaque chemin se termine par le
    /// séparateur, pour y ajouter directement un nom de fichier : par défaut C:\TallaVo_Datas\,
    /// C:\TallaVo_Datas\&lt;dossier de l'utilisateur&gt;\ et son sous-dossier Paramètres\.
    /// </summary>
    public class FilesManager
    {
        #region constantes

        /// <summary>
        /// Dossier où se trouve MAIN_FOLDER_CONFIG.
        /// </summary>
        public static string RACINE = @"C:\";
        public static string MAIN_FOLDER_CONFIG = "TallaVo_Datas";
        // Dossier des opérations faites pendant les vacances, commun à tous les utilisateurs
        public static string FOLDER_HOLIDAYS = "Vacances";
        // Sous-dossier que IFileHandlerBasiqueService.CreationDossier crée dans le dossier de l'utilisateur
        private static string FOLDER_PARAMETRES = "Paramètres";

        public static string XML_CODE = ".xml";
        public static char CARACTERESEPARATEUR = '[';

        public static string FILEERREURS = "Erreurs";
        public static string FILEPARAMAPP = "ParamApp";
        public static string FILEUSERS = "Users";
        public static string FILECATEGORIES = "Categories";
        public static string FILECPTESBANCAIRES = "ComptesBancaires";
        public static string FILECPTESBANCAIRESDELETED = "ComptesBancairesSupprimes";
        public static string FILEVOITURES = "Voitures";
        public static string FILEVOITURESDELETED = "VoituresSupprimees";
        public static string FILEPLACEMENTS = "Placements";
        // ReadYearsOfLeveesPoubelles compte sur 15 caractères plus le séparateur de CreateNameFileWithDate
        public static string FILELEVEEPOUBELLE = "LeveesPoubelles";
        public static string FILEPARAMLEVEEPOUBELLE = "ParametresLevee";
        public static string FILEOPESBANCAIRES = "OpesBancaires";
        public static string FILEOPESAUTO = "OpesAuto";
        public static string FILEOPESBANCAIRESVACANCES = "OpesBancairesVacances";
        public static string FILEOPESAUTOVACANCES = "OpesAutoVacances";
        public static string FILETEMPLATEOPESBANCAIRES = "TemplatesOpesBancaires";
        public static string FILETEMPLATEOPESAUTO = "TemplatesOpesAuto";
        public static string FILETEMPLATEOPESINTERNES = "TemplatesOpesInternes";
        public static string FILEDEPENSESPREVUES = "DepensesPrevues";
        public static string FILEPRETSBANCAIRES = "PretsBancaires";

        #endregion

        #region methodes

        /// <summary>
        /// Nom du fichier d'une année, par exemple "OpesBancaires_2023".
        /// </summary>
        public static string CreateNameFileWithDate(string fileName, int year)
        {
            return fileName + "_" + year;
        }

        public static string GetPathFichiers()
        {
            return Path.Combine(RACINE, MAIN_FOLDER_CONFIG) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Dossier de l'utilisateur connecté (IHostProvider.CurrentUser).
        /// </summary>
        public static string GetPathUser()
        {
            return GetPathFichiers() + ServiceProvider.GetService<IHostProvider>().CurrentUser().NameFolder + Path.DirectorySeparatorChar;
        }

        public static string GetPathUserParametres()
        {
            return GetPathUser() + FOLDER_PARAMETRES + Path.DirectorySeparatorChar;
        }

        public static string GetPathHolidays()
        {
            return GetPathFichiers() + FOLDER_HOLIDAYS + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Dossier de l'exécutable.
        /// </summary>
        public static string GetExePath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        #endregion
    }
}
