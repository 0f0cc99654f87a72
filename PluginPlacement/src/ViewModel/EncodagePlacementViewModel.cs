/*
 * Backs the form that records a bank placement: it either creates a new placement or tops up an
 * existing one, moving the entered amount from a non-placement debit account to a placement credit
 * account. The constructor resets the form and then loads accounts, categories, placements and
 * planned spendings. Property setters react to combo-box choices by looking up the chosen object
 * in the matching dictionary and refreshing the derived display strings; choosing a debit account
 * also rebuilds the planned-spending list for that account. Saving goes through ExecuteValider and
 * AjouterPlacement, which persist the placement, write a debit operation, adjust planned
 * spendings, rewrite the accounts file and broadcast the new account list through the MVVM Light
 * messenger.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ITallaVo.Model;
using ITallaVo.Services;
using ITallaVo.Model.Managers;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using System.Windows;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Interfaces;

namespace PluginPlacement.ViewModel
{
    public class EncodagePlacementViewModel : ViewModelBase
    {
        #region private

        /// <summary>
        /// Mode flag for the whole form: true while "Nouveau placement..." is selected (new
        /// placement, name and dates entered), false while an existing placement is selected
        /// (top-up of that placement).
        /// </summary>
        private bool canBeEdited;

        /// <summary>
        /// Account objects last found by the debit and credit key setters; choosing the placeholder
        /// again leaves them holding the previous account. AjouterOperationBancaire takes the
        /// operation's account name from compteDebit.
        /// </summary>
        private CompteBancaire compteDebit;
        private CompteBancaire compteCredit;

        //Local System Datetime
        private DateTime dateDeb;
        private DateTime dateFin;

        /// <summary>
        /// Planned spending matching SelectedDepenseKey, or null for the placeholder;
        /// VerifierValeursEntrees and MaJValuesDepensesPrevues read it.
        /// </summary>
        private DepensePrevueAffichee selectedDepense;

        /// <summary>
        /// Each dictionary is keyed by the text shown in its combo box, so a selected string
        /// resolves straight to its object; listePlacements, listeComptesCredit and listeDepenses
        /// each start with a placeholder entry.
        /// </summary>
        private Dictionary<string, PlacementBancaire> listePlacements;
        private Dictionary<string, CompteBancaire> listeComptesDebit;
        private Dictionary<string, CompteBancaire> listeComptesCredit;
        private Dictionary<string, DepensePrevueAffichee> listeDepenses;

        /// <summary>
        /// ListeDepensesAffichees is replaced by a new collection on every debit-account change
        /// rather than edited in place.
        /// </summary>
        private ObservableCollection<string> myCategories;
        private ObservableCollection<string> listeNamesPlacements;
        private ObservableCollection<string> listeDepensesAffichees;

        //gestion du message de confirmation
        private DispatcherTimer timerMsgConfirm;
        /// <summary>
        /// Ticks left before the confirmation message is cleared; StartTimerMsgConfirm sets it to
        /// 5.
        /// </summary>
        private int decompteTimerMsgConfirm;

	private string visibilityDates;

	/// <summary>
	/// Existing placement being topped up, or null in new-placement mode; ExecuteValider reads its
	/// start date, amount and current value.
	/// </summary>
	PlacementBancaire selectedPlacement;

        #endregion

        /// <summary>
        /// Initializes a new instance of the EncodagePlacementViewModel class.
        /// </summary>
        public EncodagePlacementViewModel()
        {
            // UriCpteBancaire raises no PropertyChanged, so a later change would not reach a bound
            // view; it is set only here.
            UriCpteBancaire = ImagesManager.IMG_COMPTE;

            // InitGen runs before any list is loaded; this works because every value InitString
            // assigns is a placeholder or empty, so each setter takes its branch without a
            // dictionary lookup, and ReloadListeDepensesByAccount does nothing while ListeDepenses
            // is still null.
            InitGen();
            InitCommand();

            // LoadAccounts must come before LoadPlacements, which reads listeComptesCredit and
            // adds each placement's current value to its account.
            LoadAccounts();
            LoadCategories();
            LoadPlacements();
            // Loaded last, so the spending list starts unfiltered; it is narrowed to one account
            // the next time SelectedAccountKeyDebit is set.
            LoadingSpendingDatas();
        }

        #region prop dependences
        
        public ObservableCollection<string> ListeDepensesAffichees
        {
            get { return listeDepensesAffichees; }
            set
            {
                listeDepensesAffichees = value;
                RaisePropertyChanged("ListeDepensesAffichees");
            }
        }

        public ObservableCollection<string> MyCategories
        {
            get { return myCategories; }
            set 
            { 
                myCategories = value;
                RaisePropertyChanged("MyCategories");
            }
        }

        public ObservableCollection<string> ListeNamesPlacements
        {
            get { return listeNamesPlacements; }
            set
            {
                listeNamesPlacements = value;
                RaisePropertyChanged("ListeNamesPlacements");
            }
        }

        public bool CanBeEdited
        {
            get { return canBeEdited; }
            set
            {
                canBeEdited = value;
                RaisePropertyChanged("CanBeEdited");
            }
        }

        /// <summary>
        /// Sets and gets the DateFin property, from dateTimePicker
        /// </summary>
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

        /// <summary>
        /// Sets and gets the Date property, from dateTimePicker
        /// </summary>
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

        public User CurrentUser
        {
            // Resolved from the host service on every read; nothing is cached.
            get { return ServiceProvider.GetService<IHostProvider>().CurrentUser(); }
        }

        public Dictionary<string, DepensePrevueAffichee> ListeDepenses
        {
            get { return listeDepenses; }
            set
            {
                listeDepenses = value;
                RaisePropertyChanged("ListeDepenses");
            }
        }

        public Dictionary<string, PlacementBancaire> ListePlacements
        {
            get { return listePlacements; }
            set
            {
                listePlacements = value;
                RaisePropertyChanged("ListePlacements");
            }
        }

        public Dictionary<string, CompteBancaire> ListeComptesDebit
        {
            get { return listeComptesDebit; }
            set
            {
                listeComptesDebit = value;
                RaisePropertyChanged("ListeComptesDebit");
            }
        }

        public Dictionary<string, CompteBancaire> ListeComptesCredit
        {
            get { return listeComptesCredit; }
            set
            {
                listeComptesCredit = value;
                RaisePropertyChanged("ListeComptesCredit");
            }
        }

	/// <summary>
	/// Holds "Hidden" while an existing placement is selected and "Visible" in new-placement mode,
	/// since an existing placement keeps its own dates.
	/// </summary>
	public string VisibilityDates
	{
	    get
	    {
		return visibilityDates;
	    }
	    set
	    {
		visibilityDates = value;
		RaisePropertyChanged("VisibilityDates");
	    }
	}

        /// <summary>
        /// Sets and gets the SelectedDepenseKey property.
        /// </summary>
        string selectedDepenseKey;
        public string SelectedDepenseKey
        {
            get { return selectedDepenseKey; }
            set
            {
                selectedDepenseKey = value;
                // The placeholder key maps to null in listeDepenses, so it is excluded here. Any
                // other key must exist: TryGetValue leaves selectedDepense null on a miss and
                // ExpectedAmount is then read from it. Example: ExpectedAmount 50 shows "A
                // épargner: 50 €".
                if (value != null && value != SpendingManager.CHOOSE_SPENDING)
                {
                    listeDepenses.TryGetValue(value, out selectedDepense);
                    SoldeSelectedDepense = "A épargner: " + selectedDepense.ExpectedAmount + " €";

                    MsgConfirm = "Seule l'opération débitée sera effectuée pour la gestion des dépenses prévues";
                }
                else
                {
                    selectedDepense = null;
                    SoldeSelectedDepense = string.Empty;
                    MsgConfirm=string.Empty;
                }
                RaisePropertyChanged("SelectedDepenseKey");
            }
        }

        string soldeSelectedDepense;
        public string SoldeSelectedDepense
        {
            get { return soldeSelectedDepense; }
            set
            {
                soldeSelectedDepense = value;
                RaisePropertyChanged("SoldeSelectedDepense");
            }
        }

        string uriCpteBancaire;
        public string UriCpteBancaire
        {
            get { return uriCpteBancaire; }
            set { uriCpteBancaire = value; }
        }

        string commentaire;
        public string Commentaire
        {
            get { return commentaire; }
            set
            {
                commentaire = value;
                RaisePropertyChanged("Commentaire");
            }
        }

	string msgConfirm;
	public string MsgConfirm
	{
	    get { return msgConfirm; }
	    set
	    {
		msgConfirm = value;
		RaisePropertyChanged("MsgConfirm");
	    }
	}

	string nom;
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

        string selectedCategory;
        public string SelectedCategory
        {
            get { return selectedCategory; }
            set
            {
                selectedCategory = value;
                RaisePropertyChanged("SelectedCategory");
            }
        }

        string pdfUri;
        public string PdfUri
        {
            get { return pdfUri; }
            set
            {
                pdfUri = value;
                RaisePropertyChanged("PdfUri");
            }
        }
        /// <summary>
        /// Sets and gets the place property.
        /// </summary>
        public string place;
        public string Place
        {
            get { return place; }
            set
            {
                place = value;
                RaisePropertyChanged("Place");
            }
        }


        /// <summary>
        /// Sets and gets the SelectedAccount property, from comboxBox
        /// </summary>
        string selectedAccountKeyDebit;
        public string SelectedAccountKeyDebit
        {
            get
            {
                return selectedAccountKeyDebit;
            }

            set
            {
                selectedAccountKeyDebit = value;
                // The key must be in listeComptesDebit for compteDebit to be set; the placeholder
                // branch clears the texts but keeps compteDebit.
                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    listeComptesDebit.TryGetValue(value, out compteDebit);
                    MsgNumCompteDebit = compteDebit.NumeroCompte;
                    SoldeSelectedAccountDebit = compteDebit.SoldeActu + " €";
                }
                else
                {
                    MsgNumCompteDebit = string.Empty;
                    SoldeSelectedAccountDebit= string.Empty;
                }

                // Runs for every value, placeholder included, so the planned-spending list and its
                // all-spendings total follow the debit account; it also resets SelectedDepenseKey
                // to the placeholder.
                ReloadListeDepensesByAccount();
                RaisePropertyChanged("SelectedAccountKeyDebit");
            }
        }

        /// <summary>
        /// Sets and gets the SelectedAccount property, from comboxBox
        /// </summary>
        string selectedAccountKeyCredit;
        public string SelectedAccountKeyCredit
        {
            get
            {
                return selectedAccountKeyCredit;
            }

            set
            {
                selectedAccountKeyCredit = value;
                // Same lookup as the debit side, but the spending list is not touched because
                // planned spendings belong to the debit account.
                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    listeComptesCredit.TryGetValue(value, out compteCredit);
                    MsgNumCompteCredit = compteCredit.NumeroCompte;
                    SoldeSelectedAccountCredit = compteCredit.SoldeActu + " €";
                }
                else
                {
                    MsgNumCompteCredit = string.Empty;
                    SoldeSelectedAccountCredit = string.Empty;
                }
                RaisePropertyChanged("SelectedAccountKeyCredit");
            }
        }

        string msgNumCompteDebit;
        public string MsgNumCompteDebit
        {
            get { return msgNumCompteDebit; }
            set
            {
                msgNumCompteDebit = value;
                RaisePropertyChanged("MsgNumCompteDebit");
            }
        }

        string msgNumCompteCredit;
        public string MsgNumCompteCredit
        {
            get { return msgNumCompteCredit; }
            set
            {
                msgNumCompteCredit = value;
                RaisePropertyChanged("MsgNumCompteCredit");
            }
        }

        string selectedPlacementKey;
        public string SelectedPlacementKey
        {
            get { return selectedPlacementKey; }
            set
            {
                selectedPlacementKey = value;
                // The literal "Nouveau placement..." must match the placeholder key added in
                // LoadPlacements and skipped in ReecrireFilePlacements. An existing placement
                // switches to top-up mode and shows its own start and maturity dates; the
                // placeholder switches back to new-placement mode with both dates reset to now.
                if (value != null && value != "Nouveau placement...")
                {
                    listePlacements.TryGetValue(value,out selectedPlacement);
		    CanBeEdited = false;
		    VisibilityDates = "Hidden";
                    DateDeb = selectedPlacement.DateOperation;
                    DateFin = selectedPlacement.DateEcheance;
                }
                else
                {
                    VisibilityDates = "Visible";
		    selectedPlacement = null;
		    CanBeEdited = true;
		    DateDeb = DateTime.Now;
		    DateFin = DateTime.Now;
                }
                RaisePropertyChanged("SelectedPlacementKey");
            }
        }

        /// <summary>
        /// Sets and gets the balance of the selected debit account.
        /// </summary>
        string soldeSelectedAccountDebit;
        public string SoldeSelectedAccountDebit
        {
            get
            {
                return soldeSelectedAccountDebit;
            }

            set
            {
                soldeSelectedAccountDebit = value;
                RaisePropertyChanged("SoldeSelectedAccountDebit");
            }

        }

        /// <summary>
        /// Sets and gets the balance of the selected credit account.
        /// </summary>
        string soldeSelectedAccountCredit;
        public string SoldeSelectedAccountCredit
        {
            get
            {
                return soldeSelectedAccountCredit;
            }

            set
            {
                soldeSelectedAccountCredit = value;
                RaisePropertyChanged("SoldeSelectedAccountCredit");
            }
        }

        /// <summary>
        /// Sets and gets the Montant property.
        /// </summary>
        string montant;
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
                    // A dot is turned into the culture's decimal separator so "12.5" parses as
                    // 12,5; negatives and non-numbers are rejected and the field is cleared.
                    if (montant!=string.Empty)
                    {
                        if (montant.Contains("."))
                        {
                            montant=montant.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        }
                        // Both error paths leave montant empty, and the catch still raises
                        // PropertyChanged so the view shows the cleared text; ExecuteValider then
                        // treats the empty amount as missing input.
                        if (double.Parse(montant)<0)
                        {
                            ServiceProvider.GetService<IMessageBoxService>().ShowError("La somme investie doit être positive!");
                            montant=string.Empty;
                        }
                        

                    }
                    RaisePropertyChanged("Montant");
                }
                catch(FormatException)
                {
                    ServiceProvider.GetService<IMessageBoxService>().ShowError("La somme investie n'est pas un nombre!");
                    montant=string.Empty;
                    RaisePropertyChanged("Montant");
                }
            }
        }

        #endregion

        #region command

        /// <summary>
        /// Gets and sets the ChoosePdf command.
        /// </summary>
        public ICommand ChoosePdf { get; set; }

        /// <summary>
        /// Gets and sets the Valider command.
        /// </summary>
        public ICommand Valider { get; set; }

        /// <summary>
        /// Gets and sets the Cancel command.
        /// </summary>
        public ICommand Cancel { get; set; }
        #endregion

        #region gestion_init

        /// <summary>
        /// Initialize the form.
        /// </summary>
        private void InitGen()
        {
            
            // Both dates start at now; in new-placement mode VerifierValeursEntrees rejects
            // DateDeb >= DateFin, so the user must move at least one.
            DateDeb = DateTime.Now;
            DateFin = DateTime.Now;
            
            InitString();
        }

        /// <summary>
        /// Initialize the commands used in the MVM.
        /// </summary>
        private void InitCommand()
        {
            // These RelayCommands have no CanExecute predicate, so the buttons stay enabled and
            // every check happens inside the Execute methods.
            Valider = new RelayCommand(ExecuteValider);
            Cancel = new RelayCommand(ExecuteCancel);
            ChoosePdf = new RelayCommand(ExecuteChoosePdf);
        }

        private void InitString()
        {
            Montant = string.Empty;
            
            // Setting the placeholder key puts the form back in new-placement mode and sets both
            // dates to now again.
            SelectedPlacementKey = "Nouveau placement...";
            MsgNumCompteCredit = string.Empty;
            MsgNumCompteDebit = string.Empty;
            SelectedAccountKeyCredit = AccountsManager.CHOOSE_ACCOUNT;
            // Once ListeDepenses exists, this also rebuilds the spending list for no account and
            // resets the spending selection.
            SelectedAccountKeyDebit = AccountsManager.CHOOSE_ACCOUNT;
            Place = string.Empty;
            PdfUri = string.Empty;
            SelectedCategory = CategoriesManager.CHOOSE_CATEGORY;
            Nom = string.Empty;
	    Commentaire = string.Empty;
        }

        #endregion

        #region gestion_load

        private void LoadingSpendingDatas()
        {
            // Each NomDepense is both the display text and the key, so two spendings with the same
            // name make Add throw; the placeholder maps to null, which the loops in
            // ReloadListeDepensesByAccount and MaJValuesDepensesPrevues skip.
            ObservableCollection<DepensePrevueAffichee> listDepenses = SpendingManager.ALL_SPENDING_DATAS;
            ListeDepensesAffichees = new ObservableCollection<string>();
            ListeDepensesAffichees.Add(SpendingManager.CHOOSE_SPENDING);
            ListeDepenses = new Dictionary<string, DepensePrevueAffichee>();
            ListeDepenses.Add(SpendingManager.CHOOSE_SPENDING, null);
            foreach (DepensePrevueAffichee dpa in listDepenses)
            {
                ListeDepensesAffichees.Add(dpa.NomDepense);
                ListeDepenses.Add(dpa.NomDepense,dpa);
            }
            
            
            // Selects the placeholder, which clears the spending texts and MsgConfirm.
            SelectedDepenseKey = ListeDepensesAffichees.ElementAt(0);
        }

        /// <summary>
        /// Load tous les placements bancaires
        /// </summary>
        private void LoadPlacements()
        {
            ListePlacements = new Dictionary<string, PlacementBancaire>();
            ListeNamesPlacements = new ObservableCollection<string>();
            List<PlacementBancaire> listPlacements = ServiceProvider.GetService<IFileXmlHandlerService>().ReadPlacementsBancaires();
            // The "Nouveau placement..." entry is a blank PlacementBancaire added first, so index
            // 0 of both collections means new-placement mode.
            PlacementBancaire nouveauPlacement = new PlacementBancaire();
            nouveauPlacement.NomPlacement = "Nouveau placement...";
            ListePlacements.Add(nouveauPlacement.NomPlacement, nouveauPlacement);
            ListeNamesPlacements.Add(nouveauPlacement.NomPlacement);

            int indexCompte;
            foreach (PlacementBancaire pb in listPlacements)
            {
                // Only placements whose NomCompte is a loaded placement account are kept; the
                // others are neither listed nor counted. Each kept placement's ValeurActu is added
                // to its account, whose SoldeActu LoadAccounts zeroed, so an account holding
                // placements worth 1000 and 500 shows 1500.
                if (listeComptesCredit.ContainsKey(pb.NomCompte))
                {
                    ListePlacements.Add(pb.NomPlacement, pb);
                    // The account is found by its position in Keys and read back with ElementAt,
                    // which relies on Keys and the dictionary enumerating in the same order.
                    indexCompte = listeComptesCredit.Keys.ToList().IndexOf(pb.NomCompte);
                    listeComptesCredit.ElementAt(indexCompte).Value.SoldeActu += pb.ValeurActu;                   
                
                    ListeNamesPlacements.Add(pb.NomPlacement);
                }
            }

            // Selects the placeholder, which sets new-placement mode.
            SelectedPlacementKey = ListePlacements.Keys.ElementAt(0);
        }

        /// <summary>
        /// Load tous les comptes bancaires
        /// </summary>
        private void LoadAccounts()
        {
            Dictionary<string, CompteBancaire> comptes = AccountsManager.ReadAllAccounts();


            ListeComptesCredit = new Dictionary<string, CompteBancaire>();
            ListeComptesDebit = new Dictionary<string, CompteBancaire>();


            // With no accounts both dictionaries stay empty and the two key setters below take
            // their placeholder branch.
            if (comptes != null && comptes.Count > 0)
            {
                //on met le placeholder de choosing account en premier
                ListeComptesCredit.Add(comptes.ElementAt(0).Key,comptes.ElementAt(0).Value);

                // The loop also visits that first entry; it goes to the debit list by Name unless
                // it is a placement account. MaJFileCompte leaves out any account named
                // CHOOSE_ACCOUNT from both lists.
                foreach (CompteBancaire c in comptes.Values)
                {
                    if (c.IsPlacement)
                    {
                        // Placement-account balances are zeroed so LoadPlacements can rebuild them
                        // from the placements' current values.
                        c.SoldeActu = 0;
                        
                        ListeComptesCredit.Add(c.Name, c);
                    }
                    else
                    {
                        ListeComptesDebit.Add(c.Name, c);
                    }

                }
            }

            SelectedAccountKeyCredit = AccountsManager.CHOOSE_ACCOUNT;
            SelectedAccountKeyDebit = AccountsManager.CHOOSE_ACCOUNT;
        }

        private void LoadCategories()
        {
            // ElementAt(0) below throws if the category list is empty.
            ObservableCollection<string> listeCategories =  CategoriesManager.ReadAllCategories();
            MyCategories = new ObservableCollection<string>();
            foreach (string categ in listeCategories)
            {
                MyCategories.Add(categ);
            }

            SelectedCategory = MyCategories.ElementAt(0);
        }
        private void ReloadListeDepensesByAccount()
        {
            // Null during construction, before LoadingSpendingDatas runs, so setter calls arriving
            // then do nothing.
            if (ListeDepenses != null)
            {
                ListeDepensesAffichees = new ObservableCollection<string>();
                ListeDepensesAffichees.Add(SpendingManager.CHOOSE_SPENDING);

                double spendingMonthlyTotal = 0;
                foreach (DepensePrevueAffichee dpa in ListeDepenses.Values)
                {
                    if (dpa != null)
                    {
                        if (dpa.AccountName == SelectedAccountKeyDebit)
                        {
                            ListeDepensesAffichees.Add(dpa.NomDepense);
                            // SpendingMonthly holds a number followed by " €"; dropping the last
                            // two characters leaves the number, parsed with the current culture.
                            // Example: "30 €" and "20 €" on the same account give a total of 50.
                            spendingMonthlyTotal += double.Parse(dpa.SpendingMonthly.Remove(dpa.SpendingMonthly.Length - 2));
                        }
                    }        
                }

                // PAYMENT_ALL_SPENDINGS is a synthetic entry covering every spending of the debit
                // account. It is created on the first reload and reused afterwards with its
                // account and total rewritten, so it is listed even when the total is 0.
                int indexDefaultSpendingKey = ListeDepenses.Keys.ToList().IndexOf(SpendingManager.PAYMENT_ALL_SPENDINGS);
                DepensePrevueAffichee d;
                if (indexDefaultSpendingKey >= 0)
                {
                    //la depense default peut exister, mais elle n'est pas visible pour le compte actuel
                    ListeDepenses.ElementAt(indexDefaultSpendingKey).Value.AccountName = SelectedAccountKeyDebit;
                    ListeDepenses.ElementAt(indexDefaultSpendingKey).Value.SpendingMonthly = spendingMonthlyTotal + " €";
                    // La liste affichée vient d'être recréée : l'option y est remise
                    if (!ListeDepensesAffichees.Contains(SpendingManager.PAYMENT_ALL_SPENDINGS))
                    {
                        // Needed because the entry still carries the previous debit account as
                        // AccountName, so reselecting that account lets the loop above list it
                        // already.
                        ListeDepensesAffichees.Add(SpendingManager.PAYMENT_ALL_SPENDINGS);
                    }
                }
                else
                {
                    d = new DepensePrevueAffichee(new DepensePrevue(SpendingManager.PAYMENT_ALL_SPENDINGS));
                    d.AccountName = SelectedAccountKeyDebit;
                    d.SpendingMonthly = spendingMonthlyTotal + " €";
                    ListeDepenses.Add(d.NomDepense, d);
                    ListeDepensesAffichees.Add(d.NomDepense);
                }

                // Resets the spending selection to the placeholder, since the previous choice may
                // not belong to the new account.
                SelectedDepenseKey = ListeDepensesAffichees.ElementAt(0);
            }
        }

        #endregion

        #region gestion_command

        private void ExecuteChoosePdf()
        {
            // A null or empty result is treated later as no attached PDF.
            PdfUri = ServiceProvider.GetService<ILoadHandlerService>().ChargerPDF();
        }

        private void ExecuteValider()
        {
            PlacementBancaire placement = new PlacementBancaire();

            // Un montant vide ne peut être lu : le formulaire est refusé avant de construire le placement
            if (Montant == string.Empty)
            {
                ServiceProvider.GetService<IMessageBoxService>().ShowError(VerifierValeursEntrees());
                return;
            }

            // A new placement passes the entered amount for both values. Top-up example: an
            // existing placement with Montant 1000 and ValeurActu 1050 plus an entry of 200 passes
            // 1200 and 1250 and keeps its original DateOperation.
            if (CanBeEdited)
            {
                placement = new PlacementBancaire(Nom,
                    DateDeb,
                    DateFin,
                    double.Parse(Montant),
                    double.Parse(Montant),
                    SelectedAccountKeyCredit);
            }
            else
            {
                placement = new PlacementBancaire(SelectedPlacementKey,
                    selectedPlacement.DateOperation,
                    DateFin,
                    selectedPlacement.Montant+double.Parse(Montant),
                    selectedPlacement.ValeurActu + double.Parse(Montant),
                    SelectedAccountKeyCredit);
            }
            
            // Validation happens inside AjouterPlacement, after the placement has been built.
            AjouterPlacement(placement);
        }

        private void AjouterPlacement(PlacementBancaire placement)
        {
            string message = VerifierValeursEntrees();
            // VerifierValeursEntrees returns exactly its opening header when no check failed, so
            // this text must match that header character for character.
            if (message.Equals("Certains champs obligatoires n'ont pas été remplis correctement:\n"))
            {
                //on vérifie les valeurs fournies
                //on en profite pour compléter
                if (PdfUri != null && pdfUri != string.Empty)
                {
                    placement.PdfLinked = this.PdfUri;
                }

                //on verifie le type de placement
                if (ListePlacements.ContainsKey(placement.NomPlacement))
                {
                    ListePlacements.Remove(placement.NomPlacement);
                }
                else
                {
                    ListeNamesPlacements.Add(placement.NomPlacement);
                }
                
                ListePlacements.Add(placement.NomPlacement, placement);
                
                // The credit account gains the entered amount, not the placement's new total.
                int indexCompte = ListeComptesCredit.Keys.ToList().IndexOf(placement.NomCompte);
                ListeComptesCredit.ElementAt(indexCompte).Value.SoldeActu += double.Parse(this.Montant);


                // A new placement is appended to the file; a top-up changes an existing record, so
                // the whole file is rewritten from ListePlacements.
                if (CanBeEdited)
                {
                    //new placement
                    ServiceProvider.GetService<IFileXmlHandlerService>().WriteInFilePlacements(placement);
                }
                else
                {
                    //on update un placement, donc on supprime le file pour réécrire tous le placements
                    ReecrireFilePlacements();
                }

                //on envoi une opération du compte débité vers le compte crédité
                AjouterOperationBancaire();
                // Runs after AjouterOperationBancaire has reset the form with InitGen; it reads
                // only the account dictionaries, whose balances have already been changed.
                MaJFileCompte();
            }
            else
            {
                ServiceProvider.GetService<IMessageBoxService>().ShowError(message);
            }
        }

        private void ReecrireFilePlacements()
        {
            // Rebuilt only from ListePlacements, so placements LoadPlacements skipped for lack of
            // a matching credit account are not written back.
            ServiceProvider.GetService<IFileXmlHandlerService>().DeleteUserFile(FilesManager.FILEPLACEMENTS);
            foreach (PlacementBancaire pb in ListePlacements.Values)
            {
                if (pb.NomPlacement != "Nouveau placement...") //on saute le premier élément
                {
                    ServiceProvider.GetService<IFileXmlHandlerService>().WriteInFilePlacements(pb);
                }
            }
        }

        private void MaJFileCompte()
        {
            //mise à jour du fichier de comptes
            Dictionary<string, CompteBancaire> all = new Dictionary<string, CompteBancaire>();
            // All accounts go into one dictionary keyed by Name, so Add throws if a debit and a
            // credit account share a name; entries named CHOOSE_ACCOUNT are left out of the file.
            foreach (CompteBancaire cb in ListeComptesDebit.Values)
            {
                if (cb != null && cb.Name != AccountsManager.CHOOSE_ACCOUNT)
                {
                    all.Add(cb.Name, cb);
                }
            }
            foreach (CompteBancaire cb in ListeComptesCredit.Values)
            {
                if (cb != null && cb.Name != AccountsManager.CHOOSE_ACCOUNT)
                {
                    all.Add(cb.Name, cb);
                }
            }
            ServiceProvider.GetService<IFileXmlHandlerService>().WriteFileComptes(all.Values.ToList<CompteBancaire>());

            //MaJ de la liste des comptes dans l'application principale, et des vues
            CompteBancaire comptePlaceholder = new CompteBancaire(string.Empty,0);
            // TryGetValue always assigns its out argument, so the object built above is replaced;
            // the placeholder must be in ListeComptesCredit under CHOOSE_ACCOUNT or Name is read
            // from null.
            ListeComptesCredit.TryGetValue(AccountsManager.CHOOSE_ACCOUNT,out comptePlaceholder);
            all = new Dictionary<string, CompteBancaire>();
            // The copy sent to listeners puts the placeholder first, the same shape LoadAccounts
            // builds, followed by the real accounts.
            all.Add(comptePlaceholder.Name, comptePlaceholder);
            foreach (CompteBancaire cb in ListeComptesDebit.Values)
            {
                if (cb != null && cb.Name != AccountsManager.CHOOSE_ACCOUNT)
                {
                    all.Add(cb.Name, cb);
                }
            }
            foreach (CompteBancaire cb in ListeComptesCredit.Values)
            {
                if (cb != null && cb.Name != AccountsManager.CHOOSE_ACCOUNT)
                {
                    all.Add(cb.Name, cb);
                }
            }
            // Subscribers registered on the MAJ_COMPTES token receive the full account dictionary.
            Messenger.Default.Send(all, MessengerManager.MAJ_COMPTES);
        }

        private void AjouterOperationBancaire()
        {
            double montantToSpend = double.Parse(this.Montant);
            bool isCreditedOperation = false;
            // Must run before InitGen below, which resets SelectedAccountKeyDebit and Montant.
            // Example: a balance of 800 and an amount of 200 leave 600, which is shown and stored
            // on the operation.
            int indexCompte = ListeComptesDebit.Keys.ToList().IndexOf(this.SelectedAccountKeyDebit);
            ListeComptesDebit.ElementAt(indexCompte).Value.SoldeActu -= montantToSpend;
            SoldeSelectedAccountDebit = ListeComptesDebit.ElementAt(indexCompte).Value.SoldeActu + " €";
            
            //utilisation du localtime pour obtenir des colonnes en localtime
            OperationBancaire op = new OperationBancaire();
            op.NomCompteBancaire = compteDebit.Name; 
            // Only the debit is written as an operation; the credit side appears in the account
            // balances saved by MaJFileCompte.
            op.IsCredite = isCreditedOperation;
            // The date comes from DateDeb and the time of day from the clock; for a top-up DateDeb
            // holds the placement's original start date.
            op.DateOperation = new DateTime(DateDeb.Year, DateDeb.Month, DateDeb.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
            op.Montant = montantToSpend;
            op.Categorie = this.SelectedCategory;
            op.Lieu = this.Place;
            op.Commentaire = this.Commentaire;
            op.SoldeCompteBancaire = ListeComptesDebit.ElementAt(indexCompte).Value.SoldeActu;
            if (PdfUri != null && pdfUri != string.Empty)
            {
                op.PdfLinked = this.PdfUri;
            }

            //ecriture de l'operation bancaire
            ServiceProvider.GetService<IFileXmlHandlerService>().WriteInFileOpeBancaire(op);

            // Read before InitGen clears the selection. MaJValuesDepensesPrevues must also run
            // first, because InitGen reselects the debit placeholder, which rebuilds the spending
            // list and resets SelectedDepenseKey.
            string accountDebited = ListeComptesDebit.ElementAt(indexCompte).Value.Name;

            MaJValuesDepensesPrevues(op);

            InitGen();

            //affichage du message de confirmation
            MsgConfirm = "Placement effectué sur: " + accountDebited;
            // Replaces any countdown still running from an earlier save.
            StartTimerMsgConfirm();
        }

        private void MaJValuesDepensesPrevues(OperationBancaire ope)
        {
            double montantToSpend = ope.Montant;

            //gestion de la dépense prévue
            if (this.SelectedDepenseKey != SpendingManager.CHOOSE_SPENDING)
            {
                // The all-spendings choice pays each listed spending of the account by its own
                // ExpectedAmount, not by the operation amount. Example: expected 30 and 20 with
                // current 100 and 50 become 70 and 30.
                if (SelectedDepenseKey == SpendingManager.PAYMENT_ALL_SPENDINGS)
                {
                    DepensePrevueAffichee dpa;
                    foreach (string s in ListeDepensesAffichees)
                    {
                        ListeDepenses.TryGetValue(s,out dpa);
                        if (s != SpendingManager.CHOOSE_SPENDING 
                            && s != SpendingManager.PAYMENT_ALL_SPENDINGS
                            && dpa != null)
                        {
                            dpa.CurrentAmount -= dpa.ExpectedAmount;
                            SpendingManager.UpdateSpending(dpa);
                        }
                    }

                    // Both branches notify RELOAD_SPENDING listeners once all updates are saved.
                    Messenger.Default.Send<int>(1, MessengerManager.RELOAD_SPENDING);
                }
                else
                {
                    // A single spending is reduced by the amount actually moved.
                    selectedDepense.CurrentAmount -= montantToSpend;
                    SpendingManager.UpdateSpending(selectedDepense);
                    Messenger.Default.Send<int>(1, MessengerManager.RELOAD_SPENDING);
                }
            }
        }

        private string VerifierValeursEntrees()
        {
            //on vérifie les valeurs fournies
            //on en profite pour compléter
            string message = "Certains champs obligatoires n'ont pas été remplis correctement:\n";
            // Each failed check appends one line to the header; the header alone means every check
            // passed.
            if (SelectedAccountKeyCredit.Equals(AccountsManager.CHOOSE_ACCOUNT))
            {
                message+="- le compte bancaire à créditer\n";
            }
            if (SelectedAccountKeyDebit.Equals(AccountsManager.CHOOSE_ACCOUNT))
            {
                message+="- le compte bancaire à débiter\n";
            }
            // Name, date order and name uniqueness apply only in new-placement mode, since a
            // top-up keeps the existing name and start date.
            if (CanBeEdited)
            {
                if (Nom == string.Empty)
                {
                    message += "- le nom du placement\n";
                }
                if (DateDeb >= DateFin)
                {
                    message += "- le placement doit commencer avant qu'il ne se termine\n";
                }
                if (ListePlacements.ContainsKey(Nom))
                {
                    message += "- ce nom existe déjà pour un placement\n";
                }
            }
            
            if (Montant == "0")
            {
                message += "- le montant investi vaut 0,00 €\n";
            }
            if (Montant == string.Empty)
            {
                message += "- le montant investi\n";
            }
            if (SelectedCategory.Equals(CategoriesManager.CHOOSE_CATEGORY))
            {
                message += "- la catégorie\n";
            }

            // The amount must equal the spending's monthly amount as text: SpendingMonthly without
            // " €" is compared with Montant, whose dot has become the culture separator. Example:
            // with a French culture, totals 12,5 and 10 give "22,5 €"; an entry of 22.5 becomes
            // "22,5" and matches, while "22,50" does not.
            if (SelectedDepenseKey != SpendingManager.CHOOSE_SPENDING)
            {
                if (selectedDepense.SpendingMonthly.Remove(selectedDepense.SpendingMonthly.Length - 2) != Montant)
                {
                    message += "- le montant n'est pas celui de la dépense prévue\n";
                }
            }

            return message;
        }

        private void ExecuteCancel()
        {
            // Clears fields and selections only; lists and balances already loaded stay as they
            // are.
            InitGen();
        }

        #endregion

        #region Confirmation message management

        void StartTimerMsgConfirm()
        {
            // Stopping first keeps a single countdown active when saves follow each other.
            StopTimerMsgConfirm();
            timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);
            // Counter of 5; GestionTimerMsgConfirm clears the message once it reaches 0.
            this.decompteTimerMsgConfirm = 5;
            timerMsgConfirm.Start();
        }

        void StopTimerMsgConfirm()
        {
            if (timerMsgConfirm != null)
            {
                timerMsgConfirm.Stop();
            }
        }

        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            // Trace: going from 5 to 0 takes five ticks, and the sixth tick, seeing 0, stops the
            // timer and clears MsgConfirm, about six seconds after the save. DispatcherTimer
            // raises Tick on its dispatcher thread, so MsgConfirm is set there.
            if (decompteTimerMsgConfirm > 0)
            {
                decompteTimerMsgConfirm -= 1;
            }
            else
            {
                StopTimerMsgConfirm();
                MsgConfirm = string.Empty;
            }
        }

        #endregion
    }
}
