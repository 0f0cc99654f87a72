namespace TallaVo.ViewModel.Historique
{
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
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// Modèle de vue.
    /// Historique des transactions d'un véhicule.
    /// </summary>
    public class HistoriqueVoitureViewModel : AbsTallaVoViewModel
    {
        #region Attributs

        /// <summary>
        /// Index de la ligne sélectionnée.
        /// </summary>
        private int selectedOpeIndex;

        /// <summary>
        /// Période de vacances ou non
        /// </summary>
        private bool isVacances;

        /// <summary>
        /// Hors périodes de vacances
        /// </summary>
        private bool isOtherPeriods;

        /// <summary>
        /// Liste des utilisateurs.
        /// </summary>
        private Dictionary<string, User> userList;

        /// <summary>
        /// Contient le nom de l'utilisateur sélectionné
        /// </summary>
        private User userSelected;

        /// <summary>
        /// Nom de la voiture sélectionnée
        /// </summary>
        private string selectedCarKey;

        /// <summary>
        /// Nom de l'utilisateur sélectionné
        /// </summary>
        private string userSelectedKey;

        /// <summary>
        /// Immatriculation de la voiture sélectionnée
        /// </summary>
        private string msgImmCar;

        /// <summary>
        /// Montant total de l'historique.
        /// </summary>
        private string montantGlobal;

        /// <summary>
        /// Date de début
        /// </summary>
        private DateTime dateDeb;

        /// <summary>
        /// Date de fin
        /// </summary>
        private DateTime dateFin;

        /// <summary>
        /// Voiture à afficher.
        /// </summary>
        private VoitureSupprimee voitureGeree;

        /// <summary>
        /// Liste des voitures
        /// </summary>
        private Dictionary<string, VoitureSupprimee> listeVoitures;

        /// <summary>
        /// Liste des comptes bancaires à afficher.
        /// </summary>
        private ObservableCollection<OperationBancaireAffichee> listeComptesAffiches;

        /// <summary>
        /// Liste des opérations en vacances.
        /// </summary>
        private ObservableCollection<OpeBancaireAutoVacances> myOpesAutoVac;

        /// <summary>
        /// Liste des opérations en dehors de vacances.
        /// </summary>
        private ObservableCollection<OperationBancaireAuto> myOpesAuto;

        /// <summary>
        /// Uri de la plaque d'immatriculation.
        /// </summary>
        private string uriPlaque;

        /// <summary>
        /// Débuter la recherche dans l'historique.
        /// </summary>
        private ICommand startSearch;

        /// <summary>
        /// Afficher les informations supplémentaires de la ligne sélectionnée en particulier.
        /// </summary>
        private ICommand moreInfos;

        /// <summary>
        /// Afficher le PDF lié à l'information.
        /// </summary>
        private ICommand seePDF;

        #endregion  Attributs

        #region Constructeurs

        /// <summary>
        /// Constructeur.
        /// </summary>
        public HistoriqueVoitureViewModel()
            : base()
        {
            // The NO_USER entry is added first so it stays at index 0, which the constructor,
            // ChangeUser and StartSearch use as the "no other user" choice.
            this.UserList = new Dictionary<string, User>();
            this.UserList.Add(UserManager.NO_USER, UserManager.NoUser);

            Dictionary<string, User> myUsers = ViewModelLocator.ServiceFileXMLHandler.ReadUsers();

            foreach (var u in myUsers.Values)
            {
                this.UserList.Add(u.Name, u);
            }

            // Selects the NO_USER entry put first in the list.
            this.UserSelectedKey = UserList.Values.ElementAt(0).Name;
            this.InitGen();
            this.RegisterMessages();
            // ListeVoitures is filled only by the READ_OLDCARS message; CHOOSE_CAR is passed so
            // the setter skips the lookup in it.
            this.SelectedCarKey = CarsManager.CHOOSE_CAR;
            this.Search = new RelayCommand(this.StartSearch);
            this.MoreInfos = new RelayCommand(this.GetMoreInfos, this.CanExecuteDetailsOperation);
            this.SeePDF = new RelayCommand(this.OpenPDF, this.CanSeePDF);

            // -1 means no row selected; both command guards and the handlers check for it.
            this.SelectedOpeIndex = -1;
            // By default only normal periods are searched, not holidays.
            this.IsVacances = false;
            this.IsOtherPeriods = true;
        }

        #endregion Constructeurs

        #region Accesseurs

        /// <summary>
        /// Obtient ou définit l'index de la ligne sélectionnée.
        /// </summary>
        public int SelectedOpeIndex
        {
            get
            {
                return this.selectedOpeIndex;
            }

            set
            {
                this.selectedOpeIndex = value;
                this.RaisePropertyChanged("SelectedOpeIndex");
            }
        }

        /// <summary>
        /// Obtient si on peut créer un PDF.
        /// </summary>
        public override bool CanCreatePDF => true;

        /// <summary>
        /// Obtient ou définit si on est en période de vacances.
        /// </summary>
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

        /// <summary>
        /// Obtient ou définit si les périodes autres que de vacances sont sélectionnées.
        /// </summary>
        public bool IsOtherPeriods
        {
            get
            {
                return this.isOtherPeriods;
            }

            set
            {
                this.isOtherPeriods = value;
                this.RaisePropertyChanged("IsOtherPeriods");
            }
        }

        /// <summary>
        /// Obtient ou définit la liste des comptes bancaires à afficher.
        /// </summary>
        public ObservableCollection<OperationBancaireAffichee> ListeComptesAffiches
        {
            get
            {
                return this.listeComptesAffiches;
            }

            set
            {
                this.listeComptesAffiches = value;
                this.RaisePropertyChanged("ListeComptesAffiches");
            }
        }

        /// <summary>
        /// Obtient ou définit la liste des utilisateurs.
        /// </summary>
        public Dictionary<string, User> UserList
        {
            get
            {
                return this.userList;
            }

            set
            {
                this.userList = value;
                this.RaisePropertyChanged("UserList");
            }
        }

        /// <summary>
        /// Obtient ou définit l'Uri de la plaque d'immatriculation.
        /// </summary>
        public string UriPlaque { get => this.uriPlaque; set => this.uriPlaque = value; }

        /// <summary>
        /// Obtient ou définit le montant global de l'historique.
        /// </summary>
        public string MontantGlobal
        {
            get
            {
                return this.montantGlobal;
            }

            set
            {
                this.montantGlobal = value;
                this.RaisePropertyChanged("MontantGlobal");
            }
        }

        /// <summary>
        /// Obtient ou définit le nom de l'utilisateur sélectionné.
        /// </summary>
        public string UserSelectedKey
        {
            get
            {
                return this.userSelectedKey;
            }

            set
            {
                this.userSelectedKey = value;
                if (this.userSelectedKey != string.Empty)
                {
                    // The user is looked up by key; an unknown key leaves userSelected as null.
                    this.UserList.TryGetValue(this.UserSelectedKey, out this.userSelected);
                }

                this.RaisePropertyChanged("UserSelectedKey");
            }
        }

        /// <summary>
        /// Obtient ou définit le nom de la voiture sélectionnée.
        /// </summary>
        public string SelectedCarKey
        {
            get
            {
                return this.selectedCarKey;
            }

            set
            {
                this.selectedCarKey = value;

                if (value != null && value != CarsManager.CHOOSE_CAR)
                {
                    // If the key is missing, TryGetValue sets voitureGeree to null and the next
                    // line throws; keys must come from ListeVoitures.
                    this.ListeVoitures.TryGetValue(value, out this.voitureGeree);
                    this.MsgImmCar = this.voitureGeree.PlaqueImmatriculation;
                }
                else
                {
                    this.MsgImmCar = string.Empty;
                }

                this.RaisePropertyChanged("SelectedCarKey");
            }
        }

        /// <summary>
        /// Obtient ou définit l'immatriculation de la voiture voulue.
        /// </summary>
        public string MsgImmCar
        {
            get
            {
                return this.msgImmCar;
            }

            set
            {
                this.msgImmCar = value;
                this.RaisePropertyChanged("MsgImmCar");
            }
        }

        /// <summary>
        /// Obtient ou définit la liste des voitures existantes.
        /// </summary>
        public Dictionary<string, VoitureSupprimee> ListeVoitures
        {
            get
            {
                return this.listeVoitures;
            }

            set
            {
                this.listeVoitures = value;
                this.RaisePropertyChanged("ListeVoitures");
            }
        }

        /// <summary>
        /// Obtient ou définit la voiture sélectionnée.
        /// </summary>
        public VoitureSupprimee VoitureGeree
        {
            get
            {
                return this.voitureGeree;
            }

            set
            {
                this.voitureGeree = value;
                this.RaisePropertyChanged("VoitureGeree");
            }
        }

        /// <summary>
        /// Obtient ou définit la date de fin.
        /// </summary>
        public DateTime DateFin
        {
            get
            {
                return this.dateFin;
            }

            set
            {
                this.dateFin = value;
                this.RaisePropertyChanged("DateFin");
            }
        }

        /// <summary>
        /// Obtient ou définit la date de début.
        /// </summary>
        public DateTime DateDeb
        {
            get
            {
                return this.dateDeb;
            }

            set
            {
                this.dateDeb = value;
                this.RaisePropertyChanged("DateDeb");
            }
        }

        /// <summary>
        /// Obtient ou définit le lancement de la recherche dans l'historique.
        /// </summary>
        public ICommand Search { get => this.startSearch; set => this.startSearch = value; }

        /// <summary>
        /// Obtient ou définit l'affichage des informations supplémentaires de la ligne sélectionnée.
        /// </summary>
        public ICommand MoreInfos { get => this.moreInfos; set => this.moreInfos = value; }

        /// <summary>
        /// Obtient ou définit l'affichage du PDF de l'opération sélectionnée.
        /// </summary>
        public ICommand SeePDF { get => this.seePDF; set => this.seePDF = value; }

        #endregion  Accesseurs

        #region Methodes

        #region Messenger

        /// <summary>
        /// Méthode pour enregistrer les actions possibles du Messenger.
        /// </summary>
        private void RegisterMessages()
        {
            // All handlers are registered with this view model as recipient, so they stay active
            // for as long as the messenger holds it.
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT, (logout) => this.Logout(logout));
            Messenger.Default.Register<User>(this, MessengerManager.MAJ_USERS, (newUser) => this.MaJUsers(newUser));
            Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, (newUser) => this.ChangeUser(newUser));

            Messenger.Default.Register<int>(this, MessengerManager.READ_OLDCARS, (ope) => this.ReadOldCars());
        }

        /// <summary>
        /// Mise à jour de la liste des utilisateurs.
        /// </summary>
        /// <param name="newUser">Utilisateur à ajouter à la liste.</param>
        private void MaJUsers(User newUser)
        {
            if (newUser != null)
            {
                // Adding a user whose name is already a key throws from Dictionary.Add.
                this.UserList.Add(newUser.Name, newUser);
            }
        }

        /// <summary>
        /// Changement d'utilisateur actif.
        /// </summary>
        /// <param name="newUser">Nouvel utilisateur sélectionné.</param>
        private void ChangeUser(User newUser)
        {
            if (newUser != null)
            {
                int i = 0;
                // Users are matched by NameFolder rather than Name, so a user whose display name
                // changed is still found and replaced.
                while (i < this.UserList.Count && this.UserList.Values.ElementAt(i).NameFolder != newUser.NameFolder)
                {
                    i += 1;
                }

                if (i == this.UserList.Count)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorUpdateUsersList);
                    return;
                }
                else
                {
                    // The old entry is removed by its stored name and the new one added under its
                    // new name; the selection is then reset to the first entry.
                    this.UserList.Remove(this.UserList.ElementAt(i).Value.Name);
                    this.UserList.Add(newUser.Name, newUser);

                    this.UserSelectedKey = this.UserList.Keys.ElementAt(0);
                }
            }
        }

        /// <summary>
        /// Méthode pour lire les voitures existantes.
        /// </summary>
        private void ReadOldCars()
        {
            Dictionary<string, VoitureSupprimee> oldCars = ViewModelLocator.ServiceFileXMLHandler.ReadVoituresSupprimes();

            this.ListeVoitures = new Dictionary<string, VoitureSupprimee>();
            // The placeholder entry is inserted first so the car list always offers CHOOSE_CAR,
            // whatever the file holds.
            this.ListeVoitures.Add(CarsManager.CHOOSE_CAR, new VoitureSupprimee(CarsManager.CHOOSE_CAR, 0, "  AUCUNE"));
            foreach (var voiture in oldCars.Values)
            {
                // Cars are keyed by model name, and StartSearch compares ModeleVoiture against
                // this key; two cars with the same model would make Add throw.
                this.ListeVoitures.Add(voiture.Modele, voiture);
            }

            // Reloading the car list also clears the selection, since the previously chosen car
            // object is no longer in the new dictionary.
            this.SelectedCarKey = CarsManager.CHOOSE_CAR;
        }

        /// <summary>
        /// Déconnexion.
        /// Retour à la page de connexion.
        /// </summary>
        /// <param name="logout">Paramètre de retour de l'interface de connexion.</param>
        private void Logout(int logout)
        {
            // Logout resets the fields and clears the car choice but leaves the user list and
            // period choices as they were.
            this.InitGen();
            this.SelectedCarKey = CarsManager.CHOOSE_CAR;
        }
        #endregion Messenger

        /// <summary>
        /// Méthode pour initialiser ce que nous devons.
        /// </summary>
        private void InitGen()
        {
            this.VoitureGeree = new VoitureSupprimee(string.Empty, 0, string.Empty);
            this.ListeComptesAffiches = new ObservableCollection<OperationBancaireAffichee>();
            // Opérations de la dernière recherche, vides avant la première
            this.myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
            this.myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();
            // The total is kept as display text, not a number, and is rebuilt after each search.
            this.MontantGlobal = lang.Total + ": 0 €";
            this.MsgImmCar = string.Empty;
            this.UriPlaque = ImagesManager.IMG_PLAQUE;

            // Both dates start on the current moment; StartSearch extends DateFin to end of day
            // only when its seconds are zero.
            this.DateDeb = DateTime.Now;
            this.DateFin = DateTime.Now;
        }

        /// <summary>
        /// Obtenir plus d'informations sur l'opération sélectionnée dans l'historique.
        /// </summary>
        private void GetMoreInfos()
        {
            if (this.SelectedOpeIndex == -1)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoTransactionSelectedToViewDetails);
            }
            else
            {
                // The command guard is checked again because the method can be reached while the
                // selected row is not a vehicle category.
                if (CanExecuteDetailsOperation())
                {
                    // L'opération peut être une vacance, on check ça
                    int i = 0;
                    bool nonTrouve = false;
                    if (this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).Categorie.Contains(lang.Holidays))
                    {
                        // On parcourt jusqu'à trouver la même date
                        while (i < this.myOpesAutoVac.Count && this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).DateOperation != this.myOpesAutoVac.ElementAt(i).DateOperation)
                        {
                            i += 1;
                        }

                        // On regarde si on est toujours dans la liste et dans la même opé
                        if (i < this.myOpesAutoVac.Count && (this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).DateOperation == this.myOpesAutoVac.ElementAt(i).DateOperation))
                        {
                            ViewModelLocator.ServiceMessageBox.ShowInformation(this.myOpesAutoVac.ElementAt(i).ToString());
                        }
                        else
                        {
                            nonTrouve = true;
                        }
                    }
                    else
                    {
                        // On parcourt jusqu'à trouver la même date
                        while (i < this.myOpesAuto.Count && this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).DateOperation != this.myOpesAuto.ElementAt(i).DateOperation)
                        {
                            i += 1;
                        }

                        // On regarde si on est toujours dans la liste et dans la même opé
                        if (i < this.myOpesAuto.Count && (this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).DateOperation == this.myOpesAuto.ElementAt(i).DateOperation))
                        {
                            ViewModelLocator.ServiceMessageBox.ShowInformation(this.myOpesAuto.ElementAt(i).ToString());
                        }
                        else
                        {
                            nonTrouve = true;
                        }
                    }

                    // On a pas trouvé l'opération, erreur.
                    if (nonTrouve)
                    {
                        ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorTrtTransaction);
                    }

                    // Effacer la sélection
                    this.SelectedOpeIndex = -1;
                }
            }
        }

        /// <summary>
        /// Ouvrir le PDF de l'information sélectionnée.
        /// </summary>
        private void OpenPDF()
        {
            if (this.SelectedOpeIndex == -1)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoTransactionSelected + "\n" + lang.ErrorCantOpenPdf);
            }
            else
            {
                // Only rows with a non-null PDF path are opened.
                if (this.CanSeePDF())
                {
                    string pdfPath = this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).PdfLinked;

                    try
                    {
                        // Process.Start hands the path to the shell, which opens it with the
                        // program associated with the file type.
                        Process.Start(pdfPath);
                    }
                    catch (Exception e)
                    {
                        // Building the TallaVoException is the only handling of a failed open;
                        // it is given the error code, the message, the path tried and the user
                        // folder.
                        string pathUser = FilesManager.GetPathUser();
                        TallaVoException ce = new TallaVoException("CGN-008", e.Message, lang.ErrorCantOpenPdf + "\n" + lang.CheckPdfLocation + "\n" + pdfPath, pathUser);
                    }
                }
            }
        }

        /// <summary>
        /// Recherche dans l'historique.
        /// </summary>
        private void StartSearch()
        {
            // On energistre la date de fin à 23h59 59s
            if (this.DateFin.Second == 0)
            {
                this.DateFin = this.DateFin.AddHours(23);
                this.DateFin = this.DateFin.AddMinutes(59);
                this.DateFin = this.DateFin.AddSeconds(59);
            }

            // On cherche que si la date de début plus petite que la date de fin
            if (this.DateDeb > this.DateFin)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorStartDateThenEndDate);
            }
            else
            {
                // Les vacances recherchées doivent concerner un autre utilisateur
                string userCurrent = SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser.Name;
                if (this.IsVacances && this.UserSelectedKey.Equals(userCurrent))
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorAccountingAddCurrentUser);
                }
                else
                {
                    // Une voiture doit être sélectionnée
                    if (!this.SelectedCarKey.Equals(CarsManager.CHOOSE_CAR))
                    {
                        // The display list and both source lists are reset together, because
                        // GetMoreInfos and CreatePDF rely on them describing the same search.
                        this.ListeComptesAffiches.Clear();
                        this.myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
                        this.myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();

                        // On cherche les opérations bancaires liées
                        if (this.IsOtherPeriods)
                        {
                            List<OperationBancaireAuto> myOpeList = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAuto(this.DateDeb, this.DateFin);
                            foreach (OperationBancaireAuto ope in myOpeList)
                            {
                                // Bien faire entre les dates
                                if (ope.DateOperation >= this.DateDeb && ope.DateOperation <= this.DateFin)
                                {
                                    if (ope.ModeleVoiture == this.SelectedCarKey)
                                    {
                                        // Recherche de la place : Date OK -> Liée OK
                                        int i = 0;
                                        // Insertion keeps ListeComptesAffiches sorted by date
                                        // ascending; an operation with the same date as an
                                        // existing row goes before it, because the scan stops at
                                        // the first row that is not earlier.
                                        while (i < this.ListeComptesAffiches.Count && this.ListeComptesAffiches.ElementAt(i).DateOperation < ope.DateOperation)
                                        {
                                            i += 1;
                                        }

                                        // Somme négative si besoin
                                        if (!ope.IsCredite)
                                        {
                                            ope.Montant *= -1;
                                        }

                                        // Ajout dans la liste
                                        if (i == this.ListeComptesAffiches.Count)
                                        {
                                            this.ListeComptesAffiches.Add(new OperationBancaireAffichee(ope));
                                        }
                                        else
                                        {
                                            this.ListeComptesAffiches.Insert(i, new OperationBancaireAffichee(ope));
                                        }

                                        this.myOpesAuto.Add(ope);
                                    }
                                }
                            }
                        }

                        if (this.IsVacances)
                        {
                            List<OpeBancaireAutoVacances> myOpeList = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(this.DateDeb, this.DateFin, userCurrent);

                            // Si un utilisateur est sélectionné, on ajoute ses opérations.
                            if (this.UserSelectedKey != this.UserList.Keys.ElementAt(0))
                            {
                                List<OpeBancaireAutoVacances> myOpeListUser = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(this.DateDeb, this.DateFin, this.UserSelectedKey);
                                myOpeList.AddRange(myOpeListUser);
                            }

                            foreach (OpeBancaireAutoVacances ope in myOpeList)
                            {
                                // Bien faire entre les dates
                                if ((ope.DateOperation >= (this.DateDeb)) && ope.DateOperation <= (this.DateFin))
                                {
                                    if (ope.ModeleVoiture == this.SelectedCarKey)
                                    {
                                        // Recherche de la place : Date OK -> Liée OK
                                        int i = 0;
                                        // Holiday operations are merged into the same date-ordered
                                        // list as the normal ones, so both kinds interleave by
                                        // date.
                                        while (i < this.ListeComptesAffiches.Count && this.ListeComptesAffiches.ElementAt(i).DateOperation < ope.DateOperation)
                                        {
                                            i += 1;
                                        }

                                        // Somme négative si besoin
                                        if (!ope.IsCredite)
                                        {
                                            ope.Montant *= -1;
                                        }

                                        // Ajout dans la liste
                                        if (i == this.ListeComptesAffiches.Count)
                                        {
                                            this.ListeComptesAffiches.Add(new OperationBancaireAffichee(ope));
                                        }
                                        else
                                        {
                                            this.ListeComptesAffiches.Insert(i, new OperationBancaireAffichee(ope));
                                        }

                                        this.myOpesAutoVac.Add(ope);
                                    }
                                }
                            }
                        }

                        // S'il n'y a pas d'opérations trouvées
                        if (this.ListeComptesAffiches.Count == 0)
                        {
                            // The total is reset here so an empty search does not keep the amount
                            // from a previous one.
                            this.MontantGlobal = lang.Total + ": 0 €";
                            ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoTransactionFound);
                        }
                        else
                        {
                            // On calcul le montant global
                            double montGeneral = 0;
                            // The total is the plain sum of the signed amounts shown, rounded to
                            // two decimals for display. Example: 120.00 credit and -45.50 debit
                            // give "Total: 74.5 €".
                            foreach (OperationBancaire opeB in this.ListeComptesAffiches)
                            {
                                montGeneral += opeB.Montant;
                            }

                            this.MontantGlobal = lang.Total + ": " + Math.Round(montGeneral, 2) + " €";
                        }
                    }
                    else
                    {
                        ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoVehicleSelected);
                    }
                }
            }
        }

        /// <summary>
        /// Créer le PDF résumant la liste des comptes bancaires.
        /// </summary>
        public override void CreatePDF()
        {
            // Début de la page
            string pdfFinalFile = HtmlBuilder.StartPageHtml(string.Empty);

            // En-tête = titre
            string pdfTitle = HtmlBuilder.AddBaliseFont(lang.PdfHistoryVehicleTitle, 4, string.Empty, string.Empty);
            pdfTitle = HtmlBuilder.AddBaliseUnderlined(pdfTitle);
            pdfTitle = HtmlBuilder.AddBaliseBold(pdfTitle);
            pdfTitle = HtmlBuilder.AddBaliseCenter(pdfTitle);

            // Paramètres
            string pdfParams = HtmlBuilder.AddBaliseUnderlined(lang.Params);
            pdfParams = HtmlBuilder.AddBaliseBold(pdfParams);
            string pdfFrom = lang.From + " " + this.DateDeb.Day + "/" + this.DateDeb.Month + "/" + this.DateDeb.Year;
            string pdfTo = lang.To + " " + this.DateFin.Day + "/" + this.DateFin.Month + "/" + this.DateFin.Year;
            pdfParams = HtmlBuilder.StartTable(pdfParams);
            pdfParams = HtmlBuilder.StartNewLineTable(pdfParams);
            pdfParams = HtmlBuilder.StartNewCellTable(pdfParams);
            pdfParams += pdfFrom;
            pdfParams = HtmlBuilder.EndNewCellTable(pdfParams);
            pdfParams = HtmlBuilder.StartNewCellTable(pdfParams);
            pdfParams += pdfTo;
            pdfParams = HtmlBuilder.EndNewCellTable(pdfParams);
            pdfParams = HtmlBuilder.EndNewLineTable(pdfParams);

            pdfParams = HtmlBuilder.StartNewLineTable(pdfParams);
            pdfParams = HtmlBuilder.StartNewCellTable(pdfParams);
            pdfParams += lang.SelectedPeriods;
            pdfParams = HtmlBuilder.EndNewCellTable(pdfParams);
            pdfParams = HtmlBuilder.StartNewCellTable(pdfParams);
            string periodes = string.Empty;
            if (this.IsOtherPeriods)
            {
                periodes = lang.OtherPeriods;
            }

            if (this.IsVacances)
            {
                if (periodes != string.Empty)
                {
                    periodes += " - ";
                }

                periodes += lang.Holidays;
            }

            pdfParams += periodes;
            pdfParams = HtmlBuilder.EndNewCellTable(pdfParams);
            pdfParams = HtmlBuilder.EndNewLineTable(pdfParams);

            pdfParams = HtmlBuilder.StartNewLineTable(pdfParams);
            pdfParams = HtmlBuilder.StartNewCellTable(pdfParams);
            pdfParams += lang.AccountingRelatedTo;
            pdfParams = HtmlBuilder.EndNewCellTable(pdfParams);
            pdfParams = HtmlBuilder.StartNewCellTable(pdfParams);
            string userName = this.UserSelectedKey;
            // NO_USER is shown under its translated label instead of the internal key.
            if (this.UserSelectedKey == UserManager.NO_USER)
            {
                userName = lang.NoUser;
            }

            pdfParams += userName;
            pdfParams = HtmlBuilder.EndNewCellTable(pdfParams);
            pdfParams = HtmlBuilder.EndNewLineTable(pdfParams);

            pdfParams = HtmlBuilder.StartNewLineTable(pdfParams);
            pdfParams = HtmlBuilder.StartNewCellTable(pdfParams);
            pdfParams += lang.Vehicle;
            pdfParams = HtmlBuilder.EndNewCellTable(pdfParams);
            pdfParams = HtmlBuilder.StartNewCellTable(pdfParams);
            pdfParams += this.SelectedCarKey;
            pdfParams = HtmlBuilder.EndNewCellTable(pdfParams);
            pdfParams = HtmlBuilder.EndNewLineTable(pdfParams);
            pdfParams = HtmlBuilder.EndTable(pdfParams);

            // Corps = informations des opérations bancaires
            string pdfCorps = string.Empty;

            // Si il y a des opérations bancaires sur le véhicule
            if (this.myOpesAuto.Count > 0)
            {
                // The title uses the first operation's model; all kept operations share the
                // selected car's model, so any would do.
                pdfCorps += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires liées au véhicule: " + this.myOpesAuto.ElementAt(0).ModeleVoiture));
                pdfCorps = HtmlBuilder.AddBaliseNewLine(pdfCorps);

                pdfCorps = HtmlBuilder.StartTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewLineTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.Date);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.Account);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.PdfAmount);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.Category);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.LabPlace);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.BoughtLiters);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.LabKmOdometer);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.EndNewLineTable(pdfCorps);

                foreach (OperationBancaireAuto opeA in this.myOpesAuto)
                {
                    pdfCorps = HtmlBuilder.StartNewLineTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.DateOperation.Day + "/" + opeA.DateOperation.Month + "/" + opeA.DateOperation.Year;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.NomCompteBancaire;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.Montant + "€";
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.Categorie;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.Lieu;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.LitresAchetes;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.KmCompteur;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.EndNewLineTable(pdfCorps);
                }

                pdfCorps = HtmlBuilder.EndTable(pdfCorps);
                pdfCorps = HtmlBuilder.AddBaliseNewLine(pdfCorps);
            }

            // Si il y a des opérations en vacances sur le véhicule
            if (this.myOpesAutoVac.Count > 0)
            {
                pdfCorps += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires, lors des vacances, liées au véhicule: " + this.myOpesAutoVac.ElementAt(0).ModeleVoiture));
                // Wraps the whole body built so far, including the normal-periods table, in a new
                // paragraph.
                pdfCorps = HtmlBuilder.AddBaliseParagraph(pdfCorps);
                pdfCorps = HtmlBuilder.AddBaliseNewLine(pdfCorps);

                pdfCorps = HtmlBuilder.StartTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewLineTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.Date);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.Account);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.PdfAmount);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.Category);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.LabPlace);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.User);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.BoughtLiters);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                pdfCorps += HtmlBuilder.AddBaliseUnderlined(lang.LabKmOdometer);
                pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                pdfCorps = HtmlBuilder.EndNewLineTable(pdfCorps);

                foreach (OpeBancaireAutoVacances opeA in this.myOpesAutoVac)
                {
                    pdfCorps = HtmlBuilder.StartNewLineTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.DateOperation.Day + "/" + opeA.DateOperation.Month + "/" + opeA.DateOperation.Year;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.NomCompteBancaire;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.Montant + "€";
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.Categorie;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.Lieu;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.NameUser;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.LitresAchetes;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.StartNewCellTable(pdfCorps);
                    pdfCorps += opeA.KmCompteur;
                    pdfCorps = HtmlBuilder.EndNewCellTable(pdfCorps);
                    pdfCorps = HtmlBuilder.EndNewLineTable(pdfCorps);
                }

                pdfCorps = HtmlBuilder.EndTable(pdfCorps);
                pdfCorps = HtmlBuilder.AddBaliseNewLine(pdfCorps);
            }

            // Fin = informations d'impression
            string pdfDate = HtmlBuilder.AddBaliseParagraph(lang.PdfCreatedOn + " " + DateTime.Now);

            string result = pdfTitle;
            result = HtmlBuilder.AddBaliseNewLine(result);
            result += pdfParams;
            result = HtmlBuilder.AddBaliseNewLine(result);
            result += pdfCorps;
            result = HtmlBuilder.AddBaliseNewLine(result);
            result += pdfDate;
            pdfFinalFile += result;

            // Bas de page
            pdfFinalFile = HtmlBuilder.EndPageHtml(pdfFinalFile);
            string fileName = string.Empty;

            // On enregistre le tout dans un document pdf, si refus, on détruit tout
            fileName = ViewModelLocator.ServiceMessageBox.AskInfosToUser(lang.AskFileName + " ", lang.CreatingPdfFile, "HistoriqueVehicule_" + DateTime.Now);

            // On teste à nouveau si le nom du fichier n'est pas null
            if (!string.IsNullOrEmpty(fileName))
            {
                // The file goes to the output folder of the current host user, not of the user
                // selected on this screen.
                ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(fileName, pdfFinalFile, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);

                ViewModelLocator.ServiceMessageBox.ShowInformation(lang.PdfFileAvailableThere + "\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoFileName);
            }
        }

        /// <summary>
        /// Conditions pour exécutions des détails d'informations.
        /// </summary>
        /// <returns>Retourne true si on peut exécuter les détails d'informations, false sinon.</returns>
        private bool CanExecuteDetailsOperation()
        {
            // Si on n'a rien de sélectionné
            if (this.SelectedOpeIndex < 0)
            {
                return false;
            }

            // On récupère la catégorie de l'opération seléectionnée
            string cat = this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).Categorie;

            // The same holiday test as GetMoreInfos, on the prefix the encoders write
            if (cat.Contains(lang.Holidays))
            {
                // Strips the holiday prefix so a holiday category can be matched against the
                // plain vehicle categories.
                cat = cat.Remove(0, (lang.Holidays + " - ").Length);
            }

            DicoCategories dico = new DicoCategories();
            // Details are offered only for fuel, other vehicle or maintenance categories.
            if (DicoCategories.CARBURANT_AUTO == cat
                || dico.AutresCategoriesAuto.Contains(cat)
                || dico.EntretienCategoriesAuto.Contains(cat))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Conditions pour pouvoir afficher le PDF.
        /// </summary>
        /// <returns>Retourne true si on peut voir le PDF, false sinon.</returns>
        private bool CanSeePDF()
        {
            // Si on n'a rien de sélectionné
            if (this.SelectedOpeIndex < 0)
            {
                return false;
            }

            string pdf = this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).PdfLinked;
            // A null path disables the command, but an empty string still passes.
            if (pdf != null)
            {
                return true;
            }

            return false;
        }

        #endregion Methodes
    }
}
