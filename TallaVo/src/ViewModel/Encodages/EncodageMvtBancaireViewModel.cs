/*
 * View-model for entering one bank operation. The user picks an account, an amount expression, a
 * category, a place and a comment, and can optionally attach a planned expense, a loan, a template
 * or a PDF. On validation it changes the account balance, writes the operation to the XML files,
 * broadcasts the whole account set, updates the planned expenses and the loan, and then resets the
 * form. Its lists are filled from Messenger messages and are keyed by display name, with a
 * "choose" sentinel first. Several setters have side effects, such as rebuilding the expense list,
 * so the order of assignments matters throughout.
 */
using TallaVo.Model.Workers;
using TallaVo.Languages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using ServicesGeneraux.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using GalaSoft.MvvmLight.Ioc;

namespace TallaVo.ViewModel.Encodages
{
    public class EncodageMvtBancaireViewModel : AbsTallaVoViewModel
    {

        /// <summary>
        /// Sentinel shown as the first entry of the template list. In ListeTemplatesOperations it
        /// maps to null, and it sits at index 0, which IndexTemplateOperation treats as "no
        /// template".
        /// </summary>
        private static String CHOIX_TEMPLATE = "Choisir un template...";
        /// <summary>
        /// Sentinel shown as the first entry of the loan list, mapped to null in ListePrets.
        /// ExecuterOperation compares SelectedPretKey with it to decide whether a loan must be
        /// updated.
        /// </summary>
        private static String CHOIX_PRET = "Choisir un prêt...";

        #region Attributes

        private string uriCpteBancaire;

        /// <summary>
        /// Timer that clears MsgConfirm after a short countdown. It is rebuilt by
        /// StartTimerMsgConfirm on each confirmation.
        /// </summary>
        private DispatcherTimer timerMsgConfirm; 

        private DateTime dateOperation;

        /// <summary>
        /// Accounts whose IsPlacement flag is false, keyed by Name; these are the accounts offered
        /// for selection. ExecuterOperation reaches the account to change by its position in Values
        /// (IndexCompte), not by its key.
        /// </summary>
        private Dictionary<string, CompteBancaire> listeComptes;

        /// <summary>
        /// Accounts whose IsPlacement flag is true. They are kept only so that ExecuterOperation
        /// can merge them back with ListeComptes before writing and broadcasting every account.
        /// </summary>
        private Dictionary<string, CompteBancaire> listeOtherComptes;

        /// <summary>
        /// Template name to template, with CHOIX_TEMPLATE mapped to null first. It is filled in the
        /// same order as TemplatesOperations, so a position in that displayed list can be used with
        /// ElementAt here.
        /// </summary>
        private Dictionary<string, TemplateOperationBancaire> listeTemplatesOperations;

        /// <summary>
        /// Planned-expense name to display object, with CHOOSE_SPENDING mapped to null.
        /// ReloadListeDepensesByAccount also rebuilds a PAYMENT_ALL_SPENDINGS entry holding the sum
        /// of the others.
        /// </summary>
        private Dictionary<string, DepensePrevueAffichee> listeDepenses;

        /// <summary>
        /// Loans still in progress, keyed by NomPret, with CHOIX_PRET mapped to null.
        /// </summary>
        private Dictionary<string, PretFinancier> listePrets;

        private CompteBancaire selectedAccount;

        private DepensePrevueAffichee selectedDepense;
    
        private string msgNumCompte;

        private String selectedAccountKey;

        private String selectedCategory;

        private string montant;

        private String place;

        private String commentaire;

        private String msgConfirm;

        private string soldeSelectedAccount;

        private string pdfUri;

        private string selectedDepenseKey;

        private string soldeSelectedDepense;

        private string selectedPretKey;

        /// <summary>
        /// Amount text of the selected planned expense with its last two characters cut off.
        /// ExecuterOperation compares it as text with Montant before accepting a debit tied to that
        /// expense.
        /// </summary>
        private string amountDepensePrevueRef;

        private bool isCredite;

        private bool isDebite;

        private bool isVacances;

        /// <summary>
        /// Set to false just before this instance broadcasts MAJ_COMPTES, so that MaJComptes skips
        /// rebuilding from that one message and then sets the flag back to true.
        /// </summary>
        private bool isAccountMaJ;

        /// <summary>
        /// When true, validating also saves the current entry as a template. If validation fails,
        /// only the template is created.
        /// </summary>
        private bool isNewTemplateOperation;

        private bool isPretStop;

        /// <summary>
        /// Set to false just before this instance broadcasts PRET_UPDATED, so that MaJPret skips
        /// re-applying its own change. MaJPret sets it back to true.
        /// </summary>
        private bool mustUpdatePret;


        /// <summary>
        /// Position in ListeComptes.Values of the account that ExecuterOperation credits or debits.
        /// </summary>
        private int indexCompte;

        /// <summary>
        /// Ticks left before the confirmation message is cleared.
        /// </summary>
        private int decompteTimerMsgConfirm;

        private int indexTemplateOperation;


        private ObservableCollection<String> myCategories;

        private ObservableCollection<String> templatesOperations;

        private ObservableCollection<String> listeDepensesAffichees;

        private ObservableCollection<String> listePretsAffichees;


        #endregion



        #region Commands

        public ICommand Valider { get; set; }
        public ICommand Cancel { get; set; }
        public ICommand SeeAstuces { get; set; }
        public ICommand CreateTemplate { get; set; }
        public ICommand ChoosePdf { get; set; }

        #endregion



        #region Constructors

        ///<summary>
        ///Constructeur pour la fenêtre d'ajout d'une opération bancaire.
        ///</summary>
        public EncodageMvtBancaireViewModel()
        {
            // Handlers are registered first so that later data messages reach this instance.
            // During InitGen, ListeDepenses is still null, so setting IsCredite there does not
            // rebuild the expense list. isAccountMaJ starts true so the first MAJ_COMPTES message
            // is accepted.
            RegisterMessages();
            InitGen();
            InitCommands();
            this.IndexCompte = 0;
            this.IsVacances = false;
            this.isAccountMaJ = true;
            this.IsNewTemplateOperation = false;
            this.mustUpdatePret = true;
            this.MsgConfirm = string.Empty;
        }

        #endregion



        #region DataContext

        ///<summary>
        ///Set ou Get la date de l'opération.
        ///</summary>
        public DateTime DateOperation
        {
            get
            {
                return this.dateOperation;
            }
            set
            {
                this.dateOperation = value;
                this.RaisePropertyChanged("DateOperation");
            }
        }



        ///<summary>
        ///Set ou Get la liste des prêts financiers.
        ///</summary>
        public Dictionary<string, PretFinancier> ListePrets
        {
            get
            {
                return this.listePrets;
            }
            set
            {
                this.listePrets = value;
                this.RaisePropertyChanged("ListePrets");
            }
        }



        ///<summary>
        ///Set ou Get la liste des dépenses prévues.
        ///</summary>
        public Dictionary<string, DepensePrevueAffichee> ListeDepenses
        {
            get
            {
                return this.listeDepenses;
            }
            set
            {
                this.listeDepenses = value;
                this.RaisePropertyChanged("ListeDepenses");
            }
        }



        ///<summary>
        ///Set ou Get la liste des comptes bancaires.
        ///</summary>
        public Dictionary<string, CompteBancaire> ListeComptes
        {
            get
            {
                return this.listeComptes;
            }
            set
            {
                this.listeComptes = value;
                this.RaisePropertyChanged("ListeComptes");
            }
        }



        ///<summary>
        ///Set ou Get la liste des templates d'opérations bancaires.
        ///</summary>
        public Dictionary<string, TemplateOperationBancaire> ListeTemplatesOperations
        {
            get
            {
                return this.listeTemplatesOperations;
            }
            set
            {
                this.listeTemplatesOperations = value;
                this.RaisePropertyChanged("ListeTemplatesOperations");
            }
        }



        ///<summary>
        ///Set ou Get la clé de l'élément du prêt sélectionné.
        ///</summary>
        public string SelectedPretKey
        {
            get
            {
                return this.selectedPretKey;
            }
            set
            {
                this.selectedPretKey = value;
                this.RaisePropertyChanged("SelectedPretKey");
            }
        }



        ///<summary>
        ///Set ou Get la clé de l'élément de la dépense prévue sélectionnée.
        ///</summary>
        public string SelectedDepenseKey
        {
            get
            {
                return this.selectedDepenseKey;
            }
            set
            {
                this.selectedDepenseKey = value;
                // For a real expense key, the hint text depends on the direction of the operation:
                // a credit shows the monthly amount to pay, anything else shows the expected
                // amount to save. For example, the text "120 €" gives the reference "120". The
                // sentinel or null clears both the selected expense and the hint.
                if(value != null && value != SpendingManager.CHOOSE_SPENDING) { 
                    ListeDepenses.TryGetValue(value, out selectedDepense);
                    if (this.isCredite) {
                        this.SoldeSelectedDepense = "A payer: " + this.selectedDepense.SpendingMonthly;
                        this.amountDepensePrevueRef = this.selectedDepense.SpendingMonthly.Remove(selectedDepense.SpendingMonthly.Length - 2);
                    } else {
                        this.SoldeSelectedDepense = "A épargner: " + this.selectedDepense.ExpectedAmountAffiche;
                        this.amountDepensePrevueRef = this.selectedDepense.ExpectedAmountAffiche.Remove(selectedDepense.ExpectedAmountAffiche.Length - 2);
                    }
                } else {
                    this.selectedDepense = null;
                    this.SoldeSelectedDepense = string.Empty;
                }
                this.RaisePropertyChanged("SelectedDepenseKey");
            }
        }



        ///<summary>
        ///Set ou Get l'URI du compte bancaire.
        ///</summary>
        public string UriCpteBancaire
        {
            // Raises no change notification; InitStrings sets it to the account image constant.
            get => uriCpteBancaire;
            set => uriCpteBancaire = value;
        }



        ///<summary>
        ///Set ou Get le numéro de compte.
        ///</summary>
        public string MsgNumCompte
        {
            get
            {
                return this.msgNumCompte;
            }
            set
            {
                this.msgNumCompte = value;
                this.RaisePropertyChanged("MsgNumCompte");
            }
        }



        ///<summary>
        ///Set ou Get le message sur la confirmation de l'opération.
        ///</summary>
        public string MsgConfirm
        {
            get
            {
                return this.msgConfirm;
            }
            set
            {
                this.msgConfirm = value;
                this.RaisePropertyChanged("MsgConfirm");
            }
        }



        ///<summary>
        ///Set ou Get l'URI du pdf.
        ///</summary>
        public string PdfUri
        {
            get { return this.pdfUri; }
            set
            {
                this.pdfUri = value;
                this.RaisePropertyChanged("PdfUri");
            }
        }



        ///<summary>
        ///Set ou Get la clé de l'élément du compte sélectionné.
        ///</summary>
        public string SelectedAccountKey
        {
            get
            {
                return this.selectedAccountKey;
            }
            set
            {
                this.selectedAccountKey = value;
                // A real key fills the account number and the balance text (balance plus " €")
                // from ListeComptes. The sentinel or null clears both texts. In every case the
                // expense list is rebuilt, because the total entry records the selected account
                // key.
                if(value != null && value != AccountsManager.CHOOSE_ACCOUNT) { 
                    ListeComptes.TryGetValue(this.selectedAccountKey, out selectedAccount);
                    this.MsgNumCompte = this.selectedAccount.NumeroCompte;
                    this.SoldeSelectedAccount = this.selectedAccount.SoldeActu + " €";
                } else {
                    this.MsgNumCompte = string.Empty;
                    this.SoldeSelectedAccount = string.Empty;
                }
                this.ReloadListeDepensesByAccount();
                this.RaisePropertyChanged("SelectedAccountKey");
            }
        }



        ///<summary>
        ///Set ou Get le solde du compte sélectionné.
        ///</summary>
        public string SoldeSelectedAccount
        {
            get
            {
                return this.soldeSelectedAccount;
            }
            set
            {
                this.soldeSelectedAccount = value;
                this.RaisePropertyChanged("SoldeSelectedAccount");
            }
        }



        ///<summary>
        ///Set ou Get le solde de la depense sélectionné.
        ///</summary>
        public string SoldeSelectedDepense
        {
            get
            {
                return this.soldeSelectedDepense;
            }
            set
            {
                this.soldeSelectedDepense = value;
                this.RaisePropertyChanged("SoldeSelectedDepense");
            }
        }



        ///<summary>
        ///Set ou Get la catégorie sélectionnée.
        ///</summary>
        public string SelectedCategory
        {
            get
            {
                return this.selectedCategory;
            }
            set
            {
                this.selectedCategory = value;
                this.RaisePropertyChanged("SelectedCategory");
            }
        }



        ///<summary>
        ///Set ou Get la localisation.
        ///</summary>
        public string Place
        {
            get
            {
                return this.place;
            }
            set
            {
                this.place = value;
                this.RaisePropertyChanged("Place");
            }
        }



        ///<summary>
        ///Set ou Get le commentaire.
        ///</summary>
        public string Commentaire
        {
            get
            {
                return this.commentaire;
            }
            set
            {
                this.commentaire = value;
                this.RaisePropertyChanged("Commentaire");
            }
        }



        ///<summary>
        ///Set ou Get le montant.
        ///</summary>
        public string Montant
        {
            get
            {
                return this.montant;
            }
            set
            {
                // The text is normalised before it is stored. A leading '+' marks the operation as
                // credited and is dropped. Dots become commas, the expression goes to
                // CalculManager, and the result is rounded to 2 decimals. A negative result marks
                // the operation as debited and is stored without its sign: if the expression
                // evaluates to -7, Montant becomes "7" and IsDebite is set. An empty string skips
                // all of this. A FormatException shows an error and empties the field.
                try
                {
                    this.montant = value;
                    if (value != string.Empty)
                    {
                        if (this.montant.ElementAt(0) == '+')
                        {
                            this.IsCredite = true;
                            this.montant = this.montant.Substring(1);
                        }
                        if (this.montant.Contains('.')) { 
                            this.montant = this.montant.Replace(".", ",");
                        }
                        CalculManager calcMan = new CalculManager();
                        this.montant = (Math.Round(calcMan.CalculerExpressionBasique(this.montant), 2)).ToString();
                        if (double.Parse(this.montant) < 0) { 
                            this.IsDebite = true;
                            this.montant = (double.Parse(this.montant) * -1).ToString();
                        }
                    }
                    this.RaisePropertyChanged("Montant");
                }
                catch (FormatException)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                    this.montant = string.Empty;
                    this.RaisePropertyChanged("Montant");
                }
            }
        }



        ///<summary>
        ///Set ou Get si le pret doit être arrêté.
        ///</summary>
        public bool IsPretStop
        {
            get
            {
                return this.isPretStop;
            }
            set
            {
                this.isPretStop = value;
                this.RaisePropertyChanged("IsPretStop");
            }
        }



        /// <summary>
        /// This screen offers no PDF export, and CreatePDF is left empty.
        /// </summary>
        public override bool CanCreatePDF
        {
            get {
                return false;
            }
        }



        ///<summary>
        ///Set ou Get si nouvelle opération.
        ///</summary>
        public bool IsNewTemplateOperation
        {
            get
            {
                return this.isNewTemplateOperation;
            }
            set
            {
                this.isNewTemplateOperation = value;
                this.RaisePropertyChanged("IsNewTemplateOperation");
            }
        }



        ///<summary>
        ///Set ou Get si l'opération est créditée.
        ///</summary>
        public bool IsCredite
        {
            get
            {
                return this.isCredite;
            }
            set
            {
                this.isCredite = value;
                // Switching direction rebuilds the expense list. A credit reads each expense's
                // monthly amount and a debit reads its expected amount, so the total changes, and
                // the selected expense is reset to the sentinel.
                this.ReloadListeDepensesByAccount();
                this.RaisePropertyChanged("IsCredite");
            }
        }



        ///<summary>
        ///Set ou Get si l'opération est débitée.
        ///</summary>
        public bool IsDebite
        {
            get
            {
                return this.isDebite;
            }
            set
            {
                this.isDebite = value;
                this.RaisePropertyChanged("IsDebite");
            }
        }



        ///<summary>
        ///Set ou Get si l'opération est liée aux vacances.
        ///</summary>
        public bool IsVacances
        {
            get
            {
                return this.isVacances;
            }
            set
            {
                this.isVacances = value;
                this.RaisePropertyChanged("IsVacances");
            }
        }



        ///<summary>
        ///Set ou Get l'index du compte sélectionné.
        ///</summary>
        public int IndexCompte
        {
            get
            {
                return this.indexCompte;
            }
            set
            {
                this.indexCompte = value;
                this.RaisePropertyChanged("IndexCompte");
            }
        }



        ///<summary>
        ///Set ou Get l'index du template d'opération sélectionné.
        ///</summary>
        public int IndexTemplateOperation
        {
            get
            {
                return this.indexTemplateOperation;
            }
            set
            {
                this.indexTemplateOperation = value;
                // Index 0 is the CHOIX_TEMPLATE sentinel and loads nothing. The order of the steps
                // below matters. Setting the account and then IsCredite each rebuild the expense
                // list and reset the chosen expense, so the expense key is applied last, after
                // those resets. A template amount of 0 leaves the amount field empty rather than
                // "0", which VerifierValeursEncodees would reject.
                if(value > 0)
                {
                    TemplateOperationBancaire tempOpeBanc = ListeTemplatesOperations.ElementAt(value).Value;
                    SelectedAccountKey = tempOpeBanc.NomCompteBancaire;
                    this.IsCredite = tempOpeBanc.IsCredite;
                    if (tempOpeBanc.Montant != 0) { 
                        this.Montant = tempOpeBanc.Montant + string.Empty;
                    } else {
                        this.Montant = string.Empty;
                    }
                    this.SelectedCategory = tempOpeBanc.Categorie;
                    this.Commentaire = tempOpeBanc.Commentaire;
                    this.Place = tempOpeBanc.Lieu;
                    // Une dépense prévue supprimée depuis n'est pas choisie : la liste reste sur
                    // "choisir".
                    if(tempOpeBanc.NomDepensePrevue != null && tempOpeBanc.NomDepensePrevue != string.Empty && this.ListeDepenses.ContainsKey(tempOpeBanc.NomDepensePrevue))
                    {
                        this.SelectedDepenseKey = tempOpeBanc.NomDepensePrevue;
                    }
                    // The loan key is copied without checking that ListePrets still holds it.
                    if (tempOpeBanc.NomPret != null && tempOpeBanc.NomPret != string.Empty)
                    {
                        this.SelectedPretKey = tempOpeBanc.NomPret;
                    }
                }
                this.RaisePropertyChanged("IndexTemplateOperation");
            }
        }



        ///<summary>
        ///Set ou Get la liste des prêts financiers.
        ///</summary>
        public ObservableCollection<string> ListePretsAffichees
        {
            get
            {
                return this.listePretsAffichees;
            }
            set
            {
                this.listePretsAffichees = value;
                this.RaisePropertyChanged("ListePretsAffichees");
            }
        }



        ///<summary>
        ///Set ou Get la liste des dépenses prévues.
        ///</summary>
        public ObservableCollection<string> ListeDepensesAffichees
        {
            get
            {
                return this.listeDepensesAffichees;
            }
            set
            {
                this.listeDepensesAffichees = value;
                this.RaisePropertyChanged("ListeDepensesAffichees");
            }
        }



        ///<summary>
        ///Set ou Get la liste des catégories
        ///</summary>
        public ObservableCollection<String> MyCategories
        {
            get
            {
                return this.myCategories;
            }
            set
            {
                this.myCategories = value;
                this.RaisePropertyChanged("MyCategories");
            }
        }



        ///<summary>
        ///Set ou Get la liste des templates d'opérations bancaires.
        ///</summary>
        public ObservableCollection<string> TemplatesOperations
        {
            get
            {
                return this.templatesOperations;
            }
            set
            {
                this.templatesOperations = value;
                this.RaisePropertyChanged("TemplatesOperations");
            }
        }

        #endregion



        #region Methods

        /// <summary>
        /// Any previous timer is stopped first, so only one countdown runs at a time. With a count
        /// of 5 and a 1-second interval, ticks 1 to 5 count down to 0 and tick 6 clears the
        /// message, about six seconds after the start.
        /// </summary>
        private void StartTimerMsgConfirm()
        {
            StopTimerMsgConfirm();
            timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);
            decompteTimerMsgConfirm = 5;
            timerMsgConfirm.Start();
        }

        private void StopTimerMsgConfirm()
        {
            if (timerMsgConfirm != null)
                timerMsgConfirm.Stop();
        }

        /// <summary>
        /// The message is cleared, and the timer stopped, only on the first tick that finds the
        /// countdown already at 0.
        /// </summary>
        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            if (decompteTimerMsgConfirm > 0)
                decompteTimerMsgConfirm--;
            else
            {
                StopTimerMsgConfirm();
                this.MsgConfirm = string.Empty;
            }
        }



        /// <summary>
        /// Each registration uses a MessengerManager token, so only messages sent with that token
        /// reach the handler. The payloads of the USER_CONNECTED and LOGOUT messages are not used
        /// by their handlers.
        /// </summary>
        private void RegisterMessages()
        {
            Messenger.Default.Register<User>(
                this,
                MessengerManager.USER_CONNECTED,
                (user) => HandleNewUser());

            Messenger.Default.Register<Dictionary<string, CompteBancaire>>(
                this,
                MessengerManager.MAJ_COMPTES,
                (newComptes) => MaJComptes(newComptes));

            Messenger.Default.Register<ObservableCollection<string>>(
                this,
                MessengerManager.MAJ_CATEGORIES,
                (newCat) => MaJCategories(newCat));

            Messenger.Default.Register<int>(
                this,
                MessengerManager.LOGOUT,
                (logout) => Logout(logout));

            Messenger.Default.Register<string>(
                this,
                MessengerManager.DEL_TEMPLATE_OPE,
                (oldTemplate) => DeleteTemplate(oldTemplate));

            Messenger.Default.Register<ObservableCollection<DepensePrevueAffichee>>(
                this,
                MessengerManager.SEND_SPENDING_DATAS,
                (depenses) => MaJSpendingDatas(depenses));

            Messenger.Default.Register<Dictionary<string, PretFinancier>>(
                this,
                MessengerManager.ALL_PRETS,
                (prets) => MaJAllPrets(prets));

            Messenger.Default.Register<PretFinancier>(
                this,
                MessengerManager.PRET_UPDATED,
                (pret) => MaJPret(pret));

            Messenger.Default.Register<PretFinancier>(
                this,
                MessengerManager.NEW_PRET,
                (pret) => AddPret(pret));
        }

        /// <summary>
        /// The new loan is added to both the map and the displayed list, and the selection goes
        /// back to the first entry. Dictionary.Add throws if a loan with the same name is already
        /// listed.
        /// </summary>
        private void AddPret(PretFinancier pret)
        {
            this.ListePrets.Add(pret.NomPret, pret);
            this.ListePretsAffichees.Add(pret.NomPret);
            this.SelectedPretKey = this.ListePretsAffichees.ElementAt(0);
        }

        /// <summary>
        /// When another view-model changes a loan, this copies its paid amount and paid instalment
        /// count into the local entry. A loan that is no longer in progress is removed from the
        /// local lists only. Whether or not the update was skipped, the selection returns to the
        /// first entry and the flag is re-armed for the next message.
        /// </summary>
        private void MaJPret(PretFinancier pret)
        {
            if (this.mustUpdatePret)
            {
                int indexPret = this.ListePrets.Keys.ToList().IndexOf(pret.NomPret);
                if (indexPret > -1)
                {
                    if (pret.IsEnCours)
                    {
                        this.ListePrets.ElementAt(indexPret).Value.MontantVerse = pret.MontantVerse;
                        this.ListePrets.ElementAt(indexPret).Value.NbMensualitesPayees = pret.NbMensualitesPayees;
                    }
                    else
                    {
                        //normalement un pret en cours ne se supprime pas, on archive juste.
                        //mais pour éviter de le voir dans l'enc. d'opé bancaire, on le supprime seulement de la liste affichée en local, pas dans le fichier.
                        this.ListePretsAffichees.Remove(pret.NomPret);
                        this.ListePrets.Remove(pret.NomPret);
                    }
                }
            }
            this.SelectedPretKey = this.ListePretsAffichees.ElementAt(0);
            this.mustUpdatePret = true;
        }

        /// <summary>
        /// The lists are rebuilt from scratch, with the sentinel first and then only the loans
        /// whose IsEnCours is true, in the order of the dictionary received.
        /// </summary>
        private void MaJAllPrets(Dictionary<string, PretFinancier> allPrets)
        {
            this.ListePrets = new Dictionary<string, PretFinancier>();
            this.ListePretsAffichees = new ObservableCollection<string>();
            this.ListePrets.Add(CHOIX_PRET, null);
            this.ListePretsAffichees.Add(CHOIX_PRET);
            foreach (PretFinancier pret in allPrets.Values)
            {
                if (pret.IsEnCours)
                {
                    this.ListePrets.Add(pret.NomPret, pret);
                    this.ListePretsAffichees.Add(pret.NomPret);
                }
            }
            this.SelectedPretKey = this.ListePretsAffichees.ElementAt(0);
        }

        /// <summary>
        /// The map is rebuilt with the sentinel plus every received expense; a repeated NomDepense
        /// makes Dictionary.Add throw. The reload then builds the displayed list and appends the
        /// total entry.
        /// </summary>
        private void MaJSpendingDatas(ObservableCollection<DepensePrevueAffichee> spendings)
        {
            this.ListeDepenses = new Dictionary<string, DepensePrevueAffichee>();
            this.ListeDepenses.Add(SpendingManager.CHOOSE_SPENDING, null);
            foreach (DepensePrevueAffichee spending in spendings)
            {
                this.ListeDepenses.Add(spending.NomDepense, spending);
            }
            this.ReloadListeDepensesByAccount();
        }

        /// <summary>
        /// The template is removed from both the map and the displayed list so they keep the same
        /// order. A null name is ignored.
        /// </summary>
        private void DeleteTemplate(string oldTemplate)
        {
            if (oldTemplate != null)
            {
                this.ListeTemplatesOperations.Remove(oldTemplate);
                this.TemplatesOperations.Remove(oldTemplate);
            }
        }

        /// <summary>
        /// Resets the form fields and the account selection. The template and loan lists stay as
        /// they are.
        /// </summary>
        private void Logout(int logout)
        {
            this.InitGen();
            this.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            this.IsVacances = false;
        }

        /// <summary>
        /// Templates are reread from the XML file for the user who has just connected. Both lists
        /// are rebuilt with the sentinel first and then the templates in the same order, so that
        /// positions match for IndexTemplateOperation.
        /// </summary>
        private void HandleNewUser()
        {
            Dictionary<string, TemplateOperationBancaire> templatesLus = ViewModelLocator.ServiceFileXMLHandler.ReadTemplatesOperationsBancaires();
            this.TemplatesOperations = new ObservableCollection<string>();
            this.TemplatesOperations.Add(CHOIX_TEMPLATE);
            this.ListeTemplatesOperations = new Dictionary<string, TemplateOperationBancaire>();
            this.ListeTemplatesOperations.Add(CHOIX_TEMPLATE, null);
            for (int i = 0; i < templatesLus.Count; i++)
            {
                this.ListeTemplatesOperations.Add(templatesLus.ElementAt(i).Key, templatesLus.ElementAt(i).Value);
                this.TemplatesOperations.Add(templatesLus.ElementAt(i).Key);
            }
            this.IndexTemplateOperation = 0;
        }

        /// <summary>
        /// The categories are copied into a new collection and the first one is selected. An empty
        /// collection makes ElementAt(0) throw.
        /// </summary>
        private void MaJCategories(ObservableCollection<string> newCat)
        {
            if (newCat != null)
            {
                this.MyCategories = new ObservableCollection<string>();
                foreach (string catTemp in newCat)
                {
                    this.MyCategories.Add(catTemp);
                }
                this.SelectedCategory = this.MyCategories.ElementAt(0);
            }
        }

        /// <summary>
        /// A null dictionary is ignored. Accounts are split by IsPlacement: only non-placement
        /// accounts can be selected, and placement accounts are kept aside for the write-back.
        /// After a rebuild the selection returns to the sentinel.
        /// </summary>
        private void MaJComptes(Dictionary<string, CompteBancaire> newComptes)
        {
            if (newComptes != null)
            {
                if (this.isAccountMaJ)
                {
                    this.ListeComptes = new Dictionary<string, CompteBancaire>();
                    this.listeOtherComptes = new Dictionary<string, CompteBancaire>();
                    foreach (CompteBancaire c in newComptes.Values)
                    {
                        if (!c.IsPlacement)
                        {
                            this.ListeComptes.Add(c.Name, c);
                        }
                        else
                        {
                            this.listeOtherComptes.Add(c.Name, c);
                        }
                    }
                    this.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
                }
                else
                {
                    this.isAccountMaJ = true;
                }
            }
        }



        /// <summary>
        /// Setting the index to 0 loads no template. Setting IsCredite to false rebuilds the
        /// expense list when it exists, which also resets the chosen expense.
        /// </summary>
        private void InitGen()
        {
            this.IndexTemplateOperation = 0;
            this.DateOperation = DateTime.Today;
            this.IsCredite = false;
            this.IsDebite = false;
            this.IsPretStop = false;
            this.InitStrings();
        }

        /// <summary>
        /// The category and loan selections go back to their sentinels. Setting Montant to empty
        /// passes through its setter without parsing.
        /// </summary>
        private void InitStrings()
        {
            this.Commentaire = string.Empty;
            this.SelectedCategory = CategoriesManager.CHOOSE_CATEGORY;
            this.SelectedPretKey = CHOIX_PRET;
            this.Place = string.Empty;
            this.Montant = string.Empty;
            this.PdfUri = string.Empty;
            this.UriCpteBancaire = ImagesManager.IMG_COMPTE;
        }

        private void InitCommands()
        {
            this.Valider = new RelayCommand(ExecuterOperation);
            this.Cancel = new RelayCommand(AnnulerOperation);
            this.SeeAstuces = new RelayCommand(VoirAstuces);
            this.CreateTemplate = new RelayCommand(ExecuterCreationTemplate);
            this.ChoosePdf = new RelayCommand(ExecuterChoixPdf);
        }



        /// <summary>
        /// Does nothing until MaJSpendingDatas has filled ListeDepenses. The displayed list is
        /// rebuilt in this order: the sentinel, then each real expense, then the freshly computed
        /// total entry. The total is therefore always last, which MaJValuesDepensesPrevues relies
        /// on when it uses Count - 1 and Count - 2. The selection is then reset to the sentinel.
        /// </summary>
        private void ReloadListeDepensesByAccount()
        {
            if(this.ListeDepenses != null)
            {
                // L'ancienne entrée du total est retirée d'abord : elle n'est ni listée une
                // seconde fois ni comptée dans le nouveau total.
                int index = this.ListeDepenses.Keys.ToList().IndexOf(SpendingManager.PAYMENT_ALL_SPENDINGS);
                if (index > -1)
                {
                    this.ListeDepenses.Remove(SpendingManager.PAYMENT_ALL_SPENDINGS);
                }
                this.ListeDepensesAffichees = new ObservableCollection<string>();
                this.ListeDepensesAffichees.Add(SpendingManager.CHOOSE_SPENDING);
                foreach (DepensePrevueAffichee spending in this.ListeDepenses.Values)
                {
                    if(spending != null)
                        this.ListeDepensesAffichees.Add(spending.NomDepense);
                }
                DepensePrevueAffichee totalSpendings = this.RecalculateTotalAmountSpendings();
                this.ListeDepenses.Add(totalSpendings.NomDepense, totalSpendings);
                this.ListeDepensesAffichees.Add(totalSpendings.NomDepense);

                this.SelectedDepenseKey = this.ListeDepensesAffichees.ElementAt(0);
            }
        }

        private DepensePrevueAffichee RecalculateTotalAmountSpendings()
        {
            // A credit sums the monthly texts with their last two characters cut off; anything
            // else sums ExpectedAmount. For example, credited expenses at "50 €" and "30 €" give
            // 80, and the total entry shows "80 €". Null values, such as the sentinel, are
            // skipped.
            double montantTotalDepenses = 0;
            foreach (DepensePrevueAffichee dep in this.ListeDepenses.Values)
            {
                if (dep != null) { 
                    if (this.IsCredite) { 
                        montantTotalDepenses += double.Parse(dep.SpendingMonthly.Remove(dep.SpendingMonthly.Length - 2));
                    } else {
                        montantTotalDepenses += dep.ExpectedAmount;
                    }
                }
            }
            // The total entry carries the selected account name and stores its sum as display text
            // with the same two-character suffix as the other expenses.
            // Un débit lit le montant prévu affiché, qui reçoit donc la même somme.
            return new DepensePrevueAffichee(new DepensePrevue(SpendingManager.PAYMENT_ALL_SPENDINGS)) { AccountName = this.SelectedAccountKey, SpendingMonthly = montantTotalDepenses + " €", ExpectedAmountAffiche = montantTotalDepenses + " €" };
        }

        private void ExecuterChoixPdf()
        {
            // The selected path is kept and is only attached to the operation when it is
            // validated.
            this.PdfUri = ViewModelLocator.ServiceLoadHandler.ChargerPDF();
        }

        private void VoirAstuces()
        {
            // Builds the help text from localised strings, listing the operators accepted by the
            // amount field.
            string result = lang.TipAmountTitle + ":\n- " + lang.TipAmountMathOpe + ": + - * / ( )\n"
                                            + lang.TipAmountAutoCalculated + "\n\n"
                                            + "- " + lang.TipAmountSign + "\n"
                                            + lang.TipAmountNotExpMath;
            ViewModelLocator.ServiceMessageBox.ShowInformation(result);
        }

        private void AnnulerOperation()
        {
            // Clears the form, shows the cancellation message and returns the account, template
            // index and template flag to their defaults. The timer then clears the message.
            this.InitGen();
            this.MsgConfirm = lang.MsgConfirmTransactionCancelled;
            this.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            this.IndexCompte = 0;
            this.IndexTemplateOperation = 0;
            this.IsNewTemplateOperation = false;
            this.StartTimerMsgConfirm();
        }

        private void ExecuterOperation()
        {
            
            // VerifierValeursEncodees returns only its title line when every check passes, so an
            // exact match with that line means the input is valid.
            string checkValues = this.VerifierValeursEncodees();
            if (checkValues.Equals(lang.CheckValuesErrorTitle + "\n"))
            {
                // The Montant setter has already stored a non-negative number as text, so it is
                // parsed back here. The direction is carried separately in the isCredite local.
                double montant = double.Parse(this.Montant);
                bool isCredite = IsCredite;
                // If neither direction is set, the user is asked. Yes makes it a debit and No
                // makes it a credit. The local copy drives the rest of the method.
                if (!IsCredite && !IsDebite)
                {
                    // La dépense prévue choisie est reprise après le rechargement de la liste.
                    string depenseKey = this.SelectedDepenseKey;
                    if (CustomDialogResults.Yes == ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.ErrorTransactionNotDebitOrCredit + "\n" + lang.ShouldTransactionBeDebited + "\n" + lang.IfNotThenTransactionCredited, lang.AskTransactionDebit, CustomDialogIcons.Error))
                    {
                        isCredite = false;
                        IsDebite = true;
                        IsCredite = false;
                    }
                    else {
                        isCredite = true;
                        IsDebite = false;
                        IsCredite = true;
                    }
                    this.SelectedDepenseKey = depenseKey;
                }
                // A debit tied to one planned expense, or to the total, is accepted only if the
                // amount text equals the reference text exactly: with a reference of "120", an
                // amount of "120" passes and "119" shows the error below. A credit, or an
                // operation with no expense chosen, skips this check.
                if (isCredite || this.SelectedDepenseKey == SpendingManager.CHOOSE_SPENDING || this.amountDepensePrevueRef == this.Montant)
                {
                    this.MsgConfirm = string.Empty;
                    if (isCredite)
                    {
                        // The balance changes in place on the CompteBancaire object held in
                        // ListeComptes, so the later write and broadcast carry the new balance.
                        this.ListeComptes.Values.ElementAt(this.IndexCompte).SoldeActu += montant;
                    }
                    else { 
                        this.ListeComptes.Values.ElementAt(this.IndexCompte).SoldeActu -= montant;
                    }
                    this.SoldeSelectedAccount = this.ListeComptes.Values.ElementAt(this.IndexCompte).SoldeActu + " €";
                    // The operation keeps the chosen day but takes the current time of day, down
                    // to the millisecond. SoldeCompteBancaire records the balance after this
                    // operation.
                    OperationBancaire ope = new OperationBancaire()
                    {
                        NomCompteBancaire = this.selectedAccount.Name,
                        IsCredite = isCredite,
                        DateOperation = new DateTime(this.DateOperation.Year, this.DateOperation.Month, this.DateOperation.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond),
                        Montant = montant,
                        Categorie = this.SelectedCategory,
                        Lieu = this.Place,
                        Commentaire = this.Commentaire,
                        SoldeCompteBancaire = this.ListeComptes.Values.ElementAt(this.IndexCompte).SoldeActu,
                    };
                    // An empty or null PDF path leaves PdfLinked unset.
                    if(this.PdfUri != null && this.pdfUri != string.Empty)
                    {
                        ope.PdfLinked = this.PdfUri;
                    }
                    // A holiday operation is written to its own file instead of the regular one.
                    // Its category is prefixed with the localised holidays label, and it records
                    // the name of the current user from MainViewModel.
                    if (this.IsVacances)
                    {
                        OpeBancaireVacances opeVacances = new OpeBancaireVacances(
                            this.selectedAccount.Name,
                            isCredite,
                            montant,
                            TallaVo.Languages.lang.Holidays + " - " + this.SelectedCategory,
                            this.Place,
                            this.Commentaire,
                            new DateTime(this.DateOperation.Year, this.DateOperation.Month, this.DateOperation.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond),
                            this.ListeComptes.Values.ElementAt(this.IndexCompte).SoldeActu,
                            SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser.Name
                            );
                        if(this.PdfUri != null)
                        {
                            opeVacances.PdfLinked = this.PdfUri;
                        }

                        ViewModelLocator.ServiceFileXMLHandler.WriteInFileOpeBancaireVacances(opeVacances);
                    }
                    else
                    {
                        ViewModelLocator.ServiceFileXMLHandler.WriteInFileOpeBancaire(ope);
                    }

                    // The name is captured now for the confirmation message, before InitGen resets
                    // the form.
                    string updatedAccountName = this.ListeComptes.Values.ElementAt(this.IndexCompte).Name;

                    // Both account groups are merged back into one map, which is what gets written
                    // and broadcast.
                    Dictionary<string, CompteBancaire> allComptesBancaires = new Dictionary<string, CompteBancaire>();
                    foreach (CompteBancaire cb in this.ListeComptes.Values) { 
                        allComptesBancaires.Add(cb.Name, cb);
                    }
                    foreach (CompteBancaire cb in this.listeOtherComptes.Values)
                    {
                        allComptesBancaires.Add(cb.Name, cb);
                    }
                    //écriture et sending du or pour ne pas reloader les comptes.
                    AccountsManager.WriteAllAccounts(allComptesBancaires);

                    // Le template est créé avant les mises à jour de la dépense prévue et du prêt
                    // et avant InitGen, qui remettent leurs choix à "choisir" ; il reçoit
                    // l'opération déjà enregistrée.
                    if (this.IsNewTemplateOperation)
                    {
                        this.HandleNewTemplate(ope);
                    }

                    //Gestion du solde des dépenses prévues à payer.
                    this.MaJValuesDepensesPrevues(ope);

                    // Cleared just before the broadcast so that this instance's MaJComptes handler
                    // skips rebuilding its own lists from its own message.
                    this.isAccountMaJ = false;
                    Messenger.Default.Send(allComptesBancaires, MessengerManager.MAJ_COMPTES);

                    // The loan is updated only if a real loan is selected; the sentinel means
                    // none.
                    if(this.SelectedPretKey != CHOIX_PRET)
                        this.UpdatePret(ope);

                    // Appended with += so that a "template added" line set by HandleNewTemplate
                    // stays in front of the confirmation.
                    this.InitGen();
                    this.MsgConfirm += (lang.MsgConfirmTransactionMade + " " + updatedAccountName);
                    this.StartTimerMsgConfirm();
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant de l'opération débitée ne correspond pas \navec le montant prévu de la facture.");
                }
            }
            else
            {
                // Invalid input with a template requested saves the current fields as a template
                // and reports that the operation itself was cancelled. Otherwise the list of
                // problems is shown.
                if (this.IsNewTemplateOperation)
                {
                    this.ExecuterCreationTemplate();
                    this.MsgConfirm += lang.MsgConfirmAutoCancelTransaction;
                    this.StartTimerMsgConfirm();
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(checkValues);
                }
            }
        }

        /// <summary>
        /// The selected loan is found by its position among the keys. Its IsEnCours is set from
        /// IsPretStop. Only a debit counts as an instalment: the paid count goes up by 1 and the
        /// paid amount by the operation amount. For example, a debit of 300 on a loan with 4
        /// instalments paid gives 5 instalments and 300 more paid.
        /// </summary>
        private void UpdatePret(OperationBancaire ope)
        {
            PretFinancier pretSelected = null;
            int indexPret = this.ListePrets.Keys.ToList().IndexOf(this.SelectedPretKey);
            if(indexPret > -1) { 
                this.ListePrets.Values.ElementAt(indexPret).IsEnCours = !this.IsPretStop;
                if (!ope.IsCredite)
                {
                    this.ListePrets.Values.ElementAt(indexPret).NbMensualitesPayees += 1;
                    this.ListePrets.Values.ElementAt(indexPret).MontantVerse += ope.Montant;
                }
                ListePrets.TryGetValue(this.SelectedPretKey, out pretSelected);

                if (pretSelected != null)
                {
                    // Every listed loan is written to the file, and mustUpdatePret is cleared
                    // before the broadcast so that this instance's MaJPret does not re-apply the
                    // change. A stopped loan is removed locally only after the broadcast.
                    ViewModelLocator.ServiceFileXMLHandler.WriteFilePrets(ListePrets.Values.ToList());
                    this.mustUpdatePret = false;
                    Messenger.Default.Send(pretSelected, MessengerManager.PRET_UPDATED);
                    if (this.IsPretStop)
                    {
                        this.ListePrets.Remove(pretSelected.NomPret);
                        this.ListePretsAffichees.Remove(pretSelected.NomPret);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the operation to the planned expenses; nothing happens if the sentinel is
        /// selected. A credit to the total entry first compares the amount with the summed monthly
        /// amounts. Count - 2 is the number of real expenses, because the displayed list also holds
        /// the sentinel and the total. For example, with monthly amounts 50, 30 and 20, a credit of
        /// 130 leaves 30, so each expense gets its monthly amount plus 10.
        /// </summary>
        private void MaJValuesDepensesPrevues(OperationBancaire ope)
        {
            double tempAmount = ope.Montant;
            if (this.SelectedDepenseKey != SpendingManager.CHOOSE_SPENDING)
            {
                if (this.SelectedDepenseKey == SpendingManager.PAYMENT_ALL_SPENDINGS)
                {
                    if (ope.IsCredite)
                    {
                        double amountToAdd = double.Parse(this.selectedDepense.SpendingMonthly.Remove(this.selectedDepense.SpendingMonthly.Length - 2));
                        double distributeAmount = (tempAmount - amountToAdd) / (ListeDepensesAffichees.Count - 2);
                        if (distributeAmount >= 0)
                        {
                            foreach (string stringDep in this.ListeDepensesAffichees)
                            {
                                DepensePrevueAffichee depTemp;
                                this.ListeDepenses.TryGetValue(stringDep, out depTemp);
                                if (stringDep != SpendingManager.CHOOSE_SPENDING &&
                                    stringDep != SpendingManager.PAYMENT_ALL_SPENDINGS &&
                                    depTemp != null)
                                {
                                    depTemp.CurrentAmount += double.Parse(depTemp.SpendingMonthly.Remove(depTemp.SpendingMonthly.Length - 2)) + distributeAmount;
                                    SpendingManager.UpdateSpending(depTemp);
                                }
                            }
                        }
                        else
                        {
                            // Seul le montant crédité est réparti.
                            amountToAdd = tempAmount;
                            for (int i=0; i<this.ListeDepensesAffichees.Count - 1 && amountToAdd > 0; i++)
                            {
                                string stringDep = this.ListeDepensesAffichees.ElementAt(i);
                                DepensePrevueAffichee depTemp;
                                this.ListeDepenses.TryGetValue(stringDep, out depTemp);
                                if (stringDep != SpendingManager.CHOOSE_SPENDING &&
                                    stringDep != SpendingManager.PAYMENT_ALL_SPENDINGS &&
                                    depTemp != null)
                                {
                                    double tempVal = double.Parse(depTemp.SpendingMonthly.Remove(depTemp.SpendingMonthly.Length - 2));
                                    if (amountToAdd - tempVal >= 0)
                                    {
                                        depTemp.CurrentAmount += tempVal;
                                        amountToAdd -= tempVal;
                                        SpendingManager.UpdateSpending(depTemp);
                                    }
                                    else if(amountToAdd - tempVal < 0 && amountToAdd > 0)
                                    {
                                        depTemp.CurrentAmount += amountToAdd;
                                        amountToAdd = 0;
                                        SpendingManager.UpdateSpending(depTemp);
                                    }
                                }
                            }
                            ViewModelLocator.ServiceMessageBox.ShowInformation("Le montant n'était pas suffisant pour épargner dans toutes les dépenses prévues.");
                        }
                    }
                    else
                    {
                        // A debit of the total takes each real expense's expected amount off its
                        // current amount, whatever the operation amount was.
                        foreach (string stringDep in this.ListeDepensesAffichees)
                        {
                            DepensePrevueAffichee depTemp;
                            this.ListeDepenses.TryGetValue(stringDep, out depTemp);
                            if (stringDep != SpendingManager.CHOOSE_SPENDING &&
                                stringDep != SpendingManager.PAYMENT_ALL_SPENDINGS &&
                                depTemp != null)
                            {
                                depTemp.CurrentAmount -= depTemp.ExpectedAmount;
                                SpendingManager.UpdateSpending(depTemp);
                            }
                        }
                    }
                }
                else
                {
                    // A single expense gains or loses the full operation amount, depending on its
                    // direction.
                    if (ope.IsCredite)
                    {
                        this.selectedDepense.CurrentAmount += tempAmount;
                    }
                    else {
                        this.selectedDepense.CurrentAmount -= tempAmount;
                    }
                    SpendingManager.UpdateSpending(this.selectedDepense);
                }
                // Tells other view-models to reload the planned expenses after the updates above.
                Messenger.Default.Send(1, MessengerManager.RELOAD_SPENDING);
            }
        }

        /// <summary>
        /// Builds a template from the current fields without validating them. An empty amount
        /// becomes 0, and the account falls back to the sentinel when none has been selected, and
        /// the balance is stored as 0.
        /// </summary>
        private void ExecuterCreationTemplate() { 
            double tempMontant = 0;
            if (this.Montant != string.Empty)
            {
                tempMontant = double.Parse(this.Montant);
            }
            OperationBancaire tempOpeBanc = new OperationBancaire()
            {
                NomCompteBancaire = AccountsManager.CHOOSE_ACCOUNT,
                IsCredite = this.IsCredite,
                DateOperation = new DateTime(this.DateOperation.Year, this.DateOperation.Month, this.DateOperation.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond),
                Montant = tempMontant,
                Categorie = this.SelectedCategory,
                Lieu = this.Place,
                Commentaire = this.Commentaire,
                SoldeCompteBancaire = 0
            };
            if (this.selectedAccount != null)
            {
                tempOpeBanc.NomCompteBancaire = this.selectedAccount.Name;
            }
            this.HandleNewTemplate(tempOpeBanc);
            this.StartTimerMsgConfirm();
        }

        /// <summary>
        /// The user is asked for a name. An empty name or a name already listed offers a retry,
        /// which calls this method again on Yes. A new name is saved with the current expense and
        /// loan keys, added to both lists in the same order, and broadcast. It also clears the
        /// template request flag.
        /// </summary>
        private void HandleNewTemplate(OperationBancaire opeBanc)
        {
            string nomTemplate = ViewModelLocator.ServiceMessageBox.AskInfosToUser(lang.TemplateName, lang.NewTemplate, string.Empty);
            if (nomTemplate != string.Empty)
            {
                if (this.TemplatesOperations.Contains(nomTemplate))
                {
                    if (CustomDialogResults.Yes == ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.TemplateAlreadyExistsTryAgain, lang.ErrorTemplateName, CustomDialogIcons.Error))
                    {
                        this.HandleNewTemplate(opeBanc);
                    }
                }
                else
                {
                    TemplateOperationBancaire tempOpeBanc = new TemplateOperationBancaire(opeBanc, nomTemplate, this.SelectedDepenseKey, this.SelectedPretKey);
                    ViewModelLocator.ServiceFileXMLHandler.WriteInFileTemplateOpeBancaire(tempOpeBanc);

                    this.ListeTemplatesOperations.Add(nomTemplate, tempOpeBanc);
                    this.TemplatesOperations.Add(nomTemplate);
                    this.MsgConfirm = lang.MsgConfirmTemplateAdded + "\n";
                    this.IsNewTemplateOperation = false;
                    Messenger.Default.Send(this.ListeTemplatesOperations, MessengerManager.NEW_TEMPLATE_OPE);
                }
            }
            else
            {
                if (CustomDialogResults.Yes == ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.NoValidTemplateNameTryAgain, lang.ErrorTemplateName, CustomDialogIcons.Error))
                {
                    this.HandleNewTemplate(opeBanc);
                }
            }
        }

        /// <summary>
        /// Starts from the title line and appends one line per problem: no account, an amount that
        /// is exactly "0" or empty, and no category. Returning only the title line means the values
        /// are valid.
        /// </summary>
        private string VerifierValeursEncodees()
        {
            string result = lang.CheckValuesErrorTitle + "\n";
            if (this.SelectedAccountKey.Equals(AccountsManager.CHOOSE_ACCOUNT))
            {
                result += "- " + lang.TheAccount + "\n";
            }
            if (this.Montant.Equals("0"))
            {
                result += "- " + lang.AmountIsZero + "\n";
            }
            else if (this.Montant.Equals(string.Empty))
            {
                result += "- " + lang.InvalidAmount + "\n";
            }
            if (this.SelectedCategory.Equals(CategoriesManager.CHOOSE_CATEGORY))
            {
                result += "- " + lang.TheCategory + "\n";
            }
            return result;
        }

        /// <summary>
        /// Nothing to export here; CanCreatePDF reports false.
        /// </summary>
        public override void CreatePDF()
        {
            
        }

        #endregion
    }
}
