/*
 * Backs a screen that lists one bank account's operations over a date range and totals them.
 * StartSearch reads classic, car, holiday and holiday car operations through
 * ViewModelLocator.ServiceFileXMLHandler and keeps those of the selected account that fall within
 * the dates. It inserts each of them into the date-sorted ListeComptesAffiches bound to the grid
 * and also keeps each kind in its own private list. GetMoreInfos and CreatePDF read those four
 * lists, and OpenPDF reads the grid rows, so details and the report follow the last search or the
 * empty state set by InitGen. Messenger messages refresh the accounts and users and reset the
 * screen on logout.
 */
using TallaVo.Model.Datas;
using TallaVo.Model.Workers;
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
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace TallaVo.ViewModel.Affichage
{
    /// <summary>
    /// Inherits from AbsTallaVoViewModel and overrides its CanCreatePDF and CreatePDF members to
    /// give this screen a PDF report.
    /// </summary>
    public class DetailsCompteViewModel : AbsTallaVoViewModel 
    {
        /// <summary>
        /// Index of the selected row in ListeComptesAffiches, where -1 means no row is selected.
        /// Both can-execute checks return false below zero, and GetMoreInfos sets it back to -1
        /// after showing details.
        /// </summary>
        private int selectedOpeIndex;
        /// <summary>
        /// The selected line.
        /// </summary>
        public int SelectedOpeIndex
        {
            get { return selectedOpeIndex; }
            set
            {
                selectedOpeIndex = value;
                this.RaisePropertyChanged(() => this.SelectedOpeIndex);
            }
        }


        /// <summary>
        /// When true, StartSearch also reads holiday and holiday car operations, for the current
        /// user and, if one is picked, for a linked user. It is false at construction.
        /// </summary>
        private bool isVacances;
        /// <summary>
        /// Characterize if the compta must be liked to vacances or not.
        /// </summary>
        public bool IsVacances
        {
            get { return isVacances; }
            set
            {
                isVacances = value;
                this.RaisePropertyChanged(() => this.IsVacances);
            }
        }


        /// <summary>
        /// When true, StartSearch reads the classic and car operations. It starts true; if both
        /// flags are false, nothing is read and the search reports that no operation was found.
        /// </summary>
        private bool isOtherPeriods;
        /// <summary>
        /// Characterize if the compta must be liked not in vacances or not.
        /// </summary>
        public bool IsOtherPeriods
        {
            get { return isOtherPeriods; }
            set
            {
                isOtherPeriods = value;
                this.RaisePropertyChanged(() => this.IsOtherPeriods);
            }
        }

        /// <summary>
        /// Rows shown in the grid, kept in ascending date order by StartSearch's insertion loops.
        /// Rows of all four kinds are mixed here, and SelectedOpeIndex, the total and OpenPDF all
        /// index or sum this collection.
        /// </summary>
        private ObservableCollection<OperationBancaireAffichee> listeComptesAffiches;
        /// <summary>
        /// The list of the comptabilities, we want to display, to the Datagrid.
        /// </summary>
        public ObservableCollection<OperationBancaireAffichee> ListeComptesAffiches
        {
            get { return listeComptesAffiches; }
            set
            {
                listeComptesAffiches = value;
                this.RaisePropertyChanged(() => this.ListeComptesAffiches);
            }
        }

        /// <summary>
        /// Users keyed by Name. The constructor adds UserManager.NoUser first under
        /// UserManager.NO_USER and then each saved user; because Dictionary.Add throws on an
        /// existing key, names must be unique.
        /// </summary>
        private Dictionary<string, User> userList;
        /// <summary>
        /// The list of account.
        /// </summary>
        public Dictionary<string, User> UserList
        {
            get { return userList; }
            set
            {
                userList = value;
                this.RaisePropertyChanged(() => this.UserList);
            }
        }

        /// <summary>
        /// Holiday car operations of the last search, ordered by date so that their order matches
        /// their order among the grid rows; GetMoreInfos relies on that.
        /// </summary>
        private ObservableCollection<OpeBancaireAutoVacances> myOpesAutoVac;

        /// <summary>
        /// Car operations of the last search, in the same date order as their grid rows;
        /// GetMoreInfos and the vehicle sections of the report read it.
        /// </summary>
        private ObservableCollection<OperationBancaireAuto> myOpesAuto;

        /// <summary>
        /// Classic operations of the last search, appended in the order the reader returned them,
        /// which is also the row order of the report's first table.
        /// </summary>
        private ObservableCollection<OperationBancaire> myOpes;

        /// <summary>
        /// Holiday operations of the last search, for the current user and any linked user,
        /// appended in read order for the report's holiday table.
        /// </summary>
        private ObservableCollection<OpeBancaireVacances> myOpesVacs;


        private string uriCpteBancaire;
        /// <summary>
        /// The uri of the image of bank account.
        /// </summary>
        public string UriCpteBancaire
        {
            get { return uriCpteBancaire; }
            set { uriCpteBancaire = value; }
        }


        /// <summary>
        /// Display text of the sum of the grid amounts, such as "Total: 70 €". InitGen and a search
        /// that finds nothing reset it to "Total: 0 €".
        /// </summary>
        private string montantGlobal;
        /// <summary>
        /// The total amount of the searched comptabilities.
        /// </summary>
        public string MontantGlobal
        {
            get { return montantGlobal; }
            set
            {
                montantGlobal = value;
                this.RaisePropertyChanged(() => this.MontantGlobal);
            }
        }

        private string userSelectedKey;
        /// <summary>
        /// The selected user key.
        /// </summary>
        public string UserSelectedKey
        {
            get { return userSelectedKey; }
            set
            {
                userSelectedKey = value;
                // An empty key skips the lookup and leaves userSelected as it was. Any other key
                // looks the user up, and a key not in UserList sets userSelected to null, as
                // TryGetValue does on a miss.
                if (userSelectedKey != string.Empty)
                {
                    this.UserList.TryGetValue(UserSelectedKey, out userSelected);
                }

                this.RaisePropertyChanged(() => this.UserSelectedKey);
            }
        }

        private User userSelected;


        private string msgNumCompte;
        /// <summary>
        /// The number of the selected compta.
        /// </summary>
        public string MsgNumCompte
        {
            get { return msgNumCompte; }
            set
            {
                msgNumCompte = value;
                this.RaisePropertyChanged(() => this.MsgNumCompte);
            }
        }

        private string selectedAccountKey;
        /// <summary>
        /// The selected account key.
        /// </summary>
        public string SelectedAccountKey
        {
            get { return selectedAccountKey; }
            set
            {
                selectedAccountKey = value;
                // AccountsManager.CHOOSE_ACCOUNT and null both mean no account is chosen, so the
                // number shown is cleared. Any other key loads the account into selectedAccount
                // and shows its NumeroCompte.
                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    this.ListeComptes.TryGetValue(value, out selectedAccount);
                    MsgNumCompte = this.selectedAccount.NumeroCompte;
                }
                else
                {
                    MsgNumCompte = string.Empty;
                }
                this.RaisePropertyChanged(() => this.SelectedAccountKey);
            }
        }

        /// <summary>
        /// Accounts keyed by Name, filled by MaJComptes without placement accounts. It stays null
        /// until the first MAJ_COMPTES message, so before that only the CHOOSE_ACCOUNT branch of
        /// SelectedAccountKey can be taken.
        /// </summary>
        private Dictionary<string, CompteBancaire> listeComptes;
        /// <summary>
        /// The dictionary of acounts.
        /// </summary>
        public Dictionary<string, CompteBancaire> ListeComptes
        {
            get { return listeComptes; }
            set
            {
                listeComptes = value;
                this.RaisePropertyChanged(() => this.ListeComptes);
            }
        }


        /// <summary>
        /// Inclusive end of the search. StartSearch moves a value whose seconds are zero forward by
        /// 23:59:59 before filtering.
        /// </summary>
        private DateTime dateFin;
        /// <summary>
        /// The end date of the search.
        /// </summary>
        public DateTime DateFin
        {
            get { return dateFin; }
            set
            {
                dateFin = value;
                this.RaisePropertyChanged(() => this.DateFin);
            }
        }

        /// <summary>
        /// Inclusive start of the search; StartSearch refuses a start later than DateFin.
        /// </summary>
        private DateTime dateDeb;

        public DateTime DateDeb
        {
            get { return dateDeb; }
            set
            {
                dateDeb = value;
                this.RaisePropertyChanged(() => this.DateDeb);
            }
        }

        /// <summary>
        /// Account loaded by the SelectedAccountKey setter; InitGen sets it to an empty placeholder
        /// account.
        /// </summary>
        private CompteBancaire selectedAccount;

        private ICommand search;
        /// <summary>
        /// Gets the search.
        /// </summary>
        public ICommand Search
        {
            get
            {
                return search;
            }
            set
            {
                search = value;
            }
        }

        private ICommand moreInfos;
        /// <summary>
        /// Gets the moreinfos.
        /// </summary>
        public ICommand MoreInfos
        {
            get
            {
                return moreInfos;
            }
            set
            {
                moreInfos = value;
            }
        }

        private ICommand seePDF;
        /// <summary>
        /// Gets the seePdf.
        /// </summary>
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

        /// <summary>
        /// Always true, so the report action is never disabled for this screen, whatever the search
        /// state.
        /// </summary>
        public override bool CanCreatePDF
        {
            get { return true; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DetailsCompteViewModel" /> class.
        /// </summary>
        public DetailsCompteViewModel()
        {
            // UserList has to exist with its NO_USER entry before UserSelectedKey is set, since
            // the setter looks the key up in it.
            UserList = new Dictionary<string, User>();
            UserList.Add(UserManager.NO_USER, UserManager.NoUser);
            // Saved users come from the XML service, and each one is added under its Name after
            // the NO_USER entry.
            Dictionary<string, User> usersEnregistres = ViewModelLocator.ServiceFileXMLHandler.ReadUsers();
            foreach (User user in usersEnregistres.Values)
            {
                UserList.Add(user.Name, user);
            }
            // Selects the Name of the first value, the entry added under NO_USER, so no linked
            // user is chosen at start.
            UserSelectedKey = UserList.Values.ElementAt(0).Name;
            // InitGen sets up the empty lists, texts and dates that the commands and the report
            // read.
            InitGen();

            // Handlers are registered before the first account selection; from here on,
            // MAJ_COMPTES, LOGOUT, MAJ_USERS and OTHER_USER messages reach this instance.
            RegisterMessages();
            // CHOOSE_ACCOUNT takes the setter branch that does not touch ListeComptes, which is
            // still null here, and it clears the account number.
            SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            // Search has no can-execute check; StartSearch itself reports a missing account,
            // inconsistent dates or a self-link.
            Search = new RelayCommand(StartSearch);
            // MoreInfos and SeePDF get can-execute checks that look at the selected row, so their
            // buttons can be disabled when no suitable row is selected.
            MoreInfos = new RelayCommand(GetMoreInfos, CanExecuteDetailsOperation);
            SeePDF = new RelayCommand(OpenPDF, CanSeePDF);
            // Starts with no row selected and only non-holiday periods searched.
            SelectedOpeIndex = -1;
            IsVacances = false;
            IsOtherPeriods = true;
        }

        //=========================MESSAGES=========================

        private void RegisterMessages()
        {
            // Each registration is keyed by a MessengerManager token, so only messages sent with
            // that token and that payload type reach the handler.
            Messenger.Default.Register<Dictionary<string, CompteBancaire>>(this, MessengerManager.MAJ_COMPTES, (newComptes) => MaJComptes(newComptes));
            // The int payload of LOGOUT is not read; the message only triggers the reset in
            // Logout.
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT, (logout) => Logout(logout));
            Messenger.Default.Register<User>(this, MessengerManager.MAJ_USERS, (newUser) => MaJUsers(newUser));
            Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, (newUser) => ChangeUser(newUser));
        }

        /// <summary>
        /// Adds a newly created user so it can be picked as the linked user; a null payload is
        /// ignored.
        /// </summary>
        private void MaJUsers(User newUser)
        {
            if (newUser != null)
            {
                // Add throws if a user with the same Name is already in the list.
                UserList.Add(newUser.Name, newUser);
            }
        }

        /// <summary>
        /// Replaces the entry of an edited user. The match is on NameFolder rather than Name, so
        /// the entry is found even when the user's name changed.
        /// </summary>
        private void ChangeUser(User newUser)
        {
            if (newUser != null)
            {
                int iterator = 0;
                // Linear scan over UserList. The iterator stops at the index of the first entry
                // with the same NameFolder, or at Count when none matches.
                while (iterator < UserList.Count && UserList.ElementAt(iterator).Value.NameFolder != newUser.NameFolder)
                {
                    iterator++;
                }

                if (iterator != UserList.Count)
                {
                    // The old entry is removed by its Name key before the new one is added under
                    // the possibly new Name. The selection then goes back to the first key, so it
                    // does not keep pointing at a removed key.
                    UserList.Remove(UserList.ElementAt(iterator).Value.Name);
                    UserList.Add(newUser.Name, newUser);
                    UserSelectedKey = UserList.Keys.ElementAt(0);
                }
                else
                {
                    // No entry shares the NameFolder, so the list is left unchanged and an error
                    // is shown.
                    ViewModelLocator.ServiceMessageBox.ShowError("Utilisateur introuvable lors de la modification de ses paramètres.");
                }
            }
        }


        /// <summary>
        /// Clears the search results, texts and dates and unselects the account; ListeComptes and
        /// UserList are kept.
        /// </summary>
        private void Logout(int logout)
        {
            InitGen();
            this.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
        }

        /// <summary>
        /// Notifies the current viewModel of updated accounts's map.
        /// </summary>
        /// <param name="newComptes">The new new comptes.</param>
        private void MaJComptes(Dictionary<string, CompteBancaire> newComptes)
        {
            // The dictionary is rebuilt from scratch on each update. Placement accounts are left
            // out, and two accounts with the same Name would make Add throw.
            this.ListeComptes = new Dictionary<string, CompteBancaire>();
            foreach (CompteBancaire newCompte in newComptes.Values)
            {
                if (!newCompte.IsPlacement)
                {
                    this.ListeComptes.Add(newCompte.Name, newCompte);
                }
            }
            // The previous selection may no longer exist, so it is reset to CHOOSE_ACCOUNT.
            this.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
        }

        /// <summary>
        /// Initializes the general for the use of this viewModel.
        /// </summary>
        private void InitGen()
        {
            // A placeholder account, so selectedAccount is not null before any account is picked.
            this.selectedAccount = new CompteBancaire(string.Empty, 0);
            // A new grid collection replaces the old one, and the setter raises change
            // notification so the grid binds to the new one.
            this.ListeComptesAffiches = new ObservableCollection<OperationBancaireAffichee>();
            // Listes vides : un rapport avant toute recherche ou après la déconnexion ne contient rien
            this.myOpes = new ObservableCollection<OperationBancaire>();
            this.myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
            this.myOpesVacs = new ObservableCollection<OpeBancaireVacances>();
            this.myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();
            // Texts and the image path return to their start values. Both dates are set to the
            // current moment, so when its seconds are not zero StartSearch leaves DateFin's time
            // as it is.
            this.MsgNumCompte = string.Empty;
            this.MontantGlobal = "Total: 0 €";
            this.UriCpteBancaire = ImagesManager.IMG_COMPTE;
            this.DateDeb = DateTime.Now;
            this.DateFin = DateTime.Now;
        }


        /// <summary>
        /// Shows the details of the chosen car operation.
        /// </summary>
        private void GetMoreInfos()
        {
            // Shows the full text of the car or holiday car operation behind the selected grid
            // row. The grid holds only display rows, so the method finds the matching operation by
            // replaying a date-ordered merge of myOpesAuto and myOpesAutoVac.
            if (SelectedOpeIndex != -1)
            {
                // For a row whose category is not a car category this test is false, so nothing is
                // shown and the selection is kept.
                if (CanExecuteDetailsOperation())
                {
                    int j = 0;
                    int indexOp = -1;
                    int indexOpVac = -1;
                    bool isVac = false;
                    // The value returned for the selected index and the grid rows is subtracted
                    // from SelectedOpeIndex. The remainder k is the zero-based position reached
                    // below by walking the two car lists together.
                    int numOpeBancaire = OpeBancaireManager.CountOpesBancairesClassiques(SelectedOpeIndex, ListeComptesAffiches);
                    // indexOp and indexOpVac start at -1, meaning nothing has been taken yet. Each
                    // step takes the next operation from one list, the loop runs for k + 1 steps,
                    // and isVac records which list the last step took from.
                    while (j <= SelectedOpeIndex - numOpeBancaire && indexOp < myOpesAuto.Count && indexOpVac < myOpesAutoVac.Count)
                    {
                        // While both lists have a next item the earlier date wins. On equal dates
                        // the holiday list wins because the comparison is strict, which matches
                        // the order the grid gives equal-date car rows.
                        if (indexOp + 1 < myOpesAuto.Count && indexOpVac + 1 < myOpesAutoVac.Count)
                        {
                            if (myOpesAuto.ElementAt(indexOp + 1).DateOperation < myOpesAutoVac.ElementAt(indexOpVac + 1).DateOperation)
                            {
                                indexOp++;
                                isVac = false;
                            }
                            else
                            {
                                indexOpVac++;
                                isVac = true;
                            }
                        }
                        else
                        {
                            // Once one list is used up, the other is read alone. If both are used
                            // up no index moves, but j still counts the step.
                            if (indexOp < myOpesAuto.Count - 1 && myOpesAuto.Count > 0)
                            {
                                indexOp++;
                                isVac = false;
                            }
                            else
                            {
                                if (indexOpVac < myOpesAutoVac.Count - 1 && myOpesAutoVac.Count > 0)
                                {
                                    indexOpVac++;
                                    isVac = true;
                                }
                            }
                        }
                        j++;
                    }

                    // Example: car operations on days 3 and 10, a holiday car operation on day 5,
                    // and k = 1. Step one takes day 3 from myOpesAuto, step two compares 10 with 5
                    // and takes day 5 from myOpesAutoVac, j ends at 2 = k + 1, and the holiday car
                    // operation is shown.
                    if (j == SelectedOpeIndex + 1 - numOpeBancaire)
                    {
                        if (isVac)
                        {
                            OpeBancaireAutoVacances currentOpAuto = myOpesAutoVac.ElementAt(indexOpVac);
                            ViewModelLocator.ServiceMessageBox.ShowInformation(currentOpAuto.ToString());
                        }
                        else
                        {
                            OperationBancaireAuto currentOpAuto = myOpesAuto.ElementAt(indexOp);
                            ViewModelLocator.ServiceMessageBox.ShowInformation(currentOpAuto.ToString());
                        }
                    }
                    // Clearing the selection after showing details makes both can-execute checks
                    // false until another row is picked.
                    SelectedOpeIndex = -1;
                }
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Sélectionnez une opération à détailler!");
            }
        }

        /// <summary>
        /// Opens the pdf.
        /// </summary>
        private void OpenPDF()
        {
            // Opens the PDF linked to the selected grid row through
            // ViewModelLocator.ServiceLoadHandler.
            if (SelectedOpeIndex != -1)
            {
                // A row without a linked PDF does nothing, and the selection is kept.
                if (CanSeePDF())
                {
                    // The path comes from the display row itself rather than from the typed lists,
                    // so a row of any kind with a linked PDF can be opened.
                    string pdfPath = ListeComptesAffiches.ElementAt(SelectedOpeIndex).PdfLinked;
                    try
                    {
                        ViewModelLocator.ServiceLoadHandler.OpenPDF(pdfPath);
                    }
                    catch (Exception erreur)
                    {
                        // A failure to open is caught here and wrapped in a TallaVoException with
                        // code CGN-005, the original message, a message for the user and the
                        // user's path from FilesManager.
                        string pathOutput = FilesManager.GetPathUser();
                        TallaVoException exception = new TallaVoException("CGN-005", erreur.Message, "Une erreur est survenue lors du chargement du PDF.", pathOutput);
                    }
                }
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Sélectionnez une opération à détailler!");
            }
        }

        /// <summary>
        /// Starts the searching of datas according to the actual filters.
        /// </summary>
        private void StartSearch()
        {
            //if the user doesn't change the hours anyway.
            if (DateFin.Second == 0)
            {
                // Adds 23:59:59 to DateFin when its seconds are zero, so a value at 00:00:00
                // becomes 23:59:59 of the same day. Afterwards its seconds are 59, so a later
                // search does not move it again.
                DateFin = DateFin.AddHours(23);
                DateFin = DateFin.AddMinutes(59);
                DateFin = DateFin.AddSeconds(59);
            }
            // A start after the end is refused before anything is read or cleared, so the previous
            // results stay on screen.
            if (DateDeb > DateFin)
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Les dates encodées sont incohérentes.\nLa date de début doit être avant la date de fin.");
            }
            else
            {
                // The current user's Name comes from MainViewModel through SimpleIoc. It selects
                // whose holiday files are read and is compared with the linked user.
                string userObjectName = SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser.Name;
                // When holidays are searched, linking the current user's own holiday operations a
                // second time is refused.
                if (IsVacances && UserSelectedKey.Equals(userObjectName))
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Votre comptabilité ne peut pas être associée à vous-même une 2ème fois!\nElle l'est déjà de base.");
                }
                else
                {
                    // Without a chosen account nothing is cleared and an error is shown.
                    if (!SelectedAccountKey.Equals(AccountsManager.CHOOSE_ACCOUNT))
                    {
                        // The grid is cleared in place while the four typed lists are replaced, so
                        // every result of the previous search is dropped before any reading.
                        ListeComptesAffiches.Clear();
                        myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
                        myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();
                        myOpes = new ObservableCollection<OperationBancaire>();
                        myOpesVacs = new ObservableCollection<OpeBancaireVacances>();
                        // Classic and car operations are read only when other periods are
                        // requested, and both readers get the same date range.
                        if (this.IsOtherPeriods)
                        {
                            List<OperationBancaire> operations = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancaires(DateDeb, DateFin);
                            List<OperationBancaireAuto> operationsAuto = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAuto(DateDeb, DateFin);

                            //we select all the datas that must be displayed from the comptabilities without taking into account the vacations
                            foreach (OperationBancaire currentOp in operations)
                            {
                                // Only operations within the inclusive range and on the selected
                                // account, compared by account Name, are kept.
                                if (currentOp.DateOperation >= DateDeb && currentOp.DateOperation <= DateFin)
                                {
                                    if (currentOp.NomCompteBancaire == SelectedAccountKey)
                                    {
                                        int it = 0;
                                        // This is an insertion sort by date. The new operation
                                        // goes before the first displayed one that is not earlier,
                                        // so among equal dates the last one inserted comes first.
                                        // Classic, car, holiday and holiday car operations are
                                        // inserted in that order, so on equal dates holiday car
                                        // rows come before car rows.
                                        while (it < ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(it).DateOperation < currentOp.DateOperation)
                                        {
                                            it++;
                                        }
                                        // Debits get a negative amount before the row is built, so
                                        // the total adds credits and subtracts debits. The change
                                        // is made on the operation object itself, so myOpes and
                                        // the report carry the signed amount too.
                                        if (!currentOp.IsCredite)
                                        {
                                            currentOp.Montant *= -1;
                                        }

                                        // An index equal to Count means no row is later, so the
                                        // row is appended; otherwise it is inserted before the
                                        // first row that is not earlier.
                                        if (it == ListeComptesAffiches.Count)
                                        {
                                            ListeComptesAffiches.Add(new OperationBancaireAffichee(currentOp));
                                        }
                                        else
                                        {
                                            ListeComptesAffiches.Insert(it, new OperationBancaireAffichee(currentOp));
                                        }
                                        // myOpes keeps read order, not date order.
                                        myOpes.Add(currentOp);
                                    }
                                }
                            }


                            // This uses the same date check, account filter, sorted insertion and
                            // sign rule as for classic operations, but the operation is kept in
                            // myOpesAuto, in the grid's order, for the detail view and the car
                            // section of the report.
                            foreach (OperationBancaireAuto op in operationsAuto)
                            {
                                if (op.DateOperation >= DateDeb && op.DateOperation <= DateFin)
                                {
                                    if (op.NomCompteBancaire == SelectedAccountKey)
                                    {

                                        int it = 0;
                                        while (it < ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(it).DateOperation < op.DateOperation)
                                        {
                                            it++;
                                        }
                                        if (!op.IsCredite)
                                        {
                                            op.Montant *= -1;
                                        }

                                        if (it == ListeComptesAffiches.Count)
                                        {
                                            ListeComptesAffiches.Add(new OperationBancaireAffichee(op));
                                        }
                                        else
                                        {
                                            ListeComptesAffiches.Insert(it, new OperationBancaireAffichee(op));
                                        }
                                        // The number of car operations that are strictly earlier
                                        // is the insertion index, so equal dates go in front, as
                                        // in the grid. For example, with days 3 and 7 held, an
                                        // operation on day 7 goes to index 1, before the existing
                                        // day 7.
                                        myOpesAuto.Insert(myOpesAuto.Count(o => o.DateOperation < op.DateOperation), op);
                                    }
                                }
                            }
                        }


                        // Holiday operations are always read for the current user, and a linked
                        // user's operations are added to the same lists.
                        if (IsVacances)
                        {
                            List<OpeBancaireAutoVacances> operationsAutoVac = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(DateDeb, DateFin, userObjectName);
                            List<OpeBancaireVacances> operationsVac = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(DateDeb, DateFin, userObjectName);
                            // The first key, the NO_USER entry added by the constructor, means no
                            // linked user. Any other selected key also reads that user's holiday
                            // files and appends them.
                            if (UserSelectedKey != UserList.Keys.ElementAt(0))
                            {
                                List<OpeBancaireAutoVacances> operationsAutoVacLinkedUser = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(DateDeb, DateFin, UserSelectedKey);
                                List<OpeBancaireVacances> operationsVacLinkedUser = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(DateDeb, DateFin, UserSelectedKey);
                                operationsAutoVac.AddRange(operationsAutoVacLinkedUser);
                                operationsVac.AddRange(operationsVacLinkedUser);
                            }



                            //we select all the datas that must be displayed from the comptabilities that are in vacations too
                            foreach (OpeBancaireVacances op in operationsVac)
                            {
                                // Same filter, sign rule and sorted insertion as above; holiday
                                // operations are kept in read order in myOpesVacs.
                                if (op.DateOperation >= DateDeb && op.DateOperation <= DateFin)
                                {
                                    if (op.NomCompteBancaire == SelectedAccountKey)
                                    {
                                        int it = 0;
                                        while (it < ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(it).DateOperation < op.DateOperation)
                                        {
                                            it++;
                                        }
                                        if (!op.IsCredite)
                                        {
                                            op.Montant *= -1;
                                        }

                                        if (it == ListeComptesAffiches.Count)
                                        {
                                            ListeComptesAffiches.Add(new OperationBancaireAffichee(op));
                                        }
                                        else
                                        {
                                            ListeComptesAffiches.Insert(it, new OperationBancaireAffichee(op));
                                        }
                                        myOpesVacs.Add(op);
                                    }
                                }
                            }


                            foreach (OpeBancaireAutoVacances op in operationsAutoVac)
                            {
                                if (op.DateOperation >= DateDeb && op.DateOperation <= DateFin)
                                {
                                    if (op.NomCompteBancaire == SelectedAccountKey)
                                    {

                                        int it = 0;
                                        while (it < ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(it).DateOperation < op.DateOperation)
                                        {
                                            it++;
                                        }
                                        if (!op.IsCredite)
                                        {
                                            op.Montant *= -1;
                                        }

                                        if (it == ListeComptesAffiches.Count)
                                        {
                                            ListeComptesAffiches.Add(new OperationBancaireAffichee(op));
                                        }
                                        else
                                        {
                                            ListeComptesAffiches.Insert(it, new OperationBancaireAffichee(op));
                                        }
                                        // Same earlier-date-count insertion as for car operations,
                                        // so myOpesAutoVac stays in date order for GetMoreInfos.
                                        myOpesAutoVac.Insert(myOpesAutoVac.Count(o => o.DateOperation < op.DateOperation), op);
                                    }
                                }
                            }
                        }
                        // Nothing matched, so the total is reset and an error is shown; the
                        // emptied lists make a later report list no operation.
                        if (ListeComptesAffiches.Count == 0)
                        {
                            MontantGlobal = "Total: 0 €";
                            ViewModelLocator.ServiceMessageBox.ShowError("Aucune opération n'a été trouvée.");
                        }
                        else
                        {
                            // The total sums the signed grid amounts, rounds them to two decimals
                            // and formats them in the current culture: a credit of 100 and a debit
                            // of 30 give "Total: 70 €".
                            double totalCompte = 0;
                            foreach (OperationBancaireAffichee op in ListeComptesAffiches)
                            {
                                totalCompte += op.Montant;
                            }
                            MontantGlobal = "Total: " + Math.Round(totalCompte, 2) + " €";
                        }
                    }
                    else
                    {
                        ViewModelLocator.ServiceMessageBox.ShowError("Aucun compte n'a été sélectionné.");
                    }
                }
            }
        }

        /// <summary>
        /// This builds the report as HTML from the lists filled by the last search, then writes it
        /// as a PDF to the current user's output folder under a name the user gives. Before any
        /// search the lists are empty, so the report lists no operation.
        /// </summary>
        public override void CreatePDF()
        {
            // The page is assembled as one HTML string from three parts, the title, the parameter
            // table and the operation tables, which are joined at the end.
            string page = HtmlBuilder.StartPageHtml(string.Empty);
            string titre = HtmlBuilder.AddBaliseFont("Résultat du détails par compte", 4, string.Empty, string.Empty);
            titre = HtmlBuilder.AddBaliseUnderlined(titre);
            titre = HtmlBuilder.AddBaliseBold(titre);
            titre = HtmlBuilder.AddBaliseCenter(titre);
            //Building the param's paragraph
            string param = HtmlBuilder.AddBaliseUnderlined("Paramètres:");
            param = HtmlBuilder.AddBaliseBold(param);

            // Dates are written as day/month/year with no zero padding. They are taken from
            // DateDeb and DateFin as they are when the report is built.
            string dateDebut = "Du " + DateDeb.Day + "/" + DateDeb.Month + "/" + DateDeb.Year;
            string dateFin = "Au " + DateFin.Day + "/" + DateFin.Month + "/" + DateFin.Year;
            
            param = HtmlBuilder.StartTable(param);
            
            param = HtmlBuilder.StartNewLineTable(param);
            param = HtmlBuilder.StartNewCellTable(param);
            param += dateDebut;
            param = HtmlBuilder.EndNewCellTable(param);
            param = HtmlBuilder.StartNewCellTable(param);
            param += dateFin;
            param = HtmlBuilder.EndNewCellTable(param);
            param = HtmlBuilder.EndNewLineTable(param);

            param = HtmlBuilder.StartNewLineTable(param);
            param = HtmlBuilder.StartNewCellTable(param);
            param += "Période(s) sélectionnée(s)";
            param = HtmlBuilder.EndNewCellTable(param);
            param = HtmlBuilder.StartNewCellTable(param);
            // Both flags give "Autres périodes - Vacances", one flag gives its own label, and
            // neither leaves the cell empty.
            string typePeriodesAffichees = string.Empty;
            if (IsOtherPeriods)
            {
                typePeriodesAffichees = "Autres périodes";
            }
            if (IsVacances)
            {
                if (typePeriodesAffichees != string.Empty)
                {
                    typePeriodesAffichees += " - ";
                }
                typePeriodesAffichees += "Vacances";
            }
            param += typePeriodesAffichees;
            param = HtmlBuilder.EndNewCellTable(param);
            param = HtmlBuilder.EndNewLineTable(param);

            param = HtmlBuilder.StartNewLineTable(param);
            param = HtmlBuilder.StartNewCellTable(param);
            param += "Comptabilité liée à";
            param = HtmlBuilder.EndNewCellTable(param);
            param = HtmlBuilder.StartNewCellTable(param);
            // NO_USER is printed as "Aucun utilisateur"; any other key is printed as it is.
            string nomUser = UserSelectedKey;
            if (UserSelectedKey == ITallaVo.Model.Managers.UserManager.NO_USER)
            {
                nomUser = "Aucun utilisateur";
            }
            param += nomUser;
            param = HtmlBuilder.EndNewCellTable(param);
            param = HtmlBuilder.EndNewLineTable(param);

            param = HtmlBuilder.StartNewLineTable(param);
            param = HtmlBuilder.StartNewCellTable(param);
            param += "Compte";
            param = HtmlBuilder.EndNewCellTable(param);
            param = HtmlBuilder.StartNewCellTable(param);
            param += SelectedAccountKey;
            param = HtmlBuilder.EndNewCellTable(param);
            param = HtmlBuilder.EndNewLineTable(param);
            param = HtmlBuilder.EndTable(param);

            string toWriteAll = string.Empty;
            //finally the pdf
            if (myOpes.Count > 0)
            {
                // The classic section is written only when myOpes holds operations, with one
                // header row and then one row per operation in myOpes order.
                toWriteAll = HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires");
                toWriteAll = HtmlBuilder.AddBaliseParagraph(toWriteAll);
                toWriteAll = HtmlBuilder.AddBaliseNewLine(toWriteAll);

                toWriteAll = HtmlBuilder.StartTable(toWriteAll);
                //first lines: the title of each column
                toWriteAll = HtmlBuilder.StartNewLineTable(toWriteAll);

                toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                toWriteAll += HtmlBuilder.AddBaliseUnderlined("Date");
                toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                toWriteAll += HtmlBuilder.AddBaliseUnderlined("Catégorie");
                toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                toWriteAll += HtmlBuilder.AddBaliseUnderlined("Montant");
                toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                toWriteAll += HtmlBuilder.AddBaliseUnderlined("Lieu");
                toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);
                toWriteAll = HtmlBuilder.EndNewLineTable(toWriteAll);

                //Building the pdf the lines of the opeations
                foreach (OperationBancaire op in myOpes)
                {
                    toWriteAll = HtmlBuilder.StartNewLineTable(toWriteAll);
                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += op.DateOperation.Day + "/" + op.DateOperation.Month + "/" + op.DateOperation.Year;
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += op.Categorie;
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    // StartSearch negated Montant for debits, so debits print with a minus sign
                    // before the euro sign.
                    toWriteAll += op.Montant + "€";
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);


                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += op.Lieu;
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.EndNewLineTable(toWriteAll);
                }
                toWriteAll = HtmlBuilder.EndTable(toWriteAll);
                toWriteAll = HtmlBuilder.AddBaliseNewLine(toWriteAll);
            }

            if (myOpesVacs.Count > 0)
            {
                // The holiday section adds a user column filled from each operation's NameUser,
                // because it can mix the current user and the linked user.
                toWriteAll += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires effectuées lors des vacances"));
                toWriteAll = HtmlBuilder.AddBaliseNewLine(toWriteAll);

                toWriteAll = HtmlBuilder.StartTable(toWriteAll);
                //first lines: the title of each column
                toWriteAll = HtmlBuilder.StartNewLineTable(toWriteAll);

                toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                toWriteAll += HtmlBuilder.AddBaliseUnderlined("Date");
                toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                toWriteAll += HtmlBuilder.AddBaliseUnderlined("Catégorie");
                toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                toWriteAll += HtmlBuilder.AddBaliseUnderlined("Montant");
                toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                toWriteAll += HtmlBuilder.AddBaliseUnderlined("Lieu");
                toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                toWriteAll += HtmlBuilder.AddBaliseUnderlined("Utilisateur");
                toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);
                toWriteAll = HtmlBuilder.EndNewLineTable(toWriteAll);

                //Building the pdf the lines of the operations. in vacations
                foreach (OpeBancaireVacances op in myOpesVacs)
                {
                    toWriteAll = HtmlBuilder.StartNewLineTable(toWriteAll);
                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += op.DateOperation.Day + "/" + op.DateOperation.Month + "/" + op.DateOperation.Year;
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += op.Categorie;
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += op.Montant + "€";
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);


                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += op.Lieu;
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += op.NameUser;
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.EndNewLineTable(toWriteAll);
                }
                toWriteAll = HtmlBuilder.EndTable(toWriteAll);
                toWriteAll = HtmlBuilder.AddBaliseNewLine(toWriteAll);
            }

            if (myOpesAuto.Count > 0)
            {
                // Car operations are grouped by ModeleVoiture with one table per model; within a
                // group they keep the date order of myOpesAuto.
                Dictionary<string, List<OperationBancaireAuto>> orderedDico = new Dictionary<string, List<OperationBancaireAuto>>();
                foreach (OperationBancaireAuto auto in myOpesAuto)
                {
                    if (orderedDico.Keys.Contains(auto.ModeleVoiture))
                    {
                        // The group list is found by the key's position in Keys and taken at the
                        // same position in Values. This works because a Dictionary enumerates both
                        // in the same order.
                        orderedDico.Values.ElementAt(orderedDico.Keys.ToList().IndexOf(auto.ModeleVoiture)).Add(auto);
                    }
                    else
                    {
                        List<OperationBancaireAuto> list = new List<OperationBancaireAuto>();
                        list.Add(auto);
                        orderedDico.Add(auto.ModeleVoiture, list);
                    }
                }
                // Each group's title uses the model of its first operation, which every operation
                // in the group shares.
                foreach (var item in orderedDico.Values)
                {
                    toWriteAll += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires liées au véhicule: " + item.ElementAt(0).ModeleVoiture));
                    toWriteAll = HtmlBuilder.AddBaliseNewLine(toWriteAll);
                    toWriteAll = HtmlBuilder.StartTable(toWriteAll);
                    toWriteAll = HtmlBuilder.StartNewLineTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Date");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Catégorie");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Montant");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Lieu");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Litre acheté");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Km au compteur");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);
                    toWriteAll = HtmlBuilder.EndNewLineTable(toWriteAll);

                    //Building the pdf the lines of the operations. not in vacations
                    foreach (OperationBancaireAuto myOpAuto in item)
                    {
                        toWriteAll = HtmlBuilder.StartNewLineTable(toWriteAll);
                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOpAuto.DateOperation.Day + "/" + myOpAuto.DateOperation.Month + "/" + myOpAuto.DateOperation.Year;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOpAuto.Categorie;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOpAuto.Montant + "€";
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);


                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOpAuto.Lieu;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOpAuto.LitresAchetes;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOpAuto.KmCompteur;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.EndNewLineTable(toWriteAll);
                    }
                    toWriteAll = HtmlBuilder.EndTable(toWriteAll);
                    toWriteAll = HtmlBuilder.AddBaliseNewLine(toWriteAll);
                }

            }
            
            if (myOpesAutoVac.Count > 0)
            {
                // Holiday car operations get the same grouping by model, with user, litres and
                // kilometre columns in their tables.
                Dictionary<string, List<OpeBancaireAutoVacances>> orderedDico = new Dictionary<string, List<OpeBancaireAutoVacances>>();
                foreach (OpeBancaireAutoVacances auto in myOpesAutoVac)
                {
                    if (orderedDico.Keys.Contains(auto.ModeleVoiture))
                    {
                        orderedDico.Values.ElementAt(orderedDico.Keys.ToList().IndexOf(auto.ModeleVoiture)).Add(auto);
                    }
                    else
                    {
                        List<OpeBancaireAutoVacances> list = new List<OpeBancaireAutoVacances>();
                        list.Add(auto);
                        orderedDico.Add(auto.ModeleVoiture, list);
                    }
                }
                foreach (var item in orderedDico.Values)
                {
                    toWriteAll += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires, lors des vacances, liées au véhicule: " + item.ElementAt(0).ModeleVoiture));
                    toWriteAll = HtmlBuilder.AddBaliseParagraph(toWriteAll);
                    toWriteAll = HtmlBuilder.AddBaliseNewLine(toWriteAll);
                    toWriteAll = HtmlBuilder.StartTable(toWriteAll);
                    toWriteAll = HtmlBuilder.StartNewLineTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Date");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Catégorie");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Montant");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Lieu");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Utilisateur");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Litre acheté");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                    toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                    toWriteAll += HtmlBuilder.AddBaliseUnderlined("Km au compteur");
                    toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);
                    toWriteAll = HtmlBuilder.EndNewLineTable(toWriteAll);

                    //Building the pdf the lines of the operations. in vacations
                    foreach (OpeBancaireAutoVacances myOp in item)
                    {
                        toWriteAll = HtmlBuilder.StartNewLineTable(toWriteAll);
                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOp.DateOperation.Day + "/" + myOp.DateOperation.Month + "/" + myOp.DateOperation.Year;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOp.Categorie;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOp.Montant + "€";
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);


                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOp.Lieu;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOp.NameUser;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOp.LitresAchetes;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOp.KmCompteur;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.StartNewCellTable(toWriteAll);
                        toWriteAll += myOp.ModeleVoiture;
                        toWriteAll = HtmlBuilder.EndNewCellTable(toWriteAll);

                        toWriteAll = HtmlBuilder.EndNewLineTable(toWriteAll);
                    }
                    toWriteAll = HtmlBuilder.EndTable(toWriteAll);
                    toWriteAll = HtmlBuilder.AddBaliseNewLine(toWriteAll);
                }

            }

            // The footer records the creation moment as the current-culture text of DateTime.Now.
            string end = HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);

            // Title, parameters, sections and footer are joined with line breaks between them and
            // then closed into the page.
            string result = titre;
            result = HtmlBuilder.AddBaliseNewLine(result);
            result += param;
            result = HtmlBuilder.AddBaliseNewLine(result);
            result += toWriteAll;
            result = HtmlBuilder.AddBaliseNewLine(result);
            result += end;
            page += result;
            page = HtmlBuilder.EndPageHtml(page);

            string nameFile = string.Empty;
            // The proposed name joins DetailsCompte_ with the current moment. A null or empty
            // answer writes nothing and shows an error.
            nameFile = ViewModelLocator.ServiceMessageBox.AskInfosToUser("Nom du fichier: ", "Sauvegarde du détails par compte", "DetailsCompte_" + DateTime.Now);
            if (!string.IsNullOrEmpty(nameFile))
            {
                // The PDF goes to the FolderOutput of the current user given by the IHostProvider
                // service, and the confirmation message shows the same folder.
                ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(nameFile, page, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
                ViewModelLocator.ServiceMessageBox.ShowInformation("Le pdf est maintenant disponible au chemin d'accès suivant:\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Aucun nom de fichier n'a été encodé.");
            }
        }

        /// <summary>
        /// Determines whether [can execute details operation].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [can execute details operation]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteDetailsOperation()
        {
            // Decides whether the selected row is a car operation. It is true only for the fuel
            // category or a category in the car lists of DicoCategories, after the holiday prefix
            // is dropped; a negative index returns false at once.
            if (SelectedOpeIndex < 0)
            {
                return false;
            }

            // Holiday rows carry the lang.Holidays prefix in front of the category name. It is
            // dropped, so the rest can be compared with the car category names.
            string category = ListeComptesAffiches.ElementAt(SelectedOpeIndex).Categorie;
            if (category.Contains(TallaVo.Languages.lang.Holidays))
            {
                category = category.Remove(0, (TallaVo.Languages.lang.Holidays + " - ").Length);
            }
            // A new DicoCategories is built on each check to read its car category lists.
            DicoCategories dico = new DicoCategories();
            // Example: a row with category DicoCategories.CARBURANT_AUTO, or the holiday prefix
            // followed by it, returns true; a category that is in neither car list returns false.
            if (DicoCategories.CARBURANT_AUTO == category || dico.AutresCategoriesAuto.Contains(category) || dico.EntretienCategoriesAuto.Contains(category))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether [can see PDF].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [can see PDF]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSeePDF()
        {
            // An index below zero means no row; otherwise the row's PdfLinked decides.
            if (this.SelectedOpeIndex < 0)
            {
                return false;
            }
            string linkedPDF = this.ListeComptesAffiches.ElementAt(SelectedOpeIndex).PdfLinked;
            // Only null counts as no PDF; any other value, an empty string included, enables the
            // command.
            if (linkedPDF != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
