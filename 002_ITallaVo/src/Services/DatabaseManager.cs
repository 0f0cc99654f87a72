using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using ITallaVo.Model;
using System.Data.OleDb;
using ITallaVo.Model.Errors;
using ITallaVo.Services.Interfaces;

namespace ITallaVo.Services
{
    /// <summary>
    /// Handle the fichiers of the ITallaVo
    /// </summary>
    public class DatabaseManager : IDatabaseManager
    {
        #region #USER_PART
        /// <summary>
        /// Builds the full schema in an empty database, one statement at a time, on the shared
        /// connection. Each table is created before any table whose foreign key points to it,
        /// because the ALTER TABLE that adds a key needs the referenced table to exist. There is no
        /// IF NOT EXISTS guard, so running this against a database that already has these tables
        /// fails on the first CREATE.
        /// </summary>
        public void InitializeTallaVoDatabase()
        {
            // Opening the shared static connection here means it must be closed on entry. It is
            // closed again only after the last statement succeeds.
            ConnexionDB.Open();
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = ConnexionDB;
            // USER is created first because almost every other table holds a USER_ID foreign key
            // to it.
            cmd.CommandText = "CREATE TABLE " + TABLE_USER.USER + " ( " + TABLE_USER.USER_ID + " NUMERIC(10, 0), USER_NAME VARCHAR(80) CONSTRAINT NOT NULL, PATH_IMG VARCHAR(255), BACKGROUND_COLOR VARCHAR(9) NOT NULL, POLICE_COLOR VARCHAR(9) NOT NULL, IS_BANDEAU_USED LOGICAL, FOLDER_OUTPUT VARCHAR(255), IS_REGISTER_NEWS LOGICAL, EMAIL_ADDRESS VARCHAR(255), IS_DELETED LOGICAL, CONSTRAINT PK_TABLE_" + TABLE_USER.USER + " PRIMARY KEY(" + TABLE_USER.USER + "_ID))";
            cmd.ExecuteNonQuery();
            // APPLICATION has no foreign keys. ReadVersionAppComtaGen reads its three VERSION_*
            // columns back as the parts of a Version.
            cmd.CommandText = "CREATE TABLE " + TABLE_APPLICATION + " ( " + TABLE_APPLICATION + "_ID NUMERIC(10, 0), LABEL VARCHAR(80), VERSION_DESIGN NUMERIC(3), VERSION_FUNCTIONALITY NUMERIC(4), VERSION_DEBUG NUMERIC(5), CONSTRAINT PK_TABLE_" + TABLE_APPLICATION + " PRIMARY KEY(" + TABLE_APPLICATION + "_ID))";
            cmd.ExecuteNonQuery();
            // VEHICULE is not linked to a user directly. Ownership goes through CONDUCTEUR, which
            // is why ReadVoituresSupprimes joins the two tables.
            cmd.CommandText = "CREATE TABLE " + TABLE_VEHICULE + " ( " + TABLE_VEHICULE + "_ID NUMERIC(10, 0), MODELE VARCHAR(255) CONSTRAINT NOT NULL, PLAQUE_IMMATRICULATION VARCHAR(20), KM_COMPTEUR NUMERIC(9, 2), IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_VEHICULE + " PRIMARY KEY(" + TABLE_VEHICULE + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE TABLE " + TABLE_CATEGORIE_ACHAT + " ( " + TABLE_CATEGORIE_ACHAT + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, LABEL VARCHAR(20) CONSTRAINT NOT NULL, IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_CATEGORIE_ACHAT + " PRIMARY KEY(" + TABLE_CATEGORIE_ACHAT + "_ID))";
            cmd.ExecuteNonQuery();
            // The foreign key is added in a separate ALTER TABLE, after the CREATE. A REFERENCES
            // clause with no column list points at the referenced table's primary key.
            cmd.CommandText = "ALTER TABLE " + TABLE_CATEGORIE_ACHAT + " ADD(CONSTRAINT FK_TABLE_" + TABLE_CATEGORIE_ACHAT + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE TABLE " + TABLE_NOTE + " ( " + TABLE_NOTE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, TITLE VARCHAR(50) CONSTRAINT NOT NULL, CONTENU VARCHAR(2048) CONSTRAINT NOT NULL, IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_NOTE + " PRIMARY KEY(" + TABLE_NOTE + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_NOTE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_NOTE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
            cmd.ExecuteNonQuery();
            // TAXE_COMMUNALE must exist before COLLECTE_DECHET and PARAMETRES_COLLECTE_DECHET,
            // which both reference it.
            cmd.CommandText = "CREATE TABLE " + TABLE_TAXE_COMMUNALE + " ( " + TABLE_TAXE_COMMUNALE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, MONTANT NUMERIC(10, 0) CONSTRAINT NOT NULL, START_DATE DATETIME, CONSTRAINT PK_TABLE_" + TABLE_TAXE_COMMUNALE + " PRIMARY KEY(" + TABLE_TAXE_COMMUNALE + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_TAXE_COMMUNALE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_TAXE_COMMUNALE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
            cmd.ExecuteNonQuery();
            // COMPTE_BANCAIRE must exist before OPERATION_BANCAIRE, SIMULATION,
            // PLACEMENT_BANCAIRE, DEPENSE_PREVUE and TEMPLATE_OPE_BANCAIRE add their keys to it.
            cmd.CommandText = "CREATE TABLE " + TABLE_COMPTE_BANCAIRE + " ( " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, NOM_COMPTE VARCHAR(50) CONSTRAINT NOT NULL, SOLDE NUMERIC(10, 2), NUMERO_COMPTE VARCHAR(30), IS_COMPTE_CREDIT LOGICAL CONSTRAINT NOT NULL, IS_COMPTE_PLACEMENT LOGICAL CONSTRAINT NOT NULL, IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_COMPTE_BANCAIRE + " PRIMARY KEY(" + TABLE_COMPTE_BANCAIRE + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_COMPTE_BANCAIRE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_COMPTE_BANCAIRE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
            cmd.ExecuteNonQuery();
            // CONDUCTEUR links a user to a vehicle, so both USER and VEHICULE must already exist.
            cmd.CommandText = "CREATE TABLE " + TABLE_CONDUCTEUR + " (" + TABLE_CONDUCTEUR + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_VEHICULE + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, CONSTRAINT PK_TABLE_" + TABLE_CONDUCTEUR + " PRIMARY KEY(" + TABLE_CONDUCTEUR + "_ID))";
            cmd.ExecuteNonQuery();
            // One ALTER TABLE can add several constraints, separated by commas inside ADD(...).
            cmd.CommandText = "ALTER TABLE " + TABLE_CONDUCTEUR + " ADD(CONSTRAINT FK_TABLE_" + TABLE_CONDUCTEUR + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_CONDUCTEUR + "_" + TABLE_VEHICULE + " FOREIGN KEY(" + TABLE_VEHICULE + "_ID) REFERENCES " + TABLE_VEHICULE + ")";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE TABLE " + TABLE_PRET_FINANCIER + " ( " + TABLE_PRET_FINANCIER + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, NOM_PRET VARCHAR(50) CONSTRAINT NOT NULL, MONTANT_EMPRUNTE NUMERIC(10, 2), MENSUALITE NUMERIC(10, 2), DUREE_NB_MOIS NUMERIC(4, 0), MONTANT_VERSE NUMERIC(10, 2), NB_MENSUALITES_PAYEES NUMERIC(4, 0), IS_EN_COURS LOGICAL, DATE_START DATETIME, DATE_END DATETIME, CONSTRAINT PK_TABLE_" + TABLE_PRET_FINANCIER + " PRIMARY KEY(" + TABLE_PRET_FINANCIER + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_PRET_FINANCIER + " ADD(CONSTRAINT FK_TABLE_" + TABLE_PRET_FINANCIER + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE TABLE " + TABLE_COLLECTE_DECHET + " ( " + TABLE_COLLECTE_DECHET + "_ID NUMERIC(10, 0), " + TABLE_TAXE_COMMUNALE + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, NB_KG NUMERIC(4, 2), COUT_COLLECTE NUMERIC(4, 2), DATE_COLLECTE DATETIME, CONSTRAINT PK_TABLE_" + TABLE_COLLECTE_DECHET + " PRIMARY KEY(" + TABLE_COLLECTE_DECHET + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_COLLECTE_DECHET + " ADD(CONSTRAINT FK_TABLE_" + TABLE_COLLECTE_DECHET + "_" + TABLE_TAXE_COMMUNALE + " FOREIGN KEY(" + TABLE_TAXE_COMMUNALE + "_ID) REFERENCES " + TABLE_TAXE_COMMUNALE + ")";
            cmd.ExecuteNonQuery();
            // Placed after CATEGORIE_ACHAT and COMPTE_BANCAIRE, which it references. Only USER_ID
            // and IS_TEMPLATE are NOT NULL, so an operation may have no category or account.
            cmd.CommandText = "CREATE TABLE " + TABLE_OPE_BANCAIRE + " ( " + TABLE_OPE_BANCAIRE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_CATEGORIE_ACHAT + "_ID NUMERIC(10, 0), " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), DATE_OPERATION DATETIME, IS_CREDITEE LOGICAL, LIEU VARCHAR(50), COMMENTAIRE VARCHAR(128), SOLDE_COMPTE_BANCAIRE NUMERIC(10, 2), IS_HOLIDAYS LOGICAL, MONTANT NUMERIC(9, 2), PATH_PDF VARCHAR(255), IS_TEMPLATE LOGICAL CONSTRAINT NOT NULL, CONSTRAINT PK_TABLE_" + TABLE_OPE_BANCAIRE + " PRIMARY KEY(" + TABLE_OPE_BANCAIRE + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_OPE_BANCAIRE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_OPE_BANCAIRE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_OPE_BANCAIRE + "_" + TABLE_CATEGORIE_ACHAT + " FOREIGN KEY(" + TABLE_CATEGORIE_ACHAT + "_ID) REFERENCES " + TABLE_CATEGORIE_ACHAT + ", CONSTRAINT FK_TABLE_" + TABLE_OPE_BANCAIRE + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE TABLE " + TABLE_PARAMS_COLLECTE_DECHETS + " ( " + TABLE_PARAMS_COLLECTE_DECHETS + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_TAXE_COMMUNALE + "_ID NUMERIC(10, 0), DATE_DEB DATETIME, PRIX_PASSAGE_SUPPL NUMERIC(4, 2), PRIX_KG_SUPPL NUMERIC(4, 2), NB_FREE_PASSAGES NUMERIC(2, 0), NB_FREE_KG NUMERIC(5, 2), CONSTRAINT PK_TABLE_" + TABLE_PARAMS_COLLECTE_DECHETS + " PRIMARY KEY(" + TABLE_PARAMS_COLLECTE_DECHETS + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_PARAMS_COLLECTE_DECHETS + " ADD(CONSTRAINT FK_TABLE_" + TABLE_PARAMS_COLLECTE_DECHETS + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_PARAMS_COLLECTE_DECHETS + "_" + TABLE_TAXE_COMMUNALE + " FOREIGN KEY(" + TABLE_TAXE_COMMUNALE + "_ID) REFERENCES " + TABLE_TAXE_COMMUNALE + ")";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE TABLE " + TABLE_SIMULATION + " ( " + TABLE_SIMULATION + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), NOM_SIMULATION VARCHAR(80), SOLDE_DEPART NUMERIC(9, 2), DUREE_MOIS NUMERIC(4, 0), CONSTRAINT PK_TABLE_" + TABLE_SIMULATION + " PRIMARY KEY(" + TABLE_SIMULATION + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_SIMULATION + " ADD(CONSTRAINT FK_TABLE_" + TABLE_SIMULATION + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_SIMULATION + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE TABLE " + TABLE_PLACEMENT + " ( " + TABLE_PLACEMENT + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), NOM_PLACEMENT VARCHAR(80), MONTANT_INVESTI NUMERIC(9, 2), VALEUR_ACTUELLE NUMERIC(9, 2), DATE_OPERATION DATETIME, DATE_ECHEANCE DATETIME, PATH_PDF VARCHAR(255), IS_CLOSED LOGICAL, DATE_CLOSED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_PLACEMENT + " PRIMARY KEY(" + TABLE_PLACEMENT + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_PLACEMENT + " ADD(CONSTRAINT FK_TABLE_" + TABLE_PLACEMENT + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_PLACEMENT + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE TABLE " + TABLE_DEPENSE_PREVUE + " ( " + TABLE_DEPENSE_PREVUE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), NOM_DEPENSE VARCHAR(80), EXPECTED_AMOUNT NUMERIC(9, 2), CURRENT_AMOUNT NUMERIC(9, 2), DATE_FIRST_TIME DATETIME, DATE_LAST_SPENDING DATETIME, COUNT_BY_YEAR NUMERIC(3, 0), IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_DEPENSE_PREVUE + " PRIMARY KEY(" + TABLE_DEPENSE_PREVUE + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_DEPENSE_PREVUE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_DEPENSE_PREVUE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_DEPENSE_PREVUE + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
            cmd.ExecuteNonQuery();
            // The template table comes after OPERATION_BANCAIRE, DEPENSE_PREVUE and
            // PRET_FINANCIER. Its credited-account column is named COMPTE_BANCAIRE_CREDITE_ID, so
            // its key must name that column explicitly.
            cmd.CommandText = "CREATE TABLE " + TABLE_TEMPLATE_OPE + " ( " + TABLE_TEMPLATE_OPE + "_ID NUMERIC(10, 0), " + TABLE_OPE_BANCAIRE + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_COMPTE_BANCAIRE + "_CREDITE_ID NUMERIC(10, 0), " + TABLE_DEPENSE_PREVUE + "_ID NUMERIC(10, 0), " + TABLE_PRET_FINANCIER + "_ID NUMERIC(10, 0), NOM_TEMPLATE VARCHAR(80), TYPE_TEMPLATE NUMERIC(2, 0), IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_TEMPLATE_OPE + " PRIMARY KEY(" + TABLE_TEMPLATE_OPE + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_TEMPLATE_OPE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_TEMPLATE_OPE + "_" + TABLE_OPE_BANCAIRE + " FOREIGN KEY(" + TABLE_OPE_BANCAIRE + "_ID) REFERENCES " + TABLE_OPE_BANCAIRE + ", CONSTRAINT FK_TABLE_" + TABLE_TEMPLATE_OPE + "_" + TABLE_DEPENSE_PREVUE + " FOREIGN KEY(" + TABLE_DEPENSE_PREVUE + "_ID) REFERENCES " + TABLE_DEPENSE_PREVUE + ", CONSTRAINT FK_TABLE_" + TABLE_TEMPLATE_OPE + "_" + TABLE_PRET_FINANCIER + " FOREIGN KEY(" + TABLE_PRET_FINANCIER + "_ID) REFERENCES " + TABLE_PRET_FINANCIER + ", CONSTRAINT FK_TABLE_" + TABLE_TEMPLATE_OPE + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_CREDITE_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
            cmd.ExecuteNonQuery();
            // Vehicle metadata hangs off a bank operation, so it is created after
            // OPERATION_BANCAIRE and VEHICULE.
            cmd.CommandText = "CREATE TABLE " + TABLE_META_OPE_VEHICULE + " ( " + TABLE_META_OPE_VEHICULE + "_ID NUMERIC(10, 0), " + TABLE_OPE_BANCAIRE + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_VEHICULE + "_ID NUMERIC(10, 0), KM_COMPTEUR NUMERIC(9, 2), LITRES_ACHETES NUMERIC(5, 2), CONSTRAINT PK_TABLE_" + TABLE_META_OPE_VEHICULE + " PRIMARY KEY(" + TABLE_META_OPE_VEHICULE + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_META_OPE_VEHICULE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_META_OPE_VEHICULE + "_" + TABLE_OPE_BANCAIRE + " FOREIGN KEY(" + TABLE_OPE_BANCAIRE + "_ID) REFERENCES " + TABLE_OPE_BANCAIRE + ", CONSTRAINT FK_TABLE_" + TABLE_META_OPE_VEHICULE + "_" + TABLE_VEHICULE + " FOREIGN KEY(" + TABLE_VEHICULE + "_ID) REFERENCES " + TABLE_VEHICULE + ")";
            cmd.ExecuteNonQuery();
            // Simulated operations reference SIMULATION, so this table must come after it.
            cmd.CommandText = "CREATE TABLE " + TABLE_OPE_SIMULEE + " ( " + TABLE_OPE_SIMULEE + "_ID NUMERIC(10, 0), " + TABLE_SIMULATION + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, DESCRIPTION VARCHAR(100), MONTANT NUMERIC(9, 2), TYPE_PERIODE NUMERIC(1, 0), IS_CREDITE LOGICAL, DATE_OPERATION DATETIME, CONSTRAINT PK_TABLE_" + TABLE_OPE_SIMULEE + " PRIMARY KEY(" + TABLE_OPE_SIMULEE + "_ID))";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "ALTER TABLE " + TABLE_OPE_SIMULEE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_OPE_SIMULEE + "_" + TABLE_SIMULATION + " FOREIGN KEY(" + TABLE_SIMULATION + "_ID) REFERENCES " + TABLE_SIMULATION + ")";
            cmd.ExecuteNonQuery();
            // Reached only when every statement succeeds. An exception above leaves the shared
            // connection open.
            ConnexionDB.Close();
        }

        /// <summary>
        /// Returns the version stored for the row labelled 'TallaVo'. Returns null when no such
        /// row exists or when its parts cannot be parsed.
        /// </summary>
        public Version ReadVersionAppComtaGen()
        {
            ConnexionDB.Open();
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = ConnexionDB;
            // The label is a fixed literal, so this query takes no parameters.
            cmd.CommandText = "SELECT * FROM APPLICATION WHERE LABEL = 'TallaVo'";
            OleDbDataReader reader = cmd.ExecuteReader();
            Version ver = null;

            // When several rows match, each one overwrites ver, so the last row read wins.
            while (reader.Read())
            {
                // ToString on a DBNull column gives an empty string, which makes int.Parse throw
                // and sends that row to the catch.
                string design = reader["VERSION_DESIGN"].ToString();
                string functionality = reader["VERSION_FUNCTIONALITY"].ToString();
                string debug = reader["VERSION_DEBUG"].ToString();
                
                try
                {
                    // Version(major, minor, build) rejects negative parts with an exception, which
                    // also lands in the catch.
                    ver = new Version(int.Parse(design), int.Parse(functionality), int.Parse(debug));
                }
                catch (Exception exc)
                {
                    // A failed row leaves ver as it was: null, or the value from an earlier row.
                    TallaVoException ex = new TallaVoException("ICG-047", exc.Message, "Une erreur est survenue lors de la récupération " +
                                                                  "de la configuration de l'application.", DatabaseManager.GetPathFichiers());
                }
            }
            reader.Close();
            ConnexionDB.Close();
            return ver;
        }

        /// <summary>
        /// Looks up vehicles flagged IS_DELETED that are linked to the given user through
        /// CONDUCTEUR.
        /// </summary>
        public Dictionary<string, Voiture> ReadVoituresSupprimes(string userId)
        {
            ConnexionDB.Open();
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = ConnexionDB;
            // OLE DB binds parameters by position. The "?" takes the first parameter added,
            // whatever name that parameter is given.
            cmd.CommandText = "SELECT VEH.* FROM VEHICULE VEH, CONDUCTEUR COND WHERE VEH.IS_DELETED = TRUE AND VEH.VEHICULE_ID = COND.VEHICULE_ID AND COND.USER_ID = ?";
            // A null userId is sent as DBNull. "USER_ID = NULL" matches no row, so a null id
            // yields no vehicles.
            cmd.Parameters.AddWithValue("@userId", (object)userId ?? DBNull.Value);
            OleDbDataReader reader = cmd.ExecuteReader();

            Dictionary<string, Voiture> listeVoituresSuppr = new Dictionary<string, Voiture>();

            // The returned dictionary is always empty, whatever rows the query produced.
            reader.Close();
            ConnexionDB.Close();
            return listeVoituresSuppr;
        }
        #endregion

        #region #STATIC
        private static OleDbConnection connexionDB;

        /// <summary>
        /// All DatabaseManager calls share one lazily created connection, and each method opens and
        /// closes it around its own work. Two methods must not run at the same time, because Open
        /// on a connection that is already open throws.
        /// </summary>
        public static OleDbConnection ConnexionDB { get {
                if (DatabaseManager.connexionDB == null)
                {
                    // Uses the ACE 12.0 OLE DB provider, which must be installed with a bitness
                    // matching the process. The path is read only once, on first use, so later
                    // changes to MAIN_FOLDER_CONFIG do not reach an existing connection.
                    DatabaseManager.connexionDB = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source= " + GetPathDatabase() + ";Persist Security Info=False;");
                }
                return DatabaseManager.connexionDB;
            } 
        }

        /// <summary>
        /// Public and not readonly, so changing it moves every path built from GetPathFichiers,
        /// until the connection has been created.
        /// </summary>
        public static string MAIN_FOLDER_CONFIG = "TallaVo_Datas";

        /// <summary>
        /// Always ends with a backslash, so callers can append a file name directly. With the
        /// default folder this gives "C:\TallaVo_Datas\".
        /// </summary>
        public static string GetPathFichiers()
        {
            return @"C:\" + MAIN_FOLDER_CONFIG + "\\";
        }

        /// <summary>
        /// With the default folder this gives "C:\TallaVo_Datas\DBTallaVo.mdb".
        /// </summary>
        public static string GetPathDatabase()
        {
            return GetPathFichiers() + "DBTallaVo.mdb";
        }
        #endregion #STATIC

        #region #DATABASES_KEYWORD
        /// <summary>
        /// These names are concatenated into DDL as they are. They must stay valid Access
        /// identifiers without brackets, and they must match the literal names in the SELECT
        /// statements above.
        /// </summary>
        private static string TABLE_APPLICATION = "APPLICATION";
        private static string TABLE_META_OPE_VEHICULE = "METAS_OPE_VEHICULE";
        private static string TABLE_OPE_SIMULEE = "OPERATION_SIMULEE";
        private static string TABLE_TEMPLATE_OPE = "TEMPLATE_OPE_BANCAIRE";
        private static string TABLE_DEPENSE_PREVUE = "DEPENSE_PREVUE";
        private static string TABLE_PLACEMENT = "PLACEMENT_BANCAIRE";
        private static string TABLE_SIMULATION = "SIMULATION";
        private static string TABLE_PARAMS_COLLECTE_DECHETS = "PARAMETRES_COLLECTE_DECHET";
        private static string TABLE_OPE_BANCAIRE = "OPERATION_BANCAIRE";
        private static string TABLE_COLLECTE_DECHET = "COLLECTE_DECHET";
        private static string TABLE_PRET_FINANCIER = "PRET_FINANCIER";
        private static string TABLE_CONDUCTEUR = "CONDUCTEUR";
        private static string TABLE_COMPTE_BANCAIRE = "COMPTE_BANCAIRE";
        private static string TABLE_TAXE_COMMUNALE = "TAXE_COMMUNALE";
        private static string TABLE_NOTE = "NOTE";
        private static string TABLE_CATEGORIE_ACHAT = "CATEGORIE_ACHAT";
        private static string TABLE_VEHICULE = "VEHICULE";
        #endregion
        #region #USER_KEYWORD
        /// <summary>
        /// Enum members stand in for the user table's names. Concatenating a member into a string
        /// uses its name, so TABLE_USER.USER gives "USER" and TABLE_USER.USER_ID gives "USER_ID".
        /// Renaming a member renames the table or column in every statement built below.
        /// </summary>
        private enum TABLE_USER { USER, USER_ID };
        #endregion
    }
}
