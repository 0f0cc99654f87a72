namespace ITallaVo.Model
{
    /// <summary>
    /// En-têtes des menus de la fenêtre principale ; un plug-in donne l'un d'eux comme NameMenu
    /// pour choisir le menu où il apparaît.
    /// </summary>
    public static class InfosMenuTallaVo
    {
        public static string FICHIER = "Fichier";
        public static string ENCODAGE = "Encodage";
        public static string ENCODAGE_OPE_BANC = "Opérations bancaires";
        public static string AFFICHAGE = "Affichage";
        public static string DETAILS = "Détails";
        public static string OUTILS = "Outils";
        public static string PROFIL = "Profil";
        public static string HISTORIQUE = "Historique";
        public static string HELP = "Help";
    }
}
