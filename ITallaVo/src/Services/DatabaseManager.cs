/*
 * Stores and reloads a per-user finance data set in an Access database over OLE DB: bank accounts,
 * operations and their templates, vehicles, loans, planned spending, investments, waste-collection
 * charges and user profiles. Each public method opens the one static shared connection, runs its
 * statements through CreerCommande, Executer or LireValeur with positional "?" parameters, and
 * closes the connection in a finally block, so calls must run one after another. Rows are scoped
 * to a user by turning a user name into USER_ID. Links to accounts, categories, vehicles, loans
 * and planned spending are resolved by name at write time. List writes update rows by name, insert
 * those no row matched, then retire every active row whose name is absent from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using ITallaVo.Model;
using System.Data.OleDb;
using ITallaVo.Model.Errors;
using ITallaVo.Model.Managers;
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
            // La connexion partagée est fermée même si une instruction échoue
            try
            {
                // The getter builds the connection on first use from GetPathDatabase. Open throws
                // if the connection is already open, so this method must not be called from inside
                // another DatabaseManager call.
                ConnexionDB.Open();
                // One command object is reused for every statement below; only CommandText changes
                // between the ExecuteNonQuery calls. No transaction wraps them, so a failing
                // statement stops the sequence and leaves the tables already created in place.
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
                // Labels are limited to 20 characters, and nothing in the schema makes a label
                // unique per user. The code finds a category by its label with
                // MIN(CATEGORIE_ACHAT_ID), so the lowest id wins when two active rows share a
                // label.
                cmd.CommandText = "CREATE TABLE " + TABLE_CATEGORIE_ACHAT + " ( " + TABLE_CATEGORIE_ACHAT + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, LABEL VARCHAR(20) CONSTRAINT NOT NULL, IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_CATEGORIE_ACHAT + " PRIMARY KEY(" + TABLE_CATEGORIE_ACHAT + "_ID))";
                cmd.ExecuteNonQuery();
                // The foreign key is added in a separate ALTER TABLE, after the CREATE. A REFERENCES
                // clause with no column list points at the referenced table's primary key.
                cmd.CommandText = "ALTER TABLE " + TABLE_CATEGORIE_ACHAT + " ADD(CONSTRAINT FK_TABLE_" + TABLE_CATEGORIE_ACHAT + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
                cmd.ExecuteNonQuery();
                // NOTE rows belong to a user through USER_ID. CONTENU is capped at 2048 characters
                // and, like TITLE, is declared not null.
                cmd.CommandText = "CREATE TABLE " + TABLE_NOTE + " ( " + TABLE_NOTE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, TITLE VARCHAR(50) CONSTRAINT NOT NULL, CONTENU VARCHAR(2048) CONSTRAINT NOT NULL, IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_NOTE + " PRIMARY KEY(" + TABLE_NOTE + "_ID))";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "ALTER TABLE " + TABLE_NOTE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_NOTE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
                cmd.ExecuteNonQuery();
                // TAXE_COMMUNALE must exist before COLLECTE_DECHET and PARAMETRES_COLLECTE_DECHET,
                // which both reference it.
                cmd.CommandText = "CREATE TABLE " + TABLE_TAXE_COMMUNALE + " ( " + TABLE_TAXE_COMMUNALE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, MONTANT NUMERIC(10, 0) CONSTRAINT NOT NULL, START_DATE DATETIME, CONSTRAINT PK_TABLE_" + TABLE_TAXE_COMMUNALE + " PRIMARY KEY(" + TABLE_TAXE_COMMUNALE + "_ID))";
                cmd.ExecuteNonQuery();
                // With this key, a TAXE_COMMUNALE row needs an existing USER row. Rows here are
                // created by LireIdTaxeCommunale with START_DATE on the first day of a year and
                // MONTANT 0, and MONTANT is declared with no decimal places.
                cmd.CommandText = "ALTER TABLE " + TABLE_TAXE_COMMUNALE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_TAXE_COMMUNALE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
                cmd.ExecuteNonQuery();
                // COMPTE_BANCAIRE must exist before OPERATION_BANCAIRE, SIMULATION,
                // PLACEMENT_BANCAIRE, DEPENSE_PREVUE and TEMPLATE_OPE_BANCAIRE add their keys to it.
                cmd.CommandText = "CREATE TABLE " + TABLE_COMPTE_BANCAIRE + " ( " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, NOM_COMPTE VARCHAR(50) CONSTRAINT NOT NULL, SOLDE NUMERIC(10, 2), NUMERO_COMPTE VARCHAR(30), IS_COMPTE_CREDIT LOGICAL CONSTRAINT NOT NULL, IS_COMPTE_PLACEMENT LOGICAL CONSTRAINT NOT NULL, IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_COMPTE_BANCAIRE + " PRIMARY KEY(" + TABLE_COMPTE_BANCAIRE + "_ID))";
                cmd.ExecuteNonQuery();
                // Account names are not unique in the schema. Writes find an account with
                // MIN(COMPTE_BANCAIRE_ID) among the user's active rows of that name, and
                // IS_DELETED lets a deleted account keep its row while a new active one reuses the
                // name.
                cmd.CommandText = "ALTER TABLE " + TABLE_COMPTE_BANCAIRE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_COMPTE_BANCAIRE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
                cmd.ExecuteNonQuery();
                // CONDUCTEUR links a user to a vehicle, so both USER and VEHICULE must already exist.
                cmd.CommandText = "CREATE TABLE " + TABLE_CONDUCTEUR + " (" + TABLE_CONDUCTEUR + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_VEHICULE + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, CONSTRAINT PK_TABLE_" + TABLE_CONDUCTEUR + " PRIMARY KEY(" + TABLE_CONDUCTEUR + "_ID))";
                cmd.ExecuteNonQuery();
                // One ALTER TABLE can add several constraints, separated by commas inside ADD(...).
                cmd.CommandText = "ALTER TABLE " + TABLE_CONDUCTEUR + " ADD(CONSTRAINT FK_TABLE_" + TABLE_CONDUCTEUR + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_CONDUCTEUR + "_" + TABLE_VEHICULE + " FOREIGN KEY(" + TABLE_VEHICULE + "_ID) REFERENCES " + TABLE_VEHICULE + ")";
                cmd.ExecuteNonQuery();
                // Loans have no IS_DELETED column, so WriteFilePrets removes a dropped loan with
                // DELETE instead of flagging it. ReadAllPrets therefore needs no deletion filter.
                cmd.CommandText = "CREATE TABLE " + TABLE_PRET_FINANCIER + " ( " + TABLE_PRET_FINANCIER + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, NOM_PRET VARCHAR(50) CONSTRAINT NOT NULL, MONTANT_EMPRUNTE NUMERIC(10, 2), MENSUALITE NUMERIC(10, 2), DUREE_NB_MOIS NUMERIC(4, 0), MONTANT_VERSE NUMERIC(10, 2), NB_MENSUALITES_PAYEES NUMERIC(4, 0), IS_EN_COURS LOGICAL, DATE_START DATETIME, DATE_END DATETIME, CONSTRAINT PK_TABLE_" + TABLE_PRET_FINANCIER + " PRIMARY KEY(" + TABLE_PRET_FINANCIER + "_ID))";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "ALTER TABLE " + TABLE_PRET_FINANCIER + " ADD(CONSTRAINT FK_TABLE_" + TABLE_PRET_FINANCIER + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ")";
                cmd.ExecuteNonQuery();
                // NB_KG and COUT_COLLECTE are NUMERIC(4, 2): four digits, two of them after the
                // point, so the largest value is 99.99. A collection points to a tax row, not to a
                // user; the user is reached through TAXE_COMMUNALE.USER_ID.
                cmd.CommandText = "CREATE TABLE " + TABLE_COLLECTE_DECHET + " ( " + TABLE_COLLECTE_DECHET + "_ID NUMERIC(10, 0), " + TABLE_TAXE_COMMUNALE + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, NB_KG NUMERIC(4, 2), COUT_COLLECTE NUMERIC(4, 2), DATE_COLLECTE DATETIME, CONSTRAINT PK_TABLE_" + TABLE_COLLECTE_DECHET + " PRIMARY KEY(" + TABLE_COLLECTE_DECHET + "_ID))";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "ALTER TABLE " + TABLE_COLLECTE_DECHET + " ADD(CONSTRAINT FK_TABLE_" + TABLE_COLLECTE_DECHET + "_" + TABLE_TAXE_COMMUNALE + " FOREIGN KEY(" + TABLE_TAXE_COMMUNALE + "_ID) REFERENCES " + TABLE_TAXE_COMMUNALE + ")";
                cmd.ExecuteNonQuery();
                // Placed after CATEGORIE_ACHAT and COMPTE_BANCAIRE, which it references. Only USER_ID
                // and IS_TEMPLATE are NOT NULL, so an operation may have no category or account.
                cmd.CommandText = "CREATE TABLE " + TABLE_OPE_BANCAIRE + " ( " + TABLE_OPE_BANCAIRE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_CATEGORIE_ACHAT + "_ID NUMERIC(10, 0), " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), DATE_OPERATION DATETIME, IS_CREDITEE LOGICAL, LIEU VARCHAR(50), COMMENTAIRE VARCHAR(128), SOLDE_COMPTE_BANCAIRE NUMERIC(10, 2), IS_HOLIDAYS LOGICAL, MONTANT NUMERIC(9, 2), PATH_PDF VARCHAR(255), IS_TEMPLATE LOGICAL CONSTRAINT NOT NULL, CONSTRAINT PK_TABLE_" + TABLE_OPE_BANCAIRE + " PRIMARY KEY(" + TABLE_OPE_BANCAIRE + "_ID))";
                cmd.ExecuteNonQuery();
                // OPERATION_BANCAIRE holds ordinary, holiday and template operations alike, told
                // apart by IS_HOLIDAYS and IS_TEMPLATE. Vehicle and template details live in
                // METAS_OPE_VEHICULE and TEMPLATE_OPE_BANCAIRE rows keyed by its id.
                cmd.CommandText = "ALTER TABLE " + TABLE_OPE_BANCAIRE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_OPE_BANCAIRE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_OPE_BANCAIRE + "_" + TABLE_CATEGORIE_ACHAT + " FOREIGN KEY(" + TABLE_CATEGORIE_ACHAT + "_ID) REFERENCES " + TABLE_CATEGORIE_ACHAT + ", CONSTRAINT FK_TABLE_" + TABLE_OPE_BANCAIRE + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
                cmd.ExecuteNonQuery();
                // NB_FREE_PASSAGES holds at most two digits, 0 to 99, and the two price columns at
                // most 99.99. WriteFileParametresLeveePoubelle keeps a single row per user by
                // deleting before it inserts.
                cmd.CommandText = "CREATE TABLE " + TABLE_PARAMS_COLLECTE_DECHETS + " ( " + TABLE_PARAMS_COLLECTE_DECHETS + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_TAXE_COMMUNALE + "_ID NUMERIC(10, 0), DATE_DEB DATETIME, PRIX_PASSAGE_SUPPL NUMERIC(4, 2), PRIX_KG_SUPPL NUMERIC(4, 2), NB_FREE_PASSAGES NUMERIC(2, 0), NB_FREE_KG NUMERIC(5, 2), CONSTRAINT PK_TABLE_" + TABLE_PARAMS_COLLECTE_DECHETS + " PRIMARY KEY(" + TABLE_PARAMS_COLLECTE_DECHETS + "_ID))";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "ALTER TABLE " + TABLE_PARAMS_COLLECTE_DECHETS + " ADD(CONSTRAINT FK_TABLE_" + TABLE_PARAMS_COLLECTE_DECHETS + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_PARAMS_COLLECTE_DECHETS + "_" + TABLE_TAXE_COMMUNALE + " FOREIGN KEY(" + TABLE_TAXE_COMMUNALE + "_ID) REFERENCES " + TABLE_TAXE_COMMUNALE + ")";
                cmd.ExecuteNonQuery();
                // SOLDE_DEPART allows seven digits before the point, so its largest value is
                // 9,999,999.99. DUREE_MOIS allows four digits.
                cmd.CommandText = "CREATE TABLE " + TABLE_SIMULATION + " ( " + TABLE_SIMULATION + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), NOM_SIMULATION VARCHAR(80), SOLDE_DEPART NUMERIC(9, 2), DUREE_MOIS NUMERIC(4, 0), CONSTRAINT PK_TABLE_" + TABLE_SIMULATION + " PRIMARY KEY(" + TABLE_SIMULATION + "_ID))";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "ALTER TABLE " + TABLE_SIMULATION + " ADD(CONSTRAINT FK_TABLE_" + TABLE_SIMULATION + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_SIMULATION + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
                cmd.ExecuteNonQuery();
                // COMPTE_BANCAIRE_ID may be null. WriteInFilePlacements stores DBNull when the
                // account name matches no active account, and ReadPlacementsBancaires reads the
                // name back through a LEFT JOIN.
                cmd.CommandText = "CREATE TABLE " + TABLE_PLACEMENT + " ( " + TABLE_PLACEMENT + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), NOM_PLACEMENT VARCHAR(80), MONTANT_INVESTI NUMERIC(9, 2), VALEUR_ACTUELLE NUMERIC(9, 2), DATE_OPERATION DATETIME, DATE_ECHEANCE DATETIME, PATH_PDF VARCHAR(255), IS_CLOSED LOGICAL, DATE_CLOSED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_PLACEMENT + " PRIMARY KEY(" + TABLE_PLACEMENT + "_ID))";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "ALTER TABLE " + TABLE_PLACEMENT + " ADD(CONSTRAINT FK_TABLE_" + TABLE_PLACEMENT + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_PLACEMENT + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
                cmd.ExecuteNonQuery();
                // COUNT_BY_YEAR has three digits. EXPECTED_AMOUNT and CURRENT_AMOUNT use the same
                // NUMERIC(9, 2) shape as operation amounts, up to 9,999,999.99.
                cmd.CommandText = "CREATE TABLE " + TABLE_DEPENSE_PREVUE + " ( " + TABLE_DEPENSE_PREVUE + "_ID NUMERIC(10, 0), " + TABLE_USER.USER_ID + " NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_COMPTE_BANCAIRE + "_ID NUMERIC(10, 0), NOM_DEPENSE VARCHAR(80), EXPECTED_AMOUNT NUMERIC(9, 2), CURRENT_AMOUNT NUMERIC(9, 2), DATE_FIRST_TIME DATETIME, DATE_LAST_SPENDING DATETIME, COUNT_BY_YEAR NUMERIC(3, 0), IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_DEPENSE_PREVUE + " PRIMARY KEY(" + TABLE_DEPENSE_PREVUE + "_ID))";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "ALTER TABLE " + TABLE_DEPENSE_PREVUE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_DEPENSE_PREVUE + "_" + TABLE_USER.USER + " FOREIGN KEY(" + TABLE_USER.USER_ID + ") REFERENCES " + TABLE_USER.USER + ", CONSTRAINT FK_TABLE_" + TABLE_DEPENSE_PREVUE + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
                cmd.ExecuteNonQuery();
                // The template table comes after OPERATION_BANCAIRE, DEPENSE_PREVUE and
                // PRET_FINANCIER. Its credited-account column is named COMPTE_BANCAIRE_CREDITE_ID, so
                // its key must name that column explicitly.
                cmd.CommandText = "CREATE TABLE " + TABLE_TEMPLATE_OPE + " ( " + TABLE_TEMPLATE_OPE + "_ID NUMERIC(10, 0), " + TABLE_OPE_BANCAIRE + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_COMPTE_BANCAIRE + "_CREDITE_ID NUMERIC(10, 0), " + TABLE_DEPENSE_PREVUE + "_ID NUMERIC(10, 0), " + TABLE_PRET_FINANCIER + "_ID NUMERIC(10, 0), NOM_TEMPLATE VARCHAR(80), TYPE_TEMPLATE NUMERIC(2, 0), IS_DELETED LOGICAL, DATE_DELETED DATETIME, CONSTRAINT PK_TABLE_" + TABLE_TEMPLATE_OPE + " PRIMARY KEY(" + TABLE_TEMPLATE_OPE + "_ID))";
                cmd.ExecuteNonQuery();
                // TYPE_TEMPLATE stores TEMPLATE_BANCAIRE, TEMPLATE_AUTO or TEMPLATE_INTERNE. Of
                // the four links only OPERATION_BANCAIRE_ID is declared not null; the other three
                // may stay empty.
                cmd.CommandText = "ALTER TABLE " + TABLE_TEMPLATE_OPE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_TEMPLATE_OPE + "_" + TABLE_OPE_BANCAIRE + " FOREIGN KEY(" + TABLE_OPE_BANCAIRE + "_ID) REFERENCES " + TABLE_OPE_BANCAIRE + ", CONSTRAINT FK_TABLE_" + TABLE_TEMPLATE_OPE + "_" + TABLE_DEPENSE_PREVUE + " FOREIGN KEY(" + TABLE_DEPENSE_PREVUE + "_ID) REFERENCES " + TABLE_DEPENSE_PREVUE + ", CONSTRAINT FK_TABLE_" + TABLE_TEMPLATE_OPE + "_" + TABLE_PRET_FINANCIER + " FOREIGN KEY(" + TABLE_PRET_FINANCIER + "_ID) REFERENCES " + TABLE_PRET_FINANCIER + ", CONSTRAINT FK_TABLE_" + TABLE_TEMPLATE_OPE + "_" + TABLE_COMPTE_BANCAIRE + " FOREIGN KEY(" + TABLE_COMPTE_BANCAIRE + "_CREDITE_ID) REFERENCES " + TABLE_COMPTE_BANCAIRE + ")";
                cmd.ExecuteNonQuery();
                // Vehicle metadata hangs off a bank operation, so it is created after
                // OPERATION_BANCAIRE and VEHICULE.
                cmd.CommandText = "CREATE TABLE " + TABLE_META_OPE_VEHICULE + " ( " + TABLE_META_OPE_VEHICULE + "_ID NUMERIC(10, 0), " + TABLE_OPE_BANCAIRE + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, " + TABLE_VEHICULE + "_ID NUMERIC(10, 0), KM_COMPTEUR NUMERIC(9, 2), LITRES_ACHETES NUMERIC(5, 2), CONSTRAINT PK_TABLE_" + TABLE_META_OPE_VEHICULE + " PRIMARY KEY(" + TABLE_META_OPE_VEHICULE + "_ID))";
                cmd.ExecuteNonQuery();
                // For the readers, a META row is what marks an operation as vehicle-related,
                // whether or not its VEHICULE_ID is filled.
                cmd.CommandText = "ALTER TABLE " + TABLE_META_OPE_VEHICULE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_META_OPE_VEHICULE + "_" + TABLE_OPE_BANCAIRE + " FOREIGN KEY(" + TABLE_OPE_BANCAIRE + "_ID) REFERENCES " + TABLE_OPE_BANCAIRE + ", CONSTRAINT FK_TABLE_" + TABLE_META_OPE_VEHICULE + "_" + TABLE_VEHICULE + " FOREIGN KEY(" + TABLE_VEHICULE + "_ID) REFERENCES " + TABLE_VEHICULE + ")";
                cmd.ExecuteNonQuery();
                // Simulated operations reference SIMULATION, so this table must come after it.
                cmd.CommandText = "CREATE TABLE " + TABLE_OPE_SIMULEE + " ( " + TABLE_OPE_SIMULEE + "_ID NUMERIC(10, 0), " + TABLE_SIMULATION + "_ID NUMERIC(10, 0) CONSTRAINT NOT NULL, DESCRIPTION VARCHAR(100), MONTANT NUMERIC(9, 2), TYPE_PERIODE NUMERIC(1, 0), IS_CREDITE LOGICAL, DATE_OPERATION DATETIME, CONSTRAINT PK_TABLE_" + TABLE_OPE_SIMULEE + " PRIMARY KEY(" + TABLE_OPE_SIMULEE + "_ID))";
                cmd.ExecuteNonQuery();
                // TYPE_PERIODE in the CREATE above is a single digit, 0 to 9. This key ties each
                // simulated operation to an existing SIMULATION row, and OPERATION_SIMULEE comes
                // last because no table references it.
                cmd.CommandText = "ALTER TABLE " + TABLE_OPE_SIMULEE + " ADD(CONSTRAINT FK_TABLE_" + TABLE_OPE_SIMULEE + "_" + TABLE_SIMULATION + " FOREIGN KEY(" + TABLE_SIMULATION + "_ID) REFERENCES " + TABLE_SIMULATION + ")";
                cmd.ExecuteNonQuery();
            }
            finally
            {
                // Closing here returns the shared connection to the closed state that every other
                // method expects before it calls Open.
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Returns the version stored for the row labelled 'TallaVo'. Returns null when no such
        /// row exists or when its parts cannot be parsed.
        /// </summary>
        public Version ReadVersionAppComtaGen()
        {
            // La connexion partagée est fermée même si la lecture échoue
            try
            {
                // Unlike the #LECTURE methods, this one has no outer catch. A failure in
                // ExecuteReader or Read reaches the caller after the finally has closed the
                // connection.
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
                
                    // Parsing happens per row, so one bad row does not stop the loop. Example:
                    // stored values 2, 13 and 7 give Version 2.13.7.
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
                return ver;
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Looks up vehicles flagged IS_DELETED that are linked to the given user through
        /// CONDUCTEUR.
        /// </summary>
        public Dictionary<string, Voiture> ReadVoituresSupprimes(string userId)
        {
            // La connexion partagée est fermée même si la lecture échoue
            try
            {
                // The user id is passed in as a string instead of coming from LireIdUserConnecte,
                // so the caller chooses the user. No catch exists here, so an error from the query
                // or from Convert below goes to the caller once the finally has run.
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

                // The query has no ORDER BY, so when a model was deleted more than once, which row
                // ends up last in the dictionary depends on the order Access returns them.
                Dictionary<string, Voiture> listeVoituresSuppr = new Dictionary<string, Voiture>();

                while (reader.Read())
                {
                    Voiture voiture = new Voiture();
                    voiture.Modele = reader["MODELE"].ToString();
                    voiture.PlaqueImmatriculation = reader["PLAQUE_IMMATRICULATION"].ToString();
                    voiture.KmParcourus = Convert.ToDouble(reader["KM_COMPTEUR"]);
                    // Les suppressions s'accumulent : un modèle supprimé plusieurs fois garde sa dernière ligne
                    listeVoituresSuppr[voiture.Modele] = voiture;
                }
                reader.Close();
                return listeVoituresSuppr;
            }
            finally
            {
                ConnexionDB.Close();
            }
        }
        #endregion

        #region #LECTURE
        /// <summary>
        /// Returns the connected user's accounts whose IS_DELETED is true, keyed by name. Any
        /// failure, including a null column that Convert cannot turn into a number or boolean, ends
        /// in the catch and yields an empty dictionary.
        /// </summary>
        public Dictionary<string, CompteBancaireSupprime> ReadComptesBancairesSupprimes()
        {
            try
            {
                ConnexionDB.Open();
                Dictionary<string, CompteBancaireSupprime> listeCompte = new Dictionary<string, CompteBancaireSupprime>();
                // Les comptes supprimés sont les lignes de l'utilisateur marquées IS_DELETED.
                OleDbDataReader reader = CreerCommande("SELECT NOM_COMPTE, SOLDE, NUMERO_COMPTE, IS_COMPTE_CREDIT, IS_COMPTE_PLACEMENT, DATE_DELETED FROM COMPTE_BANCAIRE WHERE USER_ID = ? AND IS_DELETED = ? ORDER BY COMPTE_BANCAIRE_ID", LireIdUserConnecte(), true).ExecuteReader();
                while (reader.Read())
                {
                    CompteBancaireSupprime compte = new CompteBancaireSupprime();
                    compte.Name = reader["NOM_COMPTE"].ToString();
                    compte.SoldeActu = Convert.ToDouble(reader["SOLDE"]);
                    compte.NumeroCompte = reader["NUMERO_COMPTE"].ToString();
                    compte.IsCredit = Convert.ToBoolean(reader["IS_COMPTE_CREDIT"]);
                    compte.IsPlacement = Convert.ToBoolean(reader["IS_COMPTE_PLACEMENT"]);
                    // DATE_DELETED may be empty; LireDate turns that into DateTime.MinValue.
                    compte.DateSuppression = LireDate(reader["DATE_DELETED"]);
                    // Les suppressions s'accumulent : un nom supprimé plusieurs fois garde sa dernière ligne
                    listeCompte[compte.Name] = compte;
                }
                reader.Close();
                return listeCompte;
            }
            catch (Exception ex)
            {
                // Every #LECTURE method ends this way: the catch builds a TallaVoException from
                // the message, an error code and the data folder, then returns an empty result, so
                // callers of these methods get an empty collection instead of null.
                TallaVoException exception = new TallaVoException("ICG-060", ex.Message, "Une erreur est survenue lors de la récupération des comptes bancaires supprimés.", DatabaseManager.GetPathFichiers());
                return new Dictionary<string, CompteBancaireSupprime>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Lists the connected user's investments in id order, with the account name joined in. The
        /// join does not check IS_DELETED, so an investment linked to a deleted account still shows
        /// that account's name.
        /// </summary>
        public List<PlacementBancaire> ReadPlacementsBancaires()
        {
            try
            {
                ConnexionDB.Open();
                List<PlacementBancaire> listePlacements = new List<PlacementBancaire>();
                OleDbDataReader reader = CreerCommande("SELECT PLA.NOM_PLACEMENT, PLA.MONTANT_INVESTI, PLA.VALEUR_ACTUELLE, PLA.DATE_OPERATION, CPTE.NOM_COMPTE, PLA.DATE_ECHEANCE, PLA.PATH_PDF FROM PLACEMENT_BANCAIRE PLA LEFT JOIN COMPTE_BANCAIRE CPTE ON PLA.COMPTE_BANCAIRE_ID = CPTE.COMPTE_BANCAIRE_ID WHERE PLA.USER_ID = ? ORDER BY PLA.PLACEMENT_BANCAIRE_ID", LireIdUserConnecte()).ExecuteReader();
                while (reader.Read())
                {
                    PlacementBancaire placement = new PlacementBancaire();
                    placement.NomPlacement = reader["NOM_PLACEMENT"].ToString();
                    placement.Montant = Convert.ToDouble(reader["MONTANT_INVESTI"]);
                    placement.ValeurActu = Convert.ToDouble(reader["VALEUR_ACTUELLE"]);
                    placement.DateOperation = LireDate(reader["DATE_OPERATION"]);
                    // NOM_COMPTE is DBNull when no account is linked, and ToString turns that into
                    // an empty string.
                    placement.NomCompte = reader["NOM_COMPTE"].ToString();
                    placement.DateEcheance = LireDate(reader["DATE_ECHEANCE"]);
                    // Comme pour le fichier XML, une échéance antérieure à l'opération est repoussée de 100 ans.
                    if (placement.DateOperation > placement.DateEcheance)
                    {
                        // An empty maturity is read as DateTime.MinValue, which is earlier than
                        // any set operation date, so it comes back as MinValue plus 100 years
                        // instead of empty.
                        placement.DateEcheance = placement.DateEcheance.AddYears(100);
                    }
                    // The as cast keeps null for an empty PATH_PDF, whereas ToString would give an
                    // empty string; LireOperation reads PATH_PDF the same way.
                    placement.PdfLinked = reader["PATH_PDF"] as string;
                    listePlacements.Add(placement);
                }
                reader.Close();
                return listePlacements;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-061", ex.Message, "Une erreur est survenue lors de la récupération des placements bancaires.", DatabaseManager.GetPathFichiers());
                return new List<PlacementBancaire>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Returns each distinct year that has a tax row for the connected user, in ascending
        /// order. The write methods create a year's tax row as soon as they need it, so a year can
        /// appear here with no collection recorded.
        /// </summary>
        public List<int> ReadYearsOfLeveesPoubelles()
        {
            try
            {
                ConnexionDB.Open();
                List<int> listeYears = new List<int>();
                // Chaque année de collecte a sa ligne TAXE_COMMUNALE (START_DATE au 1er janvier).
                OleDbDataReader reader = CreerCommande("SELECT YEAR(START_DATE) AS ANNEE FROM TAXE_COMMUNALE WHERE USER_ID = ? GROUP BY YEAR(START_DATE) ORDER BY YEAR(START_DATE)", LireIdUserConnecte()).ExecuteReader();
                while (reader.Read())
                {
                    listeYears.Add(Convert.ToInt32(reader["ANNEE"]));
                }
                reader.Close();
                return listeYears;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-062", ex.Message, "Une erreur est survenue lors du chargement des années de collecte des poubelles.", DatabaseManager.GetPathFichiers());
                return new List<int>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Reads the amount without creating a row, unlike LireIdTaxeCommunale, which the write
        /// methods use and which inserts a missing year.
        /// </summary>
        public double ReadTaxeCommunaleLeveesPoubelles(int year)
        {
            try
            {
                ConnexionDB.Open();
                // 0 quand l'année n'a pas de taxe.
                object taxe = LireValeur("SELECT MIN(MONTANT) FROM TAXE_COMMUNALE WHERE USER_ID = ? AND YEAR(START_DATE) = ?", LireIdUserConnecte(), year);
                // MIN gives a single value even when a year has several tax rows, and NULL when
                // none matches; LireValeur passes that NULL on as DBNull, the one case mapped to 0
                // here.
                return taxe == DBNull.Value ? 0 : Convert.ToDouble(taxe);
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-063", ex.Message, "Une erreur est survenue lors de la récupération de la taxe communale de " + year + ".", DatabaseManager.GetPathFichiers());
                return 0;
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Returns the collections filed under every tax row the user has for that year, in
        /// insertion order. A year with no tax row returns an empty list.
        /// </summary>
        public List<LeveePoubelle> ReadLeveesPoubelles(int year)
        {
            try
            {
                ConnexionDB.Open();
                List<LeveePoubelle> listePoubelles = new List<LeveePoubelle>();
                // Les collectes d'une année sont celles rattachées à la taxe communale de cette année.
                OleDbDataReader reader = CreerCommande("SELECT CD.NB_KG, CD.COUT_COLLECTE, CD.DATE_COLLECTE FROM COLLECTE_DECHET CD, TAXE_COMMUNALE TC WHERE CD.TAXE_COMMUNALE_ID = TC.TAXE_COMMUNALE_ID AND TC.USER_ID = ? AND YEAR(TC.START_DATE) = ? ORDER BY CD.COLLECTE_DECHET_ID", LireIdUserConnecte(), year).ExecuteReader();
                while (reader.Read())
                {
                    LeveePoubelle levee = new LeveePoubelle();
                    levee.NbKg = Convert.ToDouble(reader["NB_KG"]);
                    levee.CoutLevee = Convert.ToDouble(reader["COUT_COLLECTE"]);
                    levee.DateLevee = LireDate(reader["DATE_COLLECTE"]);
                    listePoubelles.Add(levee);
                }
                reader.Close();
                return listePoubelles;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-064", ex.Message, "Une erreur est survenue lors de la récupération des collectes de déchets de " + year + ".", DatabaseManager.GetPathFichiers());
                return new List<LeveePoubelle>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Returns the user's collection settings together with the amount of the tax row they
        /// point to. With no settings row, the LeveePoubelle comes back as its constructor left it.
        /// </summary>
        public LeveePoubelle ReadParametresLeveePoubelle()
        {
            try
            {
                ConnexionDB.Open();
                LeveePoubelle levee = new LeveePoubelle();
                // Une seule ligne de paramètres par utilisateur ; la taxe est le montant de la taxe communale liée.
                OleDbDataReader reader = CreerCommande("SELECT PCD.NB_FREE_PASSAGES, PCD.NB_FREE_KG, PCD.PRIX_KG_SUPPL, PCD.PRIX_PASSAGE_SUPPL, PCD.DATE_DEB, TC.MONTANT FROM PARAMETRES_COLLECTE_DECHET PCD LEFT JOIN TAXE_COMMUNALE TC ON PCD.TAXE_COMMUNALE_ID = TC.TAXE_COMMUNALE_ID WHERE PCD.USER_ID = ?", LireIdUserConnecte()).ExecuteReader();
                // Only the first row is read; WriteFileParametresLeveePoubelle deletes before
                // inserting, so a user normally has one.
                if (reader.Read())
                {
                    levee.NbPassages = Convert.ToInt32(reader["NB_FREE_PASSAGES"]);
                    levee.NbKg = Convert.ToDouble(reader["NB_FREE_KG"]);
                    levee.PrixKgSuppl = Convert.ToDouble(reader["PRIX_KG_SUPPL"]);
                    levee.PrixPassageSuppl = Convert.ToDouble(reader["PRIX_PASSAGE_SUPPL"]);
                    levee.DateLevee = LireDate(reader["DATE_DEB"]);
                    // TC.MONTANT is the amount on the linked tax row, which
                    // WriteFileParametresLeveePoubelle sets for the year of DateLevee.
                    levee.TaxeCommunale = Convert.ToDouble(reader["MONTANT"]);
                }
                reader.Close();
                return levee;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-065", ex.Message, "Une erreur est survenue lors de la récupération des paramètres de collecte de déchets.", DatabaseManager.GetPathFichiers());
                return new LeveePoubelle();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Returns the connected user's active accounts, keyed by name and read in id order.
        /// </summary>
        public Dictionary<string, CompteBancaire> ReadComptesBancaires()
        {
            try
            {
                ConnexionDB.Open();
                Dictionary<string, CompteBancaire> listeCompte = new Dictionary<string, CompteBancaire>();
                OleDbDataReader reader = CreerCommande("SELECT NOM_COMPTE, SOLDE, NUMERO_COMPTE, IS_COMPTE_CREDIT, IS_COMPTE_PLACEMENT FROM COMPTE_BANCAIRE WHERE USER_ID = ? AND IS_DELETED = ? ORDER BY COMPTE_BANCAIRE_ID", LireIdUserConnecte(), false).ExecuteReader();
                while (reader.Read())
                {
                    CompteBancaire compte = new CompteBancaire();
                    compte.Name = reader["NOM_COMPTE"].ToString();
                    compte.SoldeActu = Convert.ToDouble(reader["SOLDE"]);
                    compte.NumeroCompte = reader["NUMERO_COMPTE"].ToString();
                    compte.IsCredit = Convert.ToBoolean(reader["IS_COMPTE_CREDIT"]);
                    compte.IsPlacement = Convert.ToBoolean(reader["IS_COMPTE_PLACEMENT"]);
                    // Add throws on a second active account with the same name, which sends the
                    // method to its catch and an empty dictionary. WriteFileComptes also matches
                    // accounts by name, so names are expected to be unique among active rows.
                    listeCompte.Add(compte.Name, compte);
                }
                reader.Close();
                return listeCompte;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-066", ex.Message, "Une erreur est survenue lors de la récupération des comptes bancaires.", DatabaseManager.GetPathFichiers());
                return new Dictionary<string, CompteBancaire>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// The parameters are passed as false and then the user id, matching the order of the two
        /// "?" in the query; swapped, IS_DELETED would be compared with the id.
        /// </summary>
        public Dictionary<string, Voiture> ReadVoitures()
        {
            try
            {
                ConnexionDB.Open();
                Dictionary<string, Voiture> listeVoiture = new Dictionary<string, Voiture>();
                // Comme ReadVoituresSupprimes, le véhicule est lié à l'utilisateur par CONDUCTEUR.
                OleDbDataReader reader = CreerCommande("SELECT VEH.* FROM VEHICULE VEH, CONDUCTEUR COND WHERE VEH.IS_DELETED = ? AND VEH.VEHICULE_ID = COND.VEHICULE_ID AND COND.USER_ID = ? ORDER BY VEH.VEHICULE_ID", false, LireIdUserConnecte()).ExecuteReader();
                while (reader.Read())
                {
                    Voiture voiture = new Voiture();
                    voiture.Modele = reader["MODELE"].ToString();
                    voiture.PlaqueImmatriculation = reader["PLAQUE_IMMATRICULATION"].ToString();
                    voiture.KmParcourus = Convert.ToDouble(reader["KM_COMPTEUR"]);
                    // Keyed by model. A second active vehicle of the same model makes Add throw,
                    // and the method returns an empty dictionary from its catch.
                    listeVoiture.Add(voiture.Modele, voiture);
                }
                reader.Close();
                return listeVoiture;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-067", ex.Message, "Une erreur est survenue lors de la récupération des véhicules.", DatabaseManager.GetPathFichiers());
                return new Dictionary<string, Voiture>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Labels of the connected user's active categories in id order. NouvelId hands out
        /// increasing ids, so this is the order in which the categories were first inserted.
        /// </summary>
        public List<string> ReadCategories()
        {
            try
            {
                ConnexionDB.Open();
                List<string> listeCategories = new List<string>();
                OleDbDataReader reader = CreerCommande("SELECT LABEL FROM CATEGORIE_ACHAT WHERE USER_ID = ? AND IS_DELETED = ? ORDER BY CATEGORIE_ACHAT_ID", LireIdUserConnecte(), false).ExecuteReader();
                while (reader.Read())
                {
                    listeCategories.Add(reader["LABEL"].ToString());
                }
                reader.Close();
                return listeCategories;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-068", ex.Message, "Une erreur est survenue lors de la récupération des catégories.", DatabaseManager.GetPathFichiers());
                return new List<string>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Reads every active user, not only the connected one; unlike the other #LECTURE methods,
        /// it does not filter on a USER_ID.
        /// </summary>
        public Dictionary<string, User> ReadUsers()
        {
            try
            {
                ConnexionDB.Open();
                Dictionary<string, User> listeUsers = new Dictionary<string, User>();
                OleDbDataReader reader = CreerCommande("SELECT * FROM [USER] WHERE IS_DELETED = ? ORDER BY USER_ID", false).ExecuteReader();
                while (reader.Read())
                {
                    User newUser = new User();
                    newUser.Name = reader["USER_NAME"].ToString();
                    // La table USER n'a pas de colonne pour le dossier : il prend le nom, comme à la
                    // création du profil.
                    newUser.NameFolder = newUser.Name;
                    newUser.ImgUri = reader["PATH_IMG"].ToString();
                    newUser.CodeForeground = reader["POLICE_COLOR"].ToString();
                    newUser.CodeCouleur = reader["BACKGROUND_COLOR"].ToString();
                    // IS_BANDEAU_USED and IS_REGISTER_NEWS are LOGICAL columns; a stored NULL in
                    // either makes Convert.ToBoolean throw and the method returns an empty
                    // dictionary.
                    newUser.IsBandeauUsed = Convert.ToBoolean(reader["IS_BANDEAU_USED"]);
                    newUser.FolderOutput = reader["FOLDER_OUTPUT"].ToString();
                    newUser.IsRegisteredByMail = Convert.ToBoolean(reader["IS_REGISTER_NEWS"]);
                    newUser.AdrMail = reader["EMAIL_ADDRESS"].ToString();
                    // Keyed by name, the same key WriteInFileAllUsers uses to find rows through
                    // USER_NAME.
                    listeUsers.Add(newUser.Name, newUser);
                }
                reader.Close();
                return listeUsers;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-069", ex.Message, "Une erreur est survenue lors de la récupération des utilisateurs.", DatabaseManager.GetPathFichiers());
                return new Dictionary<string, User>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Comme les fichiers XML par année, rend les opérations des années entières de dateDeb à
        /// dateFin.
        /// </summary>
        public List<OperationBancaire> ReadOperationsBancaires(DateTime dateDeb, DateTime dateFin)
        {
            try
            {
                ConnexionDB.Open();
                List<OperationBancaire> listeOpeBancaires = new List<OperationBancaire>();
                // Parameter order follows the "?" marks: user id, IS_TEMPLATE false, IS_HOLIDAYS
                // false, then the two years. Only the Year of each date is used, so dateDeb in
                // March of year N and dateFin in June of year N+1 return every operation of both
                // years. The IS NULL test keeps out vehicle operations, which
                // ReadOperationsBancairesAuto returns.
                OleDbDataReader reader = CreerCommande(SELECT_OPERATIONS + " WHERE OPE.USER_ID = ? AND OPE.IS_TEMPLATE = ? AND OPE.IS_HOLIDAYS = ? AND META.OPERATION_BANCAIRE_ID IS NULL AND YEAR(OPE.DATE_OPERATION) BETWEEN ? AND ? ORDER BY OPE.OPERATION_BANCAIRE_ID", LireIdUserConnecte(), false, false, dateDeb.Year, dateFin.Year).ExecuteReader();
                while (reader.Read())
                {
                    OperationBancaire opeBanc = new OperationBancaire();
                    // LireOperation receives a plain OperationBancaire here, so it skips the
                    // vehicle columns even though the query selects them.
                    LireOperation(reader, opeBanc);
                    listeOpeBancaires.Add(opeBanc);
                }
                reader.Close();
                return listeOpeBancaires;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-070", ex.Message, "Une erreur est survenue lors de la récupération des opérations bancaires.", DatabaseManager.GetPathFichiers());
                return new List<OperationBancaire>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        public List<OperationBancaireAuto> ReadOperationsBancairesAuto(DateTime dateDeb, DateTime dateFin)
        {
            try
            {
                ConnexionDB.Open();
                List<OperationBancaireAuto> listeOpeBancaires = new List<OperationBancaireAuto>();
                // Une opération liée à un véhicule a sa ligne METAS_OPE_VEHICULE.
                OleDbDataReader reader = CreerCommande(SELECT_OPERATIONS + " WHERE OPE.USER_ID = ? AND OPE.IS_TEMPLATE = ? AND OPE.IS_HOLIDAYS = ? AND META.OPERATION_BANCAIRE_ID IS NOT NULL AND YEAR(OPE.DATE_OPERATION) BETWEEN ? AND ? ORDER BY OPE.OPERATION_BANCAIRE_ID", LireIdUserConnecte(), false, false, dateDeb.Year, dateFin.Year).ExecuteReader();
                while (reader.Read())
                {
                    OperationBancaireAuto opeBanc = new OperationBancaireAuto();
                    // opeBanc is an OperationBancaireAuto, so LireOperation also fills model,
                    // litres and kilometres from the META and VEHICULE joins.
                    LireOperation(reader, opeBanc);
                    listeOpeBancaires.Add(opeBanc);
                }
                reader.Close();
                return listeOpeBancaires;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-071", ex.Message, "Une erreur est survenue lors de la récupération des opérations bancaires liées à un véhicule.", DatabaseManager.GetPathFichiers());
                return new List<OperationBancaireAuto>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// A template is an OPERATION_BANCAIRE row with IS_TEMPLATE true plus a
        /// TEMPLATE_OPE_BANCAIRE row of type TEMPLATE_BANCAIRE that is not deleted. Neither the
        /// holiday flag nor the META join is filtered here.
        /// </summary>
        public Dictionary<string, TemplateOperationBancaire> ReadTemplatesOperationsBancaires()
        {
            try
            {
                ConnexionDB.Open();
                Dictionary<string, TemplateOperationBancaire> listeTemplates = new Dictionary<string, TemplateOperationBancaire>();
                OleDbDataReader reader = CreerCommande(SELECT_OPERATIONS + " WHERE OPE.USER_ID = ? AND OPE.IS_TEMPLATE = ? AND TPL.TYPE_TEMPLATE = ? AND TPL.IS_DELETED = ? ORDER BY OPE.OPERATION_BANCAIRE_ID", LireIdUserConnecte(), true, TEMPLATE_BANCAIRE, false).ExecuteReader();
                while (reader.Read())
                {
                    TemplateOperationBancaire template = new TemplateOperationBancaire();
                    LireOperation(reader, template);
                    template.NomTemplate = reader["NOM_TEMPLATE"].ToString();
                    // NOM_DEPENSE and NOM_PRET come through LEFT JOINs and become empty strings
                    // when the template has no planned spending or loan.
                    template.NomDepensePrevue = reader["NOM_DEPENSE"].ToString();
                    template.NomPret = reader["NOM_PRET"].ToString();
                    // Template names must be unique among the user's live templates of this type;
                    // a duplicate makes Add throw and the catch returns an empty dictionary.
                    listeTemplates.Add(template.NomTemplate, template);
                }
                reader.Close();
                return listeTemplates;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-072", ex.Message, "Une erreur est survenue lors de la récupération des templates pour les opérations bancaires.", DatabaseManager.GetPathFichiers());
                return new Dictionary<string, TemplateOperationBancaire>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Same query and mapping as ReadTemplatesOperationsBancaires, except for the TEMPLATE_AUTO
        /// type value and the object created for each row.
        /// </summary>
        public Dictionary<string, TemplateOperationBancaireAuto> ReadTemplatesOperationsBancairesAuto()
        {
            try
            {
                ConnexionDB.Open();
                Dictionary<string, TemplateOperationBancaireAuto> listeTemplates = new Dictionary<string, TemplateOperationBancaireAuto>();
                OleDbDataReader reader = CreerCommande(SELECT_OPERATIONS + " WHERE OPE.USER_ID = ? AND OPE.IS_TEMPLATE = ? AND TPL.TYPE_TEMPLATE = ? AND TPL.IS_DELETED = ? ORDER BY OPE.OPERATION_BANCAIRE_ID", LireIdUserConnecte(), true, TEMPLATE_AUTO, false).ExecuteReader();
                while (reader.Read())
                {
                    TemplateOperationBancaireAuto template = new TemplateOperationBancaireAuto();
                    LireOperation(reader, template);
                    template.NomTemplate = reader["NOM_TEMPLATE"].ToString();
                    template.NomDepensePrevue = reader["NOM_DEPENSE"].ToString();
                    template.NomPret = reader["NOM_PRET"].ToString();
                    listeTemplates.Add(template.NomTemplate, template);
                }
                reader.Close();
                return listeTemplates;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-073", ex.Message, "Une erreur est survenue lors de la récupération des templates pour les opérations bancaires liées à un véhicule.", DatabaseManager.GetPathFichiers());
                return new Dictionary<string, TemplateOperationBancaireAuto>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Internal templates carry the credited account's name from the CRED join on
        /// COMPTE_BANCAIRE_CREDITE_ID. No loan name is read, matching
        /// WriteInFileTemplateOpeInterne, which stores none.
        /// </summary>
        public Dictionary<string, OperationBancaireInterne> ReadTemplatesOperationsBancairesInternes()
        {
            try
            {
                ConnexionDB.Open();
                Dictionary<string, OperationBancaireInterne> listeTemplates = new Dictionary<string, OperationBancaireInterne>();
                OleDbDataReader reader = CreerCommande(SELECT_OPERATIONS + " WHERE OPE.USER_ID = ? AND OPE.IS_TEMPLATE = ? AND TPL.TYPE_TEMPLATE = ? AND TPL.IS_DELETED = ? ORDER BY OPE.OPERATION_BANCAIRE_ID", LireIdUserConnecte(), true, TEMPLATE_INTERNE, false).ExecuteReader();
                while (reader.Read())
                {
                    OperationBancaireInterne template = new OperationBancaireInterne();
                    LireOperation(reader, template);
                    // NOM_COMPTE_CREDITE is the alias set in SELECT_OPERATIONS; it is needed
                    // because the query selects NOM_COMPTE from two joins of COMPTE_BANCAIRE.
                    template.NomCompteCredite = reader["NOM_COMPTE_CREDITE"].ToString();
                    template.NomTemplate = reader["NOM_TEMPLATE"].ToString();
                    template.NomDepensePrevue = reader["NOM_DEPENSE"].ToString();
                    listeTemplates.Add(template.NomTemplate, template);
                }
                reader.Close();
                return listeTemplates;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-074", ex.Message, "Une erreur est survenue lors de la récupération des templates pour les opérations bancaires internes.", DatabaseManager.GetPathFichiers());
                return new Dictionary<string, OperationBancaireInterne>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Planned spending of the connected user that is not deleted, in id order, with the
        /// account name from a LEFT JOIN.
        /// </summary>
        public List<DepensePrevue> ReadDepensesPrevues()
        {
            try
            {
                ConnexionDB.Open();
                List<DepensePrevue> listeDP = new List<DepensePrevue>();
                OleDbDataReader reader = CreerCommande("SELECT DEP.NOM_DEPENSE, DEP.DATE_FIRST_TIME, DEP.EXPECTED_AMOUNT, DEP.CURRENT_AMOUNT, DEP.COUNT_BY_YEAR, DEP.DATE_LAST_SPENDING, CPTE.NOM_COMPTE FROM DEPENSE_PREVUE DEP LEFT JOIN COMPTE_BANCAIRE CPTE ON DEP.COMPTE_BANCAIRE_ID = CPTE.COMPTE_BANCAIRE_ID WHERE DEP.USER_ID = ? AND DEP.IS_DELETED = ? ORDER BY DEP.DEPENSE_PREVUE_ID", LireIdUserConnecte(), false).ExecuteReader();
                while (reader.Read())
                {
                    // Constructor arguments come in the order name, first date, expected amount,
                    // current amount, count per year, account name; the last-spending date is set
                    // separately on the next line.
                    DepensePrevue dp = new DepensePrevue(reader["NOM_DEPENSE"].ToString(), LireDate(reader["DATE_FIRST_TIME"]), Convert.ToDouble(reader["EXPECTED_AMOUNT"]),
                        Convert.ToDouble(reader["CURRENT_AMOUNT"]), Convert.ToInt32(reader["COUNT_BY_YEAR"]), reader["NOM_COMPTE"].ToString());
                    dp.LastSpending = LireDate(reader["DATE_LAST_SPENDING"]);
                    listeDP.Add(dp);
                }
                reader.Close();
                return listeDP;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-075", ex.Message, "Une erreur est survenue lors de la récupération des dépenses prévues.", DatabaseManager.GetPathFichiers());
                return new List<DepensePrevue>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// All of the user's loans, current or finished; the table has no deletion flag, so there
        /// is nothing else to filter.
        /// </summary>
        public List<PretFinancier> ReadAllPrets()
        {
            try
            {
                ConnexionDB.Open();
                List<PretFinancier> listePrets = new List<PretFinancier>();
                OleDbDataReader reader = CreerCommande("SELECT NOM_PRET, MONTANT_EMPRUNTE, MENSUALITE, DUREE_NB_MOIS, IS_EN_COURS, MONTANT_VERSE, NB_MENSUALITES_PAYEES, DATE_START FROM PRET_FINANCIER WHERE USER_ID = ? ORDER BY PRET_FINANCIER_ID", LireIdUserConnecte()).ExecuteReader();
                while (reader.Read())
                {
                    // Arguments follow the constructor's order: name, amount borrowed, monthly
                    // payment, duration in months, in-progress flag, amount paid, payments made,
                    // start date. A NULL in any numeric or boolean column makes Convert throw and
                    // the list comes back empty.
                    PretFinancier pret = new PretFinancier(reader["NOM_PRET"].ToString(), Convert.ToDouble(reader["MONTANT_EMPRUNTE"]), Convert.ToDouble(reader["MENSUALITE"]),
                        Convert.ToInt32(reader["DUREE_NB_MOIS"]), Convert.ToBoolean(reader["IS_EN_COURS"]), Convert.ToDouble(reader["MONTANT_VERSE"]),
                        Convert.ToInt32(reader["NB_MENSUALITES_PAYEES"]), LireDate(reader["DATE_START"]));
                    listePrets.Add(pret);
                }
                reader.Close();
                return listePrets;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-076", ex.Message, "Une erreur est survenue lors de la récupération des prêts.", DatabaseManager.GetPathFichiers());
                return new List<PretFinancier>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Opérations de vacances de l'utilisateur nommé, sur les années entières de dateDeb à
        /// dateFin.
        /// </summary>
        public List<OpeBancaireVacances> ReadOperationsBancairesVacances(DateTime dateDeb, DateTime dateFin, string user)
        {
            try
            {
                ConnexionDB.Open();
                List<OpeBancaireVacances> listeOpeBancaires = new List<OpeBancaireVacances>();
                // The user comes from the name passed in, through LireIdUser, not from the
                // connected user. An unknown name gives DBNull, "USER_ID = NULL" matches nothing,
                // and the list is empty. IS_HOLIDAYS is true here, the reverse of
                // ReadOperationsBancaires.
                OleDbDataReader reader = CreerCommande(SELECT_OPERATIONS + " WHERE OPE.USER_ID = ? AND OPE.IS_TEMPLATE = ? AND OPE.IS_HOLIDAYS = ? AND META.OPERATION_BANCAIRE_ID IS NULL AND YEAR(OPE.DATE_OPERATION) BETWEEN ? AND ? ORDER BY OPE.OPERATION_BANCAIRE_ID", LireIdUser(user), false, true, dateDeb.Year, dateFin.Year).ExecuteReader();
                while (reader.Read())
                {
                    OpeBancaireVacances opeBanc = new OpeBancaireVacances();
                    LireOperation(reader, opeBanc);
                    // NameUser is set from the argument so that WriteInFileOpeBancaireVacances can
                    // later resolve the same owner.
                    opeBanc.NameUser = user;
                    listeOpeBancaires.Add(opeBanc);
                }
                reader.Close();
                return listeOpeBancaires;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-077", ex.Message, "Une erreur est survenue lors des opérations bancaires pendant les vacances.", DatabaseManager.GetPathFichiers());
                return new List<OpeBancaireVacances>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Holiday counterpart of ReadOperationsBancairesAuto: same filters with IS_HOLIDAYS true,
        /// and the user is taken from the name passed in.
        /// </summary>
        public List<OpeBancaireAutoVacances> ReadOperationsBancairesAutoVacances(DateTime dateDeb, DateTime dateFin, string user)
        {
            try
            {
                ConnexionDB.Open();
                List<OpeBancaireAutoVacances> listeOpeBancaires = new List<OpeBancaireAutoVacances>();
                OleDbDataReader reader = CreerCommande(SELECT_OPERATIONS + " WHERE OPE.USER_ID = ? AND OPE.IS_TEMPLATE = ? AND OPE.IS_HOLIDAYS = ? AND META.OPERATION_BANCAIRE_ID IS NOT NULL AND YEAR(OPE.DATE_OPERATION) BETWEEN ? AND ? ORDER BY OPE.OPERATION_BANCAIRE_ID", LireIdUser(user), false, true, dateDeb.Year, dateFin.Year).ExecuteReader();
                while (reader.Read())
                {
                    OpeBancaireAutoVacances opeBanc = new OpeBancaireAutoVacances();
                    LireOperation(reader, opeBanc);
                    opeBanc.NameUser = user;
                    listeOpeBancaires.Add(opeBanc);
                }
                reader.Close();
                return listeOpeBancaires;
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-078", ex.Message, "Une erreur est survenue lors des opérations bancaires liées à un véhicules, effectuées pendant les vacances.", DatabaseManager.GetPathFichiers());
                return new List<OpeBancaireAutoVacances>();
            }
            finally
            {
                ConnexionDB.Close();
            }
        }
        #endregion

        #region #ECRITURE
        /// <summary>
        /// Met à jour la ligne 'TallaVo' que lit ReadVersionAppComtaGen, ou la crée.
        /// </summary>
        public void WriteFileVersionAppTallaVo(Version ver)
        {
            // A null version writes nothing and opens no connection.
            if (ver != null)
            {
                try
                {
                    ConnexionDB.Open();
                    // Executer returns the number of rows changed, so 0 means no 'TallaVo' row yet
                    // and the INSERT creates it with the next free APPLICATION_ID. Major, Minor
                    // and Build fill the three columns that ReadVersionAppComtaGen reads back in
                    // the same order.
                    if (Executer("UPDATE APPLICATION SET VERSION_DESIGN = ?, VERSION_FUNCTIONALITY = ?, VERSION_DEBUG = ? WHERE LABEL = ?", ver.Major, ver.Minor, ver.Build, "TallaVo") == 0)
                    {
                        Executer("INSERT INTO APPLICATION (APPLICATION_ID, LABEL, VERSION_DESIGN, VERSION_FUNCTIONALITY, VERSION_DEBUG) VALUES (?, ?, ?, ?, ?)", NouvelId(TABLE_APPLICATION), "TallaVo", ver.Major, ver.Minor, ver.Build);
                    }
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-079", ex.Message, "Une erreur est survenue lors de la configuration de l'application.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        /// <summary>
        /// Marque supprimé le véhicule actif de ce modèle ; sans véhicule actif, une ligne supprimée
        /// est ajoutée.
        /// </summary>
        public void WriteInFileVoituresDeleted(VoitureSupprimee car)
        {
            if (car != null)
            {
                try
                {
                    ConnexionDB.Open();
                    // Read once and reused for the UPDATE and both INSERTs, so all of them refer
                    // to the same user.
                    object userId = LireIdUserConnecte();
                    // The subquery limits the match to vehicles linked to this user through
                    // CONDUCTEUR. Example: if the user has an active vehicle whose MODELE equals
                    // car.Modele, that row gets IS_DELETED true and the given date, and nothing is
                    // inserted.
                    if (Executer("UPDATE VEHICULE SET IS_DELETED = ?, DATE_DELETED = ? WHERE MODELE = ? AND IS_DELETED = ? AND VEHICULE_ID IN (SELECT VEHICULE_ID FROM CONDUCTEUR WHERE USER_ID = ?)", true, car.DateSuppression, car.Modele, false, userId) == 0)
                    {
                        // The id is computed before either INSERT because CONDUCTEUR needs it.
                        // VEHICULE is inserted first because the CONDUCTEUR foreign key requires
                        // the vehicle row to exist.
                        int idVehicule = NouvelId(TABLE_VEHICULE);
                        Executer("INSERT INTO VEHICULE (VEHICULE_ID, MODELE, PLAQUE_IMMATRICULATION, KM_COMPTEUR, IS_DELETED, DATE_DELETED) VALUES (?, ?, ?, ?, ?, ?)", idVehicule, car.Modele, car.PlaqueImmatriculation, car.KmParcourus, true, car.DateSuppression);
                        Executer("INSERT INTO CONDUCTEUR (CONDUCTEUR_ID, USER_ID, VEHICULE_ID) VALUES (?, ?, ?)", NouvelId(TABLE_CONDUCTEUR), userId, idVehicule);
                    }
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-080", ex.Message, "Une erreur est survenue lors de l'encodage de la voiture à supprimer.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        /// <summary>
        /// Marque supprimé le compte actif de ce nom ; sans compte actif, une ligne supprimée est
        /// ajoutée.
        /// </summary>
        public void WriteInFileCompteBancairesDeleted(CompteBancaireSupprime cpte)
        {
            if (cpte != null)
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    // If the user has several active rows with this name, every one of them is
                    // flagged.
                    if (Executer("UPDATE COMPTE_BANCAIRE SET IS_DELETED = ?, DATE_DELETED = ? WHERE USER_ID = ? AND NOM_COMPTE = ? AND IS_DELETED = ?", true, cpte.DateSuppression, userId, cpte.Name, false) == 0)
                    {
                        Executer("INSERT INTO COMPTE_BANCAIRE (COMPTE_BANCAIRE_ID, USER_ID, NOM_COMPTE, SOLDE, NUMERO_COMPTE, IS_COMPTE_CREDIT, IS_COMPTE_PLACEMENT, IS_DELETED, DATE_DELETED) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                            NouvelId(TABLE_COMPTE_BANCAIRE), userId, cpte.Name, cpte.SoldeActu, cpte.NumeroCompte, cpte.IsCredit, cpte.IsPlacement, true, cpte.DateSuppression);
                    }
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-081", ex.Message, "Une erreur est survenue lors de l'encodage du compte à supprimer.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        public void WriteInFilePlacements(PlacementBancaire placement)
        {
            if (placement != null)
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    // Always inserts; there is no update by name. The account is resolved inside
                    // the argument list before the INSERT runs, and an unknown or deleted account
                    // gives DBNull, so COMPTE_BANCAIRE_ID stays null.
                    Executer("INSERT INTO PLACEMENT_BANCAIRE (PLACEMENT_BANCAIRE_ID, USER_ID, COMPTE_BANCAIRE_ID, NOM_PLACEMENT, MONTANT_INVESTI, VALEUR_ACTUELLE, DATE_OPERATION, DATE_ECHEANCE, PATH_PDF) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                        NouvelId(TABLE_PLACEMENT), userId, LireIdCompte(userId, placement.NomCompte), placement.NomPlacement, placement.Montant, placement.ValeurActu, placement.DateOperation, placement.DateEcheance, placement.PdfLinked);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-082", ex.Message, "Une erreur est survenue lors de l'encodage du placement bancaire.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        public void WriteTaxeCommunaleInFileLeveesPoubelles(double taxe, int year)
        {
            try
            {
                ConnexionDB.Open();
                // C# evaluates arguments left to right, so LireIdTaxeCommunale runs its SELECT,
                // and its INSERT when needed, before the UPDATE command is built; the UPDATE then
                // finds a row even for a year that had no tax yet.
                Executer("UPDATE TAXE_COMMUNALE SET MONTANT = ? WHERE TAXE_COMMUNALE_ID = ?", taxe, LireIdTaxeCommunale(LireIdUserConnecte(), year));
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-083", ex.Message, "Une erreur est survenue lors de l'encodage de la taxe communale.", DatabaseManager.GetPathFichiers());
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// levee is not checked for null; a null value fails when DateLevee is read, inside the
        /// try, and ends in the catch.
        /// </summary>
        public void WriteInFileLeveesPoubelles(LeveePoubelle levee)
        {
            try
            {
                // The tax row for the collection's year is created with MONTANT 0 when missing, so
                // recording a collection can also add a year to ReadYearsOfLeveesPoubelles.
                ConnexionDB.Open();
                // La collecte est rattachée à la taxe communale de l'année de sa date.
                Executer("INSERT INTO COLLECTE_DECHET (COLLECTE_DECHET_ID, TAXE_COMMUNALE_ID, NB_KG, COUT_COLLECTE, DATE_COLLECTE) VALUES (?, ?, ?, ?, ?)",
                    NouvelId(TABLE_COLLECTE_DECHET), LireIdTaxeCommunale(LireIdUserConnecte(), levee.DateLevee.Year), levee.NbKg, levee.CoutLevee, levee.DateLevee);
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-084", ex.Message, "Une erreur est survenue lors de l'encodage de la collecte de déchets.", DatabaseManager.GetPathFichiers());
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        /// <summary>
        /// Remplace la ligne de paramètres de l'utilisateur. La taxe est le montant de la taxe
        /// communale de l'année de DateLevee.
        /// </summary>
        public void WriteFileParametresLeveePoubelle(LeveePoubelle levee)
        {
            if (levee != null)
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    // The tax row is found or created for the year of DateLevee, and its id is
                    // reused for both the amount UPDATE and the settings INSERT.
                    object idTaxe = LireIdTaxeCommunale(userId, levee.DateLevee.Year);
                    Executer("UPDATE TAXE_COMMUNALE SET MONTANT = ? WHERE TAXE_COMMUNALE_ID = ?", levee.TaxeCommunale, idTaxe);
                    // Deleting first leaves a single settings row per user once the INSERT below
                    // has run, which is what the single Read in ReadParametresLeveePoubelle
                    // expects.
                    Executer("DELETE FROM PARAMETRES_COLLECTE_DECHET WHERE USER_ID = ?", userId);
                    Executer("INSERT INTO PARAMETRES_COLLECTE_DECHET (PARAMETRES_COLLECTE_DECHET_ID, USER_ID, TAXE_COMMUNALE_ID, DATE_DEB, PRIX_PASSAGE_SUPPL, PRIX_KG_SUPPL, NB_FREE_PASSAGES, NB_FREE_KG) VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
                        NouvelId(TABLE_PARAMS_COLLECTE_DECHETS), userId, idTaxe, levee.DateLevee, levee.PrixPassageSuppl, levee.PrixKgSuppl, levee.NbPassages, levee.NbKg);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-085", ex.Message, "Une erreur est survenue lors de l'encodage des paramètres de collecte des déchets.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        /// <summary>
        /// La liste remplace les comptes actifs : un compte du même nom est mis à jour, un nouveau
        /// est ajouté, un compte absent de la liste est marqué supprimé.
        /// </summary>
        public void WriteFileComptes(List<CompteBancaire> listeComptes)
        {
            if (listeComptes != null)
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    // Each account is matched on user, name and IS_DELETED false. An UPDATE that
                    // changes 0 rows means there is no active account of that name, so one is
                    // inserted, with no DATE_DELETED.
                    foreach (CompteBancaire compte in listeComptes)
                    {
                        if (Executer("UPDATE COMPTE_BANCAIRE SET SOLDE = ?, NUMERO_COMPTE = ?, IS_COMPTE_CREDIT = ?, IS_COMPTE_PLACEMENT = ? WHERE USER_ID = ? AND NOM_COMPTE = ? AND IS_DELETED = ?",
                            compte.SoldeActu, compte.NumeroCompte, compte.IsCredit, compte.IsPlacement, userId, compte.Name, false) == 0)
                        {
                            Executer("INSERT INTO COMPTE_BANCAIRE (COMPTE_BANCAIRE_ID, USER_ID, NOM_COMPTE, SOLDE, NUMERO_COMPTE, IS_COMPTE_CREDIT, IS_COMPTE_PLACEMENT, IS_DELETED) VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
                                NouvelId(TABLE_COMPTE_BANCAIRE), userId, compte.Name, compte.SoldeActu, compte.NumeroCompte, compte.IsCredit, compte.IsPlacement, false);
                        }
                    }
                    // The four base values fill SET IS_DELETED, SET DATE_DELETED, USER_ID and the
                    // WHERE IS_DELETED, in that order, and RetirerAbsents appends the names after
                    // them. Example: list A, B with active rows A and C gives A updated, B
                    // inserted and C flagged deleted at the current time. An empty list flags
                    // every active account of the user.
                    RetirerAbsents("UPDATE COMPTE_BANCAIRE SET IS_DELETED = ?, DATE_DELETED = ? WHERE USER_ID = ? AND IS_DELETED = ?", "NOM_COMPTE", listeComptes.Select(compte => compte.Name), true, DateTime.Now, userId, false);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-086", ex.Message, "Une erreur est survenue lors de l'encodage des comptes bancaires.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        /// <summary>
        /// La liste remplace les véhicules actifs de l'utilisateur, comme WriteFileComptes ; un
        /// nouveau véhicule reçoit sa ligne CONDUCTEUR.
        /// </summary>
        public void WriteFileVoitures(List<Voiture> listeVoitures)
        {
            if (listeVoitures != null)
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    foreach (Voiture voiture in listeVoitures)
                    {
                        // Matches the user's active vehicle of the same model through CONDUCTEUR.
                        // The model itself is never changed by this UPDATE, since it is the key.
                        if (Executer("UPDATE VEHICULE SET PLAQUE_IMMATRICULATION = ?, KM_COMPTEUR = ? WHERE MODELE = ? AND IS_DELETED = ? AND VEHICULE_ID IN (SELECT VEHICULE_ID FROM CONDUCTEUR WHERE USER_ID = ?)",
                            voiture.PlaqueImmatriculation, voiture.KmParcourus, voiture.Modele, false, userId) == 0)
                        {
                            // NouvelId is called inside the loop, after the previous iteration's
                            // INSERT, so each new vehicle gets the next max plus one.
                            int idVehicule = NouvelId(TABLE_VEHICULE);
                            Executer("INSERT INTO VEHICULE (VEHICULE_ID, MODELE, PLAQUE_IMMATRICULATION, KM_COMPTEUR, IS_DELETED) VALUES (?, ?, ?, ?, ?)", idVehicule, voiture.Modele, voiture.PlaqueImmatriculation, voiture.KmParcourus, false);
                            Executer("INSERT INTO CONDUCTEUR (CONDUCTEUR_ID, USER_ID, VEHICULE_ID) VALUES (?, ?, ?)", NouvelId(TABLE_CONDUCTEUR), userId, idVehicule);
                        }
                    }
                    // Here the base values are true, now, false and userId, following the order of
                    // the "?" marks in this query, which differs from the one in WriteFileComptes.
                    RetirerAbsents("UPDATE VEHICULE SET IS_DELETED = ?, DATE_DELETED = ? WHERE IS_DELETED = ? AND VEHICULE_ID IN (SELECT VEHICULE_ID FROM CONDUCTEUR WHERE USER_ID = ?)", "MODELE", listeVoitures.Select(voiture => voiture.Modele), true, DateTime.Now, false, userId);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-087", ex.Message, "Une erreur est survenue lors de l'encodage des véhicules.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        /// <summary>
        /// La liste remplace les catégories actives, comme WriteFileComptes.
        /// </summary>
        public void WriteFileCategories(List<string> listeCategories)
        {
            if (listeCategories != null)
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    foreach (string catName in listeCategories)
                    {
                        // A category holds only its label, so an existing one needs no UPDATE.
                        // LireIdCategorie returns DBNull when no active row has this label, and
                        // only then is a row inserted.
                        if (LireIdCategorie(userId, catName) == DBNull.Value)
                        {
                            Executer("INSERT INTO CATEGORIE_ACHAT (CATEGORIE_ACHAT_ID, USER_ID, LABEL, IS_DELETED) VALUES (?, ?, ?, ?)", NouvelId(TABLE_CATEGORIE_ACHAT), userId, catName, false);
                        }
                    }
                    // Categories left out of the list get IS_DELETED true but keep their rows, so
                    // operations that point to them still show their label through
                    // SELECT_OPERATIONS, whose join does not check IS_DELETED.
                    RetirerAbsents("UPDATE CATEGORIE_ACHAT SET IS_DELETED = ?, DATE_DELETED = ? WHERE USER_ID = ? AND IS_DELETED = ?", "LABEL", listeCategories, true, DateTime.Now, userId, false);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-088", ex.Message, "Une erreur est survenue lors de l'encodage des catégories.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        public void WriteInFileOpeBancaire(OperationBancaire opeBanc)
        {
            if (opeBanc != null)
            {
                try
                {
                    ConnexionDB.Open();
                    // Not a holiday and not a template. InsererOperation checks the runtime type,
                    // so the same call serves plain and vehicle operations.
                    InsererOperation(opeBanc, LireIdUserConnecte(), false, false);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-089", ex.Message, "Une erreur est survenue lors de l'encodage de l'opération bancaire.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        public void WriteInFileOpeBancaireAuto(OperationBancaireAuto opeBanc)
        {
            if (opeBanc != null)
            {
                try
                {
                    ConnexionDB.Open();
                    // Same call as in WriteInFileOpeBancaire; the OperationBancaireAuto instance
                    // makes InsererOperation also add the METAS_OPE_VEHICULE row.
                    InsererOperation(opeBanc, LireIdUserConnecte(), false, false);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-090", ex.Message, "Une erreur est survenue lors de l'encodage de l'opération bancaire liée à un véhicule.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        public void WriteInFileTemplateOpeBancaire(TemplateOperationBancaire opeBanc)
        {
            // Comme pour le fichier XML, un template sans nom n'est pas enregistré.
            if (opeBanc != null && opeBanc.NomTemplate != string.Empty)
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    // InsererOperation runs first, as an argument, and writes the operation with
                    // IS_TEMPLATE true; its returned id then links the TEMPLATE_OPE_BANCAIRE row.
                    // No credited account is stored for this type.
                    InsererTemplate(InsererOperation(opeBanc, userId, false, true), userId, opeBanc.NomTemplate, TEMPLATE_BANCAIRE, null, opeBanc.NomDepensePrevue, opeBanc.NomPret);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-091", ex.Message, "Une erreur est survenue lors de l'encodage d'un template d'opération bancaire.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        public void WriteInFileTemplateOpeBancaireAuto(TemplateOperationBancaireAuto opeBanc)
        {
            if (opeBanc != null && opeBanc.NomTemplate != string.Empty)
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    // Same sequence as WriteInFileTemplateOpeBancaire with TEMPLATE_AUTO. If the
                    // object is an OperationBancaireAuto, InsererOperation also adds its
                    // METAS_OPE_VEHICULE row before the template row.
                    InsererTemplate(InsererOperation(opeBanc, userId, false, true), userId, opeBanc.NomTemplate, TEMPLATE_AUTO, null, opeBanc.NomDepensePrevue, opeBanc.NomPret);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-092", ex.Message, "Une erreur est survenue lors de l'encodage d'un template d'opération bancaire liée à un véhicule.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        public void WriteInFileTemplateOpeInterne(OperationBancaireInterne opeBanc)
        {
            // Il faut un nom et un compte crédité, comme pour le fichier XML.
            if (opeBanc != null && (opeBanc.NomTemplate != string.Empty && opeBanc.NomCompteCredite != string.Empty))
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    // The credited account is resolved by name among the user's active accounts.
                    // No loan is linked: null is passed, the PRET_FINANCIER_ID lookup matches
                    // nothing and the column stays empty.
                    InsererTemplate(InsererOperation(opeBanc, userId, false, true), userId, opeBanc.NomTemplate, TEMPLATE_INTERNE, opeBanc.NomCompteCredite, opeBanc.NomDepensePrevue, null);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-093", ex.Message, "Une erreur est survenue lors de l'encodage d'un template d'opération bancaire interne.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        /// <summary>
        /// La liste remplace les utilisateurs actifs. Un profil renommé garde son dossier
        /// (NameFolder, l'ancien nom) : sa ligne est retrouvée par le nom ou par ce dossier. Les
        /// nouveaux profils sont ajoutés ensuite par WriteInFileUsers.
        /// </summary>
        public void WriteInFileAllUsers(List<User> listUsers)
        {
            if (listUsers != null)
            {
                // Users that no UPDATE matched are collected and inserted only after the
                // connection is closed, because WriteInFileUsers opens the shared connection
                // itself.
                List<User> nouveaux = new List<User>();
                try
                {
                    ConnexionDB.Open();
                    // comme dans la liste le "user add ou no user sont les premieres cases"
                    if (listUsers.ElementAt(0).Name == UserManager.CREATE_USER || listUsers.ElementAt(0).Name == UserManager.NO_USER)
                    {
                        // RemoveAt changes the caller's list. An empty list makes ElementAt(0)
                        // throw, which ends in the catch with nothing written.
                        listUsers.RemoveAt(0);
                    }
                    foreach (User u in listUsers)
                    {
                        // IS_DELETED false in the WHERE keeps a deleted profile with the same name
                        // from being changed by this UPDATE.
                        if (Executer("UPDATE [USER] SET USER_NAME = ?, PATH_IMG = ?, BACKGROUND_COLOR = ?, POLICE_COLOR = ?, IS_BANDEAU_USED = ?, FOLDER_OUTPUT = ?, IS_REGISTER_NEWS = ?, EMAIL_ADDRESS = ? WHERE (USER_NAME = ? OR USER_NAME = ?) AND IS_DELETED = ?",
                            u.Name, u.ImgUri, u.CodeCouleur, u.CodeForeground, u.IsBandeauUsed, u.FolderOutput, u.IsRegisteredByMail, u.AdrMail, u.Name, u.NameFolder, false) == 0)
                        {
                            nouveaux.Add(u);
                        }
                    }
                    // Not limited to one user: every active user whose name is not in the list
                    // gets IS_DELETED true, and the USER table has no DATE_DELETED to set. The
                    // kept names are the new names, so a profile renamed by the UPDATE above is
                    // not flagged.
                    RetirerAbsents("UPDATE [USER] SET IS_DELETED = ? WHERE IS_DELETED = ?", "USER_NAME", listUsers.Select(u => u.Name), true, false);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-094", ex.Message, "Une erreur est survenue lors de l'encodage des utilisateurs.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
                // Runs after the finally, on a closed connection. If the try failed part-way, the
                // users collected before the failure are still inserted.
                foreach (User u in nouveaux)
                {
                    WriteInFileUsers(u);
                }
            }
        }

        public void WriteInFileUsers(User newUser)
        {
            try
            {
                ConnexionDB.Open();
                // TABLE_USER.USER.ToString() is "USER", so NouvelId reads MAX(USER_ID) from
                // [USER]. newUser is not checked for null; a null makes the argument list throw
                // inside the try.
                Executer("INSERT INTO [USER] (USER_ID, USER_NAME, PATH_IMG, BACKGROUND_COLOR, POLICE_COLOR, IS_BANDEAU_USED, FOLDER_OUTPUT, IS_REGISTER_NEWS, EMAIL_ADDRESS, IS_DELETED) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                    NouvelId(TABLE_USER.USER.ToString()), newUser.Name, newUser.ImgUri, newUser.CodeCouleur, newUser.CodeForeground, newUser.IsBandeauUsed, newUser.FolderOutput, newUser.IsRegisteredByMail, newUser.AdrMail, false);
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-095", ex.Message, "Une erreur est survenue lors de l'encodage d'un utilisateur.", DatabaseManager.GetPathFichiers());
            }
            finally
            {
                ConnexionDB.Close();
            }
        }

        public void WriteInFileDepensesPrevues(DepensePrevue depense)
        {
            if (depense != null)
            {
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    // Always inserts. The account is looked up by AccountName among active
                    // accounts; an unknown name leaves COMPTE_BANCAIRE_ID null.
                    Executer("INSERT INTO DEPENSE_PREVUE (DEPENSE_PREVUE_ID, USER_ID, COMPTE_BANCAIRE_ID, NOM_DEPENSE, EXPECTED_AMOUNT, CURRENT_AMOUNT, DATE_FIRST_TIME, DATE_LAST_SPENDING, COUNT_BY_YEAR, IS_DELETED) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                        NouvelId(TABLE_DEPENSE_PREVUE), userId, LireIdCompte(userId, depense.AccountName), depense.NomDepense, depense.ExpectedAmount, depense.CurrentAmount, depense.DateFirstTime, depense.LastSpending, depense.CountByYears, false);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-096", ex.Message, "Une erreur est survenue lors de l'encodage d'une dépense prévue.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        /// <summary>
        /// La liste remplace les dépenses prévues actives, comme WriteFileComptes ; les nouvelles
        /// sont ajoutées ensuite par WriteInFileDepensesPrevues.
        /// </summary>
        public void WriteFileDepensesPrevues(List<DepensePrevue> listeDepensePrevue)
        {
            if (listeDepensePrevue != null)
            {
                // As in WriteInFileAllUsers, new entries are held back and inserted after the
                // finally, because WriteInFileDepensesPrevues opens the connection itself.
                List<DepensePrevue> nouvelles = new List<DepensePrevue>();
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    foreach (DepensePrevue depense in listeDepensePrevue)
                    {
                        // The UPDATE rewrites every field except the name, which is the key, and
                        // resolves the account from AccountName again each time.
                        if (Executer("UPDATE DEPENSE_PREVUE SET COMPTE_BANCAIRE_ID = ?, EXPECTED_AMOUNT = ?, CURRENT_AMOUNT = ?, DATE_FIRST_TIME = ?, DATE_LAST_SPENDING = ?, COUNT_BY_YEAR = ? WHERE USER_ID = ? AND NOM_DEPENSE = ? AND IS_DELETED = ?",
                            LireIdCompte(userId, depense.AccountName), depense.ExpectedAmount, depense.CurrentAmount, depense.DateFirstTime, depense.LastSpending, depense.CountByYears, userId, depense.NomDepense, false) == 0)
                        {
                            nouvelles.Add(depense);
                        }
                    }
                    // Flagged rows keep their data, and template rows that point at them keep the
                    // link, so their name still appears in the template readers.
                    RetirerAbsents("UPDATE DEPENSE_PREVUE SET IS_DELETED = ?, DATE_DELETED = ? WHERE USER_ID = ? AND IS_DELETED = ?", "NOM_DEPENSE", listeDepensePrevue.Select(depense => depense.NomDepense), true, DateTime.Now, userId, false);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-097", ex.Message, "Une erreur est survenue lors de l'encodage des dépenses prévues.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
                foreach (DepensePrevue depense in nouvelles)
                {
                    WriteInFileDepensesPrevues(depense);
                }
            }
        }

        /// <summary>
        /// La liste remplace les prêts : un prêt du même nom est mis à jour, un prêt absent de la
        /// liste est effacé (la table n'a pas de IS_DELETED), les nouveaux sont ajoutés ensuite par
        /// WriteInFilePrets.
        /// </summary>
        public void WriteFilePrets(List<PretFinancier> listePrets)
        {
            if (listePrets != null)
            {
                List<PretFinancier> nouveaux = new List<PretFinancier>();
                try
                {
                    ConnexionDB.Open();
                    object userId = LireIdUserConnecte();
                    foreach (PretFinancier pret in listePrets)
                    {
                        // Loans are matched by user and name only; there is no deleted state to
                        // check.
                        if (Executer("UPDATE PRET_FINANCIER SET MONTANT_EMPRUNTE = ?, MENSUALITE = ?, DUREE_NB_MOIS = ?, MONTANT_VERSE = ?, NB_MENSUALITES_PAYEES = ?, IS_EN_COURS = ?, DATE_START = ? WHERE USER_ID = ? AND NOM_PRET = ?",
                            pret.MontantEmprunt, pret.MensualiteTh, pret.DureeNbMois, pret.MontantVerse, pret.NbMensualitesPayees, pret.IsEnCours, pret.DatePret, userId, pret.NomPret) == 0)
                        {
                            nouveaux.Add(pret);
                        }
                    }
                    // Here the SQL is a DELETE with the user id as its only base value, and
                    // RetirerAbsents appends the NOT IN clause on NOM_PRET. An empty list deletes
                    // every loan of the user. A loan still referenced by a TEMPLATE_OPE_BANCAIRE
                    // row cannot be deleted while that foreign key exists, so the DELETE then
                    // fails into the catch, after the updates above have been applied.
                    RetirerAbsents("DELETE FROM PRET_FINANCIER WHERE USER_ID = ?", "NOM_PRET", listePrets.Select(pret => pret.NomPret), userId);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-098", ex.Message, "Une erreur est survenue lors de l'encodage des prêts.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
                // Each new loan is inserted by its own call, which opens and closes the connection
                // again.
                foreach (PretFinancier pret in nouveaux)
                {
                    WriteInFilePrets(pret);
                }
            }
        }

        public void WriteInFilePrets(PretFinancier pret)
        {
            if (pret != null)
            {
                try
                {
                    ConnexionDB.Open();
                    // LireIdUserConnecte is called inside the argument list; it runs its query on
                    // the connection opened just above, before the INSERT command is built.
                    Executer("INSERT INTO PRET_FINANCIER (PRET_FINANCIER_ID, USER_ID, NOM_PRET, MONTANT_EMPRUNTE, MENSUALITE, DUREE_NB_MOIS, MONTANT_VERSE, NB_MENSUALITES_PAYEES, IS_EN_COURS, DATE_START) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                        NouvelId(TABLE_PRET_FINANCIER), LireIdUserConnecte(), pret.NomPret, pret.MontantEmprunt, pret.MensualiteTh, pret.DureeNbMois, pret.MontantVerse, pret.NbMensualitesPayees, pret.IsEnCours, pret.DatePret);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-099", ex.Message, "Une erreur est survenue lors de l'encodage d'un prêt.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        /// <summary>
        /// L'opération de vacances appartient à l'utilisateur nommé par NameUser.
        /// </summary>
        public void WriteInFileOpeBancaireVacances(OpeBancaireVacances opeBanc)
        {
            if (opeBanc != null)
            {
                try
                {
                    ConnexionDB.Open();
                    // The owner is resolved from NameUser, not the connected user, and IS_HOLIDAYS
                    // is set to true. An unknown NameUser gives DBNull for USER_ID.
                    InsererOperation(opeBanc, LireIdUser(opeBanc.NameUser), true, false);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-100", ex.Message, "Une erreur est survenue lors de l'opération bancaire pendant les vacances.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }

        public void WriteInFileOpeBancaireAutoVacances(OpeBancaireAutoVacances opeBanc)
        {
            if (opeBanc != null)
            {
                try
                {
                    ConnexionDB.Open();
                    // Same as WriteInFileOpeBancaireVacances; the vehicle is looked up among the
                    // vehicles of the user named by NameUser.
                    InsererOperation(opeBanc, LireIdUser(opeBanc.NameUser), true, false);
                }
                catch (Exception ex)
                {
                    TallaVoException exception = new TallaVoException("ICG-101", ex.Message, "Une erreur est survenue lors de l'opération bancaire liée à un véhicule pendant les vacances.", DatabaseManager.GetPathFichiers());
                }
                finally
                {
                    ConnexionDB.Close();
                }
            }
        }
        #endregion

        #region #OUTILS
        /// <summary>
        /// Commande sur la connexion partagée ; chaque valeur devient un paramètre OleDb, dans
        /// l'ordre des "?" du texte.
        /// </summary>
        private static OleDbCommand CreerCommande(string sql, params object[] valeurs)
        {
            // The command is bound to ConnexionDB but does not open it; callers must already have
            // opened the connection.
            OleDbCommand cmd = new OleDbCommand(sql, ConnexionDB);
            foreach (object valeur in valeurs)
            {
                // Access ne garde pas de date avant l'an 100 : une date non renseignée
                // (DateTime.MinValue) est enregistrée vide, et LireDate la rend telle quelle.
                object valeurParam = valeur;
                // A C# null is also sent as DBNull, so a lookup with a null name matches no row,
                // because a comparison with NULL is never true in SQL.
                if (valeur == null || (valeur is DateTime && (DateTime)valeur == DateTime.MinValue))
                {
                    valeurParam = DBNull.Value;
                }
                // Names are @p0, @p1 and so on, taken from the count before each add. They are
                // only labels: binding follows the order in which the parameters are added.
                OleDbParameter param = cmd.Parameters.AddWithValue("@p" + cmd.Parameters.Count, valeurParam);
                // Access refuse les millisecondes d'un DateTime passé en DBTimeStamp (type par défaut).
                if (valeur is DateTime)
                {
                    param.OleDbType = OleDbType.Date;
                }
            }
            return cmd;
        }

        /// <summary>
        /// Returns the affected-row count, which the write methods test against 0 to choose between
        /// UPDATE and INSERT.
        /// </summary>
        private static int Executer(string sql, params object[] valeurs)
        {
            return CreerCommande(sql, valeurs).ExecuteNonQuery();
        }

        /// <summary>
        /// Première colonne de la première ligne, DBNull quand il n'y en a pas.
        /// </summary>
        private static object LireValeur(string sql, params object[] valeurs)
        {
            // ExecuteScalar gives null when the query returns no row and DBNull when the first
            // value is NULL, as MIN or MAX over no rows does. Both become DBNull, so callers need
            // a single test.
            return CreerCommande(sql, valeurs).ExecuteScalar() ?? DBNull.Value;
        }

        private static DateTime LireDate(object valeur)
        {
            // Inverse of the MinValue rule in CreerCommande: an empty column comes back as
            // DateTime.MinValue, and writing that value stores an empty column again.
            return valeur == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(valeur);
        }

        /// <summary>
        /// Les clés ne sont pas des NuméroAuto : une nouvelle ligne prend la plus grande clé de la
        /// table plus un.
        /// </summary>
        private static int NouvelId(string table)
        {
            // Example: with ids 1, 2 and 41 in the table, MAX gives 41 and the new row gets 42; an
            // empty table gives 1. The id must be computed after any earlier INSERT into the same
            // table, which is why loops call it on each iteration. The table name is bracketed, so
            // "USER" works too, and the key column is the table name followed by _ID, as in every
            // CREATE above.
            object max = LireValeur("SELECT MAX(" + table + "_ID) FROM [" + table + "]");
            return max == DBNull.Value ? 1 : Convert.ToInt32(max) + 1;
        }

        /// <summary>
        /// User n'a pas d'identifiant : le USER_ID est celui de l'utilisateur actif de ce nom, DBNull
        /// s'il n'y en a pas.
        /// </summary>
        private static object LireIdUser(string userName)
        {
            // MIN keeps one id when several active users share a name. A null name is sent as
            // DBNull, matches nothing and gives DBNull.
            return LireValeur("SELECT MIN(USER_ID) FROM [USER] WHERE USER_NAME = ? AND IS_DELETED = ?", userName, false);
        }

        private static object LireIdUserConnecte()
        {
            // Nearly every read and write scopes its rows with this id, so when the current user's
            // name has no active row, reads return nothing and inserts carry DBNull as USER_ID.
            return LireIdUser(ServiceProvider.GetService<IHostProvider>().CurrentUser().Name);
        }

        private static object LireIdCompte(object userId, string nomCompte)
        {
            // Only active accounts are found, so an operation, investment or planned spending
            // written against a deleted account's name is stored without an account.
            return LireValeur("SELECT MIN(COMPTE_BANCAIRE_ID) FROM COMPTE_BANCAIRE WHERE USER_ID = ? AND NOM_COMPTE = ? AND IS_DELETED = ?", userId, nomCompte, false);
        }

        private static object LireIdCategorie(object userId, string label)
        {
            // A deleted category is not found, so WriteFileCategories inserts a new row for a
            // label that was deleted before instead of reviving the old one.
            return LireValeur("SELECT MIN(CATEGORIE_ACHAT_ID) FROM CATEGORIE_ACHAT WHERE USER_ID = ? AND LABEL = ? AND IS_DELETED = ?", userId, label, false);
        }

        /// <summary>
        /// Ligne TAXE_COMMUNALE de l'année (START_DATE au 1er janvier), créée avec un montant nul si
        /// elle n'existe pas encore.
        /// </summary>
        private static object LireIdTaxeCommunale(object userId, int year)
        {
            // Used by the write methods only. It creates a row when none exists, which is why
            // ReadTaxeCommunaleLeveesPoubelles runs its own query instead of calling it.
            object idTaxe = LireValeur("SELECT MIN(TAXE_COMMUNALE_ID) FROM TAXE_COMMUNALE WHERE USER_ID = ? AND YEAR(START_DATE) = ?", userId, year);
            if (idTaxe == DBNull.Value)
            {
                // The new id is boxed into idTaxe, so the method returns an int for a new row and
                // the scalar's own type for an existing one; either works as a parameter value.
                idTaxe = NouvelId(TABLE_TAXE_COMMUNALE);
                Executer("INSERT INTO TAXE_COMMUNALE (TAXE_COMMUNALE_ID, USER_ID, MONTANT, START_DATE) VALUES (?, ?, ?, ?)", idTaxe, userId, 0, new DateTime(year, 1, 1));
            }
            return idTaxe;
        }

        /// <summary>
        /// Exécute sql (UPDATE qui marque supprimé, ou DELETE) sur les lignes dont la colonne n'a
        /// aucune des valeurs gardées : une liste enregistrée perd ainsi les éléments qui n'y sont
        /// plus.
        /// </summary>
        private static void RetirerAbsents(string sql, string colonne, IEnumerable<string> gardees, params object[] valeurs)
        {
            // The base values come first in the parameter list and the kept names after them,
            // matching the order of the "?" marks once the NOT IN clause is appended at the end of
            // the text.
            List<object> parametres = new List<object>(valeurs);
            List<string> listeGardees = gardees.ToList();
            // With no kept names the clause is left out, so the statement applies to every row the
            // base SQL selects: an empty list retires all of them.
            if (listeGardees.Count > 0)
            {
                // Example: kept names A and B with colonne NOM_COMPTE add " AND NOM_COMPTE NOT IN
                // (?, ?)" and the values A and B. Only placeholders go into the text; the names
                // themselves travel as parameters.
                sql += " AND " + colonne + " NOT IN (" + string.Join(", ", listeGardees.Select(gardee => "?")) + ")";
                parametres.AddRange(listeGardees);
            }
            Executer(sql, parametres.ToArray());
        }

        /// <summary>
        /// Ajoute la ligne OPERATION_BANCAIRE, et METAS_OPE_VEHICULE pour une opération liée à un
        /// véhicule, puis rend l'id de l'opération. Catégorie, compte et véhicule sont retrouvés par
        /// leur nom ; un nom inconnu laisse la référence vide.
        /// </summary>
        private static int InsererOperation(OperationBancaire ope, object userId, bool isHolidays, bool isTemplate)
        {
            // The operation id is taken first because the METAS_OPE_VEHICULE row below needs it,
            // and the template writers use the returned id for their TEMPLATE_OPE_BANCAIRE row.
            int idOpe = NouvelId(TABLE_OPE_BANCAIRE);
            // Category and account are looked up by name among the user's active rows before the
            // INSERT runs; an unknown name gives DBNull and leaves that column null. isHolidays
            // and isTemplate come from the caller, not from the object.
            Executer("INSERT INTO OPERATION_BANCAIRE (OPERATION_BANCAIRE_ID, USER_ID, CATEGORIE_ACHAT_ID, COMPTE_BANCAIRE_ID, DATE_OPERATION, IS_CREDITEE, LIEU, COMMENTAIRE, SOLDE_COMPTE_BANCAIRE, IS_HOLIDAYS, MONTANT, PATH_PDF, IS_TEMPLATE) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                idOpe, userId, LireIdCategorie(userId, ope.Categorie), LireIdCompte(userId, ope.NomCompteBancaire), ope.DateOperation, ope.IsCredite, ope.Lieu, ope.Commentaire,
                ope.SoldeCompteBancaire, isHolidays, ope.Montant, ope.PdfLinked, isTemplate);
            // The runtime type decides: any object that is an OperationBancaireAuto also gets
            // vehicle metadata.
            OperationBancaireAuto opeAuto = ope as OperationBancaireAuto;
            if (opeAuto != null)
            {
                // An unknown or deleted model leaves VEHICULE_ID null, yet the META row is still
                // inserted, so the operation is read back as a vehicle operation with an empty
                // model.
                object idVehicule = LireValeur("SELECT MIN(VEH.VEHICULE_ID) FROM VEHICULE VEH, CONDUCTEUR COND WHERE VEH.VEHICULE_ID = COND.VEHICULE_ID AND COND.USER_ID = ? AND VEH.MODELE = ? AND VEH.IS_DELETED = ?", userId, opeAuto.ModeleVoiture, false);
                Executer("INSERT INTO METAS_OPE_VEHICULE (METAS_OPE_VEHICULE_ID, OPERATION_BANCAIRE_ID, VEHICULE_ID, KM_COMPTEUR, LITRES_ACHETES) VALUES (?, ?, ?, ?, ?)",
                    NouvelId(TABLE_META_OPE_VEHICULE), idOpe, idVehicule, opeAuto.KmCompteur, opeAuto.LitresAchetes);
            }
            return idOpe;
        }

        /// <summary>
        /// Ajoute la ligne TEMPLATE_OPE_BANCAIRE de l'opération idOpe ; compte crédité, dépense
        /// prévue et prêt sont retrouvés par leur nom.
        /// </summary>
        private static void InsererTemplate(int idOpe, object userId, string nomTemplate, int typeTemplate, string nomCompteCredite, string nomDepense, string nomPret)
        {
            // The three links are resolved by name: the credited account and the planned spending
            // among active rows, the loan among all the user's loans. A null or unknown name gives
            // DBNull and an empty column. typeTemplate is the value the template readers filter
            // on.
            Executer("INSERT INTO TEMPLATE_OPE_BANCAIRE (TEMPLATE_OPE_BANCAIRE_ID, OPERATION_BANCAIRE_ID, COMPTE_BANCAIRE_CREDITE_ID, DEPENSE_PREVUE_ID, PRET_FINANCIER_ID, NOM_TEMPLATE, TYPE_TEMPLATE, IS_DELETED) VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
                NouvelId(TABLE_TEMPLATE_OPE), idOpe, LireIdCompte(userId, nomCompteCredite),
                LireValeur("SELECT MIN(DEPENSE_PREVUE_ID) FROM DEPENSE_PREVUE WHERE USER_ID = ? AND NOM_DEPENSE = ? AND IS_DELETED = ?", userId, nomDepense, false),
                LireValeur("SELECT MIN(PRET_FINANCIER_ID) FROM PRET_FINANCIER WHERE USER_ID = ? AND NOM_PRET = ?", userId, nomPret),
                nomTemplate, typeTemplate, false);
        }

        /// <summary>
        /// Remplit une opération (et ses membres de véhicule) depuis une ligne de SELECT_OPERATIONS.
        /// </summary>
        private static void LireOperation(OleDbDataReader reader, OperationBancaire ope)
        {
            ope.Montant = Convert.ToDouble(reader["MONTANT"]);
            ope.DateOperation = LireDate(reader["DATE_OPERATION"]);
            ope.IsCredite = Convert.ToBoolean(reader["IS_CREDITEE"]);
            // LABEL, NOM_COMPTE and the vehicle columns come through LEFT JOINs; ToString turns a
            // missing value into an empty string.
            ope.Categorie = reader["LABEL"].ToString();
            ope.Lieu = reader["LIEU"].ToString();
            ope.Commentaire = reader["COMMENTAIRE"].ToString();
            ope.NomCompteBancaire = reader["NOM_COMPTE"].ToString();
            ope.SoldeCompteBancaire = Convert.ToDouble(reader["SOLDE_COMPTE_BANCAIRE"]);
            ope.PdfLinked = reader["PATH_PDF"] as string;
            OperationBancaireAuto opeAuto = ope as OperationBancaireAuto;
            if (opeAuto != null)
            {
                // KM_COMPTEUR here is the METAS_OPE_VEHICULE column, the kilometre count stored
                // with the operation, because SELECT_OPERATIONS does not select
                // VEHICULE.KM_COMPTEUR.
                opeAuto.ModeleVoiture = reader["MODELE"].ToString();
                // Null litres or kilometres on a META row make Convert throw and send the calling
                // read to its catch.
                opeAuto.LitresAchetes = Convert.ToDouble(reader["LITRES_ACHETES"]);
                opeAuto.KmCompteur = Convert.ToDouble(reader["KM_COMPTEUR"]);
            }
        }
        #endregion

        #region #STATIC
        /// <summary>
        /// Backing field of ConnexionDB; it stays null until the getter first runs and is then kept
        /// for the life of the process.
        /// </summary>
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
            // The drive is fixed to C:; only the folder name comes from MAIN_FOLDER_CONFIG. Every
            // catch in this class passes this folder to TallaVoException.
            return @"C:\" + MAIN_FOLDER_CONFIG + "\\";
        }

        /// <summary>
        /// With the default folder this gives "C:\TallaVo_Datas\DBTallaVo.mdb".
        /// </summary>
        public static string GetPathDatabase()
        {
            // The file name is fixed, so only MAIN_FOLDER_CONFIG can move the database.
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
        /// <summary>
        /// The table is spelled METAS_OPE_VEHICULE, with an S, and its key column is
        /// METAS_OPE_VEHICULE_ID; the literal SELECT and INSERT statements use the same spelling.
        /// </summary>
        private static string TABLE_META_OPE_VEHICULE = "METAS_OPE_VEHICULE";
        private static string TABLE_OPE_SIMULEE = "OPERATION_SIMULEE";
        /// <summary>
        /// NouvelId reads TEMPLATE_OPE_BANCAIRE_ID through this name when a template row is added.
        /// </summary>
        private static string TABLE_TEMPLATE_OPE = "TEMPLATE_OPE_BANCAIRE";
        private static string TABLE_DEPENSE_PREVUE = "DEPENSE_PREVUE";
        private static string TABLE_PLACEMENT = "PLACEMENT_BANCAIRE";
        private static string TABLE_SIMULATION = "SIMULATION";
        /// <summary>
        /// The constant's name differs from the table it holds, PARAMETRES_COLLECTE_DECHET, whose
        /// key column is PARAMETRES_COLLECTE_DECHET_ID.
        /// </summary>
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
        /// <summary>
        /// Une opération avec les noms de sa catégorie, de son compte et de son véhicule, et pour un
        /// template ses noms de template, de dépense prévue, de prêt et de compte crédité. Access
        /// veut des parenthèses autour de chaque jointure sauf la dernière.
        /// </summary>
        private static string SELECT_OPERATIONS = "SELECT OPE.MONTANT, OPE.DATE_OPERATION, OPE.IS_CREDITEE, CAT.LABEL, OPE.LIEU, OPE.COMMENTAIRE, CPTE.NOM_COMPTE, OPE.SOLDE_COMPTE_BANCAIRE, OPE.PATH_PDF, "
            + "VEH.MODELE, META.KM_COMPTEUR, META.LITRES_ACHETES, TPL.NOM_TEMPLATE, DEP.NOM_DEPENSE, PRET.NOM_PRET, CRED.NOM_COMPTE AS NOM_COMPTE_CREDITE "
            + "FROM ((((((( OPERATION_BANCAIRE OPE "
            + "LEFT JOIN CATEGORIE_ACHAT CAT ON OPE.CATEGORIE_ACHAT_ID = CAT.CATEGORIE_ACHAT_ID) "
            + "LEFT JOIN COMPTE_BANCAIRE CPTE ON OPE.COMPTE_BANCAIRE_ID = CPTE.COMPTE_BANCAIRE_ID) "
            + "LEFT JOIN METAS_OPE_VEHICULE META ON OPE.OPERATION_BANCAIRE_ID = META.OPERATION_BANCAIRE_ID) "
            + "LEFT JOIN VEHICULE VEH ON META.VEHICULE_ID = VEH.VEHICULE_ID) "
            + "LEFT JOIN TEMPLATE_OPE_BANCAIRE TPL ON OPE.OPERATION_BANCAIRE_ID = TPL.OPERATION_BANCAIRE_ID) "
            + "LEFT JOIN DEPENSE_PREVUE DEP ON TPL.DEPENSE_PREVUE_ID = DEP.DEPENSE_PREVUE_ID) "
            + "LEFT JOIN PRET_FINANCIER PRET ON TPL.PRET_FINANCIER_ID = PRET.PRET_FINANCIER_ID) "
            + "LEFT JOIN COMPTE_BANCAIRE CRED ON TPL.COMPTE_BANCAIRE_CREDITE_ID = CRED.COMPTE_BANCAIRE_ID";
        /// <summary>
        /// Valeurs de TYPE_TEMPLATE : template d'opération, d'opération liée à un véhicule, de
        /// virement interne.
        /// </summary>
        private static int TEMPLATE_BANCAIRE = 0;
        /// <summary>
        /// TEMPLATE_AUTO (1) and TEMPLATE_INTERNE (2) must stay distinct from TEMPLATE_BANCAIRE
        /// (0). Stored rows carry these numbers, so changing one hides existing templates from the
        /// reader that filters on it.
        /// </summary>
        private static int TEMPLATE_AUTO = 1;
        private static int TEMPLATE_INTERNE = 2;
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
