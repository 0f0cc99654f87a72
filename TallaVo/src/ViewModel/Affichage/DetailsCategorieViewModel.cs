/*
 * Backs a WPF screen that lists, for one category and date range, the bank operations read through
 * ViewModelLocator.ServiceFileXMLHandler, shows their signed total, details car operations, opens
 * linked PDFs and writes a report. Search parameters come either from the bound properties and the
 * Search command or from a START_SEARCH_CATEGORY message, and both paths end in StartSearch.
 * StartSearch fills the displayed grid plus four source lists (ordinary, holiday, car, car
 * holiday), which GetMoreInfos and CreatePDF read later, so those two reflect only the most recent
 * search. Messenger messages keep the category list and the user dictionary current, and a logout
 * message resets the search state through InitGen.
 */
namespace TallaVo.ViewModel.Affichage
{
    using TallaVo.Model.Datas;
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

    /// <summary>
    /// Each property with a backing field raises change notification by name in its setter, so the
    /// WPF bindings refresh. The string passed to RaisePropertyChanged must stay equal to the
    /// property name, or the binding silently stops updating.
    /// </summary>
    public class DetailsCategorieViewModel : AbsTallaVoViewModel
    {
        /// <summary>
        /// Index of the selected row in ListeComptesAffiches, with -1 meaning no selection.
        /// GetMoreInfos and OpenPDF refuse -1 with a message, and the two CanExecute methods return
        /// false for any negative value.
        /// </summary>
        private int selectedOpeIndex;
        /// <summary>
        /// Together with isOtherPeriods, this decides which kinds of records StartSearch reads.
        /// Both can be true at once, and the grid then merges ordinary and holiday records by date.
        /// If both are false, nothing is read and the search ends with the "no operation found"
        /// message.
        /// </summary>
        private bool isVacances;
        private bool isOtherPeriods;
        /// <summary>
        /// Maps User.Name to User. FindUsers, MaJUsers and ChangeUser maintain it with
        /// Dictionary.Add, which throws ArgumentException when a name is already a key.
        /// </summary>
        private Dictionary<string, User> userList;
        /// <summary>
        /// Written only by the UserSelectedKey setter through TryGetValue, which leaves it null
        /// when the key is absent.
        /// </summary>
        private User userSelected;
        private string userSelectedKey;
        private string selectedCategory;
        /// <summary>
        /// Display string of the form "Total: X €", rebuilt by StartSearch after each search.
        /// </summary>
        private string montantGlobal;
        /// <summary>
        /// dateDeb and dateFin bound an inclusive range. StartSearch keeps a record when DateDeb
        /// &lt;= date &lt;= DateFin.
        /// </summary>
        private DateTime dateDeb;
        private DateTime dateFin;
        private ObservableCollection<string> myCategories;
        /// <summary>
        /// The grid rows, kept in ascending DateOperation order by the insertion loops in
        /// StartSearch. They mix the four kinds of records, each wrapped in an
        /// OperationBancaireAffichee.
        /// </summary>
        private ObservableCollection<OperationBancaireAffichee> listeComptesAffiches;
        /// <summary>
        /// Car holiday operations from the last search, kept in ascending date order by a sorted
        /// insert. GetMoreInfos depends on that order to map a grid row back to its source record.
        /// </summary>
        private ObservableCollection<OpeBancaireAutoVacances> myOpesAutoVac;
        /// <summary>
        /// Car operations from the last search, kept in ascending date order for the same walk in
        /// GetMoreInfos. CreatePDF also groups them by vehicle.
        /// </summary>
        private ObservableCollection<OperationBancaireAuto> myOpesAuto;
        /// <summary>
        /// Ordinary operations from the last search, in the order the reader returned them rather
        /// than the grid order. Only CreatePDF reads this list.
        /// </summary>
        private ObservableCollection<OperationBancaire> myOpes;
        /// <summary>
        /// Holiday operations from the last search: the current user's records first, then the
        /// linked user's. Only CreatePDF reads this list.
        /// </summary>
        private ObservableCollection<OpeBancaireVacances> myOpesVacs;

        /// <summary>
        /// FindUsers must run first: it ends by setting UserSelectedKey, and that setter reads
        /// UserList. InitGen then builds the empty collections and default filters before any
        /// message can arrive.
        /// </summary>
        public DetailsCategorieViewModel()
        {
            this.FindUsers();
            this.InitGen();
            this.RegisterMessages();
            this.IsVacances = false;
            this.IsOtherPeriods = true;
            // Starts with no row selected, so MoreInfos and SeePDF begin disabled.
            this.SelectedOpeIndex = -1;
            // Search has no CanExecute and is always enabled. Date, user and category checks
            // happen inside StartSearch, which reports problems through message boxes.
            this.Search = new GalaSoft.MvvmLight.Command.RelayCommand(this.StartSearch);
            // The CommandWpf RelayCommand hooks WPF's CommandManager, so
            // CanExecuteDetailsOperation and CanSeePDF are re-evaluated as the UI changes. That is
            // what enables and disables the two buttons as the grid selection moves.
            this.MoreInfos = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(this.GetMoreInfos, this.CanExecuteDetailsOperation);
            this.SeePDF = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(this.OpenPDF, this.CanSeePDF);
        }

        /// <summary>
        /// Public property
        /// </summary>
        public int SelectedOpeIndex
        {
            get
            {
                return selectedOpeIndex;
            }

            set
            {
                // No range check is done here. A value at or beyond ListeComptesAffiches.Count
                // would make the ElementAt calls in the CanExecute methods throw
                // ArgumentOutOfRangeException.
                selectedOpeIndex = value;
                this.RaisePropertyChanged("SelectedOpeIndex");
            }
        }

        /// <summary>
        /// Public property
        /// </summary>
        public override bool CanCreatePDF
        {
            get
            {
                // Always true, so a report can be requested even before any search. CreatePDF then
                // writes only the title, the parameter table and the creation date, because
                // InitGen leaves the four source lists empty.
                return true;
            }
        }

        /// <summary>
        /// Public isVacances property
        /// </summary>
        public bool IsVacances
        {
            get
            {
                return this.isVacances;
            }

            set
            {
                // Setting this has no side effect. StartSearch and CreatePDF read it when they
                // run.
                this.isVacances = value;
                this.RaisePropertyChanged("IsVacances");
            }
        }

        /// <summary>
        /// Public isOtherPeriods property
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
        /// Public ListeComptesAffiches property
        /// </summary>
        public ObservableCollection<OperationBancaireAffichee> ListeComptesAffiches
        {
            get
            {
                return this.listeComptesAffiches;
            }

            set
            {
                // Replacing the collection rebinds the grid. StartSearch instead clears the
                // current instance in place, so the bound collection object stays the same across
                // searches.
                this.listeComptesAffiches = value;
                this.RaisePropertyChanged("ListeComptesAffiches");
            }
        }

        /// <summary>
        /// Public MyCategories property
        /// </summary>
        public ObservableCollection<string> MyCategories
        {
            get
            {
                return this.myCategories;
            }

            set
            {
                // MaJCategories and InitGen assign an empty collection here and fill it
                // afterwards. The assignment raises this notification, and each later Add is
                // reported by the ObservableCollection itself.
                this.myCategories = value;
                this.RaisePropertyChanged("MyCategories");
            }
        }

        /// <summary>
        /// Public UserList property
        /// </summary>
        public Dictionary<string, User> UserList
        {
            get
            {
                return this.userList;
            }

            set
            {
                // Only reassignment notifies. Dictionary does not report changes, so the in-place
                // Add and Remove calls in MaJUsers and ChangeUser refresh nothing by themselves.
                this.userList = value;
                this.RaisePropertyChanged("UserList");
            }
        }

        /// <summary>
        /// Public UserSelectedKey property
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
                // An empty key skips the lookup and keeps the previous userSelected. A key not in
                // UserList sets userSelected to null. A null key passes this test and reaches
                // Dictionary.TryGetValue, which throws ArgumentNullException for a null key.
                if (this.userSelectedKey != string.Empty)
                {
                    UserList.TryGetValue(this.UserSelectedKey, out userSelected);
                }

                this.RaisePropertyChanged("UserSelectedKey");
            }
        }

        /// <summary>
        /// Public String MontantGlobal
        /// </summary>
        public string MontantGlobal
        {
            get
            {
                return this.montantGlobal;
            }

            set
            {
                // Assigned only as a finished display string. The numeric total is not kept
                // anywhere.
                this.montantGlobal = value;
                this.RaisePropertyChanged("MontantGlobal");
            }
        }

        /// <summary>
        /// Public String selectedCategory
        /// </summary>
        public string SelectedCategory
        {
            get
            {
                return this.selectedCategory;
            }

            set
            {
                // Holds the plain category name, without the holiday prefix. StartSearch adds
                // lang.Holidays + " - " itself when it matches holiday records.
                this.selectedCategory = value;
                this.RaisePropertyChanged("SelectedCategory");
            }
        }

        /// <summary>
        /// Public DateFin property
        /// </summary>
        public DateTime DateFin
        {
            get
            {
                return this.dateFin;
            }

            set
            {
                // StartSearch may push this to 23:59:59 of the same day. Its notification then
                // shows the adjusted value in the bound control.
                this.dateFin = value;
                this.RaisePropertyChanged("DateFin");
            }
        }

        /// <summary>
        /// Public DateDeb property
        /// </summary>
        public DateTime DateDeb
        {
            get
            {
                return this.dateDeb;
            }

            set
            {
                // Compared with DateFin before any search runs. A DateDeb later than DateFin only
                // produces an error message.
                this.dateDeb = value;
                this.RaisePropertyChanged("DateDeb");
            }
        }

        /// <summary>
        /// Public property
        /// </summary>
        public ICommand Search { get; set; }

        /// <summary>
        /// Public property
        /// </summary>
        public ICommand MoreInfos { get; set; }

        /// <summary>
        /// Public property
        /// </summary>
        public ICommand SeePDF { get; set; }

        /// <summary>
        /// Enregistre les messages
        /// </summary>
        private void RegisterMessages()
        {
            // Msg envoyé pour une MAJ de la liste des catégories.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ObservableCollection<string>>
            (
                this, MessengerManager.MAJ_CATEGORIES, newCat => this.MaJCategories(newCat)
            );

            // Msg envoyé quand l'utilisateur clique sur logout.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<int>
            (
                this, MessengerManager.LOGOUT, logout => this.Logout(logout)
            );

            // Msg envoyé pour une MAJ d'une liste d'utilisateurs
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<User>
            (
                this, MessengerManager.MAJ_USERS, newUser => this.MaJUsers(newUser)
            );

            // Msg pour l'utilisateur actuel.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<User>
            (
                this, MessengerManager.OTHER_USER, newUser => this.ChangeUser(newUser)
            );

            // Msg envoyé par le viewmodel du graphique, pour afficher les résultats de la recherche dans la grille.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<SearchCategoryObject>
            (
                this, MessengerManager.START_SEARCH_CATEGORY, sco => this.GestionDetailsCategorie(sco)
            );
        }

        /// <summary>
        /// Méthode qui configure les paramètres d'une recherche dans la grille, 
        /// et ensuite qui lance celle-ci.
        /// </summary>
        /// <param name="sco">les paramètres d'une recherche.</param>
        private void GestionDetailsCategorie(SearchCategoryObject sco)
        {
            // Copies the message's parameters into the bound properties, because StartSearch reads
            // only these properties, and so the screen shows what was searched.
            this.DateDeb = sco.From;
            this.DateFin = sco.To;
            this.IsOtherPeriods = sco.IsOtherPeriods;
            this.IsVacances = sco.IsVacances;
            this.SelectedCategory = sco.Category;
            // Messages may carry the holiday-prefixed category name. Stripping it gives the plain
            // name that both branches of StartSearch expect: the holiday branch adds the prefix
            // back, and the ordinary branch compares the name directly.
            if (this.IsVacances)
            {
                // Replace removes every occurrence of "<Holidays> - ", not only a leading one. For
                // example, "<Holidays> - X" becomes "X".
                this.SelectedCategory = this.SelectedCategory.Replace(TallaVo.Languages.lang.Holidays + " - ", "");
            }
            // Set after the category. StartSearch compares this key with the current user's name
            // and with the first key of UserList.
            this.UserSelectedKey = sco.UserLinked;

            // The search runs with the same validation as the Search command, so a
            // message-triggered search can also show error boxes.
            this.StartSearch();
        }

        /// <summary>
        /// MaJ du user passé en param dans la liste des users, s'il n'est pas null.
        /// </summary>
        /// <param name="newUser">l'user à ajouter</param>
        private void MaJUsers(User newUser)
        {
            // A null user is ignored. A user whose Name is already a key makes Dictionary.Add
            // throw ArgumentException.
            if (newUser != null)
            {
                this.UserList.Add(newUser.Name, newUser);
            }
        }

        /// <summary>
        /// Modif du nom de l'user lié à l'actuel utilisateur.
        /// </summary>
        /// <param name="newUser">handler contenant le nvo nom</param>
        private void ChangeUser(User newUser)
        {
            if (newUser != null)
            {
                // Scans by NameFolder rather than by key, because the key is the user's Name,
                // which is the value being changed. ElementAt enumerates the dictionary from the
                // start on every call.
                int i = 0;
                while (i < this.UserList.Count && this.UserList.ElementAt(i).Value.NameFolder != newUser.NameFolder)
                {
                    i++;
                }

                // i reaching Count means no entry shares the new user's NameFolder.
                if (i == this.UserList.Count)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Utilisateur introuvable lors de la modification de ses paramètres.");
                }
                else
                {
                    // Removes the entry under its old Name and re-adds the user under the new
                    // Name. For example, folder F stored under "A" and renamed to "B" ends up as
                    // key "B" holding the new User object. If the new name is already another
                    // entry's key, Add throws.
                    this.UserList.Remove(this.UserList.ElementAt(i).Value.Name);
                    this.UserList.Add(newUser.Name, newUser);
                    // Selection moves to whatever key enumerates first, so a linked user chosen
                    // before the rename is no longer selected.
                    this.UserSelectedKey = this.UserList.Keys.ElementAt(0);
                }
            }
        }

        /// <summary>
        /// Réinitialisation généralisée.
        /// </summary>
        /// <param name="logout">Inutile</param>
        private void Logout(int logout)
        {
            // InitGen clears results, categories, dates and the total. UserList and
            // UserSelectedKey are left as they were. The int payload is not used.
            this.InitGen();
        }

        /// <summary>
        /// Maj de la liste des catégories dans la grille.
        /// </summary>
        /// <param name="newCat">nouvelle liste des catégories</param>
        private void MaJCategories(ObservableCollection<string> newCat)
        {
            // A fresh collection on each message, so repeated messages replace the list instead of
            // piling up duplicates.
            this.MyCategories = new ObservableCollection<string>();
            if (newCat != null)
            {
                foreach (string cat in newCat)
                {
                    this.MyCategories.Add(cat);
                }
            }

            // Car categories are always appended after the received ones. This is why the combo
            // box lists them even when the message carries none.
            this.AddCategoriesAuto();

            // AddCategoriesAuto adds at least DicoCategories.CARBURANT_AUTO, so the list is never
            // empty here and ElementAt(0) always finds an item. With a null or empty message, the
            // selection becomes that car category.
            this.SelectedCategory = this.MyCategories.ElementAt(0);
        }

        /// <summary>
        /// Recherche des utilisateurs existants.
        /// </summary>
        private void FindUsers()
        {
            // name, user
            this.UserList = new Dictionary<string, User>();
            // The UserManager.NO_USER entry goes in first, so the default selection and
            // StartSearch's "first key" test can point at the no-user choice.
            this.UserList.Add(UserManager.NO_USER, UserManager.NoUser);

            // On prend chaque user dans les xmls (sauf l'actuel)
            Dictionary<string, User> usersEnregistres = ViewModelLocator.ServiceFileXMLHandler.ReadUsers();
            // Each saved user is keyed by its Name. A saved name equal to UserManager.NO_USER, or
            // two users sharing a name, makes Add throw.
            foreach (User user in usersEnregistres.Values)
            {
                this.UserList.Add(user.Name, user);
            }

            // On sélectionne par défaut le 1er user de la liste.
            this.UserSelectedKey = this.UserList.Values.ElementAt(0).Name;
        }

        /// <summary>
        /// Initialisation des propriétés
        /// </summary>
        private void InitGen()
        {
            // Fresh empty collections mean GetMoreInfos, CreatePDF and the total start from
            // nothing after construction or logout.
            this.ListeComptesAffiches = new ObservableCollection<OperationBancaireAffichee>();
            // Listes vides : un rapport avant toute recherche ou après la déconnexion ne contient rien
            this.myOpes = new ObservableCollection<OperationBancaire>();
            this.myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
            this.myOpesVacs = new ObservableCollection<OpeBancaireVacances>();
            this.myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();
            // The placeholder value that StartSearch rejects until a real category is chosen.
            this.SelectedCategory = CategoriesManager.CHOOSE_CATEGORY;
            // Same text StartSearch writes when a search finds nothing.
            this.MontantGlobal = "Total: 0 €";
            // DateTime.Now carries the time of day. StartSearch's end-of-day adjustment fires only
            // when DateFin's seconds are zero.
            this.DateDeb = DateTime.Now;
            this.DateFin = DateTime.Now;
            // Before any category message arrives, only the car categories are offered.
            this.MyCategories = new ObservableCollection<string>();
            this.AddCategoriesAuto();
        }

        /// <summary>
        /// Ajoute les catégories relatives aux opés bancaires automobiles dans le cbox.
        /// </summary>
        private void AddCategoriesAuto()
        {
            // CARBURANT_AUTO is read statically, while the two other car lists come from this
            // instance.
            DicoCategories dico = new DicoCategories();

            // Catégorie carbu
            this.MyCategories.Add(DicoCategories.CARBURANT_AUTO);

            // Catégories autres
            foreach (string cat in dico.AutresCategoriesAuto)
            {
                // Skips the first entry of each list, and any later entry equal to it. For
                // example, a list [A, B, C] contributes B and C. CanExecuteDetailsOperation and
                // IsSelectedCarCategory still treat A as a car category, because they test the
                // whole list.
                if (cat != dico.AutresCategoriesAuto.ElementAt(0))
                {
                    this.MyCategories.Add(cat);
                }
            }

            // Catégories entretien
            foreach (string cat in dico.EntretienCategoriesAuto)
            {
                // Same rule for the maintenance list: its first entry is not offered in the combo
                // box.
                if (cat != dico.EntretienCategoriesAuto.ElementAt(0))
                {
                    this.MyCategories.Add(cat);
                }
            }
        }

        /// <summary>
        /// Plus d'infos sur l'opé séléctionnée.
        /// </summary>
        private void GetMoreInfos()
        {
            // The explicit -1 check reports a missing selection, even though
            // CanExecuteDetailsOperation already disables the button in that case.
            if (SelectedOpeIndex == -1)
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Sélectionnez une opération à détailler!");
            }
            else
            {
                // Re-checks that the selected row belongs to a car category. Only then can the
                // walk below, which reads myOpesAuto and myOpesAutoVac, correspond to the grid
                // rows.
                if (CanExecuteDetailsOperation())
                {
                    /**
                    * ATTENTION!!
                    * ici,on recherche d'abord l'opé dans ListeComptesAffiches et aussi le type:
                    * si l'opé est de type auto ou auto vacances.
                    * 
                    * ENSUITE, on recherche l'opé dans myOpesAuto ou myOpesAutoVac.
                    * 
                    * Il faut le faire comme ça car dans myOpesAuto et myOpesAutoVac il y a TOUTES les opés auto.
                    * Et il faut verifier les dates.
                    **/

                    int compteur = 0;
                    // currentAuto and currentVac index the last record consumed from each list,
                    // with -1 meaning none consumed. compteur counts grid rows replayed so far.
                    int currentAuto = -1;
                    int currentVac = -1;

                    // Boolean permettant de savoir si l'opé actuelle est originaire de myOpesAutoVac.
                    // Si true, l'opé choisie est dans myOpesAutoVac. Sinon, elle est dans myOpesAuto.
                    bool isVac = false;

                    // This loop replays the grid's ordering to find which car list the selected
                    // row came from. ListeComptesAffiches is built in ascending date order, so
                    // taking the earlier of the next myOpesAuto and next myOpesAutoVac operation,
                    // once per row up to SelectedOpeIndex, lands on the same operation. It relies
                    // on both lists being filled in the grid's order, as StartSearch does, and on
                    // the grid holding only car operations whenever this method runs.
                    while (compteur <= SelectedOpeIndex && currentAuto < myOpesAuto.Count && currentVac < myOpesAutoVac.Count)
                    {
                        // When both lists still have a record, the earlier date wins. Because the
                        // comparison is strict, an equal date takes the holiday record.
                        if (currentAuto + 1 < myOpesAuto.Count && currentVac + 1 < myOpesAutoVac.Count)
                        {
                            // Worked example: myOpesAuto holds days 1 and 5, myOpesAutoVac holds
                            // day 3, and SelectedOpeIndex is 1. Step 0: day 1 < day 3, so
                            // currentAuto becomes 0. Step 1: day 5 is not < day 3, so currentVac
                            // becomes 0 and isVac becomes true. compteur is 2 and the day-3
                            // holiday record is shown.
                            if (myOpesAuto.ElementAt(currentAuto + 1).DateOperation < myOpesAutoVac.ElementAt(currentVac + 1).DateOperation)
                            {
                                currentAuto += 1;
                                isVac = false;
                            }
                            else
                            {
                                currentVac += 1;
                                isVac = true;
                            }
                        }
                        else
                        {
                            // Reached when one of the two lists is exhausted; the walk then simply
                            // advances through the other one.
                            if (currentAuto + 1 < myOpesAuto.Count)
                            {
                                currentAuto += 1;
                                isVac = false;
                            }
                            else
                            {
                                if (currentVac + 1 < myOpesAutoVac.Count)
                                {
                                    currentVac += 1;
                                    isVac = true;
                                }
                            }
                        }

                        compteur += 1;
                    }

                    // compteur equals SelectedOpeIndex + 1 once the loop has replayed every row up
                    // to the selected one. isVac then tells which list the record is in, and
                    // currentAuto or currentVac gives its index.
                    if (compteur == SelectedOpeIndex + 1)
                    {
                        // C'est le même indice
                        if (isVac)
                        {
                            // The holiday car record is shown through its own ToString.
                            OpeBancaireAutoVacances resultVac = this.myOpesAutoVac.ElementAt(currentVac);
                            // Opé auto vacances.
                            ViewModelLocator.ServiceMessageBox.ShowInformation(resultVac.ToString());
                        }
                        else
                        {
                            // The car record is shown through its own ToString.
                            OperationBancaireAuto resultAuto = this.myOpesAuto.ElementAt(currentAuto);
                            // Opé auto.
                            ViewModelLocator.ServiceMessageBox.ShowInformation(resultAuto.ToString());
                        }
                    }

                    // Pour éviter tout bug d'affichage du bouton
                    SelectedOpeIndex = -1;
                }
            }
        }

        /// <summary>
        /// Ouvre le PDF sélectionné.
        /// </summary>
        private void OpenPDF()
        {
            // The explicit -1 check reports a missing selection, like in GetMoreInfos.
            if (SelectedOpeIndex == -1)
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Sélectionnez une opération à détailler!");
            }
            else
            {
                if (CanSeePDF())
                {
                    // CanSeePDF has just confirmed that this row's PdfLinked is not null.
                    string linkedPDF = ListeComptesAffiches.ElementAt(SelectedOpeIndex).PdfLinked;
                    try
                    {
                        // ServiceLoadHandler receives the stored PdfLinked value as it is.
                        ViewModelLocator.ServiceLoadHandler.OpenPDF(linkedPDF);
                    }
                    catch (Exception ex)
                    {
                        // On failure, a TallaVoException is built with code CGN-004, the caught
                        // message, a user-facing text and the user path from
                        // FilesManager.GetPathUser.
                        string pathOutput = FilesManager.GetPathUser();
                        TallaVoException exception = new TallaVoException("CGN-004", ex.Message, "Une erreur est survenue lors du chargement du PDF.", pathOutput);
                    }
                }
            }
        }

        /// <summary>
        /// Méthode permettant de faire une recherche dans la grille.
        /// </summary>
        private void StartSearch()
        {
            // Si les vérifs on déjà été faites, les lancer à nouveau est inutile.
            // Car ces message boxes s'affichent 2x.
            if (DateFin.Second == 0)
            {
                // Turns a midnight DateFin into 23:59:59 of that day, so the inclusive filters
                // keep records from the whole last day. Afterwards the seconds are 59, so a second
                // call leaves DateFin alone. A DateFin whose seconds are not zero is not changed.
                DateFin = DateFin.AddHours(23);
                DateFin = DateFin.AddMinutes(59);
                DateFin = DateFin.AddSeconds(59);
            }

            // Date Début situé avant date fin ou égales.
            if (DateDeb <= DateFin)
            {
                // Récupère le nom de l'utilisateur actuel.
                string actualUser = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser.Name;

                // Vérifs.
                if (this.IsVacances && this.UserSelectedKey.Equals(actualUser))
                {
                    // The current user's holiday records are always read under actualUser.
                    // Selecting that same user as the linked user would read them a second time,
                    // so the combination is refused before anything is cleared.
                    ViewModelLocator.ServiceMessageBox.ShowError("Votre comptabilité ne peut pas être associée à vous-même une 2ème fois!\nElle l'est déjà de base.");
                }
                else
                {
                    // Un item différent du 1er dans le cbox est sélectionné.
                    if (!SelectedCategory.Equals(CategoriesManager.CHOOSE_CATEGORY))
                    {
                        // Vider la liste au cas où une recherche plusieurs a déjà eu lieu.
                        this.ListeComptesAffiches.Clear();

                        // New list instances rather than Clear. GetMoreInfos and CreatePDF then
                        // see only this search's records, while the bound grid collection keeps
                        // its identity.
                        this.myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
                        this.myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();

                        // Liste des opés liées à l'user adminantcreator/default user.
                        this.myOpes = new ObservableCollection<OperationBancaire>();
                        // Liste des opés liées à l'user tiers lié au défault user.
                        this.myOpesVacs = new ObservableCollection<OpeBancaireVacances>();

                        // On ajoute les opérations bancaires inscrites pendant les périodes classiques.
                        if (this.IsOtherPeriods)
                        {
                            // Si ce n'est pas la catégorie voiture
                            if (!this.IsSelectedCarCategory())
                            {
                                // Category matching uses exact, case-sensitive string equality
                                // with SelectedCategory.
                                List<OperationBancaire> records = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancaires(DateDeb, DateFin);
                                foreach (OperationBancaire opBanc in records)
                                {
                                    // Vérif des dates une 2ème fois. Utile dans le cas où l'encodage de l'opération manuelle s'est déroulé dans une année, mais concernait une période d'une autre année.
                                    if (opBanc.DateOperation >= DateDeb && opBanc.DateOperation <= DateFin)
                                    {
                                        // Vérif que l'opé correspond a la catégorie sélectionné.
                                        if (opBanc.Categorie == this.SelectedCategory)
                                        {
                                            // On va chercher à insérer l'opé au bon endroit: Le plus récent au plus ancien.

                                            // Dans le cas d'une opé avec le cheque en montant négatif
                                            int i = 0;
                                            // Finds the first row whose date is not earlier, which
                                            // keeps the grid ascending. For example, grid dates
                                            // [day 2, day 7] and a new day 5: the loop stops at
                                            // index 1, and the result is [2, 5, 7]. A record with
                                            // an equal date goes before the existing one.
                                            while (i < this.ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(i).DateOperation < opBanc.DateOperation)
                                            {
                                                i++;
                                            }

                                            if (opBanc.IsCredite == false)
                                            {
                                                // Debits become negative on the record object
                                                // itself. The grid, the total and the PDF amounts
                                                // all use this signed value. For example, a 25 debit
                                                // becomes -25.
                                                opBanc.Montant *= -1;
                                            }

                                            // On insert le résultat
                                            if (i == ListeComptesAffiches.Count)
                                            {
                                                // i equal to Count means no later row exists, so the
                                                // record is appended.
                                                this.ListeComptesAffiches.Add(new OperationBancaireAffichee(opBanc));
                                            }
                                            else
                                            {
                                                this.ListeComptesAffiches.Insert(i, new OperationBancaireAffichee(opBanc));
                                            }

                                            // Appended in reader order, not grid order. The
                                            // ordinary section of the PDF follows this order.
                                            this.myOpes.Add(opBanc);
                                        } // if (opBanc.Categorie == ).
                                    } // if (opBanc.DateOperation >= DateDeb && opBanc.DateOperation <= DateFin)
                                } // foreach (OperationBancaire opBanc in records)
                            } // if (!this.IsSelectedCarCategory())
                            else
                            {
                                // Si c'est la catégorie voiture
                                List<OperationBancaireAuto> recordsAuto = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAuto(DateDeb, DateFin);
                                // Car categories have their own reader,
                                // ReadOperationsBancairesAuto, and go through the same date,
                                // category, sign and grid rules as ordinary records.
                                foreach (OperationBancaireAuto operationAuto in recordsAuto)
                                {
                                    if (operationAuto.DateOperation >= DateDeb && operationAuto.DateOperation <= DateFin)
                                    {
                                        if (operationAuto.Categorie == this.SelectedCategory)
                                        {
                                            int i = 0;
                                            // Same ordered insertion and sign rule as for ordinary
                                            // operations. myOpesAuto receives the operations in
                                            // the grid's order, which is the order GetMoreInfos
                                            // walks.
                                            while (i < this.ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(i).DateOperation < operationAuto.DateOperation)
                                            {
                                                i++;
                                            }

                                            if (operationAuto.IsCredite == false)
                                            {
                                                operationAuto.Montant *= -1;
                                            }

                                            if (i == ListeComptesAffiches.Count)
                                            {
                                                this.ListeComptesAffiches.Add(new OperationBancaireAffichee(operationAuto));
                                            }
                                            else
                                            {
                                                this.ListeComptesAffiches.Insert(i, new OperationBancaireAffichee(operationAuto));
                                            }

                                            // The count of strictly earlier records is the
                                            // insertion index, which keeps myOpesAuto ascending in
                                            // step with the grid. For example, [day 1, day 5] plus
                                            // day 3 gives index 1 and [1, 3, 5].
                                            this.myOpesAuto.Insert(this.myOpesAuto.Count(o => o.DateOperation < operationAuto.DateOperation), operationAuto);
                                        }
                                    }
                                }
                            } // Else if (!this.IsSelectedCarCategory())
                        }

                        // On ajoute les opé en vacances.
                        if (this.IsVacances)
                        {
                            // Si ce n'est pas la catégorie voiture
                            if (!this.IsSelectedCarCategory())
                            {
                                // Lecture des opés en vacances de l'utilisateur actuel.
                                List<OpeBancaireVacances> recordsVacances = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(DateDeb, DateFin, actualUser);

                                // On ajoute les opés en vacances de l'user lié à l'utilisateur actuel.
                                if (this.UserSelectedKey != this.UserList.Keys.ElementAt(0))
                                {
                                    // The linked user's holiday records are added only when the
                                    // selected key is not the first key of UserList. AddRange
                                    // appends them, and the grid insertion then interleaves them
                                    // by date.
                                    List<OpeBancaireVacances> recordsVacancesLinkedUser = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(DateDeb, DateFin, this.UserSelectedKey);
                                    recordsVacances.AddRange(recordsVacancesLinkedUser);
                                }

                                // Parcourt de toutes les opés.
                                foreach (OpeBancaireVacances opBanc in recordsVacances)
                                {
                                    // Besides the date range, a holiday record must carry the
                                    // category lang.Holidays + " - " + SelectedCategory.
                                    if (opBanc.DateOperation >= DateDeb && opBanc.DateOperation <= DateFin)
                                    {
                                        // Vérif que l'opé correspond a la catégorie sélectionné.
                                        if (opBanc.Categorie == TallaVo.Languages.lang.Holidays + " - " + this.SelectedCategory)
                                        {
                                            // On va chercher à insérer l'opé au bon endroit: Le plus récent au plus ancien.

                                            // Dans le cas d'une opé avec le cheque en montant négatif
                                            int i = 0;
                                            while (i < this.ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(i).DateOperation < opBanc.DateOperation)
                                            {
                                                i++;
                                            }

                                            if (opBanc.IsCredite == false)
                                            {
                                                opBanc.Montant *= -1;
                                            }

                                            // On insert le résultat
                                            if (i == ListeComptesAffiches.Count)
                                            {
                                                this.ListeComptesAffiches.Add(new OperationBancaireAffichee(opBanc));
                                            }
                                            else
                                            {
                                                this.ListeComptesAffiches.Insert(i, new OperationBancaireAffichee(opBanc));
                                            }

                                            // myOpesVacs follows the merged reader order: the
                                            // current user's records, then the linked user's.
                                            this.myOpesVacs.Add(opBanc);
                                        }
                                    }
                                }
                            } // if (!this.IsSelectedCarCategory())
                            else
                            {
                                // Si c'est la catégorie voiture
                                List<OpeBancaireAutoVacances> recordsVacancesAuto = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(DateDeb, DateFin, actualUser);

                                // On ajoute les opés en vacances de l'user lié à l'utilisateur actuel.
                                if (this.UserSelectedKey != this.UserList.Keys.ElementAt(0))
                                {
                                    // Same linked-user rule as for ordinary holiday records, using
                                    // the car holiday reader.
                                    List<OpeBancaireAutoVacances> recordsVacancesAutoLinkedUser = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(DateDeb, DateFin, this.UserSelectedKey);
                                    recordsVacancesAuto.AddRange(recordsVacancesAutoLinkedUser);
                                }

                                // Records from both users go through the sorted insert below, so
                                // their original order does not matter for the walk in
                                // GetMoreInfos.
                                foreach (OpeBancaireAutoVacances operationAuto in recordsVacancesAuto)
                                {
                                    if (operationAuto.DateOperation >= DateDeb && operationAuto.DateOperation <= DateFin)
                                    {
                                        // Vérif que l'opé correspond a la catégorie sélectionné.
                                        if (operationAuto.Categorie == TallaVo.Languages.lang.Holidays + " - " + this.SelectedCategory)
                                        {
                                            // On va chercher à insérer l'opé au bon endroit: Le plus récent au plus ancien.

                                            // Dans le cas d'une opé avec le cheque en montant négatif
                                            int i = 0;
                                            while (i < this.ListeComptesAffiches.Count && ListeComptesAffiches.ElementAt(i).DateOperation < operationAuto.DateOperation)
                                            {
                                                i++;
                                            }

                                            if (operationAuto.IsCredite == false)
                                            {
                                                operationAuto.Montant *= -1;
                                            }

                                            // On insert le résultat
                                            if (i == ListeComptesAffiches.Count)
                                            {
                                                this.ListeComptesAffiches.Add(new OperationBancaireAffichee(operationAuto));
                                            }
                                            else
                                            {
                                                this.ListeComptesAffiches.Insert(i, new OperationBancaireAffichee(operationAuto));
                                            }

                                            // Sorted insert by strictly earlier dates, the same
                                            // rule as myOpesAuto, which keeps myOpesAutoVac
                                            // ascending across both users' records.
                                            this.myOpesAutoVac.Insert(this.myOpesAutoVac.Count(o => o.DateOperation < operationAuto.DateOperation), operationAuto);
                                        }
                                    }
                                }
                            }
                        } // if (IsVacances)                    

                        // Maj du total de la colonne montant.
                        if (ListeComptesAffiches.Count == 0)
                        {
                            // An empty grid resets the total and tells the user. The four source
                            // lists stay empty for the PDF.
                            this.MontantGlobal = "Total: 0 €";
                            ViewModelLocator.ServiceMessageBox.ShowError("Aucune opération n'a été trouvée.");
                        }
                        else
                        {
                            // Sums the displayed rows, whose amounts already carry the debit sign.
                            double total = 0;
                            foreach (OperationBancaireAffichee operation in ListeComptesAffiches)
                            {
                                total += operation.Montant;
                            }

                            // Worked example: -25 + 40.1 - 3.333 = 11.767, shown as "Total: 11.77
                            // €". Math.Round sends exact midpoints to the even digit, and the
                            // number is formatted with the current culture's decimal separator.
                            MontantGlobal = "Total: " + Math.Round(total, 2) + " €";
                        }
                    } // Fin if - Une catégorie a été sélectionnée.
                    else
                    {
                        // Reached while the placeholder category is selected. The previous results
                        // stay on screen.
                        ViewModelLocator.ServiceMessageBox.ShowError("Aucune catégorie n'a été sélectionnée.");
                    }
                } // fin else Si un user différent de l'user actuel a bien été sélectionné et cbIsVac coché
            } // fin if Date Début situé avant date fin ou égales.
            else
            {
                // Reached when DateDeb is later than DateFin. The comparison happens after the
                // end-of-day adjustment, so both dates on the same day pass.
                ViewModelLocator.ServiceMessageBox.ShowError("Les dates encodées sont incohérentes.\nLa date de début doit être avant la date de fin.");
            }
        }

        /// <summary>
        /// Fonction permettant de créer un fichier PDF résumant le détail des opérations des résultats de la recherche.
        /// </summary>
        public override void CreatePDF()
        {
            // The report is one HTML string. Each HtmlBuilder call returns the string with its
            // markup added, so every Start call needs its matching End call before the pieces are
            // joined at the end.
            string html = HtmlBuilder.StartPageHtml(string.Empty);

            // Titre
            string htmlTitle = HtmlBuilder.AddBaliseFont("Résultat du détails par catégorie", 4, string.Empty, string.Empty);
            // The title gets underline, bold and center in that order, each wrapping the previous
            // result.
            htmlTitle = HtmlBuilder.AddBaliseUnderlined(htmlTitle);
            htmlTitle = HtmlBuilder.AddBaliseBold(htmlTitle);
            htmlTitle = HtmlBuilder.AddBaliseCenter(htmlTitle);

            // Paramètres de recherche.
            string htmlParam = HtmlBuilder.AddBaliseUnderlined("Paramètres:");
            htmlParam = HtmlBuilder.AddBaliseBold(htmlParam);

            // Dates use day/month/year with no zero padding; for example, day 3 of month 4 prints
            // as 3/4 followed by the year.
            string date1 = "Du " + this.DateDeb.Day + "/" + this.DateDeb.Month + "/" + this.DateDeb.Year;
            string date2 = "Au " + this.DateFin.Day + "/" + this.DateFin.Month + "/" + this.DateFin.Year;

            htmlParam = HtmlBuilder.StartTable(htmlParam);

            // Line 1
            htmlParam = HtmlBuilder.StartNewLineTable(htmlParam);

            htmlParam = HtmlBuilder.StartNewCellTable(htmlParam);
            htmlParam += date1;
            htmlParam = HtmlBuilder.EndNewCellTable(htmlParam);

            htmlParam = HtmlBuilder.StartNewCellTable(htmlParam);
            htmlParam += date2;
            htmlParam = HtmlBuilder.EndNewCellTable(htmlParam);

            htmlParam = HtmlBuilder.EndNewLineTable(htmlParam);

            // Line 2
            htmlParam = HtmlBuilder.StartNewLineTable(htmlParam);

            htmlParam = HtmlBuilder.StartNewCellTable(htmlParam);
            htmlParam += "Période(s) sélectionnée(s)";
            htmlParam = HtmlBuilder.EndNewCellTable(htmlParam);

            htmlParam = HtmlBuilder.StartNewCellTable(htmlParam);
            // Both flags give "Autres périodes - Vacances". Neither flag leaves the cell empty.
            string typePeriods = string.Empty;
            if (IsOtherPeriods)
            {
                typePeriods = "Autres périodes";
            }

            if (IsVacances)
            {
                if (typePeriods != string.Empty)
                {
                    typePeriods += " - ";
                }

                typePeriods += "Vacances";
            }

            htmlParam += typePeriods;
            htmlParam = HtmlBuilder.EndNewCellTable(htmlParam);

            htmlParam = HtmlBuilder.EndNewLineTable(htmlParam);

            // Line 3
            htmlParam = HtmlBuilder.StartNewLineTable(htmlParam);

            htmlParam = HtmlBuilder.StartNewCellTable(htmlParam);
            htmlParam += "Comptabilité liée à";
            htmlParam = HtmlBuilder.EndNewCellTable(htmlParam);

            htmlParam = HtmlBuilder.StartNewCellTable(htmlParam);
            // Utilisateur sélectionné
            string user = this.UserSelectedKey;
            // The no-user key is shown as readable text instead of the internal key.
            if (this.UserSelectedKey == UserManager.NO_USER)
            {
                user = "Aucun utilisateur";
            }

            htmlParam += user;
            htmlParam = HtmlBuilder.EndNewCellTable(htmlParam);

            htmlParam = HtmlBuilder.EndNewLineTable(htmlParam);

            // Line 4 Affiche les catégories sélectionnée
            htmlParam = HtmlBuilder.StartNewLineTable(htmlParam);

            htmlParam = HtmlBuilder.StartNewCellTable(htmlParam);
            htmlParam += "Catégorie";
            htmlParam = HtmlBuilder.EndNewCellTable(htmlParam);

            htmlParam = HtmlBuilder.StartNewCellTable(htmlParam);
            // Shows the category without the holiday prefix, as StartSearch and
            // GestionDetailsCategorie keep it.
            htmlParam += SelectedCategory;
            htmlParam = HtmlBuilder.EndNewCellTable(htmlParam);

            htmlParam = HtmlBuilder.EndNewLineTable(htmlParam);

            htmlParam = HtmlBuilder.EndTable(htmlParam);

            // Opérations bancaires
            string htmlOpeBancaires = string.Empty;

            // Sections come from the four source lists, not from ListeComptesAffiches, and each
            // appears only when its list has records. Amounts are the signed values left by
            // StartSearch.
            if (myOpes.Count > 0)
            {
                htmlOpeBancaires = HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires");
                htmlOpeBancaires = HtmlBuilder.AddBaliseParagraph(htmlOpeBancaires);
                htmlOpeBancaires = HtmlBuilder.AddBaliseNewLine(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewLineTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Date");
                htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Compte");
                htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Montant");
                htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Lieu");
                htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.EndNewLineTable(htmlOpeBancaires);
                // Rows follow myOpes, which is reader order rather than date order.
                foreach (OperationBancaire ope in this.myOpes)
                {
                    htmlOpeBancaires = HtmlBuilder.StartNewLineTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += ope.DateOperation.Day + "/" + ope.DateOperation.Month + "/" + ope.DateOperation.Year;
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += ope.NomCompteBancaire;
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += ope.Montant + "€";
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += ope.Lieu;
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.EndNewLineTable(htmlOpeBancaires);
                }

                htmlOpeBancaires = HtmlBuilder.EndTable(htmlOpeBancaires);
                htmlOpeBancaires = HtmlBuilder.AddBaliseNewLine(htmlOpeBancaires);
            }

            // Opérations bancaires vacances
            if (myOpesVacs.Count > 0)
            {
                // The holiday section adds a user column, filled from each record's NameUser.
                htmlOpeBancaires += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires effectuées lors des vacances"));
                htmlOpeBancaires = HtmlBuilder.AddBaliseNewLine(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewLineTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Date");
                htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Compte");
                htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Montant");
                htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Lieu");
                htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Utilisateur");
                htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                htmlOpeBancaires = HtmlBuilder.EndNewLineTable(htmlOpeBancaires);
                // Rows list the current user's records first, then the linked user's.
                foreach (OpeBancaireVacances ope in this.myOpesVacs)
                {
                    htmlOpeBancaires = HtmlBuilder.StartNewLineTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += ope.DateOperation.Day + "/" + ope.DateOperation.Month + "/" + ope.DateOperation.Year;
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += ope.NomCompteBancaire;
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += ope.Montant + "€";
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += ope.Lieu;
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += ope.NameUser;
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.EndNewLineTable(htmlOpeBancaires);
                }

                htmlOpeBancaires = HtmlBuilder.EndTable(htmlOpeBancaires);
                htmlOpeBancaires = HtmlBuilder.AddBaliseNewLine(htmlOpeBancaires);
            }

            // Classement des opé auto par véhicule
            if (myOpesAuto.Count > 0)
            {
                // Key = véhicule, value = opé en auto liée à ce véhicule
                Dictionary<string, List<OperationBancaireAuto>> classement = new Dictionary<string, List<OperationBancaireAuto>>();
                // Groups the car records by ModeleVoiture. A Dictionary enumerates Keys and Values
                // in matching order, so the key's position in Keys selects that key's list in
                // Values. Records keep myOpesAuto's ascending date order inside each group.
                foreach (OperationBancaireAuto opeAuto in this.myOpesAuto)
                {
                    if (classement.Keys.Contains(opeAuto.ModeleVoiture))
                    {
                        // Si le véhicule est déjà présent dans le dico, on ajoute simplement l'opé dans la liste
                        classement.Values.ElementAt(classement.Keys.ToList().IndexOf(opeAuto.ModeleVoiture)).Add(opeAuto);
                    }
                    else
                    {
                        // Sinon, il faut l'y ajouter avant l'ajout de l'opé dans la liste
                        List<OperationBancaireAuto> listTmp = new List<OperationBancaireAuto>();
                        listTmp.Add(opeAuto);
                        classement.Add(opeAuto.ModeleVoiture, listTmp);
                    }
                }

                // One table per vehicle, in the dictionary's enumeration order. Each list was
                // created holding one record, so ElementAt(0) always finds the vehicle name.
                foreach (List<OperationBancaireAuto> list in classement.Values)
                {
                    htmlOpeBancaires += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires liées au véhicule: " + list.ElementAt(0).ModeleVoiture));
                    htmlOpeBancaires = HtmlBuilder.AddBaliseNewLine(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewLineTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Date");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Compte");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Montant");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Lieu");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Litre acheté");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Km au compteur");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.EndNewLineTable(htmlOpeBancaires);
                    // Car rows add litres bought and the odometer reading to the common columns.
                    foreach (OperationBancaireAuto ope in list)
                    {
                        htmlOpeBancaires = HtmlBuilder.StartNewLineTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.DateOperation.Day + "/" + ope.DateOperation.Month + "/" + ope.DateOperation.Year;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.NomCompteBancaire;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.Montant + "€";
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.Lieu;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.LitresAchetes;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.KmCompteur;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.EndNewLineTable(htmlOpeBancaires);
                    }

                    htmlOpeBancaires = HtmlBuilder.EndTable(htmlOpeBancaires);
                    htmlOpeBancaires = HtmlBuilder.AddBaliseNewLine(htmlOpeBancaires);
                }
            }

            // Classement des opé auto vacs par véhicule
            if (myOpesAutoVac.Count > 0)
            {
                // Key = véhicule, value = opé en auto liée à ce véhicule
                Dictionary<string, List<OpeBancaireAutoVacances>> classement = new Dictionary<string, List<OpeBancaireAutoVacances>>();
                // The same grouping by vehicle for the car holiday records, keeping
                // myOpesAutoVac's date order inside each group.
                foreach (OpeBancaireAutoVacances opeAutoVac in this.myOpesAutoVac)
                {
                    if (classement.Keys.Contains(opeAutoVac.ModeleVoiture))
                    {
                        // Si le véhicule est déjà présent dans le dico, on ajoute simplement l'opé dans la liste
                        classement.Values.ElementAt(classement.Keys.ToList().IndexOf(opeAutoVac.ModeleVoiture)).Add(opeAutoVac);
                    }
                    else
                    {
                        // Sinon, il faut l'y ajouter avant l'ajout de l'opé dans la liste
                        List<OpeBancaireAutoVacances> listTmp = new List<OpeBancaireAutoVacances>();
                        listTmp.Add(opeAutoVac);
                        classement.Add(opeAutoVac.ModeleVoiture, listTmp);
                    }
                }

                // Holiday car tables also include the user column, between Lieu and the litres
                // column.
                foreach (List<OpeBancaireAutoVacances> list in classement.Values)
                {
                    htmlOpeBancaires += HtmlBuilder.AddBaliseParagraph(HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires, lors des vacances, liées au véhicule: " + list.ElementAt(0).ModeleVoiture));
                    htmlOpeBancaires = HtmlBuilder.AddBaliseParagraph(htmlOpeBancaires);
                    htmlOpeBancaires = HtmlBuilder.AddBaliseNewLine(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewLineTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Date");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Compte");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Montant");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Lieu");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Utilisateur");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Litre acheté");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                    htmlOpeBancaires += HtmlBuilder.AddBaliseUnderlined("Km au compteur");
                    htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                    htmlOpeBancaires = HtmlBuilder.EndNewLineTable(htmlOpeBancaires);
                    // One row per record, with the user's name before the litres and odometer
                    // values.
                    foreach (OpeBancaireAutoVacances ope in list)
                    {
                        htmlOpeBancaires = HtmlBuilder.StartNewLineTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.DateOperation.Day + "/" + ope.DateOperation.Month + "/" + ope.DateOperation.Year;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.NomCompteBancaire;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.Montant + "€";
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.Lieu;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.NameUser;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.LitresAchetes;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.StartNewCellTable(htmlOpeBancaires);
                        htmlOpeBancaires += ope.KmCompteur;
                        htmlOpeBancaires = HtmlBuilder.EndNewCellTable(htmlOpeBancaires);

                        htmlOpeBancaires = HtmlBuilder.EndNewLineTable(htmlOpeBancaires);
                    }

                    htmlOpeBancaires = HtmlBuilder.EndTable(htmlOpeBancaires);
                    htmlOpeBancaires = HtmlBuilder.AddBaliseNewLine(htmlOpeBancaires);
                }
            }

            // Création du fichier
            string htmlDate = HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);

            // Ajout des différents éléments HTML
            string contenu = htmlTitle;

            // Remarque: ajouter <br/> après le texte.
            contenu = HtmlBuilder.AddBaliseNewLine(contenu);
            // Final layout: title, parameter table, operation sections, then the creation date,
            // each followed by a line break.
            contenu += htmlParam;
            contenu = HtmlBuilder.AddBaliseNewLine(contenu);
            contenu += htmlOpeBancaires;
            contenu = HtmlBuilder.AddBaliseNewLine(contenu);
            contenu += htmlDate;

            html += contenu;

            // Closes the document that StartPageHtml opened.
            html = HtmlBuilder.EndPageHtml(html);

            // Nom du fichier choisi par l'utilisateur.
            string nomFichier = string.Empty;

            // The proposed name appends DateTime.Now, formatted with the current culture.
            nomFichier = ViewModelLocator.ServiceMessageBox.AskInfosToUser("Nom du fichier: ", "Sauvegarde du détails par catégorie", "DetailsCategorie_" + DateTime.Now);

            // A null or empty answer writes nothing and shows an error. Otherwise the file is
            // written to the current user's FolderOutput, taken from IHostProvider, and that
            // folder is shown to the user.
            if (!string.IsNullOrEmpty(nomFichier))
            {
                // Ensuite, on peut créer le pdf.
                ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(nomFichier, html, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
                ViewModelLocator.ServiceMessageBox.ShowInformation("Le pdf est maintenant disponible au chemin d'accès suivant:\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Aucun nom de fichier n'a été encodé.");
            }
        }

        /// <summary>
        /// méthode pour check si les éléments sélectionnés sont correctes, pour l'affichage du bouton MoreInfos.
        /// </summary>
        /// <returns>bool</returns>
        private bool CanExecuteDetailsOperation()
        {
            // Negative means no selection, so MoreInfos stays disabled.
            if (SelectedOpeIndex < 0)
            {
                return false;
            }
            else
            {
                // Reads the category of the selected grid row, which may be a holiday category.
                string category = ListeComptesAffiches.ElementAt(SelectedOpeIndex).Categorie;
                // The test accepts lang.Holidays anywhere in the name, while the removal below
                // always strips the first characters.
                if (category.Contains(TallaVo.Languages.lang.Holidays))
                {
                    // Holiday categories carry the lang.Holidays + " - " prefix that StartSearch
                    // also tests against; removing it leaves the plain category name to match
                    // against the car lists.
                    category = category.Remove(0, (TallaVo.Languages.lang.Holidays + " - ").Length);
                }

                DicoCategories dico = new DicoCategories();
                // The fuel category must match exactly. The two lists are tested whole, including
                // their first entries, which AddCategoriesAuto leaves out of the combo box.
                if (DicoCategories.CARBURANT_AUTO == category || dico.AutresCategoriesAuto.Contains(category) || dico.EntretienCategoriesAuto.Contains(category))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// méthode pour check si un PDF est lié à l'opé, pour l'affichage du bouton OpenPDF.
        /// </summary>
        /// <returns>bool</returns>
        private bool CanSeePDF()
        {
            // Negative means no selection, so SeePDF stays disabled.
            if (SelectedOpeIndex < 0)
            {
                return false;
            }
            else
            {
                string linkedPDF = ListeComptesAffiches.ElementAt(SelectedOpeIndex).PdfLinked;
                // Any non-null value enables the button, including an empty string.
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

        /// <summary>
        /// méthode pour check si la catégorie liée aux voitures est sélectionnée.
        /// </summary>
        /// <returns>bool</returns>
        private bool IsSelectedCarCategory()
        {
            // Reads the selected category, which never carries the holiday prefix, so one test
            // covers both the ordinary and the holiday branches of StartSearch.
            string category = this.SelectedCategory;

            DicoCategories dico = new DicoCategories();
            // The fuel test uses substring Contains, so any selected name containing
            // DicoCategories.CARBURANT_AUTO counts as a car category. The two lists use exact
            // element matching.
            if (category.Contains(DicoCategories.CARBURANT_AUTO) || dico.AutresCategoriesAuto.Contains(category) || dico.EntretienCategoriesAuto.Contains(category))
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
