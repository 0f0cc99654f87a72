using System;
using System.IO;

namespace ITallaVo.Model.Managers
{
    /// <summary>
    /// Entrées placées en tête des listes d'utilisateurs ("créer un utilisateur", "aucun
    /// utilisateur") et valeurs par défaut d'un nouveau profil. Elles ne sont jamais enregistrées.
    /// </summary>
    public static class UserManager
    {
        #region constantes

        public static string CREATE_USER = "Créer un utilisateur...";
        public static string NO_USER = "Aucun utilisateur";

        // Couleurs ARGB "#AARRGGBB" (le bandeau lit les caractères 3 à 8), image de profil et dossier des PDF
        private static string COULEUR_DEFAUT = "#FFFFFFFF";
        private static string COULEUR_TEXTE_DEFAUT = "#FF000000";
        // Même image que celle que LoadHandlerService rend quand aucune n'est choisie
        private static string IMG_PROFIL_DEFAUT = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "profil.png");
        private static string FOLDER_OUTPUT_DEFAUT = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar;

        #endregion

        #region accesseurs

        public static User CreateUser { get; set; } = new User(CREATE_USER, string.Empty)
        {
            CodeCouleur = COULEUR_DEFAUT,
            CodeForeground = COULEUR_TEXTE_DEFAUT,
            ImgUri = IMG_PROFIL_DEFAUT,
            FolderOutput = FOLDER_OUTPUT_DEFAUT
        };

        public static User NoUser { get; set; } = new User(NO_USER, string.Empty)
        {
            CodeCouleur = COULEUR_DEFAUT,
            CodeForeground = COULEUR_TEXTE_DEFAUT,
            ImgUri = IMG_PROFIL_DEFAUT,
            FolderOutput = FOLDER_OUTPUT_DEFAUT
        };

        #endregion
    }
}
