/*
 * Drives the financial situation screen. It listens on the MVVM Light Messenger for account lists,
 * user login, PDF print requests and the amount to save, and turns them into bound collections,
 * totals and messages. MaJComptes splits incoming accounts into ordinary and credit lists.
 * GestionAffichageMsgCcl and CalculSoldesTotaux then replay last month's operations of four kinds
 * to give each account, and the shared Total, a last-month balance. CalculerValuesGraphiques sums
 * the chosen year's signed operations month by month and reruns whenever ChoosenDate changes.
 * HandlePrintPDF renders the current tables and chart data as HTML and hands the page to the file
 * service.
 */
using TallaVo.Model.Datas;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace TallaVo.ViewModel.Affichage
{
    /// <summary>
    /// State is shared between the update paths rather than passed as parameters. MaJComptes
    /// replaces the account collections, CalculSoldesTotaux fills their last-month balances and
    /// replaces ListeComptesSuppr, and the PDF builders read whatever those collections hold at
    /// print time. Each step reads and writes the properties directly. So every setter that raises
    /// PropertyChanged refreshes the bound view as soon as a step assigns it, even mid-calculation.
    /// </summary>
    public class SituationFinancesViewModel : AbsTallaVoViewModel
    {
        /// <summary>
        /// Permet de déterminer si on affiche les données des années en cours / antérieures de la situation finances ou non
        /// </summary>
        public static int ONLY_GRAPH = 1;
        /// <summary>
        /// Permet de déterminer si on affiche la table des comptes de la situation finances ou non
        /// </summary>
        public static int ONLY_TABLE = 0;
        /// <summary>
        /// Permet de déterminer si on affiche la table des comptes et les données des années en cours / antérieures de la situation finances ou non
        /// </summary>
        public static int TABLE_AND_GRAPH = 2;

        #region Attributs
        /// <summary>
        /// The single Total row, created in the constructor and kept for the object's life.
        /// CalculSoldesTotaux zeroes and refills its balances in place instead of creating a new
        /// one. GestionAffichageMsgCcl takes this same instance out of ListeComptes and puts it
        /// back at the end.
        /// </summary>
        private CompteBancaireAffiche total;
        /// <summary>
        /// Ordinary accounts, meaning those without the credit flag. After MaJComptes its first
        /// entry is removed. Once GestionAffichageMsgCcl has run, it ends with a blank separator
        /// row followed by Total, so anything that iterates it for display, such as the PDF
        /// accounts table, also gets those two rows.
        /// </summary>
        private ObservableCollection<CompteBancaireAffiche> listeComptes;
        /// <summary>
        /// Accounts whose IsCredit flag is set. They count toward Total.SoldeLastMonth but not
        /// toward Total.SoldeActu, and the first-entry removal in MaJComptes does not touch them.
        /// </summary>
        private ObservableCollection<CompteBancaireAffiche> listeComptesCredit;
        /// <summary>
        /// Names that appear in operations but match neither an ordinary nor a credit account. The
        /// list is rebuilt from scratch on each CalculSoldesTotaux run and shown under its own
        /// header and PDF table.
        /// </summary>
        private ObservableCollection<CompteBancaireAffiche> listeComptesSuppr;

        /// <summary>
        /// Month name paired with that month's net signed amount, rounded to two decimals. For the
        /// current year it only holds months up to the current one; for a future year it is empty.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, double>> valuesGraphique;
        /// <summary>
        /// Same values as ValuesGraphique, wrapped as CompteBancaireAffiche rows so each can carry
        /// a foreground colour in the horizontal recap table.
        /// </summary>
        private ObservableCollection<CompteBancaireAffiche> valuesGraphiqueAffichees;

        /// <summary>
        /// Built in two steps: DeterminerLastMonth sets it to the month name and year, then
        /// GestionAffichageMsgCcl appends the profit or deficit text. colorMsgCcl holds the
        /// matching ARGB colour string.
        /// </summary>
        private string msgCcl;
        private string colorMsgCcl;

        private string msgSolde;

        private string anneeEnCours;

        /// <summary>
        /// Set to "All" when the credit list has entries and "None" otherwise.
        /// headerVisibilitySuppr follows the same rule for the deleted-accounts list.
        /// </summary>
        private string headerVisibilityCredit;
        private string headerVisibilitySuppr;

        private string msgAmountToSpend;

        private string uriCpteBancaire;

        private string uriTirelire;

        /// <summary>
        /// Until HandleNewUser assigns the current time, this field holds default(DateTime), whose
        /// year is 1. A chart computed before login therefore asks the readers for year 1, and all
        /// twelve months are listed because the current year is later.
        /// </summary>
        private DateTime choosenDate;

        private bool isExpanded;
        #endregion

        #region Getter-Setter
        /// <summary>
        /// Getter et setter de la date choisie par l'utilisateur
        /// </summary>
        public DateTime ChoosenDate
        {
            get { return choosenDate; }
            set
            {
                // The field is set first because CalculerValuesGraphiques reads ChoosenDate.Year.
                // The chart, its recap table and MsgSolde are rebuilt on every assignment, even
                // when the value is unchanged, and each rebuild rereads the chosen year's
                // operations through the file service.
                choosenDate = value;
                RaisePropertyChanged("ChoosenDate");
                CalculerValuesGraphiques();
                // Set after the recalculation, so the year label and the chart change together.
                // For a date in year Y the label is "Année Y".
                AnneeEnCours = "Année " + choosenDate.Year;
            }
        }
        /// <summary>
        /// Getter et setter du solde total des comptes bancaires
        /// </summary>
        public CompteBancaireAffiche Total
        {
            get { return total; }
            set
            {
                total = value;
                RaisePropertyChanged("Total");
            }
        }
        /// <summary>
        /// Getter et setter de l'ensemble des soldes totaux par mois affichés dans le tableau
        /// </summary>
        public ObservableCollection<CompteBancaireAffiche> ValuesGraphiqueAffichees
        {
            get { return valuesGraphiqueAffichees; }
            set
            {
                valuesGraphiqueAffichees = value;
                RaisePropertyChanged("ValuesGraphiqueAffichees");
            }
        }
        /// <summary>
        /// Getter et setter des valeurs des soldes calculés avec les opérations bancaires de chaque mois 
        /// </summary>
        public ObservableCollection<KeyValuePair<string, double>> ValuesGraphique
        {
            get { return valuesGraphique; }
            set
            {
                valuesGraphique = value;
                RaisePropertyChanged("ValuesGraphique");
            }
        }
        /// <summary>
        /// Getter et setter des soldes des comptes bancaires de la collection affichée dans le tableau
        /// </summary>
        public ObservableCollection<CompteBancaireAffiche> ListeComptes
        {
            get { return listeComptes; }
            set
            {
                listeComptes = value;
                RaisePropertyChanged("ListeComptes");
            }
        }
        /// <summary>
        /// Getter et setter des comptes de crédit affichés en tableau
        /// </summary>
        public ObservableCollection<CompteBancaireAffiche> ListeComptesCredit
        {
            get { return listeComptesCredit; }
            set
            {
                listeComptesCredit = value;
                RaisePropertyChanged("ListeComptesCredit");
            }
        }
        /// <summary>
        /// Getter et setter des comptes qui sont supprimés
        /// </summary>
        public ObservableCollection<CompteBancaireAffiche> ListeComptesSuppr
        {
            get { return listeComptesSuppr; }
            set
            {
                listeComptesSuppr = value;
                RaisePropertyChanged("ListeComptesSuppr");
            }
        }
        /// <summary>
        /// Getter et setter du montant à économiser le mois en cours
        /// </summary>
        public string MsgAmountToSpend
        {
            get { return msgAmountToSpend; }
            set
            {
                msgAmountToSpend = value;
                RaisePropertyChanged("MsgAmountToSpend");
            }
        }
        /// <summary>
        /// Getter et setter du chemin d'accès pour l'image de la carte bancaire
        /// </summary>
        public string UriCpteBancaire
        {
            get { return uriCpteBancaire; }
            // Unlike most properties here, neither URI setter raises PropertyChanged, so a view
            // already bound would not see a new value. The constructor sets both before any
            // binding can read them through this instance.
            set { uriCpteBancaire = value; }
        }
        /// <summary>
        /// Getter et setter du chemin d'accès pour l'image de la tirelire (montant à économiser)
        /// </summary>
        public string UriTirelire
        {
            get { return uriTirelire; }
            set { uriTirelire = value; }
        }
        /// <summary>
        /// Getter et setter du header pour celui des comptes de crédit
        /// </summary>
        public string HeaderVisibilityCredit
        {
            get { return headerVisibilityCredit; }
            set
            {
                headerVisibilityCredit = value;
                RaisePropertyChanged("HeaderVisibilityCredit");
            }
        }
        /// <summary>
        /// Getter et setter du header pour celui des comptes supprimés
        /// </summary>
        public string HeaderVisibilitySuppr
        {
            get { return headerVisibilitySuppr; }
            set
            {
                headerVisibilitySuppr = value;
                RaisePropertyChanged("HeaderVisibilitySuppr");
            }
        }
        /// <summary>
        /// Getter et setter du message contenant le total du bilan comptes de l'année sélectionnée
        /// </summary>
        public string MsgSolde
        {
            get { return msgSolde; }
            set
            {
                msgSolde = value;
                RaisePropertyChanged("MsgSolde");
            }
        }
        /// <summary>
        /// Getter et setter de l'année sélectionnée par l'utilisateur
        /// </summary>
        public string AnneeEnCours
        {
            get { return anneeEnCours; }
            set
            {
                anneeEnCours = value;
                RaisePropertyChanged("AnneeEnCours");
            }
        }
        /// <summary>
        /// Getter et setter de la couleur du message mentionnant le solde présent sur le compte courant le mois d'avant
        /// </summary>
        public string ColorMsgCcl
        {
            get { return colorMsgCcl; }
            set
            {
                colorMsgCcl = value;
                RaisePropertyChanged("ColorMsgCcl");
            }
        }
        /// <summary>
        /// Getter et setter du message mentionnant le solde présent sur le compte courant le mois d'avant
        /// </summary>
        public string MsgCcl
        {
            get { return msgCcl; }
            set
            {
                msgCcl = value;
                RaisePropertyChanged("MsgCcl");
            }
        }
        /// <summary>
        /// Getter et setter de l'état des ComboxBox permettant l'affichage de comptes concernées
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        #endregion

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public SituationFinancesViewModel()
        {
            // Total starts at zero with the label "Total " (trailing space included) and stays the
            // only Total instance. The displayed amounts start as "0 €" until the first data
            // arrives.
            Total = new CompteBancaireAffiche("Total ", 0);
            this.UriCpteBancaire = ImagesManager.IMG_PROFIT;
            this.MsgSolde = "0 €";
            this.MsgAmountToSpend = "0 €";
            this.UriTirelire = ImagesManager.IMG_PACTOLE;
            this.IsExpanded = false;
            // Registration comes last, so any message handled from here on finds Total, the image
            // paths and the initial strings already set.
            RegisterMessengers();
        }
        #region Methodes reliées aux interactions utilisateurs
        /// <summary>
        /// Enregistrement des messengers reçus
        /// </summary>
        private void RegisterMessengers()
        {
            /*On récupère l'ensemble des comptes bancaires pour l'utilisateur connecté*/
            Messenger.Default.Register<Dictionary<string, CompteBancaire>>(this, MessengerManager.MAJ_COMPTES, newComptes => MaJComptes(newComptes));
            // The User payload is ignored. Logging in only resets ChoosenDate to now, and through
            // that setter rebuilds the chart and the year label.
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED, user => HandleNewUser());
            // The payload's int value selects the PDF layout, compared against ONLY_GRAPH and
            // ONLY_TABLE. Its string key is passed on to WriteFilePDF.
            Messenger.Default.Register<KeyValuePair<string, int>>(this, MessengerManager.PRINT_PDF, dataPrint => HandlePrintPDF(dataPrint));
            // The amount is shown as received; nothing in this class stores it or recomputes it.
            Messenger.Default.Register<double>(this, MessengerManager.SEND_TOTAL_AMOUNT_SPENDING, amount => ViewTotalToSpend(amount));
        }
        /// <summary>
        /// Affichage du montant à économiser pour ce mois-ci
        /// </summary>
        /// <param name="amount"></param>
        private void ViewTotalToSpend(double amount)
        {
            // The double is concatenated using its default current-culture formatting, without
            // rounding. So 12.5 shows as 12.5 or 12,5 depending on culture, and a long fraction is
            // shown in full.
            MsgAmountToSpend = "Montant à économiser ce mois-ci: " + amount + " €";
        }
        #endregion

        #region Methodes reliées à l'impression en pdf
        /// <summary>
        /// Traitement de création du fichier pdf à partir des données obtenues depuis la page
        /// </summary>
        /// <param name="dataPrint"></param>
        private void HandlePrintPDF(KeyValuePair<string, int> dataPrint)
        {
            // Sections are appended in order to the page string opened here. Value 1 gives the
            // graph section only and value 0 the accounts section only. Any other value, 2 or
            // anything else, gives the accounts section followed by the graph section.
            string page = HtmlBuilder.StartPageHtml(string.Empty);
            if (dataPrint.Value == ONLY_GRAPH)
            {
                page = HandleDataGraphForPdfOutput(page);
            }
            else if (dataPrint.Value == ONLY_TABLE)
            {
                page = HandleDataTableForPdfOutput(page);
            }
            else
            {
                // In the combined layout the accounts section comes before the monthly details.
                // Each section has its own title, timestamp paragraph and AddBalisePagination
                // wrapping.
                page = HandleDataTableForPdfOutput(page);
                page = HandleDataGraphForPdfOutput(page);
            }
            // EndPageHtml closes the page opened by StartPageHtml, so it runs only after every
            // section has been appended.
            page = HtmlBuilder.EndPageHtml(page);
            // The output folder is read from the IHostProvider service's current user twice: once
            // for writing and once for the confirmation message. Both show the same folder as long
            // as the current user does not change between the two calls.
            ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(dataPrint.Key, page, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            ViewModelLocator.ServiceMessageBox.ShowInformation("Le pdf est maintenant disponible au chemin d'accès suivant:\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
        }
        /// <summary>
        /// Construction du code source Html de la table des comptes de la situation finances à partir des données affichées en même temps que la création de la page
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private string HandleDataTableForPdfOutput(string content)
        {
            // The account section has no year in its title.
            string titre = HtmlBuilder.AddBaliseFont("Situation financière des comptes", 4, string.Empty, string.Empty);
            // The title is wrapped from the inside out: font size 4, then underline, then bold,
            // then centering. Each call takes the previous result.
            titre = HtmlBuilder.AddBaliseUnderlined(titre);
            titre = HtmlBuilder.AddBaliseBold(titre);
            titre = HtmlBuilder.AddBaliseCenter(titre);

            // Table markup is accumulated in a separate string. Every HtmlBuilder call receives
            // the markup built so far and its result is reassigned, while cell text is appended
            // with +=. So each cell is opened before its text is added and closed after it, and
            // every row is closed before the next starts.
            string tableHtml = HtmlBuilder.StartTable(string.Empty);//<table>
            tableHtml = HtmlBuilder.StartNewLineTable(tableHtml);
            tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
            tableHtml += HtmlBuilder.AddBaliseUnderlined("Compte");
            tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
            tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
            tableHtml += HtmlBuilder.AddBaliseUnderlined("Numéro du compte");
            tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
            tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
            tableHtml += HtmlBuilder.AddBaliseUnderlined("Solde");
            tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
            tableHtml = HtmlBuilder.EndNewLineTable(tableHtml);

            // One row per entry of ListeComptes as it stands at print time, including the blank
            // separator and Total rows added by GestionAffichageMsgCcl. Each row shows the name,
            // the account number and the preformatted SoldeAffiche.
            foreach (CompteBancaireAffiche cpt in ListeComptes)
            {
                tableHtml = HtmlBuilder.StartNewLineTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += cpt.Name;
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += cpt.NumeroCompte;
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += cpt.SoldeAffiche;
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.EndNewLineTable(tableHtml);
            }
            tableHtml = HtmlBuilder.EndTable(tableHtml);//</table>

            // A second table with the same three columns is emitted only when credit accounts
            // exist, preceded by a line break. An empty credit list produces no header row at all.
            if (ListeComptesCredit.Count > 0)
            {
                tableHtml = HtmlBuilder.AddBaliseNewLine(tableHtml);
                tableHtml = HtmlBuilder.StartTable(tableHtml);//<table>
                tableHtml = HtmlBuilder.StartNewLineTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += HtmlBuilder.AddBaliseUnderlined("Compte de crédit");
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += HtmlBuilder.AddBaliseUnderlined("Numéro du compte");
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += HtmlBuilder.AddBaliseUnderlined("Solde");
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.EndNewLineTable(tableHtml);

                foreach (CompteBancaireAffiche cpt in ListeComptesCredit)
                {
                    tableHtml = HtmlBuilder.StartNewLineTable(tableHtml);
                    tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                    tableHtml += cpt.Name;
                    tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                    tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                    tableHtml += cpt.NumeroCompte;
                    tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                    tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                    tableHtml += cpt.SoldeAffiche;
                    tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                    tableHtml = HtmlBuilder.EndNewLineTable(tableHtml);
                }
                tableHtml = HtmlBuilder.EndTable(tableHtml);//</table>
            }

            // Same pattern for names known only from operations. This table appears only when
            // CalculSoldesTotaux found at least one such name.
            if (ListeComptesSuppr.Count > 0)
            {
                tableHtml = HtmlBuilder.AddBaliseNewLine(tableHtml);
                tableHtml = HtmlBuilder.StartTable(tableHtml);//<table>
                tableHtml = HtmlBuilder.StartNewLineTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += HtmlBuilder.AddBaliseUnderlined("Compte supprimé");
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += HtmlBuilder.AddBaliseUnderlined("Numéro du compte");
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += HtmlBuilder.AddBaliseUnderlined("Solde");
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.EndNewLineTable(tableHtml);

                foreach (CompteBancaireAffiche cpt in ListeComptesSuppr)
                {
                    tableHtml = HtmlBuilder.StartNewLineTable(tableHtml);
                    tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                    tableHtml += cpt.Name;
                    tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                    tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                    tableHtml += cpt.NumeroCompte;
                    tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                    tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                    tableHtml += cpt.SoldeAffiche;
                    tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                    tableHtml = HtmlBuilder.EndNewLineTable(tableHtml);
                }
                tableHtml = HtmlBuilder.EndTable(tableHtml);//</table>
            }
            // The timestamp is DateTime.Now at the moment this section is built, in default
            // current-culture format. In the combined layout each section carries its own,
            // possibly slightly different, time.
            string paragraph = HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);
            string section = titre;
            section = HtmlBuilder.AddBaliseNewLine(section);
            section += tableHtml;
            section = HtmlBuilder.AddBaliseNewLine(section);
            section += paragraph;
            // Title, line break, tables, line break and timestamp are joined first.
            // AddBalisePagination is then applied to the whole section, and only after that is the
            // section appended to the page content.
            section = HtmlBuilder.AddBalisePagination(section);
            content += section;
            return content;
        }
        /// <summary>
        /// Construction du code source Html du graphique représentant les valeurs de solde des comptes par mois en faisant appel à l'attribut concernée de cette classe
        /// </summary>
        /// <returns></returns>
        private string HandleDataGraphForPdfOutput(string content)
        {
            // Unlike the accounts section, this title names the year of ChoosenDate, which is the
            // same year CalculerValuesGraphiques used to fill ValuesGraphique.
            string titre = HtmlBuilder.AddBaliseFont("Détails mensuels de la situation financière de l'année " + ChoosenDate.Year, 4, string.Empty, string.Empty);
            titre = HtmlBuilder.AddBaliseUnderlined(titre);
            titre = HtmlBuilder.AddBaliseBold(titre);
            titre = HtmlBuilder.AddBaliseCenter(titre);

            string tableHtml = HtmlBuilder.StartTable(string.Empty);//<table>
            tableHtml = HtmlBuilder.StartNewLineTable(tableHtml);
            tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
            tableHtml += HtmlBuilder.AddBaliseUnderlined("Mois");
            tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
            tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
            tableHtml += HtmlBuilder.AddBaliseUnderlined("Montant");
            tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
            tableHtml = HtmlBuilder.EndNewLineTable(tableHtml);

            // One row per month present in ValuesGraphique, in calendar order. Amounts are already
            // rounded to two decimals and are written with default double formatting plus " €".
            // For a future chosen year the list is empty, so only the header row is output.
            foreach (KeyValuePair<string, double> value in ValuesGraphique)
            {
                tableHtml = HtmlBuilder.StartNewLineTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += value.Key;
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.StartNewCellTable(tableHtml);
                tableHtml += value.Value + " €";
                tableHtml = HtmlBuilder.EndNewCellTable(tableHtml);
                tableHtml = HtmlBuilder.EndNewLineTable(tableHtml);
            }
            tableHtml = HtmlBuilder.EndTable(tableHtml);//</table>
            // Here the whole monthly table is centered, whereas the accounts tables are left as
            // built.
            tableHtml = HtmlBuilder.AddBaliseCenter(tableHtml);
            string paragraph = HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);
            string section = titre;
            section = HtmlBuilder.AddBaliseNewLine(section);
            section += tableHtml;
            section = HtmlBuilder.AddBaliseNewLine(section);
            section += paragraph;
            section = HtmlBuilder.AddBalisePagination(section);
            content += section;
            return content;
        }
        #endregion

        #region Methodes reliées à la construction des données affichées (tableaux, graphique...)
        /// <summary>
        /// Traitement lors de la connexion d'un nouvel utilisateur
        /// </summary>
        private void HandleNewUser()
        {
            // Assigning through the property rather than the field is what triggers the chart
            // rebuild and the year label update.
            ChoosenDate = DateTime.Now;
        }
        /// <summary>
        /// Mise à jour de la liste des comptes et de ses données
        /// </summary>
        /// <param name="newComptes"></param>
        private void MaJComptes(Dictionary<string, CompteBancaire> newComptes)
        {
            // Both lists are replaced on every update, so entries from a previous message never
            // linger. ListeComptesSuppr is not reset here; it is reset in CalculSoldesTotaux,
            // which only runs when newComptes is non-null.
            ListeComptes = new ObservableCollection<CompteBancaireAffiche>();
            ListeComptesCredit = new ObservableCollection<CompteBancaireAffiche>();
            if (newComptes != null)
            {
                CompteBancaireAffiche cptAffiche;
                
                foreach (CompteBancaire cpt in newComptes.Values)
                {
                    // Only the dictionary values are used; the keys play no part. Each account is
                    // copied into a CompteBancaireAffiche with its name, current balance, number
                    // and placement flag. Its credit flag is then copied separately, because the
                    // constructor call does not take it.
                    cptAffiche = new CompteBancaireAffiche(cpt.Name, cpt.SoldeActu, cpt.NumeroCompte, cpt.IsPlacement);
                    cptAffiche.IsCredit = cpt.IsCredit;
                    // Zero counts as non-negative: a balance of 0 is shown in opaque black.
                    // Anything below 0 uses the dark red ARGB colour that this class also uses for
                    // a last-month deficit.
                    if (cptAffiche.SoldeActu >= 0)
                    {
                        cptAffiche.CodeForeground = "#FF000000";
                    }
                    else
                    {
                        cptAffiche.CodeForeground = "#FFB80404";
                    }
                    // Credit accounts go only to ListeComptesCredit. That keeps them out of the
                    // Total.SoldeActu sum and out of the first-entry removal below.
                    if (cptAffiche.IsCredit)
                    {
                        ListeComptesCredit.Add(cptAffiche);
                    }
                    else
                    {
                        ListeComptes.Add(cptAffiche);
                    }
                }
                // Drops the first entry, the CHOOSE_ACCOUNT placeholder that every MAJ_COMPTES
                // sender puts first, from the displayed table and from every total computed
                // afterwards.
                ListeComptes.Remove(ListeComptes.ElementAt(0));
                #region Création du message pour le compte courant
                /*Gestion du message de solde du mois précédent du compte courant*/
                GestionAffichageMsgCcl();
                #endregion
            }
            // Runs whether or not newComptes was null. So even a null update redraws the chart for
            // ChoosenDate, recomputes the credit header and rewrites the year label.
            CalculerValuesGraphiques();
            // Reset to "None" first and raised to "All" only for a non-empty credit list. Each
            // assignment raises PropertyChanged.
            HeaderVisibilityCredit = "None";
            if (ListeComptesCredit != null && ListeComptesCredit.Count > 0)
            {
                HeaderVisibilityCredit = "All";
            }
            // Reapplies the label rule of the ChoosenDate setter. Before any login ChoosenDate's
            // year is 1, which gives "Année 1".
            AnneeEnCours = "Année " + ChoosenDate.Year;
        }
        /// <summary>
        /// Gestion de l'affichage du message contenant le solde du compte principal pour le mois d'avant
        /// </summary>
        private void GestionAffichageMsgCcl()
        {
            // Total must not be in the list while CalculSoldesTotaux sums it, or it would add its
            // own balance to itself. Contains and Remove look for the single Total instance.
            if (ListeComptes.Contains(Total))
            {
                ListeComptes.Remove(Total);
            }
            // Totals are computed before the separator and Total rows are appended, so neither row
            // is scanned when matching operations to account names or summed into Total.
            CalculSoldesTotaux();

            // Blank separator row: empty name and number, zero balance, empty displayed balance
            // and a white foreground, so it renders as an empty line between the accounts and the
            // Total row.
            CompteBancaireAffiche cptPourSautLigne = new CompteBancaireAffiche(string.Empty, 0, string.Empty, false);
            cptPourSautLigne.CodeForeground = "#FFFFFFFF";
            cptPourSautLigne.SoldeAffiche = string.Empty;
            /*Comptes rajoutés à la collection affichée dans le DataGrid*/
            ListeComptes.Add(cptPourSautLigne);
            // Total goes last so it appears at the bottom of the grid and of the PDF accounts
            // table.
            ListeComptes.Add(Total);
            // DeterminerLastMonth overwrites MsgCcl with the month and year before the outcome
            // text is appended, so repeated updates do not pile up text.
            DeterminerLastMonth();
            // Zero is reported as a profit. The amount is rounded to two decimals with
            // Math.Round's default round-half-to-even rule. A last-month total of -45.678 gives
            // "<month> <year>: déficit de 45.68 €" in dark red, while 900 gives "bénéfice de 900
            // €" in green.
            if (0 <= Total.SoldeLastMonth)
            {
                MsgCcl = MsgCcl + ": bénéfice de " + Math.Round(Total.SoldeLastMonth, 2) + " €";
                ColorMsgCcl = "#FF125503";
            }
            else
            {
                MsgCcl = MsgCcl + ": déficit de " + Math.Round(-1 * Total.SoldeLastMonth, 2) + " €";
                ColorMsgCcl = "#FFB80404";
            }
        }
        /// <summary>
        /// Méthode déterminant le mois d'avant celui actuel
        /// </summary>
        private void DeterminerLastMonth()
        {
            // Works from the clock, not from ChoosenDate. The message concerns the month before
            // the current one, whatever year the chart shows.
            int month = DateTime.Now.Month;
            int year = DateTime.Now.Year;

            month = month - 1;
            // In January the month becomes 0, so it wraps to 12 and the year drops by one, giving
            // "Décembre" of the previous year. Every other month steps back by one within the same
            // year.
            if (month == 0)
            {
                month = 12;
                year = year - 1;
            }
            string monthInLetters = string.Empty;
            switch (month)
            {
                case 1:
                    monthInLetters = "Janvier";
                    break;
                case 2:
                    monthInLetters = "Février";
                    break;
                case 3:
                    monthInLetters = "Mars";
                    break;
                case 4:
                    monthInLetters = "Avril";
                    break;
                case 5:
                    monthInLetters = "Mai";
                    break;
                case 6:
                    monthInLetters = "Juin";
                    break;
                case 7:
                    monthInLetters = "Juillet";
                    break;
                case 8:
                    monthInLetters = "Août";
                    break;
                case 9:
                    monthInLetters = "Septembre";
                    break;
                case 10:
                    monthInLetters = "Octobre";
                    break;
                case 11:
                    monthInLetters = "Novembre";
                    break;
                case 12:
                    monthInLetters = "Décembre";
                    break;
                default:
                    break;
            }
            // After the wrap, month is always between 1 and 12, so the switch's default branch is
            // not reached and the name is never empty here.
            MsgCcl = monthInLetters + " " + year;
        }

        /// <summary>
        /// Méthode permettant la création du total du solde de l'ensemble des comptes bancaires et du solde du mois d'avant
        /// </summary>
        private void CalculSoldesTotaux()
        {
            // A new collection on every call, so deleted-account entries and their balances are
            // rebuilt only from the operations read below.
            ListeComptesSuppr = new ObservableCollection<CompteBancaireAffiche>();
            // The shared Total is zeroed in place. So is each account's SoldeLastMonth in the two
            // loops below, because the later loops only add or subtract into these values.
            Total.SoldeActu = 0;
            Total.SoldeLastMonth = 0;
            // Each entry is read as a CompteBancaire. Resetting both lists keeps this call's sums
            // from being added to those of a previous call.
            foreach (CompteBancaire cpt in ListeComptes)
            {
                cpt.SoldeLastMonth = 0;
            }
            foreach (CompteBancaire cpt in ListeComptesCredit)
            {
                cpt.SoldeLastMonth = 0;
            }
            #region Récupération des opérations le mois d'avanr
            // Same wrap as in DeterminerLastMonth: in January this gives month 12 of the previous
            // year.
            int mois = DateTime.Now.Month - 1;
            int annee = DateTime.Now.Year;
            if (DateTime.Now.Month - 1 < 1)
            {
                mois = 12;
                annee--;
            }
            // moisAvant is the first day of last month and moisActuel the first day of this month.
            // An operation counts toward last month when its date is at or after moisAvant and
            // strictly before moisActuel.
            DateTime moisAvant = new DateTime(annee, mois, 1);
            DateTime moisActuel = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            // The readers are asked for operations from moisAvant up to now. Current-month
            // operations can therefore come back too, and the second branch of each loop handles
            // them.
            List<OperationBancaire> operations = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancaires(moisAvant, DateTime.Now);
            List<OperationBancaireAuto> operationsAuto = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAuto(moisAvant, DateTime.Now);
            #endregion
            #region Calcul des soldes de l'ensemble des comptes depuis le mois d'avant
            // With no ordinary account nothing below runs. Total stays at zero, its SoldeAffiche
            // keeps its previous text, and ListeComptesSuppr stays empty.
            if (ListeComptes.Count != 0)
            {
                for (int i = 0; i < operations.Count; i++)
                {
                    // The account is looked up by exact, case-sensitive name: first among ordinary
                    // accounts, then credit accounts, then the deleted-accounts list, and the
                    // first match wins. A credited operation adds its amount to SoldeLastMonth and
                    // any other subtracts it. For example, +1200 and -300 on one account give 900.
                    if (operations.ElementAt(i).DateOperation >= moisAvant && operations.ElementAt(i).DateOperation < moisActuel)
                    {
                        int j = 0;
                        /*Balayage des comptes normaux non crédits*/
                        while (j < ListeComptes.Count && operations.ElementAt(i).NomCompteBancaire != ListeComptes.ElementAt(j).Name)
                        {
                            j++;
                        }
                        // j equal to Count means no ordinary account bears this name. k and l
                        // below follow the same convention for the credit and deleted lists.
                        if (j == ListeComptes.Count)/*Si compte non trouvé dans les comptes normaux*/
                        {
                            /*Balayage des comptes credits*/
                            int k = 0;
                            while (k < ListeComptesCredit.Count && operations.ElementAt(i).NomCompteBancaire != ListeComptesCredit.ElementAt(k).Name)
                            {
                                k++;
                            }
                            if (k == ListeComptesCredit.Count)/*Le cas du comptes suppr*/
                            {
                                int l = 0;
                                /*Balayage des comptes supprimes*/
                                while (l < ListeComptesSuppr.Count && operations.ElementAt(i).NomCompteBancaire != ListeComptesSuppr.ElementAt(l).Name)
                                {
                                    l++;
                                }
                                // A name seen for the first time becomes a new deleted-account
                                // entry. It starts from 0, takes this operation's signed amount
                                // and a black foreground. Later operations for the same name
                                // accumulate into that entry.
                                if (l == ListeComptesSuppr.Count)
                                {
                                    CompteBancaireAffiche cpt = new CompteBancaireAffiche(operations.ElementAt(i).NomCompteBancaire, 0);/*Création du compte qui a été supprimé*/
                                    if (operations.ElementAt(i).IsCredite)
                                    {
                                        cpt.SoldeLastMonth = cpt.SoldeLastMonth + operations.ElementAt(i).Montant;
                                    }
                                    else
                                    {
                                        cpt.SoldeLastMonth = cpt.SoldeLastMonth - operations.ElementAt(i).Montant;
                                    }
                                    cpt.CodeForeground = "#FF000000";
                                    ListeComptesSuppr.Add(cpt);
                                }
                                else/*Le cas où le compte n'est plus dans les comptes normaux mais est déjà dans les comptes suppr*/
                                {
                                    if (operations.ElementAt(i).IsCredite)
                                    {
                                        ListeComptesSuppr.ElementAt(l).SoldeLastMonth = ListeComptesSuppr.ElementAt(l).SoldeLastMonth + operations.ElementAt(i).Montant;
                                    }
                                    else
                                    {
                                        ListeComptesSuppr.ElementAt(l).SoldeLastMonth = ListeComptesSuppr.ElementAt(l).SoldeLastMonth - operations.ElementAt(i).Montant;
                                    }
                                }
                            }
                            else
                            {
                                if (operations.ElementAt(i).IsCredite)
                                {
                                    ListeComptesCredit.ElementAt(k).SoldeLastMonth = ListeComptesCredit.ElementAt(k).SoldeLastMonth + operations.ElementAt(i).Montant;
                                }
                                else
                                {
                                    ListeComptesCredit.ElementAt(k).SoldeLastMonth = ListeComptesCredit.ElementAt(k).SoldeLastMonth - operations.ElementAt(i).Montant;
                                }
                            }
                        }
                        else /*Sinon si le compte est trouvé dans les comptes "normaux"*/
                        {
                            if (operations.ElementAt(i).IsCredite)
                            {
                                ListeComptes.ElementAt(j).SoldeLastMonth = ListeComptes.ElementAt(j).SoldeLastMonth + operations.ElementAt(i).Montant;
                            }
                            else
                            {
                                ListeComptes.ElementAt(j).SoldeLastMonth = ListeComptes.ElementAt(j).SoldeLastMonth - operations.ElementAt(i).Montant;
                            }
                        }
                    }
                    /*Création des soldes N-1 pour les comptes supprimes*/
                    else if (!((operations.ElementAt(i).DateOperation.Month < DateTime.Now.Month - 1) || operations.ElementAt(i).DateOperation.Year != DateTime.Now.Year) || (((operations.ElementAt(i).DateOperation.Month == 12 && operations.ElementAt(i).DateOperation.Year == DateTime.Now.Year - 1) || (operations.ElementAt(i).DateOperation.Month == 1 && operations.ElementAt(i).DateOperation.Year == DateTime.Now.Year)) && DateTime.Now.Month == 1))
                    {
                        // Operations outside last month's window reach this branch. The condition
                        // holds for dates from last month onward in the current year. When the
                        // current month is January, it also holds for December of last year. Such
                        // an operation changes no balance: it only registers an unknown name in
                        // ListeComptesSuppr with a zero balance and no colour, so an account used
                        // only this month still appears in the deleted list.
                        int j = 0;
                        /*Balayage des comptes normaux non crédits*/
                        while (j < ListeComptes.Count && operations.ElementAt(i).NomCompteBancaire != ListeComptes.ElementAt(j).Name)
                        {
                            j++;
                        }
                        if (j == ListeComptes.Count)/*Si compte non trouvé dans les comptes normaux*/
                        {
                            /*Balayage des comptes credits*/
                            int k = 0;
                            while (k < ListeComptesCredit.Count && operations.ElementAt(i).NomCompteBancaire != ListeComptesCredit.ElementAt(k).Name)
                            {
                                k++;
                            }
                            if (k == ListeComptesCredit.Count)/*Le cas du comptes suppr s'il est sur le mois d'avant ou le mois actuel*/
                            {
                                int l = 0;
                                /*Balayage des comptes supprimes*/
                                while (l < ListeComptesSuppr.Count && operations.ElementAt(i).NomCompteBancaire != ListeComptesSuppr.ElementAt(l).Name)
                                {
                                    l++;
                                }
                                if (l == ListeComptesSuppr.Count)
                                {
                                    CompteBancaireAffiche cpt = new CompteBancaireAffiche(operations.ElementAt(i).NomCompteBancaire, 0);/*Création du compte qui a été supprimé*/
                                    ListeComptesSuppr.Add(cpt);
                                }
                            }
                        }
                    }
                }
                /*Mise à jour pour les opérations automatiques bancaires*/
                for (int i = 0; i < operationsAuto.Count; i++)
                {
                    // Automatic operations go through the same three-list lookup and the same two
                    // branches as manual ones, adding into the same balances. The order of the
                    // four loops therefore does not change the sums, only the order in which
                    // deleted-account entries are created.
                    if (operationsAuto.ElementAt(i).DateOperation >= moisAvant && operationsAuto.ElementAt(i).DateOperation < moisActuel)
                    {
                        int j = 0;
                        /*Balayage des comptes normaux non crédits*/
                        while (j < ListeComptes.Count && operationsAuto.ElementAt(i).NomCompteBancaire != ListeComptes.ElementAt(j).Name)
                        {
                            j++;
                        }
                        if (j == ListeComptes.Count)/*Si compte non trouvé dans les comptes normaux*/
                        {
                            /*Balayage des comptes credits*/
                            int k = 0;
                            while (k < ListeComptesCredit.Count && operationsAuto.ElementAt(i).NomCompteBancaire != ListeComptesCredit.ElementAt(k).Name)
                            {
                                k++;
                            }
                            if (k == ListeComptesCredit.Count)/*Le cas du comptes suppr*/
                            {
                                int l = 0;
                                /*Balayage des comptes supprimes*/
                                while (l < ListeComptesSuppr.Count && operationsAuto.ElementAt(i).NomCompteBancaire != ListeComptesSuppr.ElementAt(l).Name)
                                {
                                    l++;
                                }
                                if (l == ListeComptesSuppr.Count)
                                {
                                    CompteBancaireAffiche cpt = new CompteBancaireAffiche(operationsAuto.ElementAt(i).NomCompteBancaire, 0);/*Création du compte qui a été supprimé*/
                                    if (operationsAuto.ElementAt(i).IsCredite)
                                    {
                                        cpt.SoldeLastMonth = cpt.SoldeLastMonth + operationsAuto.ElementAt(i).Montant;
                                    }
                                    else
                                    {
                                        cpt.SoldeLastMonth = cpt.SoldeLastMonth - operationsAuto.ElementAt(i).Montant;
                                    }
                                    cpt.CodeForeground = "#FF000000";
                                    ListeComptesSuppr.Add(cpt);
                                }
                                else/*Le cas où le compte n'est plus dans les comptes normaux mais est déjà dans les comptes suppr*/
                                {
                                    if (operationsAuto.ElementAt(i).IsCredite)
                                    {
                                        ListeComptesSuppr.ElementAt(l).SoldeLastMonth = ListeComptesSuppr.ElementAt(l).SoldeLastMonth + operationsAuto.ElementAt(i).Montant;
                                    }
                                    else
                                    {
                                        ListeComptesSuppr.ElementAt(l).SoldeLastMonth = ListeComptesSuppr.ElementAt(l).SoldeLastMonth - operationsAuto.ElementAt(i).Montant;
                                    }
                                }
                            }
                            else
                            {
                                if (operationsAuto.ElementAt(i).IsCredite)
                                {
                                    ListeComptesCredit.ElementAt(k).SoldeLastMonth = ListeComptesCredit.ElementAt(k).SoldeLastMonth + operationsAuto.ElementAt(i).Montant;
                                }
                                else
                                {
                                    ListeComptesCredit.ElementAt(k).SoldeLastMonth = ListeComptesCredit.ElementAt(k).SoldeLastMonth - operationsAuto.ElementAt(i).Montant;
                                }
                            }
                        }
                        else /*Sinon si le compte est trouvé dans les comptes "normaux"*/
                        {
                            if (operationsAuto.ElementAt(i).IsCredite)
                            {
                                ListeComptes.ElementAt(j).SoldeLastMonth = ListeComptes.ElementAt(j).SoldeLastMonth + operationsAuto.ElementAt(i).Montant;
                            }
                            else
                            {
                                ListeComptes.ElementAt(j).SoldeLastMonth = ListeComptes.ElementAt(j).SoldeLastMonth - operationsAuto.ElementAt(i).Montant;
                            }
                        }
                    }
                    /*Création des soldes N-1 pour les comptes supprimes*/
                    else if (!((operationsAuto.ElementAt(i).DateOperation.Month < DateTime.Now.Month - 1) || operationsAuto.ElementAt(i).DateOperation.Year != DateTime.Now.Year) || (((operationsAuto.ElementAt(i).DateOperation.Month == 12 && operationsAuto.ElementAt(i).DateOperation.Year == DateTime.Now.Year - 1) || (operationsAuto.ElementAt(i).DateOperation.Month == 1 && operationsAuto.ElementAt(i).DateOperation.Year == DateTime.Now.Year)) && DateTime.Now.Month == 1))
                    {
                        int j = 0;
                        /*Balayage des comptes normaux non crédits*/
                        while (j < ListeComptes.Count && operationsAuto.ElementAt(i).NomCompteBancaire != ListeComptes.ElementAt(j).Name)
                        {
                            j++;
                        }
                        if (j == ListeComptes.Count)/*Si compte non trouvé dans les comptes normaux*/
                        {
                            /*Balayage des comptes credits*/
                            int k = 0;
                            while (k < ListeComptesCredit.Count && operationsAuto.ElementAt(i).NomCompteBancaire != ListeComptesCredit.ElementAt(k).Name)
                            {
                                k++;
                            }
                            if (k == ListeComptesCredit.Count)/*Le cas du comptes suppr s'il est sur le mois d'avant ou le mois actuel*/
                            {
                                int l = 0;
                                /*Balayage des comptes supprimes*/
                                while (l < ListeComptesSuppr.Count && operationsAuto.ElementAt(i).NomCompteBancaire != ListeComptesSuppr.ElementAt(l).Name)
                                {
                                    l++;
                                }
                                if (l == ListeComptesSuppr.Count)
                                {
                                    CompteBancaireAffiche cpt = new CompteBancaireAffiche(operationsAuto.ElementAt(i).NomCompteBancaire, 0);/*Création du compte qui a été supprimé*/
                                    ListeComptesSuppr.Add(cpt);
                                }
                            }
                        }
                    }
                }

                // The vacation readers need the user's name, taken from the MainViewModel
                // registered in SimpleIoc.
                User currentUser = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser;

                List<OpeBancaireAutoVacances> operationsAutoVac = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(moisAvant, DateTime.Now, currentUser.Name);
                List<OpeBancaireVacances> operationsVac = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(moisAvant, DateTime.Now, currentUser.Name);

                // Vacation automatic operations, then vacation operations, repeat the same window
                // test, lookup and sign rule, so all four kinds contribute to last month's
                // balances.
                for (int i = 0; i < operationsAutoVac.Count; i++)
                {
                    if (operationsAutoVac.ElementAt(i).DateOperation >= moisAvant && operationsAutoVac.ElementAt(i).DateOperation < moisActuel)
                    {
                        int j = 0;
                        /*Balayage des comptes normaux non crédits*/
                        while (j < ListeComptes.Count && operationsAutoVac.ElementAt(i).NomCompteBancaire != ListeComptes.ElementAt(j).Name)
                        {
                            j++;
                        }
                        if (j == ListeComptes.Count)/*Si compte non trouvé dans les comptes normaux*/
                        {
                            /*Balayage des comptes credits*/
                            int k = 0;
                            while (k < ListeComptesCredit.Count && operationsAutoVac.ElementAt(i).NomCompteBancaire != ListeComptesCredit.ElementAt(k).Name)
                            {
                                k++;
                            }
                            if (k == ListeComptesCredit.Count)/*Le cas du comptes suppr*/
                            {
                                int l = 0;
                                /*Balayage des comptes supprimes*/
                                while (l < ListeComptesSuppr.Count && operationsAutoVac.ElementAt(i).NomCompteBancaire != ListeComptesSuppr.ElementAt(l).Name)
                                {
                                    l++;
                                }
                                if (l == ListeComptesSuppr.Count)
                                {
                                    CompteBancaireAffiche cpt = new CompteBancaireAffiche(operationsAutoVac.ElementAt(i).NomCompteBancaire, 0);/*Création du compte qui a été supprimé*/
                                    if (operationsAutoVac.ElementAt(i).IsCredite)
                                    {
                                        cpt.SoldeLastMonth = cpt.SoldeLastMonth + operationsAutoVac.ElementAt(i).Montant;
                                    }
                                    else
                                    {
                                        cpt.SoldeLastMonth = cpt.SoldeLastMonth - operationsAutoVac.ElementAt(i).Montant;
                                    }
                                    cpt.CodeForeground = "#FF000000";
                                    ListeComptesSuppr.Add(cpt);
                                }
                                else/*Le cas où le compte n'est plus dans les comptes normaux mais est déjà dans les comptes suppr*/
                                {
                                    if (operationsAutoVac.ElementAt(i).IsCredite)
                                    {
                                        ListeComptesSuppr.ElementAt(l).SoldeLastMonth = ListeComptesSuppr.ElementAt(l).SoldeLastMonth + operationsAutoVac.ElementAt(i).Montant;
                                    }
                                    else
                                    {
                                        ListeComptesSuppr.ElementAt(l).SoldeLastMonth = ListeComptesSuppr.ElementAt(l).SoldeLastMonth - operationsAutoVac.ElementAt(i).Montant;
                                    }
                                }
                            }
                            else
                            {
                                if (operationsAutoVac.ElementAt(i).IsCredite)
                                {
                                    ListeComptesCredit.ElementAt(k).SoldeLastMonth = ListeComptesCredit.ElementAt(k).SoldeLastMonth + operationsAutoVac.ElementAt(i).Montant;
                                }
                                else
                                {
                                    ListeComptesCredit.ElementAt(k).SoldeLastMonth = ListeComptesCredit.ElementAt(k).SoldeLastMonth - operationsAutoVac.ElementAt(i).Montant;
                                }
                            }
                        }
                        else /*Sinon si le compte est trouvé dans les comptes "normaux"*/
                        {
                            if (operationsAutoVac.ElementAt(i).IsCredite)
                            {
                                ListeComptes.ElementAt(j).SoldeLastMonth = ListeComptes.ElementAt(j).SoldeLastMonth + operationsAutoVac.ElementAt(i).Montant;
                            }
                            else
                            {
                                ListeComptes.ElementAt(j).SoldeLastMonth = ListeComptes.ElementAt(j).SoldeLastMonth - operationsAutoVac.ElementAt(i).Montant;
                            }
                        }
                    }
                    /*Création des soldes N-1 pour les comptes supprimes*/
                    else if (!((operationsAutoVac.ElementAt(i).DateOperation.Month < DateTime.Now.Month - 1) || operationsAutoVac.ElementAt(i).DateOperation.Year != DateTime.Now.Year) || (((operationsAutoVac.ElementAt(i).DateOperation.Month == 12 && operationsAutoVac.ElementAt(i).DateOperation.Year == DateTime.Now.Year - 1) || (operationsAutoVac.ElementAt(i).DateOperation.Month == 1 && operationsAutoVac.ElementAt(i).DateOperation.Year == DateTime.Now.Year)) && DateTime.Now.Month == 1))
                    {
                        int j = 0;
                        /*Balayage des comptes normaux non crédits*/
                        while (j < ListeComptes.Count && operationsAutoVac.ElementAt(i).NomCompteBancaire != ListeComptes.ElementAt(j).Name)
                        {
                            j++;
                        }
                        if (j == ListeComptes.Count)/*Si compte non trouvé dans les comptes normaux*/
                        {
                            /*Balayage des comptes credits*/
                            int k = 0;
                            while (k < ListeComptesCredit.Count && operationsAutoVac.ElementAt(i).NomCompteBancaire != ListeComptesCredit.ElementAt(k).Name)
                            {
                                k++;
                            }
                            if (k == ListeComptesCredit.Count)/*Le cas du comptes suppr s'il est sur le mois d'avant ou le mois actuel*/
                            {
                                int l = 0;
                                /*Balayage des comptes supprimes*/
                                while (l < ListeComptesSuppr.Count && operationsAutoVac.ElementAt(i).NomCompteBancaire != ListeComptesSuppr.ElementAt(l).Name)
                                {
                                    l++;
                                }
                                if (l == ListeComptesSuppr.Count)
                                {
                                    CompteBancaireAffiche cpt = new CompteBancaireAffiche(operationsAutoVac.ElementAt(i).NomCompteBancaire, 0);/*Création du compte qui a été supprimé*/
                                    ListeComptesSuppr.Add(cpt);
                                }
                            }
                        }
                    }
                }

                /*Mise à jour pour les opérations pour les vacances*/
                for (int i = 0; i < operationsVac.Count; i++)
                {
                    if (operationsVac.ElementAt(i).DateOperation >= moisAvant && operationsVac.ElementAt(i).DateOperation < moisActuel)
                    {
                        int j = 0;
                        /*Balayage des comptes normaux non crédits*/
                        while (j < ListeComptes.Count && operationsVac.ElementAt(i).NomCompteBancaire != ListeComptes.ElementAt(j).Name)
                        {
                            j++;
                        }
                        if (j == ListeComptes.Count)/*Si compte non trouvé dans les comptes normaux*/
                        {
                            /*Balayage des comptes credits*/
                            int k = 0;
                            while (k < ListeComptesCredit.Count && operationsVac.ElementAt(i).NomCompteBancaire != ListeComptesCredit.ElementAt(k).Name)
                            {
                                k++;
                            }
                            if (k == ListeComptesCredit.Count)/*Le cas du comptes suppr*/
                            {
                                int l = 0;
                                /*Balayage des comptes supprimes*/
                                while (l < ListeComptesSuppr.Count && operationsVac.ElementAt(i).NomCompteBancaire != ListeComptesSuppr.ElementAt(l).Name)
                                {
                                    l++;
                                }
                                if (l == ListeComptesSuppr.Count)
                                {
                                    CompteBancaireAffiche cpt = new CompteBancaireAffiche(operationsVac.ElementAt(i).NomCompteBancaire, 0);/*Création du compte qui a été supprimé*/
                                    if (operationsVac.ElementAt(i).IsCredite)
                                    {
                                        cpt.SoldeLastMonth = cpt.SoldeLastMonth + operationsVac.ElementAt(i).Montant;
                                    }
                                    else
                                    {
                                        cpt.SoldeLastMonth = cpt.SoldeLastMonth - operationsVac.ElementAt(i).Montant;
                                    }
                                    cpt.CodeForeground = "#FF000000";
                                    ListeComptesSuppr.Add(cpt);
                                }
                                else/*Le cas où le compte n'est plus dans les comptes normaux mais est déjà dans les comptes suppr*/
                                {
                                    if (operationsVac.ElementAt(i).IsCredite)
                                    {
                                        ListeComptesSuppr.ElementAt(l).SoldeLastMonth = ListeComptesSuppr.ElementAt(l).SoldeLastMonth + operationsVac.ElementAt(i).Montant;
                                    }
                                    else
                                    {
                                        ListeComptesSuppr.ElementAt(l).SoldeLastMonth = ListeComptesSuppr.ElementAt(l).SoldeLastMonth - operationsVac.ElementAt(i).Montant;
                                    }
                                }
                            }
                            else
                            {
                                if (operationsVac.ElementAt(i).IsCredite)
                                {
                                    ListeComptesCredit.ElementAt(k).SoldeLastMonth = ListeComptesCredit.ElementAt(k).SoldeLastMonth + operationsVac.ElementAt(i).Montant;
                                }
                                else
                                {
                                    ListeComptesCredit.ElementAt(k).SoldeLastMonth = ListeComptesCredit.ElementAt(k).SoldeLastMonth - operationsVac.ElementAt(i).Montant;
                                }
                            }
                        }
                        else /*Sinon si le compte est trouvé dans les comptes "normaux"*/
                        {
                            if (operationsVac.ElementAt(i).IsCredite)
                            {
                                ListeComptes.ElementAt(j).SoldeLastMonth = ListeComptes.ElementAt(j).SoldeLastMonth + operationsVac.ElementAt(i).Montant;
                            }
                            else
                            {
                                ListeComptes.ElementAt(j).SoldeLastMonth = ListeComptes.ElementAt(j).SoldeLastMonth - operationsVac.ElementAt(i).Montant;
                            }
                        }
                    }
                    /*Création des soldes N-1 pour les comptes supprimes*/
                    else if (!((operationsVac.ElementAt(i).DateOperation.Month < DateTime.Now.Month - 1) || operationsVac.ElementAt(i).DateOperation.Year != DateTime.Now.Year) || (((operationsVac.ElementAt(i).DateOperation.Month == 12 && operationsVac.ElementAt(i).DateOperation.Year == DateTime.Now.Year - 1) || (operationsVac.ElementAt(i).DateOperation.Month == 1 && operationsVac.ElementAt(i).DateOperation.Year == DateTime.Now.Year)) && DateTime.Now.Month == 1))
                    {
                        int j = 0;
                        /*Balayage des comptes normaux non crédits*/
                        while (j < ListeComptes.Count && operationsVac.ElementAt(i).NomCompteBancaire != ListeComptes.ElementAt(j).Name)
                        {
                            j++;
                        }
                        if (j == ListeComptes.Count)/*Si compte non trouvé dans les comptes normaux*/
                        {
                            /*Balayage des comptes credits*/
                            int k = 0;
                            while (k < ListeComptesCredit.Count && operationsVac.ElementAt(i).NomCompteBancaire != ListeComptesCredit.ElementAt(k).Name)
                            {
                                k++;
                            }
                            if (k == ListeComptesCredit.Count)/*Le cas du comptes suppr s'il est sur le mois d'avant ou le mois actuel*/
                            {
                                int l = 0;
                                /*Balayage des comptes supprimes*/
                                while (l < ListeComptesSuppr.Count && operationsVac.ElementAt(i).NomCompteBancaire != ListeComptesSuppr.ElementAt(l).Name)
                                {
                                    l++;
                                }
                                if (l == ListeComptesSuppr.Count)
                                {
                                    CompteBancaireAffiche cpt = new CompteBancaireAffiche(operationsVac.ElementAt(i).NomCompteBancaire, 0);/*Création du compte qui a été supprimé*/
                                    ListeComptesSuppr.Add(cpt);
                                }
                            }
                        }
                    }
                }

                // Total.SoldeActu sums the current balances of ordinary accounts only.
                // Total.SoldeLastMonth sums last month's flows of ordinary, deleted and credit
                // accounts. For example, ordinary accounts at 500 and -50 give a SoldeActu of 450
                // whatever the credit accounts hold.
                foreach (CompteBancaire cpt in ListeComptes)
                {
                    Total.SoldeActu = Total.SoldeActu + cpt.SoldeActu;
                    Total.SoldeLastMonth = Total.SoldeLastMonth + cpt.SoldeLastMonth;
                }
                foreach (CompteBancaire cpt in ListeComptesSuppr)
                {
                    Total.SoldeLastMonth = Total.SoldeLastMonth + cpt.SoldeLastMonth;
                }
                foreach (CompteBancaire cpt in ListeComptesCredit)
                {
                    Total.SoldeLastMonth = Total.SoldeLastMonth + cpt.SoldeLastMonth;
                }
                // Only the current total gets a displayed string, rounded to two decimals. Its
                // colour follows the account rule: black from 0 upward, dark red below.
                Total.SoldeAffiche = Math.Round(Total.SoldeActu, 2) + " €";
                if (Total.SoldeActu >= 0)
                {
                    Total.CodeForeground = "#FF000000";
                }
                else
                {
                    Total.CodeForeground = "#FFB80404";
                }
            }
            #endregion
            // Set on every call, including when the ordinary list was empty and no deleted-account
            // entry could be created.
            HeaderVisibilitySuppr = "None";
            if (ListeComptesSuppr != null && ListeComptesSuppr.Count > 0)
            {
                HeaderVisibilitySuppr = "All";
            }
        }

        #region Gestion du graphique
        /// <summary>
        /// Initialisation du tableau correspondant aux données du graphique
        /// </summary>
        private void InitValuesGraphiques()
        {
            // A new collection rather than a Clear, so the ValuesGraphique setter raises
            // PropertyChanged and bindings pick up the replacement.
            ValuesGraphique = new ObservableCollection<KeyValuePair<string, double>>();
        }
        /// <summary>
        /// Calcul des valeurs pour les affichés pour le graphique
        /// </summary>
        private void CalculerValuesGraphiques()
        {
            // The chart is recomputed from the operation files each time, never updated
            // incrementally, so every call costs four reads.
            InitValuesGraphiques();
            double soldeFinal = 0;

            // A name's position in this list plus one is the month number passed to
            // CalculTotalMois, so the order must stay January to December.
            List<string> mois = new List<string>();
            mois.Add("Janvier");
            mois.Add("Février");
            mois.Add("Mars");
            mois.Add("Avril");
            mois.Add("Mai");
            mois.Add("Juin");
            mois.Add("Juillet");
            mois.Add("Août");
            mois.Add("Septembre");
            mois.Add("Octobre");
            mois.Add("Novembre");
            mois.Add("Décembre");

            // All four operation kinds are read for the chosen year, from 1 January to 31
            // December.
            DateTime choosenDateDebutAnnee = new DateTime(ChoosenDate.Year, 1, 1);
            DateTime choosenDateFinAnnee = new DateTime(ChoosenDate.Year, 12, 31);
            /*Récupération des données sélectionnées*/
            List<OperationBancaire> operations = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancaires(choosenDateDebutAnnee, choosenDateFinAnnee);
            List<OperationBancaireAuto> operationsAuto = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAuto(choosenDateDebutAnnee, choosenDateFinAnnee);

            // Vacation operations are read per user name, as in CalculSoldesTotaux.
            User currentUser = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser;
            List<OpeBancaireAutoVacances> operationsAutoVac = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(choosenDateDebutAnnee, choosenDateFinAnnee, currentUser.Name);
            List<OpeBancaireVacances> operationsVac = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(choosenDateDebutAnnee, choosenDateFinAnnee, currentUser.Name);

            #region Construction du tableau des données des graphiques
            // All four kinds are flattened into pairs of date and signed amount. Credited amounts
            // stay positive and others are negated, so a month's sum is its net flow.
            List<KeyValuePair<DateTime, double>> allOperations = new List<KeyValuePair<DateTime, double>>();
            double facteur;
            foreach (OperationBancaire ope in operations)
            {
                // facteur starts at -1 and becomes 1 only for credited operations.
                facteur = -1;
                if (ope.IsCredite)
                {
                    facteur = 1;
                }
                allOperations.Add(new KeyValuePair<DateTime, double>(ope.DateOperation, facteur * ope.Montant));

            }
            foreach (OperationBancaireAuto ope in operationsAuto)
            {
                facteur = -1;
                if (ope.IsCredite)
                {
                    facteur = 1;
                }
                allOperations.Add(new KeyValuePair<DateTime, double>(ope.DateOperation, facteur * ope.Montant));
            }

            foreach (OpeBancaireVacances ope in operationsVac)
            {
                facteur = -1;
                if (ope.IsCredite)
                {
                    facteur = 1;
                }
                allOperations.Add(new KeyValuePair<DateTime, double>(ope.DateOperation, facteur * ope.Montant));
            }
            foreach (OpeBancaireAutoVacances ope in operationsAutoVac)
            {
                facteur = -1;
                if (ope.IsCredite)
                {
                    facteur = 1;
                }
                allOperations.Add(new KeyValuePair<DateTime, double>(ope.DateOperation, facteur * ope.Montant));
            }
            #endregion
            // The clock decides which months appear. A past chosen year gets all twelve months,
            // the current year gets January up to the current month, and a future year gets none,
            // which leaves the chart empty and MsgSolde at "0 €". If the chosen year is the
            // current one and the current month is 3, only Janvier, Février and Mars are added.
            int currentMois = 1;/*Janvier*/
            int moisActu = DateTime.Now.Month;
            int anneeActu = DateTime.Now.Year;
            double soldeCalcule;
            /*Calcul des soldes de chaque mois*/
            foreach (string moisLettre in mois)
            {
                if (anneeActu > ChoosenDate.Year)
                {
                    soldeCalcule = CalculTotalMois(currentMois, allOperations);
                    ValuesGraphique.Add(new KeyValuePair<string, double>(moisLettre, Math.Round(soldeCalcule, 2)));
                    // soldeFinal accumulates the unrounded monthly sums and is rounded once at the
                    // end, so it can differ by a cent from adding up the rounded chart values.
                    soldeFinal += soldeCalcule;
                }
                else if (anneeActu == ChoosenDate.Year && currentMois <= moisActu)
                {
                    soldeCalcule = CalculTotalMois(currentMois, allOperations);
                    ValuesGraphique.Add(new KeyValuePair<string, double>(moisLettre, Math.Round(soldeCalcule, 2)));
                    soldeFinal += soldeCalcule;
                }
                currentMois++;
            }
            // The recap table is rebuilt from ValuesGraphique, so it has to come after the loop
            // has filled that collection.
            InitTabRecapGraphique();
            // MsgSolde is the net of all included months' operations, not an account balance. For
            // example, monthly nets of 70 and -20 give "50 €".
            MsgSolde = Math.Round(soldeFinal, 2) + " €";
        }
        /// <summary>
        /// Construction du tableau présentant les soldes calculés précédemment pour la situation finances, les dates sont affichés à l'horizontal
        /// </summary>
        private void InitTabRecapGraphique()
        {
            // One row per chart point, named after its month. It uses the account colour rule: 0
            // or more in black, below 0 in dark red.
            ValuesGraphiqueAffichees = new ObservableCollection<CompteBancaireAffiche>();
            CompteBancaireAffiche cptAffiche;

            foreach (KeyValuePair<string, double> val in ValuesGraphique)
            {
                cptAffiche = new CompteBancaireAffiche(val.Key, val.Value);
                if (cptAffiche.SoldeActu >= 0)
                {
                    cptAffiche.CodeForeground = "#FF000000";
                }
                else
                {
                    cptAffiche.CodeForeground = "#FFB80404";
                }
                ValuesGraphiqueAffichees.Add(cptAffiche);
            }
        }
        /// <summary>
        /// Méthode de calcul d'un solde à partir de l'ensemble des opérations bancaires données
        /// </summary>
        /// <param name="iMois"></param>
        /// <param name="operations"></param>
        /// <returns></returns>
        private double CalculTotalMois(int iMois, List<KeyValuePair<DateTime, double>> operations)
        {
            // Only the month number is compared, not the year; the caller bounds the year through
            // the date range it passes to the readers. With March entries of +100 and -30, iMois 3
            // returns 70. A month with no entry returns 0.
            double val = 0;

            for (int i = 0; i < operations.Count; i++)
            {
                if (operations.ElementAt(i).Key.Month == iMois)
                {
                    val += operations.ElementAt(i).Value;
                }

            }
            return val;
        }
        #endregion
        #endregion

        #region Methodes abstraites
        /// <summary>
        /// Impression PDF
        /// </summary>
        public override void CreatePDF()
        {
            // Only sends the int 1 under the token "Param PDF opened". The PDF itself is produced
            // later, in HandlePrintPDF, when a PRINT_PDF message arrives.
            Messenger.Default.Send<int>(1, "Param PDF opened");
        }
        /// <summary>
        /// Est-ce-que l'impression PDF est autorisée
        /// </summary>
        public override bool CanCreatePDF
        {
            // Printing is offered unconditionally, even before any account data has been received.
            get { return true; }
        }
        #endregion
    }
}
