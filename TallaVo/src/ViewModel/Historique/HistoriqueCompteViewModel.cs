using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using TallaVo.Languages;
using TallaVo.Model.Datas;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Errors;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Model;

namespace TallaVo.ViewModel.Historique
{
    /// <summary>
    /// Classe représentant le ViewModel replié rattaché à la vue HistoriqueCompte.
    /// Elle permet de réaliser des affichages, lectures, etc sur les comptes bancaires supprimés.
    /// </summary>
    public class HistoriqueCompteViewModel : AbsTallaVoViewModel
    {
        #region Fields
        /// <summary>
        /// Entier représentant l'indice de l'opération bancaire sélectionnée parmi la liste affichée des opérations bancaires
        /// </summary>
        private int selectedOpeIndex;
        
        /// <summary>
        /// Booléen représentant si l'on recherche les opérations bancaires enregistrées durant les vacances ou non
        /// </summary>
        private bool isVacances;
        
        /// <summary>
        /// Booléen représentant si l'on recherche les opérations bancaires enregistrées durant le reste de l'année
        /// </summary>
        private bool isOtherPeriods;

        /// <summary>
        /// Liste des utilisateurs
        /// </summary>
        private Dictionary<string, User> userList;
        
        /// <summary>
        /// Utilisateur actuellement sélectionné
        /// </summary>
        private User userSelected;
        
        /// <summary>
        /// String représentant le compte bancaire auquel les opérations tapées se rattacheront
        /// </summary>
        private string selectedAccountKey;
        
        /// <summary>
        /// String représentant l'étiquette de l'utilisateur sélectionné
        /// </summary>
        private string userSelectedKey;
        
        /// <summary>
        /// String représentant le numéro de compte du compte actuellement sélectionné par l'utilisateur
        /// </summary>
        private string msgNumCompte;
        
        /// <summary>
        /// String représentant le total des montants des opérations bancaires actuellement affichées
        /// </summary>
        private string montantGlobal;
        
        /// <summary>
        /// DateTime représentant la date à partir de laquelle l'utilisateur souhaite rechercher des opérations bancaires
        /// </summary>
        private DateTime dateDeb;
        
        /// <summary>
        /// DateTime représentant la date jusqu'à laquelle l'utilisateur souhaite rehcercher des opérations bancaires
        /// </summary>
        private DateTime dateFin;
        
        /// <summary>
        /// CompteBancaire représentant le compte de référence des opérations bancaires traitées
        /// </summary>
        private CompteBancaireSupprime selectedAccount;
 
        /// <summary>
        /// Dictionnaire associant à chaque étiquette de compte son instance
        /// </summary>
        private Dictionary<string, CompteBancaireSupprime> listeComptes;

        
        /// <summary>
        /// Liste des comptes affichés à chaque rafraichissement
        /// </summary>
        private ObservableCollection<OperationBancaireAffichee> listeComptesAffiches;

        /// <summary>
        /// Liste des opérations bancaires automobiles pendant les vacances, liées à l'utilisateur, affichées
        /// </summary>
        private ObservableCollection<OpeBancaireAutoVacances> myOpesAutoVac;
        /// <summary>
        /// Liste des opérations bancaires automobiles hors vacances liées à l'utilisateur, affichées
        /// </summary>
        private ObservableCollection<OperationBancaireAuto> myOpesAuto;
        /// <summary>
        /// Liste des opérations bancaires hors vacances liées à l'utilisateur, affichées à l'utilisateur
        /// </summary>
        private ObservableCollection<OperationBancaire> myOpes;
        /// <summary>
        /// Liste des opérations bancaires durant les vacances liées à l'utilisateur, affichées à l'utilisateur
        /// </summary>
        private ObservableCollection<OpeBancaireVacances> myOpesVacs;

        /// <summary>
        /// Stringe représentant l'Uri de l'image associée aux comptes bancaires
        /// </summary>
        private string uriCpteBancaire;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructeur du ViewModel, il est appelé à chaque (ré)ouverture d'un historique (qui correspondra à l'ouverture d'une nouvelle
        /// fenêtre pour l'utilisateur). A sa création, il s'enregistre à l'aide du messenger pour pouvoir recevoir des messages émis par 
        /// d'autres viewModels actifs du programme. Les propriétés Search, MoreInfos et SeePDF sont initialisées.
        /// </summary>
        public HistoriqueCompteViewModel()
        {
            // The no-user entry is added before the users read from the XML file. Code elsewhere
            // treats the first entry of UserList as "no other member selected".
            UserList = new Dictionary<string, User>();
            UserList.Add(UserManager.NO_USER, UserManager.NoUser);
            Dictionary<string, User> users = ViewModelLocator.ServiceFileXMLHandler.ReadUsers();
            foreach (User us in users.Values)
            {
                UserList.Add(us.Name, us);
            }
            
            // Starts with the first entry selected, which is the no-user placeholder added above.
            UserSelectedKey = UserList.Values.ElementAt(0).Name;
            // InitGen must run before the messenger registration and before the commands are used,
            // because it creates ListeComptesAffiches, which the command checks index into.
            InitGen();
            RegisterMessages();

            // Setting the placeholder key skips the dictionary lookup in the setter. That matters
            // here because ListeComptes stays null until a READ_OLDACCOUNTS message fills it.
            SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            Search = new RelayCommand(StartSearch);
            // The details and PDF commands are enabled through their CanExecute checks, which
            // depend on SelectedOpeIndex and the category or invoice of the selected row.
            MoreInfos = new RelayCommand(GetMoreInfos, CanExecuteDetailsOperation);

            SeePDF = new RelayCommand(OpenPDF, CanSeePDF);
            // -1 means no operation is selected.
            SelectedOpeIndex = -1;
            // Starts with a search on the rest of the year only, without holiday operations.
            IsVacances = false; //Au départ on ne souhaite pas faire de recherche sur les vacances
            IsOtherPeriods = true; //Au départ on souhaite effectuer une recherche sur le reste de l'année
        }
        #endregion
        #region Public properties

        /// <summary>
        /// Entier représentant l'indice de l'opération bancaire sélectionnée parmi la liste affichée des opérations bancaires
        /// </summary>
        public int SelectedOpeIndex
        {
            get
            {
                return selectedOpeIndex;
            }
            set
            {
                selectedOpeIndex = value;
                RaisePropertyChanged("SelectedOpeIndex");
            }
        }

        /// <summary>
        /// Booléen étant à true si la génération du pdf est possible dans la view associée au viewModel
        /// </summary>
        public override bool CanCreatePDF
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Booléen représentant si l'on recherche les opérations bancaires enregistrées durant les vacances ou non
        /// </summary>
        public bool IsVacances
        {
            get
            {
                return isVacances;
            }
            set
            {
                isVacances = value;
                RaisePropertyChanged("IsVacances");
            }
        }

        /// <summary>
        /// Booléen représentant si l'on recherche les opérations bancaires enregistrées durant le reste de l'année
        /// </summary>
        public bool IsOtherPeriods
        {
            get
            {
                return isOtherPeriods;
            }
            set
            {
                isOtherPeriods = value;
                RaisePropertyChanged("IsOtherPeriods");
            }
        }

        /// <summary>
        /// Liste des opérations bancaires recherchées par l'utilisateur et triées par date d'opération
        /// </summary>
        public ObservableCollection<OperationBancaireAffichee> ListeComptesAffiches
        {
            get
            {
                return listeComptesAffiches;
            }
            set
            {
                listeComptesAffiches = value;
                RaisePropertyChanged("ListeComptesAffiches");
            }
        }

        /// <summary>
        /// Dictionnaire associant à chaque étiquette une instance d'utilisateur
        /// </summary>
        public Dictionary<string, User> UserList
        {
            get
            {
                return userList;
            }
            set
            {
                userList = value;
                RaisePropertyChanged("UserList");
            }
        }

        /// <summary>
        /// String représentant l'Uri de l'image associée aux comptes bancaires
        /// </summary>
        public string UriCpteBancaire
        {
            get { return uriCpteBancaire; }
            set { uriCpteBancaire = value; }
        }

        /// <summary>
        /// Getter représentant la somme totale des comptes affichés à l'utilisateur
        /// </summary>
        public string MontantGlobal
        {
            get
            {
                return montantGlobal;
            }
            set
            {
                montantGlobal = value;
                RaisePropertyChanged("MontantGlobal");
            }
        }

        /// <summary>
        /// String représentant l'utilisateur actuellement sélectionné
        /// </summary>
        public string UserSelectedKey
        {
            get
            {
                return userSelectedKey;
            }
            set
            {
                userSelectedKey = value;
                // An empty key leaves userSelected unchanged. An unknown key sets it to null
                // through TryGetValue.
                if (userSelectedKey != string.Empty)
                {
                    UserList.TryGetValue(UserSelectedKey, out userSelected);
                }
                RaisePropertyChanged("UserSelectedKey");
            }
        }

        /// <summary>
        /// String représentant le numéro de compte du compte actuellement sélectionné par l'utilisateur
        /// </summary>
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

        /// <summary>
        /// String représentant le compte bancaire auquel les opérations tapées se rattacheront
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
                // Null and the placeholder key both clear the account number. Any other key is
                // looked up in ListeComptes, and its account number is shown.
                if (value != null && !value.Equals(AccountsManager.CHOOSE_ACCOUNT))
                {
                    ListeComptes.TryGetValue(value, out selectedAccount);
                    MsgNumCompte = selectedAccount.NumeroCompte;
                }
                else
                {
                    MsgNumCompte = string.Empty;
                }
                RaisePropertyChanged("SelectedAccountKey");
            }
        }

        /// <summary>
        /// Dictionnaire associant à chaque étiquette de compte son instance
        /// </summary>
        public Dictionary<string, CompteBancaireSupprime> ListeComptes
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

        /// <summary>
        /// DateTime représentant la date jusqu'à laquelle l'utilisateur souhaite rehcercher des opérations bancaires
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
        /// DateTime représentant la date à partir de laquelle l'utilisateur souhaite rechercher des opérations bancaires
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

        /// <summary>
        /// Propriété liée à la commande permettant de lancer la recherche des opérations bancaires
        /// </summary>
        public ICommand Search { get; set; }

        /// <summary>
        /// Getter permettant d'afficher les informations supplémentaires associées à une dépense automobile
        /// </summary>
        public ICommand MoreInfos { get; set; }

        /// <summary>
        /// Getter permettant de recenser la propriété liée à la commande permettant d'ouvrir le pdf associé à une opération bancaire
        /// </summary>
        public ICommand SeePDF { get; set; }
        #endregion

        #region Private Methods

        /// <summary>
        /// Méthode qui initialise les instances des messages pour l'enregistrement (à l'aide de Messenger)
        /// </summary>
        private void RegisterMessages()
        {
            // Handlers are keyed by the MessengerManager tokens. READ_OLDACCOUNTS rebuilds the
            // account list, LOGOUT resets the view, MAJ_USERS adds a new user, and OTHER_USER
            // replaces a user that was renamed.
            Messenger.Default.Register<int>(this, MessengerManager.READ_OLDACCOUNTS, (ope => ReadOldAccounts()));
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT, (logout => Logout(logout)));
            Messenger.Default.Register<User>(this, MessengerManager.MAJ_USERS, (newUser => MaJUsers(newUser)));
            Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, (newUser => ChangeUser(newUser)));
        }

        /// <summary>
        /// Méthode qui met à jour la liste des utilisateurs affichés à chaque création d'un nouveau compte utilisateur
        /// </summary>
        /// <param name="newUser">Utilisateur nouvellement créé</param>
        private void MaJUsers(User newUser)
        {
            // A null user is ignored. Dictionary.Add throws if a user with the same name is
            // already in the list.
            if (newUser != null)
            {
                UserList.Add(newUser.Name, newUser);
            }
        }

        /// <summary>
        /// Méthode effectuée à chaque MaJ d'un nom d'utilisateur (pour la mise à jour des opérations bancaires et de la liste des utilisateurs)
        /// </summary>
        /// <param name="newUser">Nouvelle instance d'utilisateur</param>
        private void ChangeUser(User newUser)
        {
            if (newUser != null)
            {
                int i = 0;
                // The renamed user is matched by NameFolder, not by Name, because the name is the
                // part that changed.
                while (i < UserList.Count && UserList.Values.ElementAt(i).NameFolder != newUser.NameFolder)
                    i++;
                // If no entry has the same NameFolder, the list is left unchanged and an error is
                // shown.
                if (i == UserList.Count)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorUpdateUsersList);
                }
                else
                {
                    // The old name key is removed and the user is added again under the new name.
                    // The selection then goes back to the first key, so it never points at the
                    // removed name.
                    UserList.Remove(UserList.ElementAt(i).Value.Name);
                    UserList.Add(newUser.Name, newUser);
                    UserSelectedKey = UserList.Keys.ElementAt(0);
                }
            }
        }

        /// <summary>
        /// Méthode effectuée lorsqu'un utilisateur se déconnecte de la session (réinitialisation du compte bancaire sélectionné, etc)
        /// </summary>
        /// <param name="logout"></param>
        void Logout(int logout)
        {
            // A logout resets the search fields and displayed results, then puts the account
            // selection back on the placeholder.
            InitGen();
            SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
        }

        /// <summary>
        /// Méthode permettant de mettre a jour la liste des comptes bancaires supprimés
        /// </summary>
        private void ReadOldAccounts()
        {
            // The list is rebuilt from scratch each time, with the placeholder entry first so the
            // combo box can show "choose an account". Account names are used as keys, so a name
            // that appears twice makes Add throw.
            ListeComptes = new Dictionary<string, CompteBancaireSupprime>();
            ListeComptes.Add(AccountsManager.CHOOSE_ACCOUNT, new CompteBancaireSupprime(AccountsManager.CHOOSE_ACCOUNT, string.Empty));
            Dictionary<string, CompteBancaireSupprime> comptes = ViewModelLocator.ServiceFileXMLHandler.ReadComptesBancairesSupprimes();
            foreach (CompteBancaireSupprime com in comptes.Values)
            {
                ListeComptes.Add(com.Name, com);
            }
           
            // The selection goes back to the placeholder because the previous key may not exist in
            // the new list.
            SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
        }

        /// <summary>
        /// Méthode privée qui initialise certaines propriétés de la classe utile au bon fonctionnement de la classe
        /// </summary>
        private void InitGen()
        {
            // The search dates default to now. StartSearch then widens DateFin to the end of the
            // day only when its seconds are zero.
            selectedAccount = new CompteBancaireSupprime(string.Empty, string.Empty);
            ListeComptesAffiches = new ObservableCollection<OperationBancaireAffichee>();
            // Listes vides : un rapport avant toute recherche ou après la déconnexion ne contient rien
            myOpes = new ObservableCollection<OperationBancaire>();
            myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
            myOpesVacs = new ObservableCollection<OpeBancaireVacances>();
            myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();
            MsgNumCompte = string.Empty;
            MontantGlobal = lang.Total + ": 0 €";
            UriCpteBancaire = ImagesManager.IMG_COMPTE;
            DateDeb = DateTime.Now;
            DateFin = DateTime.Now;
        }

        /// <summary>
        /// Méthode effectuée à chaque clic sur le bouton de recherche des informations supplémentaires associées à 
        /// une dépense automobile affichée dans Historique des opérations bancaires
        /// </summary>
        private void GetMoreInfos()
        {
            // An index of -1 means no row is selected. The constructor, this method and the list
            // binding all use that value as the "nothing selected" marker.
            if (SelectedOpeIndex == -1)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoTransactionSelectedToViewDetails);
            }
            else
            {
                if (CanExecuteDetailsOperation())
                {
                    int j = 0;
                    int i = -1;
                    int k = -1;
                    bool isVacances = false;
                    // The displayed list mixes every kind of operation, but the vehicle details
                    // live only in myOpesAuto and myOpesAutoVac. The selected row's position among
                    // the vehicle rows is found by subtracting the number of non-vehicle rows up
                    // to and including the selection.
                    int nbLignesNonAuto = 0;
                    int ligne = 0;
                    // Counts the non-vehicle rows from the top of the list up to the selected
                    // index, inclusive. For example, with rows [other, car, car] and index 2
                    // selected, nbLignesNonAuto is 1, so the selection is the second vehicle row (rank 1,
                    // counting from 0).
                    while (ligne <= SelectedOpeIndex)
                    {
                        if (!IsSelectedCarCategory(ListeComptesAffiches.ElementAt(ligne).Categorie))
                        {
                            nbLignesNonAuto++;
                        }
                        ligne++;
                    }
                    // Walks the two vehicle lists as a merge on DateOperation, advancing in
                    // whichever list has the earlier next date. This mirrors the date order of the
                    // displayed list, so after rank + 1 steps i or k points at the selected
                    // operation, and isVacances tells which list holds it. i and k start at -1
                    // because each step looks at element i + 1 or k + 1 before moving to it.
                    while (j <= SelectedOpeIndex - nbLignesNonAuto && i < myOpesAuto.Count && k < myOpesAutoVac.Count)
                    {
                        if (i + 1 < myOpesAuto.Count && k + 1 < myOpesAutoVac.Count)
                        {
                            // When two dates are equal, the holiday list is advanced first,
                            // because the comparison is a strict less-than.
                            if (myOpesAuto.ElementAt(i + 1).DateOperation < myOpesAutoVac.ElementAt(k + 1).DateOperation)
                            {
                                i++;
                                isVacances = false;
                            }
                            else
                            {
                                k++;
                                isVacances = true;
                            }
                        }
                        else
                        {
                            if (i < myOpesAuto.Count - 1 && myOpesAuto.Count > 0)
                            {
                                i++;
                                isVacances = false;
                            }
                            else if (k < myOpesAutoVac.Count - 1 && myOpesAutoVac.Count > 0)
                            {
                                k++;
                                isVacances = true;
                            }
                        }
                        j++;
                    }
                    // Details are shown only when the walk took exactly rank + 1 steps. Otherwise
                    // nothing is displayed.
                    if (j == SelectedOpeIndex + 1 - nbLignesNonAuto)
                    {
                        if (isVacances)
                        {
                            OpeBancaireAutoVacances ope = myOpesAutoVac.ElementAt(k);
                            ViewModelLocator.ServiceMessageBox.ShowInformation(ope.ToString());
                        }
                        else
                        {
                            OperationBancaireAuto ope = myOpesAuto.ElementAt(i);
                            ViewModelLocator.ServiceMessageBox.ShowInformation(ope.ToString());
                        }
                    }
                    // The selection is cleared after every attempt, so the next click needs a new
                    // selection.
                    SelectedOpeIndex = -1;
                }
            }
        }

        /// <summary>
        /// Méthode effectuée à la sélection d'une opération en vue d'ouvrir le facture associée
        /// </summary>
        private void OpenPDF()
        {
            if (SelectedOpeIndex == -1)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoTransactionSelected + "\n" + lang.ErrorCantOpenPdf);
            }
            else
            {
                // The invoice is opened only when the selected row has a linked path. That path is
                // handed to Process.Start, which opens it with the application associated with the
                // file type.
                if (CanSeePDF())
                {
                    string path = ListeComptesAffiches.ElementAt(SelectedOpeIndex).PdfLinked;
                    
                    try
                    {
                        System.Diagnostics.Process.Start(path);
                    }
                    catch (Exception e)
                    {
                        string folder = FilesManager.GetPathUser();
                        TallaVoException cge = new TallaVoException("CGN-007", e.Message, lang.ErrorCantOpenPdf + "\n" + lang.CheckPdfLocation + "\n" + path, folder);
                    }
                }
            }
        }
      
        /// <summary>
        /// Méthode effectuée à chaque clic sur le bouton de lancement de la recherche d'opérations bancaires selon les 
        /// différents critères choisis par l'utilisateur
        /// </summary>
        private void StartSearch()
        {
            // If the end date has no seconds, it is taken as a plain day with no time chosen, and
            // it is pushed to the last second of that day. For example, 00:00:00 becomes 23:59:59,
            // so operations made during that day are included. After this the seconds are 59, so
            // searching again does not shift the date a second time.
            if (DateFin.Second == 0)
            {
                //Test pour mettre fin en fin de journée si l'utilisateur n'a pas choisi d'heure
                DateFin = DateFin.AddHours(23);
                DateFin = DateFin.AddMinutes(59);
                DateFin = DateFin.AddSeconds(59);
            }
            // The search runs only when the start date is not after the end date, compared after
            // the end-of-day adjustment above.
            if (DateDeb > DateFin)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorStartDateThenEndDate);
            }
            //Sélection des informations voulues lors du remplissage de la liste des Opérations bancaires affichées
            else
            {
                // The holiday search always reads the connected user's operations. Choosing that
                // same user as the searched member is therefore rejected, since their operations
                // would be read twice.
                string myuser = SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser.Name;
                if (IsVacances && UserSelectedKey.Equals(myuser))
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorAccountingAddCurrentUser);
                }
                else
                {
                    // CHOOSE_ACCOUNT is the placeholder entry of the account combo box. No search
                    // runs until a real deleted account has been chosen.
                    if (!SelectedAccountKey.Equals(AccountsManager.CHOOSE_ACCOUNT))
                    {
                        // The four per-type lists are recreated on every search. GetMoreInfos and
                        // CreatePDF read them, so they always reflect the most recent search and
                        // its sign changes.
                        ListeComptesAffiches.Clear();
                        myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
                        myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();
                        myOpes = new ObservableCollection<OperationBancaire>();
                        myOpesVacs = new ObservableCollection<OpeBancaireVacances>();
                        //Sélection des informations
                        if (IsOtherPeriods)
                        {
                            List<OperationBancaire> myOps = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancaires(DateDeb, DateFin);
                            List<OperationBancaireAuto> myOpsAuto = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAuto(DateDeb, DateFin);
                            
                            //Ajout des informations lues dans l'ObservableCollection pour un affichage dans la liste déroulante
                            foreach (OperationBancaire ope in myOps)
                            {
                                // The reader is given the same dates, but the range and the
                                // account name are checked again here. Only operations of the
                                // selected account that fall within [DateDeb, DateFin] are kept.
                                if (ope.DateOperation >= DateDeb && ope.DateOperation <= DateFin)
                                {
                                    if (ope.NomCompteBancaire == SelectedAccountKey)
                                    {
                                        //Ajout au début si pas de compte déjà créé
                                        int j = 0;
                                        while (j < ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(j).DateOperation < ope.DateOperation)
                                        {
                                            j++;
                                        }
                                        // Debits are made negative on the operation object itself
                                        // before it is stored. The total, the displayed rows and
                                        // the PDF tables all show signed amounts: a debit of 12.5
                                        // appears as -12.5.
                                        if (!ope.IsCredite)
                                        {
                                            ope.Montant = -ope.Montant;
                                        }
                                        if (j == ListeComptesAffiches.Count)
                                        {
                                            ListeComptesAffiches.Add(new OperationBancaireAffichee(ope));
                                        }
                                        else
                                        {
                                            ListeComptesAffiches.Insert(j, new OperationBancaireAffichee(ope));
                                        }
                                        myOpes.Add(ope);
                                    }
                                }
                            }
                            foreach (OperationBancaireAuto ope in myOpsAuto)
                            {
                                if (ope.DateOperation >= DateDeb && ope.DateOperation <= DateFin)
                                {
                                    if (ope.NomCompteBancaire == SelectedAccountKey)
                                    {
                                        //Ajout au début si pas de compte déjà créé
                                        int j = 0;
                                        while (j < ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(j).DateOperation < ope.DateOperation)
                                        {
                                            j++;
                                        }
                                        if (!ope.IsCredite)
                                        {
                                            ope.Montant = -ope.Montant;
                                        }
                                        if (j == ListeComptesAffiches.Count)
                                        {
                                            ListeComptesAffiches.Add(new OperationBancaireAffichee(ope));
                                        }
                                        else
                                        {
                                            ListeComptesAffiches.Insert(j, new OperationBancaireAffichee(ope));
                                        }
                                        myOpesAuto.Insert(myOpesAuto.Count(o => o.DateOperation < ope.DateOperation), ope);
                                    }
                                }
                            }
                        }
                        if (IsVacances)
                        {
                            List<OpeBancaireAutoVacances> myOpsAutoVacs = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(DateDeb, DateFin, myuser);
                            List<OpeBancaireVacances> myOpsVacs = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(DateDeb, DateFin, myuser);
                            //Si on cherche un utilisateur autre que nous-même
                            if (UserSelectedKey != UserList.Keys.ElementAt(0))
                            {
                                List<OpeBancaireAutoVacances> myOpsAutoVacsUser = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(DateDeb, DateFin, UserSelectedKey);
                                List<OpeBancaireVacances> myOpsVacsUser = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(DateDeb, DateFin, UserSelectedKey);
                                myOpsAutoVacs.AddRange(myOpsAutoVacsUser);
                                myOpsVacs.AddRange(myOpsVacsUser);
                            }
                            foreach (OpeBancaireVacances ope in myOpsVacs)
                            {
                                if (ope.DateOperation >= DateDeb && ope.DateOperation <= DateFin)
                                {
                                    if (ope.NomCompteBancaire == SelectedAccountKey)
                                    {
                                        int j = 0;
                                        while (j < ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(j).DateOperation < ope.DateOperation)
                                        {
                                            j++;
                                        }
                                        if (!ope.IsCredite)
                                        {
                                            ope.Montant = -ope.Montant;
                                        }
                                        if (j == ListeComptesAffiches.Count)
                                        {
                                            ListeComptesAffiches.Add(new OperationBancaireAffichee(ope));
                                        }
                                        else
                                        {
                                            ListeComptesAffiches.Insert(j, new OperationBancaireAffichee(ope));
                                        }
                                        myOpesVacs.Add(ope);
                                    }
                                }
                            }
                            foreach (OpeBancaireAutoVacances ope in myOpsAutoVacs)
                            {
                                if (ope.DateOperation >= DateDeb && ope.DateOperation <= DateFin)
                                {
                                    if (ope.NomCompteBancaire == SelectedAccountKey)
                                    {
                                        int j = 0;
                                        while (j < ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(j).DateOperation < ope.DateOperation)
                                        {
                                            j++;
                                        }
                                        if (!ope.IsCredite)
                                        {
                                            ope.Montant = -ope.Montant;
                                        }
                                        if (j == ListeComptesAffiches.Count)
                                        {
                                            ListeComptesAffiches.Add(new OperationBancaireAffichee(ope));
                                        }
                                        else
                                        {
                                            ListeComptesAffiches.Insert(j, new OperationBancaireAffichee(ope));
                                        }
                                        myOpesAutoVac.Insert(myOpesAutoVac.Count(o => o.DateOperation < ope.DateOperation), ope);
                                    }
                                }
                            }
                        }
                        // If nothing matched, the total is reset to zero and an error is shown.
                        // Otherwise the total is the sum of the signed amounts, rounded to 2
                        // decimals. For example, +100 and -12.345 give 87.66 (87.655 rounded).
                        if (ListeComptesAffiches.Count == 0)
                        {
                            MontantGlobal = lang.Total + ": 0 €";
                            ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoTransactionFound);
                        }
                        else
                        {
                            //Calcul et affichage du total des montants après la recherche
                            double total = 0;
                            foreach (OperationBancaireAffichee ope in ListeComptesAffiches)
                            {
                                total += ope.Montant;
                            }
                            MontantGlobal = lang.Total + ": " + Math.Round(total,2) + " €";
                        }
                    }
                    else
                    {
                        ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoAccountSelected);
                    }
                }
            }
        }

        /// <summary>
        /// Méthode effectuée à chaque clic sur le bouton de création d'un pdf associé à l'historique des opérations bancaires 
        /// sélectionné par l'utilisateur.
        /// </summary>
        public override void CreatePDF()
        {
            // Builds the report as HTML, in this order: title, search parameters, one table per
            // kind of operation, then the creation date. The file service receives the HTML and
            // writes it as a PDF.
            string txtPDF = HtmlBuilder.StartPageHtml("");

            //Ecriture du titre
            string txtTitre = HtmlBuilder.AddBaliseFont(lang.PdfHistoryAccountTitle, 4, string.Empty, string.Empty);
            txtTitre = HtmlBuilder.AddBaliseUnderlined(txtTitre);
            txtTitre = HtmlBuilder.AddBaliseBold(txtTitre);
            txtTitre = HtmlBuilder.AddBaliseCenter(txtTitre);

            //Ecriture des paramètres de recherche
            string txtParams = HtmlBuilder.AddBaliseUnderlined(lang.Params);
            txtParams = HtmlBuilder.AddBaliseBold(txtParams);
            // Dates are written as day/month/year without zero padding. For example, day 5 of
            // month 3 gives "5/3/" followed by the year.
            string dateDebut = lang.From + " " + DateDeb.Day + "/" + DateDeb.Month + "/" + DateDeb.Year;
            string dateFin = lang.To + " " + DateFin.Day + "/" + DateFin.Month + "/" + DateFin.Year;
            
            txtParams = HtmlBuilder.StartTable(txtParams);
            txtParams = HtmlBuilder.StartNewLineTable(txtParams);
            txtParams = HtmlBuilder.StartNewCellTable(txtParams);
            txtParams += dateDebut;
            txtParams = HtmlBuilder.EndNewCellTable(txtParams);
            txtParams = HtmlBuilder.StartNewCellTable(txtParams);
            txtParams += dateFin;
            txtParams = HtmlBuilder.EndNewCellTable(txtParams);
            txtParams = HtmlBuilder.EndNewLineTable(txtParams);

            //Périodes considérées
            txtParams = HtmlBuilder.StartNewLineTable(txtParams);
            txtParams = HtmlBuilder.StartNewCellTable(txtParams);
            txtParams += lang.SelectedPeriods;
            txtParams = HtmlBuilder.EndNewCellTable(txtParams);
            txtParams = HtmlBuilder.StartNewCellTable(txtParams);
            //Permet de savoir si l'utilisateur a cherché des informations en vacances ou pas
            string period = string.Empty;
            // Lists the periods that were searched. If both were searched, they are joined with "
            // - ".
            if (IsOtherPeriods)
            {
                period = lang.OtherPeriods;
            }
            if (IsVacances)
            {
                if (period != string.Empty)
                {
                    period += " - ";
                }
                period += lang.Holidays;
            }
            txtParams += period;            
            txtParams = HtmlBuilder.EndNewCellTable(txtParams);
            txtParams = HtmlBuilder.EndNewLineTable(txtParams);

            //Compte concerné par l'écriture            
            txtParams = HtmlBuilder.StartNewLineTable(txtParams);
            txtParams = HtmlBuilder.StartNewCellTable(txtParams);
            txtParams += lang.AccountingRelatedTo;
            txtParams = HtmlBuilder.EndNewCellTable(txtParams);
            txtParams = HtmlBuilder.StartNewCellTable(txtParams);
            string username = UserSelectedKey;
            // The no-user key is replaced by its translated label so the report does not show the
            // internal key.
            if (UserSelectedKey == UserManager.NO_USER)
            {
                username = lang.NoUser;
            }
            txtParams += username; //Choix dans la fenêtre de droite
            txtParams = HtmlBuilder.EndNewCellTable(txtParams);
            txtParams = HtmlBuilder.EndNewLineTable(txtParams);


            txtParams = HtmlBuilder.StartNewLineTable(txtParams);
            txtParams = HtmlBuilder.StartNewCellTable(txtParams);
            txtParams += lang.Account;
            txtParams = HtmlBuilder.EndNewCellTable(txtParams);
            txtParams = HtmlBuilder.StartNewCellTable(txtParams);
            txtParams += SelectedAccountKey;
            txtParams = HtmlBuilder.EndNewCellTable(txtParams);
            txtParams = HtmlBuilder.EndNewLineTable(txtParams);
            txtParams = HtmlBuilder.EndTable(txtParams);

            //Ecriture des opérations bancaires en fonctions des paramètres        
            string txtOpes = string.Empty;
            // Each section is written only when its list from the last search has entries. Amounts
            // keep the sign applied during the search.
            if (myOpes.Count > 0)
            {
                txtOpes = HtmlBuilder.AddBaliseUnderlined("- " + lang.FinancialTransactions);
                txtOpes = HtmlBuilder.AddBaliseParagraph(txtOpes);
                txtOpes = HtmlBuilder.AddBaliseNewLine(txtOpes);
                txtOpes = HtmlBuilder.StartTable(txtOpes);

                txtOpes = HtmlBuilder.StartNewLineTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.Date);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.Category);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.PdfAmount);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.LabPlace);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.EndNewLineTable(txtOpes);
                foreach (OperationBancaire op in myOpes)
                {
                    txtOpes = HtmlBuilder.StartNewLineTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.DateOperation.Day + "/" + op.DateOperation.Month + "/" + op.DateOperation.Year;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Categorie;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Montant + "€";
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Lieu;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.EndNewLineTable(txtOpes);
                }
                txtOpes = HtmlBuilder.EndTable(txtOpes);
                txtOpes = HtmlBuilder.AddBaliseNewLine(txtOpes);
            }
            if (myOpesVacs.Count > 0)
            {
                txtOpes +=
                    HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires effectuées lors des vacances"));
                txtOpes = HtmlBuilder.AddBaliseNewLine(txtOpes);
                txtOpes = HtmlBuilder.StartTable(txtOpes);
                //En tête de colonnes
                txtOpes = HtmlBuilder.StartNewLineTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.Date);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.Category);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.PdfAmount);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.LabPlace);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.User);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.EndNewLineTable(txtOpes);

                foreach (OpeBancaireVacances op in myOpesVacs)
                {
                    txtOpes = HtmlBuilder.StartNewLineTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.DateOperation.Day + "/" + op.DateOperation.Month + "/" + op.DateOperation.Year;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Categorie;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Montant + "€";
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Lieu;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.NameUser;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.EndNewLineTable(txtOpes);
                }
                txtOpes = HtmlBuilder.EndTable(txtOpes);
                txtOpes = HtmlBuilder.AddBaliseNewLine(txtOpes);
            }
            if (myOpesAuto.Count > 0)
            {
                // The section title uses the car model of the first vehicle operation only.
                txtOpes += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- " + lang.FinancialTransactionReltatedToVehicle + " " + myOpesAuto.ElementAt(0).ModeleVoiture));                
                txtOpes = HtmlBuilder.AddBaliseNewLine(txtOpes);
                txtOpes = HtmlBuilder.StartTable(txtOpes);
                //En tête de colonnes
                txtOpes = HtmlBuilder.StartNewLineTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.Date);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.Category);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.PdfAmount);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.LabPlace);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.BoughtLiters);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.LabKmOdometer);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.EndNewLineTable(txtOpes);

                foreach (OperationBancaireAuto op in myOpesAuto)
                {
                    txtOpes = HtmlBuilder.StartNewLineTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.DateOperation.Day + "/" + op.DateOperation.Month + "/" + op.DateOperation.Year;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Categorie;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Montant + "€";
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Lieu;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.LitresAchetes;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.KmCompteur;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.EndNewLineTable(txtOpes);
                }
                txtOpes = HtmlBuilder.EndTable(txtOpes);
                txtOpes = HtmlBuilder.AddBaliseNewLine(txtOpes);
            }
            if (myOpesAutoVac.Count > 0)
            {
                txtOpes += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires, lors des vacances, liées au véhicule: " + myOpesAutoVac.ElementAt(0).ModeleVoiture));
                txtOpes = HtmlBuilder.AddBaliseParagraph(txtOpes);
                txtOpes = HtmlBuilder.AddBaliseNewLine(txtOpes);
                txtOpes = HtmlBuilder.StartTable(txtOpes);
                //En tête de colonnes
                txtOpes = HtmlBuilder.StartNewLineTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.Date);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.Category);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.PdfAmount);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.LabPlace);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.User);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.BoughtLiters);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                txtOpes += HtmlBuilder.AddBaliseUnderlined(lang.LabKmOdometer);
                txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                txtOpes = HtmlBuilder.EndNewLineTable(txtOpes);

                foreach (OpeBancaireAutoVacances op in myOpesAutoVac)
                {
                    txtOpes = HtmlBuilder.StartNewLineTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.DateOperation.Day + "/" + op.DateOperation.Month + "/" + op.DateOperation.Year;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Categorie;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Montant + "€";
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.Lieu;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.NameUser;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.LitresAchetes;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.KmCompteur;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.StartNewCellTable(txtOpes);
                    txtOpes += op.ModeleVoiture;
                    txtOpes = HtmlBuilder.EndNewCellTable(txtOpes);
                    txtOpes = HtmlBuilder.EndNewLineTable(txtOpes);
                }
                txtOpes = HtmlBuilder.EndTable(txtOpes);
                txtOpes = HtmlBuilder.AddBaliseNewLine(txtOpes);
            }
            //Ecriture de la date de création du document
            string txtVersion = HtmlBuilder.AddBaliseParagraph(lang.PdfCreatedOn + " " + DateTime.Now);

            string txtPDFFormate = txtTitre;
            txtPDFFormate = HtmlBuilder.AddBaliseNewLine(txtPDFFormate);
            txtPDFFormate += txtParams;
            txtPDFFormate = HtmlBuilder.AddBaliseNewLine(txtPDFFormate);
            txtPDFFormate += txtOpes;
            txtPDFFormate = HtmlBuilder.AddBaliseNewLine(txtPDFFormate);
            txtPDFFormate += txtVersion;
            txtPDF += txtPDFFormate;
            txtPDF = HtmlBuilder.EndPageHtml(txtPDF);

            //Ecriture du fichier dans le repertoire de Sortie correspondant au profile de l'utilisateur
            //courant
            string fileName = string.Empty;
            // The suggested file name includes the current date and time. An empty or cancelled
            // answer writes nothing and shows an error.
            fileName = ViewModelLocator.ServiceMessageBox.AskInfosToUser(lang.AskFileName + " ", lang.CreatingPdfFile, "HistoriqueCompte_" + DateTime.Now);
            if (!string.IsNullOrEmpty(fileName))
            {
                // The file goes to the output folder of the currently connected user.
                ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(fileName, txtPDF, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
                ViewModelLocator.ServiceMessageBox.ShowInformation(lang.PdfFileAvailableThere + "\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoFileName);
            }
        }

        /// <summary>
        /// Méthode qui permet de savoir si le bouton de recherche d'informations supplémentaires est accessible à l'utilisateur
        /// </summary>
        /// <returns>Booléen qui est vrai si le bouton est accessible, false sinon</returns>
        private bool CanExecuteDetailsOperation()
        {
            // Decides whether the details button is enabled. It is true only when a row is
            // selected and its category, once any holiday prefix is stripped, is the fuel category
            // or belongs to one of the two vehicle category lists in DicoCategories.
            if (SelectedOpeIndex >= 0)
            {
                string category = ListeComptesAffiches.ElementAt(SelectedOpeIndex).Categorie;
                // Holiday categories carry the lang.Holidays prefix before the plain category name.
                // It is dropped so the remainder can be compared with the vehicle category names.
                if (category.Contains(lang.Holidays))
                {
                    category = category.Remove(0, (lang.Holidays + " - ").Length);
                }
                DicoCategories autoCats = new DicoCategories();
                if (DicoCategories.CARBURANT_AUTO == category || autoCats.AutresCategoriesAuto.Contains(category) ||
                    autoCats.EntretienCategoriesAuto.Contains(category))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Méthode qui permet de savoir si le bouton d'ouverture du pdf associé à une transaction est actif
        /// </summary>
        /// <returns>Vrai si le bouton est actif, faux sinon</returns>
        private bool CanSeePDF()
        {
            // The PDF button is enabled whenever the selected row has a non-null invoice path.
            // Whether the file exists is only discovered when it is opened.
            if (SelectedOpeIndex >= 0)
            {
                string path = ListeComptesAffiches.ElementAt(SelectedOpeIndex).PdfLinked;
                if (path != null)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Méthode qui permet de savoir si une catégorie est automobile
        /// </summary>
        /// <param name="category">La catégorie à contrôler</param>
        /// <returns>Vrai si la catégorie est une catégorie automobile, faux sinon</returns>
        private bool IsSelectedCarCategory(string category)
        {
            // Classifies a displayed row as a vehicle row. GetMoreInfos uses it to count the
            // non-vehicle rows that come before the selection. The holiday prefix is dropped first,
            // as in CanExecuteDetailsOperation, so a holiday vehicle row counts as a vehicle row.
            // The fuel test uses Contains rather than equality; the two lists are matched on the
            // exact text.
            string cat = category.Replace(lang.Holidays + " - ", "");
            DicoCategories autoCats = new DicoCategories();
            if (cat.Contains(DicoCategories.CARBURANT_AUTO) || autoCats.AutresCategoriesAuto.Contains(cat) || autoCats.EntretienCategoriesAuto.Contains(cat))
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
