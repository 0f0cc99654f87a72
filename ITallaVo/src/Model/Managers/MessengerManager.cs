/*
 * Holds the string tokens passed with MvvmLight Messenger messages. A handler receives a message
 * only when it registered for that message type with a token equal to the one sent. Senders and
 * receivers both read these fields, so each token is defined in one place.
 */
namespace ITallaVo.Model.Managers
{
    /// <summary>
    /// Jetons des messages (Messenger). Chaque valeur est distincte : MvvmLight compare les jetons
    /// avec Equals.
    /// </summary>
    public static class MessengerManager
    {
        #region jetons

        /// <summary>
        /// Each value repeats its field's name, which keeps the values distinct. Two fields sharing
        /// a value would deliver each other's messages.
        /// </summary>
        public static string AFFICHER_FENETRE_SIMULATION = "AFFICHER_FENETRE_SIMULATION";
        public static string ALL_PRETS = "ALL_PRETS";
        public static string CHANGE_LANGUAGE = "CHANGE_LANGUAGE";
        public static string CLOSE_WINDOW = "CLOSE_WINDOW";
        public static string CREATE_USER = "CREATE_USER";
        public static string DEL_TEMPLATE_OPE = "DEL_TEMPLATE_OPE";
        public static string DEL_TEMPLATE_OPEAUTO = "DEL_TEMPLATE_OPEAUTO";
        public static string DEL_TEMPLATE_OPEINT = "DEL_TEMPLATE_OPEINT";
        public static string DETAILS_LEVEE_INIT = "DETAILS_LEVEE_INIT";
        public static string LEVEE_POUBELLE = "LEVEE_POUBELLE";
        public static string LISTE_SIMULATION = "LISTE_SIMULATION";
        public static string LOAD_MENU = "LOAD_MENU";
        public static string LOAD_PLUGIN = "LOAD_PLUGIN";
        public static string LOGOUT = "LOGOUT";
        public static string MAJ_CATEGORIES = "MAJ_CATEGORIES";
        public static string MAJ_COMPTES = "MAJ_COMPTES";
        public static string MAJ_USERS = "MAJ_USERS";
        public static string MAJ_VOITURES = "MAJ_VOITURES";
        public static string NEW_PRET = "NEW_PRET";
        public static string NEW_TEMPLATE_OPE = "NEW_TEMPLATE_OPE";
        public static string NEW_TEMPLATE_OPEAUTO = "NEW_TEMPLATE_OPEAUTO";
        public static string NEW_TEMPLATE_OPEINT = "NEW_TEMPLATE_OPEINT";
        public static string OTHER_USER = "OTHER_USER";
        public static string PRET_UPDATED = "PRET_UPDATED";
        public static string PREVISION_FINANCIERE_START = "PREVISION_FINANCIERE_START";
        public static string PRINT_PDF = "PRINT_PDF";
        public static string READ_OLDACCOUNTS = "READ_OLDACCOUNTS";
        public static string READ_OLDCARS = "READ_OLDCARS";
        public static string READ_SIMULATIONS = "READ_SIMULATIONS";
        public static string RELOAD_SPENDING = "RELOAD_SPENDING";
        /// <summary>
        /// TallaVoException sends itself with this token from its constructor, so a receiver
        /// registered for TallaVoException on this token gets every such error as it is built.
        /// </summary>
        public static string SEND_ERROR_MAIL = "SEND_ERROR_MAIL";
        public static string SEND_SPENDING_DATAS = "SEND_SPENDING_DATAS";
        public static string SEND_TOTAL_AMOUNT_SPENDING = "SEND_TOTAL_AMOUNT_SPENDING";
        public static string START_SEARCH_CATEGORY = "START_SEARCH_CATEGORY";
        public static string STOP_SIMULATION = "STOP_SIMULATION";
        public static string USER_CONNECTED = "USER_CONNECTED";
        public static string WINDOWSIMU_CLOSED = "WINDOWSIMU_CLOSED";

        #endregion
    }
}
