/*
 * Backs a WPF screen for bank investments ("placements"): it loads accounts, categories and
 * placements through services, and keeps each placement account's balance equal to the sum of its
 * placements' current values. Selecting a row through IndexToDelete copies that placement into the
 * form properties. The add, modify and close commands validate with VerifierValeursEntrees, change
 * ListePlacements and the in-memory balances, and persist to the placements and accounts files.
 * They then broadcast the accounts through the Messenger and reset the form with InitGen. The
 * constructor's order matters: InitGen runs before the loads only because it assigns placeholders,
 * and LoadAccounts must precede LoadPlacements. A Messenger message on the token "Pdf placements"
 * builds an HTML report and writes it out as a PDF.
 */
using ITallaVo;
using ITallaVo.Model;
using ITallaVo.Model.Errors;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using ITallaVo.Services.Interfaces;
using PluginPlacement.ViewModel;
using ServicesGeneraux.Interfaces;
using ServicesGeneraux.Model;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace PluginPlacement.ViewModel
{
    /// <summary>
    /// Derives from MvvmLight's ViewModelBase, so each setter's RaisePropertyChanged notifies bound
    /// controls by a name string that must match the property name exactly.
    /// </summary>
    public class GestionPlacementsViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds the account found by the latest account selection; both SelectedAccountKey and
        /// SelectedOtherAccountKey write it through TryGetValue, bypassing the ComptePlacement
        /// setter and its notification.
        /// </summary>
        private CompteBancaire comptePlacement;
        /// <summary>
        /// Position of the selected row in ListePlacements, or -1 for none; it drives modifying,
        /// closing, PDF viewing and form filling, not only deletion.
        /// </summary>
        private int indexToDelete;
        /// <summary>
        /// Height bound to the expander; IsExpanded sets it to 370 when open and 25 when closed.
        /// </summary>
        private int heightExpander;
        private string nom;
        /// <summary>
        /// Amounts are kept as text so the form can hold an empty value, or a value whose dots the
        /// setters have rewritten to the culture's separator; they become doubles only when a
        /// placement is built.
        /// </summary>
        private string montant;
        private string valeurActu;
        private string selectedAccountKey;
        private string msgNumCompte;
        private string pdfUri;
        private string selectedOtherAccountKey;
        private string msgNumOtherCompte;
        private string commentaire;
        private string selectedCategory;
        private DateTime dateDeb;
        private DateTime dateFin;
        private DateTime dateOperation;
        private ObservableCollection<PlacementBancaire> listePlacements;
        private ObservableCollection<string> myCategories;
        /// <summary>
        /// ListeComptes holds the placement accounts plus the first account read, and
        /// ListeOtherComptes holds the others; both are keyed by account name and hold the
        /// CompteBancaire objects whose SoldeActu the commands change.
        /// </summary>
        private Dictionary<string, CompteBancaire> listeComptes;
        private Dictionary<string, CompteBancaire> listeOtherComptes;
        private bool isExpanded;
        private string uriCpteBancaire;
        private ICommand ajouter;
        private ICommand annuler;
        private ICommand modifier;
        private ICommand supprimer;
        private ICommand choosePdf;
        private ICommand seePDF;

        #endregion Fields


        #region Constructeur

        /// <summary>
        /// The steps run in a fixed order: form reset, commands, accounts, categories, placements,
        /// then the Messenger subscription.
        /// </summary>
        public GestionPlacementsViewModel()
        {
            // ListePlacements is still null here; the IndexToDelete setter reads the list only for
            // values other than -1, so this assignment does not touch it.
            IndexToDelete = -1;
            IsExpanded = false;
            UriCpteBancaire = ImagesManager.IMG_COMPTE;

            // InitGen runs before the dictionaries exist, which works because every value it
            // assigns is empty or a placeholder, and for those the setters do not read the
            // dictionaries.
            InitGen();

            Annuler = new GalaSoft.MvvmLight.Command.RelayCommand(InitGen);
            Ajouter = new GalaSoft.MvvmLight.Command.RelayCommand(AjouterPlacement);
            Supprimer = new GalaSoft.MvvmLight.Command.RelayCommand(SupprimerPlacement);
            Modifier = new GalaSoft.MvvmLight.Command.RelayCommand(ModifierPlacement);
            ChoosePdf = new GalaSoft.MvvmLight.Command.RelayCommand(ExecuterChoixPdf);
            // CanSeePDF is passed as canExecute, so this command is disabled when no row is
            // selected or the selected row has no linked PDF.
            SeePDF = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(OpenPDF, CanSeePDF);
            
            // LoadPlacements keeps only placements whose account is a ListeComptes key and adds to
            // those balances, so the accounts must be loaded first; LoadCategories needs at least
            // one category.
            LoadAccounts();
            LoadCategories();
            LoadPlacements();
            // Registered last, so a report request can only arrive once the accounts and
            // placements are loaded.
            RegisterMessenger();
        }

        #endregion Constructeur


        #region Proprietes

        /// <summary>
        /// The setter also updates HeightExpander, whose notification is raised before the one for
        /// IsExpanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;

                if (value) { HeightExpander = 370; }
                else { HeightExpander = 25; }

                RaisePropertyChanged("IsExpanded");
            }
        }

        public Dictionary<string, CompteBancaire> ListeComptes
        {
            get
            {
                return listeComptes;
            }
            set
            {
                listeComptes = value;
                RaisePropertyChanged("ListeComptes");
            }
        }

        public Dictionary<string, CompteBancaire> ListeOtherComptes
        {
            get
            {
                return listeOtherComptes;
            }
            set
            {
                listeOtherComptes = value;
                RaisePropertyChanged("ListeOtherComptes");
            }
        }

        public CompteBancaire ComptePlacement
        {
            get
            {
                return comptePlacement;
            }
            set
            {
                comptePlacement = value;
                RaisePropertyChanged("ComptePlacement");
            }
        }

        public int HeightExpander
        {
            get
            {
                return heightExpander;
            }
            set
            {
                heightExpander = value;
                RaisePropertyChanged("HeightExpander");
            }
        }

        /// <summary>
        /// Any value other than -1 must be a valid index, because ElementAt reads that row to fill
        /// the form; Commentaire, the category and the destination account are not touched.
        /// </summary>
        public int IndexToDelete
        {
            get
            {
                return indexToDelete;
            }
            set
            {
                indexToDelete = value;

                if (indexToDelete != -1)
                {
                    // The double goes through ToString in the current culture and back through the
                    // Montant setter; for example, 1500.5 in a comma culture becomes "1500,5",
                    // which has no dot and parses back unchanged.
                    Montant = ListePlacements.ElementAt(IndexToDelete).Montant.ToString();
                    ValeurActu = ListePlacements.ElementAt(IndexToDelete).ValeurActu.ToString();
                    Nom = ListePlacements.ElementAt(IndexToDelete).NomPlacement;
                    DateDeb = ListePlacements.ElementAt(IndexToDelete).DateOperation;
                    DateFin = ListePlacements.ElementAt(IndexToDelete).DateEcheance;
                    // Assigning the key also refreshes comptePlacement and MsgNumCompte, so the
                    // placement's account name must be a ListeComptes key.
                    SelectedAccountKey = ListePlacements.ElementAt(IndexToDelete).NomCompte;
                    PdfUri = ListePlacements.ElementAt(IndexToDelete).PdfLinked;
                }

                RaisePropertyChanged("IndexToDelete");
            }
        }

        public string PdfUri
        {
            get
            {
                return pdfUri;
            }
            set
            {
                pdfUri = value;
                RaisePropertyChanged("PdfUri");
            }
        }

        /// <summary>
        /// Raises no notification; it is set once in the constructor to ImagesManager.IMG_COMPTE.
        /// </summary>
        public string UriCpteBancaire { get => uriCpteBancaire; set => uriCpteBancaire = value; }

        public string MsgNumCompte
        {
            get
            {
                return msgNumCompte;
            }
            set
            {
                msgNumCompte = value;
                RaisePropertyChanged("MsgNumCompte");
            }
        }

        public string MsgNumOtherCompte
        {
            get
            {
                return msgNumOtherCompte;
            }
            set
            {
                msgNumOtherCompte = value;
                RaisePropertyChanged("MsgNumOtherCompte");
            }
        }

        /// <summary>
        /// This key is the account given to added or modified placements and the filter used by the
        /// PDF report; null or the placeholder clears MsgNumCompte.
        /// </summary>
        public string SelectedAccountKey
        {
            get
            {
                return selectedAccountKey;
            }
            set
            {
                selectedAccountKey = value;

                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    // Any key other than null or the placeholder must exist in ListeComptes, since
                    // the NumeroCompte of the account found is read right after.
                    ListeComptes.TryGetValue(value, out comptePlacement);
                    MsgNumCompte = comptePlacement.NumeroCompte;
                }
                else { MsgNumCompte = string.Empty; }

                RaisePropertyChanged("SelectedAccountKey");
            }
        }

        /// <summary>
        /// Names the non-placement account that receives a closed placement's value in
        /// SupprimerPlacement; any key other than null or the placeholder must exist in
        /// ListeOtherComptes.
        /// </summary>
        public string SelectedOtherAccountKey
        {
            get
            {
                return selectedOtherAccountKey;
            }
            set
            {
                selectedOtherAccountKey = value;

                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    // This writes the same comptePlacement field as the investment-account
                    // selection. After choosing a destination account, comptePlacement refers to
                    // that other account.
                    ListeOtherComptes.TryGetValue(value, out comptePlacement);
                    MsgNumOtherCompte = comptePlacement.NumeroCompte;
                }
                else { MsgNumOtherCompte = string.Empty; }

                RaisePropertyChanged("SelectedOtherAccountKey");
            }
        }

        public string Nom
        {
            get
            {
                return nom;
            }
            set
            {
                nom = value;
                RaisePropertyChanged("Nom");
            }
        }

        public string Commentaire
        {
            get
            {
                return commentaire;
            }
            set
            {
                commentaire = value;
                RaisePropertyChanged("Commentaire");
            }
        }

        public string SelectedCategory
        {
            get
            {
                return selectedCategory;
            }
            set
            {
                selectedCategory = value;
                RaisePropertyChanged("SelectedCategory");
            }
        }

        /// <summary>
        /// Zero is accepted here; VerifierValeursEntrees rejects the text "0". On any rejection the
        /// field is emptied and the notification is still raised, so the bound box shows the
        /// cleared value.
        /// </summary>
        public string Montant
        {
            get
            {
                return montant;
            }
            set
            {
                try
                {
                    montant = value;
                    // A dot is turned into the current culture's decimal separator before
                    // parsing, so "12.5" is read as 12,5. An empty value is kept as is and is
                    // not parsed.
                    if (montant != string.Empty)
                    {
                        if (montant.Contains("."))
                        {
                            montant = montant.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        }

                        // For example, "-5" parses to -5, which shows the error and empties the
                        // field, while "abc" throws the FormatException handled below.
                        if (double.Parse(montant) < 0)
                        {
                            ServiceProvider.GetService<IMessageBoxService>().ShowError("La somme investie doit être positive!");
                            montant = string.Empty;
                        }
                            
                    }

                    // Raised after the rewrite, so the view shows the normalized text, for example
                    // "12,5" where "12.5" was typed in a comma culture.
                    RaisePropertyChanged("Montant");
                }
                catch (FormatException)
                {
                    ServiceProvider.GetService<IMessageBoxService>().ShowError("La somme investie n'est pas un nombre!");
                    montant = string.Empty;
                    RaisePropertyChanged("Montant");
                }
            }
        }

        /// <summary>
        /// Uses the same dot rewriting and FormatException handling as Montant, but negative values
        /// are accepted because only parseability is checked.
        /// </summary>
        public string ValeurActu
        {
            get
            {
                return valeurActu;
            }
            set
            {
                try
                {
                    valeurActu = value;
                    if (valeurActu != string.Empty)
                    {
                        if (valeurActu.Contains("."))
                        {
                            valeurActu = valeurActu.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        }

                        // The parsed number is discarded; the call serves only to throw
                        // FormatException on text that is not a number.
                        double.Parse(valeurActu);
                    }

                    RaisePropertyChanged("ValeurActu");
                }
                catch (FormatException)
                {
                    ServiceProvider.GetService<IMessageBoxService>().ShowError("La valeur actuelle n'est pas un nombre!");
                    valeurActu = string.Empty;
                    RaisePropertyChanged("ValeurActu");
                }
            }
        }

        public DateTime DateFin
        {
            get
            {
                return dateFin;
            }
            set
            {
                dateFin = value;
                RaisePropertyChanged("DateFin");
            }
        }

        public DateTime DateDeb
        {
            get
            {
                return dateDeb;
            }
            set
            {
                dateDeb = value;
                RaisePropertyChanged("DateDeb");
            }
        }

        /// <summary>
        /// Day of the bank operation recorded when a placement is closed; only its year, month and
        /// day are used.
        /// </summary>
        public DateTime DateOperation
        {
            get
            {
                return dateOperation;
            }
            set
            {
                dateOperation = value;
                RaisePropertyChanged("DateOperation");
            }
        }

        public ObservableCollection<PlacementBancaire> ListePlacements
        {
            get
            {
                return listePlacements;
            }
            set
            {
                listePlacements = value;
                RaisePropertyChanged("ListePlacements");
            }
        }

        public ObservableCollection<string> MyCategories
        {
            get
            {
                return myCategories;
            }
            set
            {
                myCategories = value;
                RaisePropertyChanged("MyCategories");
            }
        }

        /// <summary>
        /// Asked from the host provider on each read, with no caching.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                return ServiceProvider.GetService<IHostProvider>().CurrentUser();
            }
        }

        /// <summary>
        /// The commands are assigned once in the constructor; these setters raise no notification,
        /// so a later replacement would not reach existing bindings.
        /// </summary>
        public ICommand Ajouter
        {
            get
            {
                return ajouter;
            }
            set
            {
                ajouter = value;
            }
        }

        public ICommand Annuler
        {
            get
            {
                return annuler;
            }
            set
            {
                annuler = value;
            }
        }

        public ICommand Modifier
        {
            get
            {
                return modifier;
            }
            set
            {
                modifier = value;
            }
        }

        public ICommand Supprimer
        {
            get
            {
                return supprimer;
            }
            set
            {
                supprimer = value;
            }
        }

        public ICommand ChoosePdf
        {
            get
            {
                return choosePdf;
            }
            set
            {
                choosePdf = value;
            }
        }

        public ICommand SeePDF
        {
            get
            {
                return seePDF;
            }
            set
            {
                seePDF = value;
            }
        }

        #endregion Proprietes


        #region Methodes privées

        /// <summary>
        /// The integer payload is ignored: each message on the "Pdf placements" token produces one
        /// report, with this instance registered as the recipient.
        /// </summary>
        private void RegisterMessenger()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<int>(this, "Pdf placements", val => PrintPdfPlacements());
        }

        /// <summary>
        /// The HtmlBuilder calls wrap or extend a string and return the result, so each one is
        /// reassigned to keep the markup growing in order.
        /// </summary>
        private void PrintPdfPlacements()
        {
            string contenuCompletHtml = HtmlBuilder.StartPageHtml(String.Empty);
            string titre = string.Empty;
            string tableau = string.Empty;

            // With the placeholder selected, the table lists every placement with a leading
            // account-name column (six columns); any other key keeps only that account's rows and
            // drops the column (five columns).
            if (SelectedAccountKey == AccountsManager.CHOOSE_ACCOUNT)
            {
                titre = HtmlBuilder.AddBaliseFont("Placements en cours", 4, string.Empty, string.Empty);
                titre = HtmlBuilder.AddBaliseUnderlined(titre);
                titre = HtmlBuilder.AddBaliseBold(titre);
                titre = HtmlBuilder.AddBaliseCenter(titre);

                tableau = HtmlBuilder.StartTable("");
                #region Création du tableau
                {
                    tableau = HtmlBuilder.StartNewLineTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Nom du compte");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Placements");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Montant investi");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Valeur actuelle");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Débute le");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Prend fin le");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.EndNewLineTable(tableau);

                    foreach (PlacementBancaire p in ListePlacements)
                    {
                        tableau = HtmlBuilder.StartNewLineTable(tableau);

                        tableau = HtmlBuilder.StartNewCellTable(tableau);
                        tableau += p.NomCompte;
                        tableau = HtmlBuilder.EndNewCellTable(tableau);

                        tableau = HtmlBuilder.StartNewCellTable(tableau);
                        tableau += p.NomPlacement;
                        tableau = HtmlBuilder.EndNewCellTable(tableau);

                        tableau = HtmlBuilder.StartNewCellTable(tableau);
                        // The amount is the double's default text in the current culture followed
                        // by the euro sign, for example "1234,5€" in a comma culture.
                        tableau += p.Montant + "€";
                        tableau = HtmlBuilder.EndNewCellTable(tableau);

                        tableau = HtmlBuilder.StartNewCellTable(tableau);
                        tableau += p.ValeurActu + "€";
                        tableau = HtmlBuilder.EndNewCellTable(tableau);

                        tableau = HtmlBuilder.StartNewCellTable(tableau);
                        // Dates are printed day/month/year without zero padding, so the fifth day
                        // of the third month prints as "5/3/" followed by the year.
                        tableau += p.DateOperation.Day + "/" + p.DateOperation.Month + "/" + p.DateOperation.Year;
                        tableau = HtmlBuilder.EndNewCellTable(tableau);

                        tableau = HtmlBuilder.StartNewCellTable(tableau);
                        tableau += p.DateEcheance.Day + "/" + p.DateEcheance.Month + "/" + p.DateEcheance.Year;
                        tableau = HtmlBuilder.EndNewCellTable(tableau);

                        tableau = HtmlBuilder.EndNewLineTable(tableau);
                    }

                    tableau = HtmlBuilder.EndTable(tableau);
                    tableau = HtmlBuilder.AddBaliseCenter(tableau);
                }
                #endregion Création du tableau
            }
            else
            {
                titre = HtmlBuilder.AddBaliseFont("Placements en cours pour le compte " + SelectedAccountKey, 4, string.Empty, string.Empty);
                titre = HtmlBuilder.AddBaliseUnderlined(titre);
                titre = HtmlBuilder.AddBaliseBold(titre);
                titre = HtmlBuilder.AddBaliseCenter(titre);

                tableau = HtmlBuilder.StartTable("");
                #region Création du tableau
                {
                    tableau = HtmlBuilder.StartNewLineTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Placements");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Montant investi");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Valeur actuelle");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Débute le");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.StartNewCellTable(tableau);
                    tableau += HtmlBuilder.AddBaliseUnderlined("Prend fin le");
                    tableau = HtmlBuilder.EndNewCellTable(tableau);

                    tableau = HtmlBuilder.EndNewLineTable(tableau);

                    foreach (PlacementBancaire p in ListePlacements)
                    {
                        // Rows are matched by exact equality of NomCompte with the selected key;
                        // an account with no placements yields a table with only the header row.
                        if (p.NomCompte == SelectedAccountKey)
                        {
                            tableau = HtmlBuilder.StartNewLineTable(tableau);

                            tableau = HtmlBuilder.StartNewCellTable(tableau);
                            tableau += p.NomPlacement;
                            tableau = HtmlBuilder.EndNewCellTable(tableau);

                            tableau = HtmlBuilder.StartNewCellTable(tableau);
                            tableau += p.Montant + "€";
                            tableau = HtmlBuilder.EndNewCellTable(tableau);

                            tableau = HtmlBuilder.StartNewCellTable(tableau);
                            tableau += p.ValeurActu + "€";
                            tableau = HtmlBuilder.EndNewCellTable(tableau);

                            tableau = HtmlBuilder.StartNewCellTable(tableau);
                            tableau += p.DateOperation.Day + "/" + p.DateOperation.Month + "/" + p.DateOperation.Year;
                            tableau = HtmlBuilder.EndNewCellTable(tableau);

                            tableau = HtmlBuilder.StartNewCellTable(tableau);
                            tableau += p.DateEcheance.Day + "/" + p.DateEcheance.Month + "/" + p.DateEcheance.Year;
                            tableau = HtmlBuilder.EndNewCellTable(tableau);

                            tableau = HtmlBuilder.EndNewLineTable(tableau);
                        }
                    }
                    tableau = HtmlBuilder.EndTable(tableau);
                    tableau = HtmlBuilder.AddBaliseCenter(tableau);
                }
                #endregion Création du tableau
            }

            #region Info du fichier créé
            // The timestamp uses DateTime's default text for the current culture.
            string infoFichierCree = HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);
            #endregion Info du fichier créé

            #region Création du Pdf
            // The body is the title, a line break, the table, a line break and the creation note,
            // placed between StartPageHtml and EndPageHtml.
            string contenuDuHtml = titre;
            contenuDuHtml = HtmlBuilder.AddBaliseNewLine(contenuDuHtml);
            contenuDuHtml += tableau;
            contenuDuHtml = HtmlBuilder.AddBaliseNewLine(contenuDuHtml);
            contenuDuHtml += infoFichierCree;

            contenuCompletHtml += contenuDuHtml;

            contenuCompletHtml = HtmlBuilder.EndPageHtml(contenuCompletHtml);

            string file = string.Empty;
            // The proposed name is "Placements_" followed by the current date and time; a null or
            // empty answer shows an error and nothing is written.
            file = ServiceProvider.GetService<IMessageBoxService>().AskInfosToUser("Nom du fichier: ", "Sauvegarde des placements", "Placements_" + DateTime.Now);
            if (!string.IsNullOrEmpty(file))
            {
                // The PDF goes to the current user's FolderOutput, and that same folder is
                // reported in the information message.
                ServiceProvider.GetService<IFileHandlerBasiqueService>().WriteFilePDF(file, contenuCompletHtml
                    , ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
                ServiceProvider.GetService<IMessageBoxService>().ShowInformation("Le pdf est maintenant disponible au chemin d'accès suivant:\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            { ServiceProvider.GetService<IMessageBoxService>().ShowError("Aucun nom de fichier n'a été encodé."); }
            #endregion Création du Pdf
        }
        
        /// <summary>
        /// With no selection an error is shown; if the selected row has no linked file, nothing
        /// happens and no message appears.
        /// </summary>
        private void OpenPDF()
        {
            if (IndexToDelete == -1)
                ServiceProvider.GetService<IMessageBoxService>().ShowError("Sélectionnez une opération à détailler!");
            else
            {
                if (CanSeePDF())
                {
                    string fichierPdfAcces = ListePlacements.ElementAt(IndexToDelete).PdfLinked;
                    try
                    {
                        ServiceProvider.GetService<ILoadHandlerService>().OpenPDF(fichierPdfAcces);
                    }
                    catch (Exception ex)
                    {
                        string path = FilesManager.GetPathUser();
                        TallaVoException exc = new TallaVoException("PCG-001", ex.Message, "Une erreur est survenue lors du chargement du PDF.", path);
                    }
                }
            }
        }

        /// <summary>
        /// Placements whose NomCompte is not a ListeComptes key stay out of the list; because
        /// ReecrireFilePlacements rebuilds the file from this list, they would be absent from the
        /// file after the next modification or closing.
        /// </summary>
        private void LoadPlacements()
        {
            ListePlacements = new ObservableCollection<PlacementBancaire>();

            List<PlacementBancaire> placementsLus = ServiceProvider.GetService<IFileXmlHandlerService>().ReadPlacementsBancaires();
            foreach (var placement in placementsLus)
            {
                if (ListeComptes.ContainsKey(placement.NomCompte))
                {
                    ListePlacements.Add(placement);
                    // Keys.ToList().IndexOf and ElementAt refer to the same entry because a
                    // Dictionary enumerates its keys and pairs in the same order. For example,
                    // placements worth 1000 and 250 on one zeroed account leave its SoldeActu at
                    // 1250.
                    int i = ListeComptes.Keys.ToList().IndexOf(placement.NomCompte);
                    ListeComptes.ElementAt(i).Value.SoldeActu = ListeComptes.ElementAt(i).Value.SoldeActu + placement.ValeurActu;
                }
            }
        }

        /// <summary>
        /// The categories are copied into a new collection; ElementAt(0) needs at least one entry.
        /// After construction the first category is selected, not CHOOSE_CATEGORY, until the next
        /// InitGen.
        /// </summary>
        private void LoadCategories()
        {
            ObservableCollection<string> cat = CategoriesManager.ReadAllCategories();
            MyCategories = new ObservableCollection<string>();

            foreach (string c in cat)
            {
                MyCategories.Add(c);
            }

            SelectedCategory = MyCategories.ElementAt(0);
        }

        private void LoadAccounts()
        {
            Dictionary<string, CompteBancaire> comptes = AccountsManager.ReadAllAccounts();

            ListeComptes = new Dictionary<string, CompteBancaire>();
            ListeOtherComptes = new Dictionary<string, CompteBancaire>();

            if (comptes != null && comptes.Count > 0)
            {
                // The first account read goes into ListeComptes under its key before the loop sees
                // it again, so it must not be flagged IsPlacement, since Add rejects duplicate
                // keys; otherwise it also lands in ListeOtherComptes.
                ListeComptes.Add(comptes.ElementAt(0).Key, comptes.ElementAt(0).Value);
                foreach (var compte in comptes.Values)
                {
                    // Placement accounts start at zero so that LoadPlacements rebuilds their
                    // balances from current values; other accounts keep the balance read from the
                    // file.
                    if (compte.IsPlacement) { compte.SoldeActu = 0; ListeComptes.Add(compte.Name, compte); }
                    else { ListeOtherComptes.Add(compte.Name, compte); }
                }
            }

            // Setting the placeholder clears MsgNumCompte and makes the report cover all
            // placements.
            SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
        }

        private void ModifierPlacement()
        {
            if (IndexToDelete == -1) ServiceProvider.GetService<IMessageBoxService>().ShowError("Sélectionnez un placement à modifier!");
            else
            {
                string error = VerifierValeursEntrees();
                // Le nom d'un autre placement ferait un doublon dans le fichier des placements
                if (ListePlacements.Where((p, index) => index != IndexToDelete).Any(p => p.NomPlacement == Nom)) error += "- ce nom existe déjà pour un placement\n";
                // Equality with the bare header means no check added a line, so the form is valid.
                if (error.Equals("Certains champs obligatoires n'ont pas été remplis correctement:\n"))
                {
                    // double.Parse uses the current culture, matching the setters' normalization,
                    // and validation has already ensured both texts are non-empty.
                    PlacementBancaire placement = new PlacementBancaire(Nom, DateDeb, DateFin, double.Parse(Montant), double.Parse(ValeurActu), SelectedAccountKey);
                    // The old link carries over only through PdfUri, which selecting the row
                    // filled in; an empty PdfUri leaves PdfLinked unset on the new object.
                    if (PdfUri != null && pdfUri != string.Empty) { placement.PdfLinked = PdfUri; }

                    // The old current value is read before the row is replaced so the balance can
                    // be adjusted by the difference. For example, moving from 1000 to 1100 adds
                    // 100. The old value leaves the investment's own account and the new one goes
                    // to the account chosen in the form.
                    double oldValueActu = ListePlacements.ElementAt(IndexToDelete).ValeurActu;
                    string ancienCompte = ListePlacements.ElementAt(IndexToDelete).NomCompte;
                    // The position is copied before RemoveAt, so Insert puts the new row exactly
                    // where the old one was.
                    int indexPlacement = IndexToDelete;
                    ListePlacements.RemoveAt(IndexToDelete);
                    ListePlacements.Insert(indexPlacement, placement);

                    // Both the old and the new account must be ListeComptes keys; when the account
                    // stays the same, the two adjustments net to the difference in value.
                    int i = ListeComptes.Keys.ToList().IndexOf(placement.NomCompte);
                    ListeComptes.ElementAt(ListeComptes.Keys.ToList().IndexOf(ancienCompte)).Value.SoldeActu -= oldValueActu;
                    ListeComptes.ElementAt(i).Value.SoldeActu += placement.ValeurActu;

                    // The whole file is rewritten instead of appended, because a row changed in
                    // place.
                    ReecrireFilePlacements();
                    MaJFileCompte();
                    InitGen();
                }
                else { ServiceProvider.GetService<IMessageBoxService>().ShowError(error); }
            }
        }

        /// <summary>
        /// Closes a placement: its current value leaves its placement account, goes to the chosen
        /// other account, and is recorded as a bank operation there.
        /// </summary>
        private void SupprimerPlacement()
        {
            if (IndexToDelete == -1) ServiceProvider.GetService<IMessageBoxService>().ShowError("Sélectionnez un placement à supprimer!");
            else
            {
                // These checks run before anything is removed, so a failed check leaves the list,
                // the balances and the files unchanged.
                if (SelectedOtherAccountKey == AccountsManager.CHOOSE_ACCOUNT)
                {
                    ServiceProvider.GetService<IMessageBoxService>().ShowError("Sélectionnez un compte bancaire!");
                    return;
                }
                if (SelectedCategory == CategoriesManager.CHOOSE_CATEGORY)
                {
                    ServiceProvider.GetService<IMessageBoxService>().ShowError("Sélectionnez une catégorie!");
                    return;
                }

                // The value and the account are read before RemoveAt shifts the later rows.
                double montantSortant = ListePlacements.ElementAt(IndexToDelete).ValeurActu;
                string account = ListePlacements.ElementAt(IndexToDelete).NomCompte;
                ListePlacements.RemoveAt(IndexToDelete);
                int i = ListeComptes.Keys.ToList().IndexOf(account);
                ListeComptes.ElementAt(i).Value.SoldeActu -= montantSortant;
                int j = ListeOtherComptes.Keys.ToList().IndexOf(SelectedOtherAccountKey);
                // Values.ElementAt(j) matches the key at index j because a Dictionary enumerates
                // keys and values in corresponding order.
                ListeOtherComptes.Values.ElementAt(j).SoldeActu += montantSortant;
                OperationBancaire op = new OperationBancaire();
                op.NomCompteBancaire = ListeOtherComptes.Values.ElementAt(j).Name;
                // The sign sets the direction: zero or positive is a credit, negative is a debit,
                // and Montant keeps its sign.
                if (montantSortant < 0)
                {
                    op.IsCredite = false;
                }
                else
                {
                    op.IsCredite = true;
                }
                // The day comes from DateOperation and the time of day, down to milliseconds, from
                // the clock at the moment of closing.
                op.DateOperation = new DateTime(DateOperation.Year, DateOperation.Month, DateOperation.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
                op.Montant = montantSortant;
                op.Categorie = SelectedCategory;
                op.Lieu = string.Empty;
                op.Commentaire = Commentaire;
                // The recorded balance is the destination's after the addition; for example, 300
                // plus a closed value of 1200 records 1500.
                op.SoldeCompteBancaire = ListeOtherComptes.Values.ElementAt(j).SoldeActu;
                ServiceProvider.GetService<IFileXmlHandlerService>().WriteInFileOpeBancaire(op);

                // The operation is written first, then the placements file without the removed
                // row, then the accounts file and the broadcast, and finally the form reset.
                ReecrireFilePlacements();
                MaJFileCompte();
                InitGen();
            }
        }

        /// <summary>
        /// Rejects a name already used by any placement, then appends the new placement.
        /// </summary>
        private void AjouterPlacement()
        {
            string error = VerifierValeursEntrees();
            // Un nom déjà pris ferait un doublon dans le fichier des placements
            if (ListePlacements.Any(p => p.NomPlacement == Nom)) error += "- ce nom existe déjà pour un placement\n";
            if (error.Equals("Certains champs obligatoires n'ont pas été remplis correctement:\n"))
            {
                PlacementBancaire placement = new PlacementBancaire(Nom, DateDeb, DateFin, double.Parse(Montant), double.Parse(ValeurActu), SelectedAccountKey);
                if (PdfUri != null && pdfUri != string.Empty) { placement.PdfLinked = PdfUri; }

                ListePlacements.Add(placement);
                int i = ListeComptes.Keys.ToList().IndexOf(placement.NomCompte);
                // The current value, not the invested amount, is added, which keeps the account
                // balance equal to the sum of its placements' current values.
                ListeComptes.ElementAt(i).Value.SoldeActu += placement.ValeurActu;

                // Only the new placement is appended; the rest of the file is left as it is.
                ServiceProvider.GetService<IFileXmlHandlerService>().WriteInFilePlacements(placement);
                MaJFileCompte();
                InitGen();
            }
            else { ServiceProvider.GetService<IMessageBoxService>().ShowError(error); }
        }

        /// <summary>
        /// The user's placements file is deleted and then rewritten row by row, so it ends up
        /// matching ListePlacements in the same order.
        /// </summary>
        private void ReecrireFilePlacements()
        {
            ServiceProvider.GetService<IFileXmlHandlerService>().DeleteUserFile(FilesManager.FILEPLACEMENTS);
            foreach (PlacementBancaire placement in ListePlacements)
            {
                ServiceProvider.GetService<IFileXmlHandlerService>().WriteInFilePlacements(placement);
            }
        }

        /// <summary>
        /// The current path is replaced by whatever the loader returns.
        /// </summary>
        private void ExecuterChoixPdf()
        {
            PdfUri = ServiceProvider.GetService<ILoadHandlerService>().ChargerPDF();
        }

        /// <summary>
        /// Fonction permettant la mise a jour du fichier des comptes suivant les valeures contenue dans les dictionnaires
        /// </summary>
        private void MaJFileCompte()
        {
            // Collects the accounts of both dictionaries except nulls and placeholder-named ones;
            // Add requires every name to be unique across the two.
            Dictionary<string, CompteBancaire> result = new Dictionary<string, CompteBancaire>();

            foreach (var cpt in ListeComptes.Values)
            {
                if (cpt != null && cpt.Name != AccountsManager.CHOOSE_ACCOUNT)
                {
                    result.Add(cpt.Name, cpt);
                }
            }

            foreach (var cpt in ListeOtherComptes.Values)
            {
                if (cpt != null && cpt.Name != AccountsManager.CHOOSE_ACCOUNT)
                {
                    result.Add(cpt.Name, cpt);
                }
            }

            // Written as a list, with ListeComptes entries first and then ListeOtherComptes
            // entries.
            ServiceProvider.GetService<IFileXmlHandlerService>().WriteFileComptes(result.Values.ToList());

            CompteBancaire otherCompte = new CompteBancaire(string.Empty, 0);
            // The broadcast copy starts with the entry stored under the placeholder key in
            // ListeOtherComptes; that entry must exist because its Name is read next.
            ListeOtherComptes.TryGetValue(AccountsManager.CHOOSE_ACCOUNT, out otherCompte);
            result = new Dictionary<string, CompteBancaire>();
            result.Add(otherCompte.Name, otherCompte);

            foreach (var cpt in ListeComptes.Values)
            {
                if (cpt != null && cpt.Name != AccountsManager.CHOOSE_ACCOUNT)
                {
                    result.Add(cpt.Name, cpt);
                }
            }

            foreach (var cpt in ListeOtherComptes.Values)
            {
                if (cpt != null && cpt.Name != AccountsManager.CHOOSE_ACCOUNT)
                {
                    result.Add(cpt.Name, cpt);
                }
            }

            // Sent on the MAJ_COMPTES token with the updated balances; unlike the file, this
            // payload includes the placeholder entry, added first.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(result, MessengerManager.MAJ_COMPTES);
        }

        /// <summary>
        /// Returns the header followed by one "- ..." line per failed check; callers treat the
        /// exact header as success. SelectedAccountKey must not be null.
        /// </summary>
        private string VerifierValeursEntrees()
        {
            string error = "Certains champs obligatoires n'ont pas été remplis correctement:\n";

            if (SelectedAccountKey.Equals(AccountsManager.CHOOSE_ACCOUNT)) error += "- le compte bancaire\n";
            if (Nom == string.Empty) error += "- le nom du placement\n";
            // Matches only the exact text "0"; this check and the empty check below are
            // independent.
            if (Montant == "0") error += "- le montant investi vaut 0,00 €\n";
            if (Montant == string.Empty) error += "- le montant investi\n";
            if (ValeurActu == string.Empty) error += "- la valeur actuelle\n";
            // The start must be strictly before the end, so equal dates are also rejected.
            if (DateDeb >= DateFin) error += "- le placement doit commencer avant qu'il ne se termine\n";

            return error;
        }

        /// <summary>
        /// Also serves as the Annuler command. SelectedAccountKey is left as it is, so the chosen
        /// account and the report filter survive a reset.
        /// </summary>
        private void InitGen()
        {
            DateOperation = DateTime.Now;
            Commentaire = string.Empty;
            // The placeholder does not trigger a ListeOtherComptes lookup, which lets this run in
            // the constructor before the accounts are loaded.
            SelectedOtherAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            SelectedCategory = CategoriesManager.CHOOSE_CATEGORY;
            DateDeb = DateTime.Now;
            DateFin = DateTime.Now;
            Nom = string.Empty;
            // Empty strings skip parsing in the setters, so a reset never shows an error box.
            Montant = string.Empty;
            ValeurActu = string.Empty;
            // Set after the fields are cleared; -1 does not refill them from a row.
            IndexToDelete = -1;
            PdfUri = string.Empty;
        }

        /// <summary>
        /// Used as SeePDF's canExecute and again inside OpenPDF. It returns true only when the
        /// index is within the list and that row's PdfLinked is neither null nor empty.
        /// </summary>
        private bool CanSeePDF()
        {
            if (IndexToDelete < 0) return false;
            string fichierPdfAcces = ListePlacements.ElementAt(IndexToDelete).PdfLinked;
            if ((fichierPdfAcces != null) && (fichierPdfAcces != string.Empty))
                return true;
            else
                return false;
        }

        #endregion Méthodes privées
    }
}
