using GalaSoft.MvvmLight.Ioc;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using TallaVo.Model.Datas;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Messaging;

namespace TallaVo.ViewModel.Affichage
{
    /**
     * Regroupe les actions demandées sur les statistiques.
     */
    public class StatistiquesViewModel : AbsTallaVoViewModel
    {
        /// <summary>
        /// Keyed by user name, so two users with the same name cannot both be held, and Add throws
        /// on a duplicate key.
        /// </summary>
        private Dictionary<string, User> userList;
        private User userSelected;
        private Boolean isVacances;
        private Boolean isOtherPeriods;
        private DateTime dateDeb;
        private DateTime dateFin;
        private ObservableCollection<CategorieDepense> listeCategoriesAffichees;
        private ObservableCollection<String> listeCategories;
        private List<String> listeCategoriesAuto;
        private String userSelectedKey;
        private String totalGlobal;
        private String totalCredit;
        private String totalDepenses;
        private int selectedIndexCategory;

        /**
         * Constructeur de la classe StatistiquesViewModel.
         * Créée la liste des utilisateurs et initialise la page.
         * Initialise les ouvreurs de messages.
         * Initialise les commandes et les conditions pour y accéder.
         */
        public StatistiquesViewModel()
        {
            //On créée la liste des utilisateurs existants et on ajoute l'absence d'utilisateurs.
            UserList = new Dictionary<string, User>();
            // The no-user entry is added first because later code treats the first key as "no
            // linked user": the default selection, the reset in ChangeUser and the linked-account
            // test in GestionSearch all read ElementAt(0).
            UserList.Add(UserManager.NO_USER, UserManager.NoUser);
            // Any user whose name matches the no-user key, or another user already added, makes
            // Add throw and the constructor fail.
            Dictionary<String, User> usersTmp = ViewModelLocator.ServiceFileXMLHandler.ReadUsers();
            foreach (User userTmp in usersTmp.Values)
            {
                UserList.Add(userTmp.Name, userTmp);
            }

            //On sélectionne par défau le premier utilisateur de la liste.
            UserSelectedKey = UserList.Values.ElementAt(0).Name;
            // -1 means no DataGrid row is selected yet, which keeps the details command disabled
            // through CanHandleSearchDetails.
            this.SelectedIndexCategory = -1;
            // Messengers are registered before InitGen, so a category or user message sent during
            // construction is still received.
            this.RegisterMessengers();
            this.Search = new RelayCommand(this.GestionSearch);
            // The CanExecute condition guards the ElementAt(SelectedIndexCategory) call in
            // HandleSearchDetails against a negative index.
            this.SearchDetails = new RelayCommand(this.HandleSearchDetails, this.CanHandleSearchDetails);
            this.IsVacances = false;
            // By default the search covers regular periods only, so it does not trip the check
            // that rejects the user's own name as a linked user for holidays.
            this.IsOtherPeriods = true;
            this.InitGen();
            // Totals start as "0 €" so the screen shows a value before the first search, in the
            // same format GestionSearch writes.
            this.TotalCredit = "0 €";
            this.TotalDepenses = "0 €";
            this.TotalGlobal = "0 €";
        }

        /**
         * La liste des utilisateurs existant dans le fichier de sauvegarde des utilisateurs.
         */
        public Dictionary<String, User> UserList
        {
            get
            {
                return this.userList;
            }
            set
            {
                this.userList = value;
                RaisePropertyChanged("UserList");
            }
        }

        /**
         * La clef de la liste des utilisateurs est saisie afin de permettre d'accéder à l'utilisateur choisi par l'internaute.
         */
        public String UserSelectedKey
        {
            get
            {
                return this.userSelectedKey;
            }
            set
            {
                this.userSelectedKey = value;
                // An empty key keeps the previously selected user. Any other key not in UserList
                // makes TryGetValue set userSelected to null.
                if (this.userSelectedKey != string.Empty)
                {
                    // userSelected is written through the out parameter, so it can change without
                    // a notification of its own.
                    this.UserList.TryGetValue(this.UserSelectedKey, out this.userSelected);
                }
                RaisePropertyChanged("UserSelectedKey");
            }
        }

        /**
         * Le total global des sommes d'argents encodé dans la comptabilité journalière par l'utilisateur.
         * Le total global est affiché sur la page html de statistiques sous forme de String.
         */
        public String TotalGlobal
        {
            get
            {
                return totalGlobal;
            }
            set
            {
                totalGlobal = value;
                RaisePropertyChanged("TotalGlobal");
            }
        }

        /**
         * Le total créditeur des sommes d'argents encodé dans la comptabilité journalière par l'utilisateur.
         * Le total créditeur est affiché sur la page html de statistiques sous forme de String.
         */
        public String TotalCredit
        {
            get
            {
                return totalCredit;
            }
            set
            {
                totalCredit = value;
                RaisePropertyChanged("TotalCredit");
            }
        }

        /**
         * Le total débiteur des sommes d'argents encodé dans la comptabilité journalière par l'utilisateur.
         * Le total débiteur est affiché sur la page html de statistiques sous forme de String.
         */
        public String TotalDepenses
        {
            get
            {
                return totalDepenses;
            }
            set
            {
                totalDepenses = value;
                RaisePropertyChanged("TotalDepenses");
            }
        }

        /**
         * Permet de savoir si l'utilisateur peut créer un fichier PDF à partir des données affichées sur la page de statistiques.
         * Cette variable détermine l'accessibilité d'un bouton.
         */
        public override Boolean CanCreatePDF
        {
            get
            {
                return true;
            }
        }

        /**
         * Permet de savoir si l'utilisateur désire calculer les statistiques sur ses défraiements vacances.
         * Cette variable détermine l'état d'une checkbox.
         */
        public bool IsVacances
        {
            get
            {
                return this.isVacances;
            }
            set
            {
                this.isVacances = value;
                RaisePropertyChanged("IsVacances");
            }
        }

        /**
         * Permet de savoir si l'utilisateur désire calculer les statistiques sur une comptabilité en dehors des vacances.
         * Cette variable détermine l'état d'une checkbox.
         */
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

        /**
         * La date de fin calculée par l'utilisateur.
         */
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

        /**
         * La date de début calculée par l'utilisateur.
         */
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

        /**
         * Permet d'accéder à la commande de la recherche de statistiques générales.
         */
        public ICommand Search
        {
            get;
            set;
        }

        /**
         * Permet d'accéder à la commande de la recherche des premières 15 dépenses d'une catégorie choisi.
         */
        public ICommand SearchDetails
        {
            get;
            set;
        }

        /**
         * Permet d'accéder à la liste des catégories aux affichages des statistiques.
         */
        public ObservableCollection<CategorieDepense> ListeCategoriesAffichees
        {
            get
            {
                return listeCategoriesAffichees;
            }
            set
            {
                listeCategoriesAffichees = value;
                RaisePropertyChanged("ListeCategoriesAffichees");
            }
        }

        /**
         * L'index de la catégorie à afficher afin de sortir les 15 premières dépenses dans la catégorie.
         */
        public int SelectedIndexCategory
        {
            get
            {
                return this.selectedIndexCategory;
            }
            set
            {
                this.selectedIndexCategory = value;
                RaisePropertyChanged("SelectedIndexCategory");
            }
        }

        /**
         * Permet d'initialiser les observeurs de messages afin de réagir au bon moment (déclenchements d'actions spécifiques).
         */
        private void RegisterMessengers()
        {
            //On initialise le messager afin qu'il soit déclenché lorsqu'une demande de mise à jour des catégories est effectuée.
            Messenger.Default.Register<ObservableCollection<string>>(this, MessengerManager.MAJ_CATEGORIES, newCat => this.MaJCategories(newCat));

            //On initialise le messager afin qu'il soit déclenché lorsqu'une demande de déconnexion est effectuée.
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT, logout => this.Logout(logout));

            //On initialise le messager afin qu'il soit déclenché lorsqu'une demande de mise à jour de la liste des utilisateurs est effectuée.
            Messenger.Default.Register<User>(this, MessengerManager.MAJ_USERS, newUser => this.MaJUsers(newUser));

            //On initialise le messager afin qu'il soit déclenché lorsqu'une demande de changement d'utilisateur est effectuée.
            Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, newUser => this.ChangeUser(newUser));
        }

        /**
         * Permet de modifier la liste des utilisateurs existants pour le viewModel en cours.
         * @param newUser - l'utilisateur à intégrer à la liste.
         */
        private void MaJUsers(User newUser)
        {
            // Add throws if a user with the same name is already in the list.
            this.UserList.Add(newUser.Name, newUser);
        }

        /**
         * Permet de modifier un utilisateur dans la liste des utilisateurs existants pour le viewModel en cours.
         * Modifie par la même occasion l'utilisateur lié à la comptabilité en cours, soit lors du démarage soit lors du changement d'utilisateur (sélection via ComboBox).
         * @param newUser - l'utilisateur à modifier dans la liste.
         */
        private void ChangeUser(User newUser)
        {
            //On recherche l'utilisateur à changer. On détecte ainsi sa position dans la liste.
            int index = 0;
            // The match is on NameFolder rather than Name, so a user whose name has changed is
            // still found under the old entry.
            while (index < this.UserList.Count && UserList.Values.ElementAt(index).NameFolder != newUser.NameFolder)
            {
                index++;
            }

            // The loop ran to the end without a match, so the user is not in this list.
            if (index == this.UserList.Count)
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Utilisateur introuvable lors de la modification de ses paramètres.");
            }
            else
            {
                //On retire l'ancier utilisateur de la liste et on ajoute le nouvel utilisateur avec ses nouvelles données.
                UserList.Remove(this.UserList.ElementAt(index).Value.Name);
                this.UserList.Add(newUser.Name, newUser);
                // The selection goes back to the first key, the no-user entry, so any holiday link
                // chosen before is dropped.
                this.UserSelectedKey = this.UserList.Keys.ElementAt(0);
            }

        }

        /**
         * Permet de réinitialiser les attributs pour un nouvelle connexion.
         * @param logout non utilisé.
         */
        private void Logout(int logout)
        {
            // Logout resets dates, displayed categories and automatic categories. The user list,
            // user selection and period checkboxes are kept.
            this.InitGen();
        }

        /**
         * Permet de mettre à jour la liste des catégories.
         * @param newCat - la nouvelle liste des catégories. à utiliser.
         */
        private void MaJCategories(ObservableCollection<string> newCat)
        {
            // A new collection is built rather than keeping the sender's one, so later changes to
            // the sent collection do not reach this list. GestionSearch needs this list to have
            // been filled by at least one MAJ_CATEGORIES message.
            this.listeCategories = new ObservableCollection<String>();

            foreach (String cat in newCat)
            {
                this.listeCategories.Add(cat);
            }
        }

        /**
         * Permet d'initialiser les valeurs par défaut des attributs et valeurs utiles pour ce ViewModel.
         */
        private void InitGen()
        {
            //La liste des catégories à afficher de base est vide, on l'initialise au démarrage et on la vide lors de la déconnexion.
            //On initialise toutes les dates par défaut à la date actuelle.
            this.ListeCategoriesAffichees = new ObservableCollection<CategorieDepense>();
            // Both dates start at the current time, seconds included, so the end-of-day extension
            // in GestionSearch only applies if the seconds happen to be zero.
            this.DateDeb = DateTime.Now;
            this.DateFin = DateTime.Now;

            //On récupère les catégories par défaut de la comptabilité.
            DicoCategories dico = new DicoCategories();
            this.listeCategoriesAuto = new List<String>();
            
            //On copie les catégories automatisées de la comptabilité afin de pouvoir disposer toujours d'une liste avec les informations complètes.
            foreach (String cat in dico.AutresCategoriesAuto)
            {
                //On n'ajoute pas le sélectionneur de catégories.
                if (cat != dico.AutresCategoriesAuto.ElementAt(0))
                    this.listeCategoriesAuto.Add(cat);
            }

            //On copie les catégories automatisées du défraiement de la comptabilité afin de pouvoir disposer toujours d'une liste avec les informations complètes.
            foreach (String cat in dico.EntretienCategoriesAuto)
            {
                //On n'ajoute pas le sélectionneur de catégories.
                if (cat != dico.EntretienCategoriesAuto.ElementAt(0))
                    this.listeCategoriesAuto.Add(cat);
            }
        }

        /**
         * Permet de sortir les 15 premières dépenses cumulées de la catégorie choisie par l'utilisateur.
         */
        private void HandleSearchDetails()
        {
            //On vérifie le cas échéant que la période omplète, encodée dans le formulaire de recherche fourni par l'interface statistiques, est conforme.
            String message = this.CheckDatas();

            // CheckDatas always starts its message with this header, so an unchanged header means
            // no error was added. The two strings must stay identical.
            if (message != "Certains champs obligatoires n'ont pas été remplis:\n")
            {
                ViewModelLocator.ServiceMessageBox.ShowError(message);
            }
            else
            {
                //Si les données sont conformes, alors on peut lancer la recherche dans les 15 premières dépenses de la catégorie sélectionnée.
                String categorie = ListeCategoriesAffichees.ElementAt(this.SelectedIndexCategory).NomCategorie;

                SearchCategoryObject search = new SearchCategoryObject();
                search.Category = categorie;
                search.From = DateDeb;
                search.To = DateFin;
                search.IsOtherPeriods = this.IsOtherPeriods;
                search.IsVacances = this.IsVacances;
                // The linked user goes out as the selected key, which may be the no-user key, and
                // not as a User object.
                search.UserLinked = this.UserSelectedKey;

                // This view model does not run the search. It only sends the criteria for whoever
                // listens on START_SEARCH_CATEGORY.
                Messenger.Default.Send(search, MessengerManager.START_SEARCH_CATEGORY);
            }
        }

        /**
         * Check les données encodées par l'internaute dans le formulaire de recherche de la page statistiques.
         * @return message - retourne les messages d'erreur générés. Retourne un message vide en cas d'absence d'erreur.
         */
        private String CheckDatas()
        {
            // The header is the "no error" value. Callers compare the result to this exact text,
            // so each check appends to it and never replaces it.
            String message = "Certains champs obligatoires n'ont pas été remplis:\n";

            //On vérifie si le type de comptabilité a bien été sélectionné.
            if (this.IsOtherPeriods == false && this.IsVacances == false)
            {
                message = message + "\n- Vous devez sélectionner au moins un type de périodes:\n-- Vacances et/ou autres périodes.";
            }

            //On vérifie si les dates encodées sont bien cohérentes.
            if (this.DateDeb > this.DateFin)
            {
                message = message + "\n- Les dates encodées sont incohérentes.\n-- La date de début doit être avant la date de fin.";
            }

            // The current user comes from the MainViewModel registered in SimpleIoc, and its
            // CurrentUser must be set before the holiday check reads Name.
            User currentUser = SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser;

            //On vérifie si la comptabilité que l'on désire consulter se distingue de celle de l'utilisateur, afin d'éviter des boucles.
            if (this.IsVacances == true && UserSelectedKey.Equals(currentUser.Name))
            {
                message = message + "\n- Votre comptabilité ne peut pas être associée à vous-même une 2ème fois!\nElle l'est déjà de base.";
            }

            return message;
        }

        /**
         * Permet de gérer la recherche des statistiques suite au clique sur le bouton de recherche.
         */
        private void GestionSearch()
        {
            //Si la date de fin ne possède pas d'heures, alors on les rajoute. Cette étape permet l'affichage correcte des datas corespondantes à la date (pas d'arret à minuit pendant la journée).
            if (DateFin.Second == 0)
            {
                DateFin = DateFin.AddHours(23);
                DateFin = DateFin.AddMinutes(59);
                DateFin = DateFin.AddSeconds(59);
            }

            //On vérifie les datas encodées par l'utilisateur.
            String message = this.CheckDatas();

            if (message != "Certains champs obligatoires n'ont pas été remplis:\n")
            {
                ViewModelLocator.ServiceMessageBox.ShowError(message);
            }
            else
            {
                //On récupère l'utilisateur en cours d'utilisation.
                String currentUser = SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser.Name;

                // The displayed list is cleared and rebuilt on each search, so the totals never
                // add up across searches.
                this.ListeCategoriesAffichees.Clear();

                //On vérifie si l'utilisateur que veut consulter ses statistiques sur la comptabilité d'autres périodes.
                if (this.IsOtherPeriods)
                {
                    //On récupère la liste des opérations bancaires donnée pour ladite période.
                    List<OperationBancaire> opeBancaire = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancaires(DateDeb, DateFin);
                    List<OperationBancaireAuto> opeBancaireAuto = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAuto(DateDeb, DateFin);

                    //On remplit la liste des catégories d'affichage avec les catégories du dictionnaire sur base de la comptabilité journalière de l'utilisateur.
                    foreach (String cat in listeCategories)
                    {
                        //On n'intègre pas la première catégorie de la liste (Symbole de sélection des catégories).
                        if (cat != listeCategories.ElementAt(0))
                        {
                            this.ListeCategoriesAffichees.Add(new CategorieDepense(cat));
                        }
                    }

                    //On ajoute également les catégories automatisées à la liste.
                    foreach (String cat in this.listeCategoriesAuto)
                    {
                        this.ListeCategoriesAffichees.Add(new CategorieDepense(cat));
                    }

                    //On catégorise les opérations bancaires de la période.
                    for (int i = 0; i < opeBancaire.Count; i++)
                    {
                        //On vérifie que les dates encodées sont comprises dans la période étudiée.
                        if (opeBancaire.ElementAt(i).DateOperation >= this.DateDeb && opeBancaire.ElementAt(i).DateOperation <= this.DateFin )
                        {

                            int index = 0;
                            //On sélectionne le bon index lié à la catégorie de l'opération bancaire, afin de pourvoir accéder à la collection adéquate.
                            while (index < ListeCategoriesAffichees.Count && opeBancaire.ElementAt(i).Categorie != ListeCategoriesAffichees.ElementAt(index).NomCategorie)
                            {
                                index++;
                            }

                            //Si la donnée est un débit, on le rend négatif via une multiplication par (-1).
                            if (!opeBancaire.ElementAt(i).IsCredite)
                            {
                                // The sign is changed on the object in the list that was read, so
                                // debits are held as negatives from here on. TotalDebit therefore
                                // adds up negative amounts, and credit plus debit gives the
                                // balance.
                                opeBancaire.ElementAt(i).Montant = opeBancaire.ElementAt(i).Montant * (-1);
                            }

                            //Si l'index est à la taille de la liste, alors la catégorie n'a pas encore été créée de base. Donc on la créée puis on y intègre l'opération sélectionnée.
                            if (index == ListeCategoriesAffichees.Count)
                            {
                                // A category found in no list gets its own entry built with the
                                // amount, so the operation still appears in the totals.
                                this.ListeCategoriesAffichees.Add(new CategorieDepense(opeBancaire.ElementAt(i).Categorie, opeBancaire.ElementAt(i).Montant));
                            }
                            else //On incrémente le total crédit ou débit de la catégorie actuelle en fonction de l'opération.
                            {
                                if (opeBancaire.ElementAt(i).IsCredite)
                                {
                                    this.ListeCategoriesAffichees.ElementAt(index).TotalCredit = this.ListeCategoriesAffichees.ElementAt(index).TotalCredit + opeBancaire.ElementAt(i).Montant;
                                }
                                else
                                {
                                    this.ListeCategoriesAffichees.ElementAt(index).TotalDebit = this.ListeCategoriesAffichees.ElementAt(index).TotalDebit + opeBancaire.ElementAt(i).Montant;
                                }
                            }
                        }
                    }

                    //On répète l'opération pour une comptabilité d'autres périodes, mais cette fois-ci pour les opérations automatisées.
                    //On répète donc le même code de catégorisation.
                    for (int i = 0; i < opeBancaireAuto.Count; i++)
                    {
                        if (opeBancaireAuto.ElementAt(i).DateOperation >= this.DateDeb && opeBancaireAuto.ElementAt(i).DateOperation <= this.DateFin)
                        {

                            int index = 0;
                            while (index < ListeCategoriesAffichees.Count && opeBancaireAuto.ElementAt(i).Categorie != ListeCategoriesAffichees.ElementAt(index).NomCategorie)
                            {
                                index++;
                            }

                            if (!opeBancaireAuto.ElementAt(i).IsCredite)
                            {
                                opeBancaireAuto.ElementAt(i).Montant = opeBancaireAuto.ElementAt(i).Montant * (-1);
                            }

                            if (index == ListeCategoriesAffichees.Count)
                            {
                                this.ListeCategoriesAffichees.Add(new CategorieDepense(opeBancaireAuto.ElementAt(i).Categorie, opeBancaireAuto.ElementAt(i).Montant));
                            }
                            else
                            {
                                if (opeBancaireAuto.ElementAt(i).IsCredite)
                                {
                                    this.ListeCategoriesAffichees.ElementAt(index).TotalCredit = this.ListeCategoriesAffichees.ElementAt(index).TotalCredit + opeBancaireAuto.ElementAt(i).Montant;
                                }
                                else
                                {
                                    this.ListeCategoriesAffichees.ElementAt(index).TotalDebit = this.ListeCategoriesAffichees.ElementAt(index).TotalDebit + opeBancaireAuto.ElementAt(i).Montant;
                                }
                            }
                        }
                    }
                }
                
                //On vérifie si l'utilisateur que veut consulter ses statistiques sur la comptabilité des vacances.
                if (this.IsVacances == true)
                {

                    //On récupère la liste des opérations bancaires donnée pour ladite période.
                    List<OpeBancaireAutoVacances> opeBancaireVacancesAuto = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(DateDeb, DateFin, currentUser);
                    List<OpeBancaireVacances> opeBancaireVacances = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(DateDeb, DateFin, currentUser);

                    //Si le compte de l'utilisateur est associé à celui d'un autre utilisateur, alors on ajoute également les dépenses de défraiement de ce dernier.
                    if (UserSelectedKey != UserList.Keys.ElementAt(0))
                    {
                        List<OpeBancaireAutoVacances> opeBancaireVacancesAutoTmp = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(DateDeb, DateFin, UserSelectedKey);
                        List<OpeBancaireVacances> opeBancaireVacancesTmp = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesVacances(DateDeb, DateFin, UserSelectedKey);

                        // The linked user's operations are appended, so both users' amounts go
                        // into the same categories.
                        opeBancaireVacancesAuto.AddRange(opeBancaireVacancesAutoTmp);
                        opeBancaireVacances.AddRange(opeBancaireVacancesTmp);
                    }
                    
                    
                    //On remplit la liste des catégories d'affichage avec les catégories du dictionnaire sur base de la comptabilité de défraiement de l'utilisateur.
                    foreach (String cat in listeCategories)
                    {
                        //On n'intègre pas la première catégorie de la liste (Symbole de sélection des catégories).
                        if (cat != listeCategories.ElementAt(0))
                        {
                            //Contrai à la comptabilité d'autres périodes, on préfixe les noms des catégories afin de signifier que cette dépense est une dépense de défraiement.
                            this.ListeCategoriesAffichees.Add(new CategorieDepense(TallaVo.Languages.lang.Holidays + " - " + cat));
                        }
                    }

                    //On ajoute également les catégories automatisées à la liste.
                    foreach (String cat in this.listeCategoriesAuto)
                    {
                        this.ListeCategoriesAffichees.Add(new CategorieDepense(TallaVo.Languages.lang.Holidays + " - " + cat));
                    }

                    //On catégorise les opérations bancaires du défraiement.
                    for (int i = 0; i < opeBancaireVacances.Count; i++)
                    {
                        //On vérifie que les dates encodées sont comprises dans la période étudiée.
                        if (opeBancaireVacances.ElementAt(i).DateOperation >= this.DateDeb && opeBancaireVacances.ElementAt(i).DateOperation <= this.DateFin)
                        {

                            int index = 0;

                            //On sélectionne le bon index lié à la catégorie de l'opération bancaire, afin de pourvoir accéder à la collection adéquate.
                            while (index < ListeCategoriesAffichees.Count && opeBancaireVacances.ElementAt(i).Categorie != ListeCategoriesAffichees.ElementAt(index).NomCategorie)
                            {
                                index++;
                            }

                            //Si la donnée est un débit, on le rend négatif via une multiplication par (-1).
                            if (!opeBancaireVacances.ElementAt(i).IsCredite)
                            {
                                // Debits become negative here as in the regular-period loop, and
                                // the object in the list that was read is changed.
                                opeBancaireVacances.ElementAt(i).Montant = opeBancaireVacances.ElementAt(i).Montant * (-1);
                            }

                            //Si l'index est à la taille de la liste, alors la catégorie n'a pas encore été créée de base. Donc on la créée puis on y intègre l'opération sélectionnée.
                            if (index == ListeCategoriesAffichees.Count)
                            {
                                this.ListeCategoriesAffichees.Add(new CategorieDepense(opeBancaireVacances.ElementAt(i).Categorie, opeBancaireVacances.ElementAt(i).Montant));
                            }
                            else //On incrémente le total crédit ou débit de la catégorie actuelle en fonction de l'opération.
                            {
                                if (opeBancaireVacances.ElementAt(i).IsCredite)
                                {
                                    this.ListeCategoriesAffichees.ElementAt(index).TotalCredit = this.ListeCategoriesAffichees.ElementAt(index).TotalCredit + opeBancaireVacances.ElementAt(i).Montant;
                                }
                                else
                                {
                                    this.ListeCategoriesAffichees.ElementAt(index).TotalDebit = this.ListeCategoriesAffichees.ElementAt(index).TotalDebit + opeBancaireVacances.ElementAt(i).Montant;
                                }
                            }
                        }
                    }

                    //On répète l'opération pour une comptabilité de défraiement, mais cette fois-ci pour les opérations automatisées.
                    //On répète donc le même code de catégorisation.
                    for (int i = 0; i < opeBancaireVacancesAuto.Count; i++)
                    {
                        if (opeBancaireVacancesAuto.ElementAt(i).DateOperation >= this.DateDeb && opeBancaireVacancesAuto.ElementAt(i).DateOperation <= this.DateFin)
                        {

                            int index = 0;
                            while (index < ListeCategoriesAffichees.Count && opeBancaireVacancesAuto.ElementAt(i).Categorie != ListeCategoriesAffichees.ElementAt(index).NomCategorie)
                            {
                                index++;
                            }

                            if (!opeBancaireVacancesAuto.ElementAt(i).IsCredite)
                            {
                                opeBancaireVacancesAuto.ElementAt(i).Montant = opeBancaireVacancesAuto.ElementAt(i).Montant * (-1);
                            }

                            if (index == ListeCategoriesAffichees.Count)
                            {
                                this.ListeCategoriesAffichees.Add(new CategorieDepense(opeBancaireVacancesAuto.ElementAt(i).Categorie, opeBancaireVacancesAuto.ElementAt(i).Montant));
                            }
                            else
                            {
                                if (opeBancaireVacancesAuto.ElementAt(i).IsCredite)
                                {
                                    this.ListeCategoriesAffichees.ElementAt(index).TotalCredit = this.ListeCategoriesAffichees.ElementAt(index).TotalCredit + opeBancaireVacancesAuto.ElementAt(i).Montant;
                                }
                                else
                                {
                                    this.ListeCategoriesAffichees.ElementAt(index).TotalDebit = this.ListeCategoriesAffichees.ElementAt(index).TotalDebit + opeBancaireVacancesAuto.ElementAt(i).Montant;
                                }
                            }
                        }
                    }
                }

                //On met à jour les valeurs totales.
                //On met aussi à jour, pour chaque catégorie, les totaux affichés.
                //On met également à jour la valeur du total global.
                //On met également à jour la couleur du total de chaque catégorie en fonction du solde de la catégorie.
                Double globalDep = 0;
                Double globalCre = 0;
                foreach (CategorieDepense cat in ListeCategoriesAffichees)
                {
                    // Debits are negative, so credit plus debit is the balance. Credit 120.5 and
                    // debit -80.25 give "40.25 €". The number is formatted with the current
                    // culture.
                    cat.TotalGlobal = Math.Round(cat.TotalCredit + cat.TotalDebit, 2) + " €";
                    cat.TotalCreditAffiche = Math.Round(cat.TotalCredit, 2) + " €";
                    cat.TotalDebitAffiche = Math.Round(cat.TotalDebit, 2) + " €";

                    globalDep = globalDep + Math.Round(cat.TotalDebit, 2);
                    globalCre = globalCre + Math.Round(cat.TotalCredit, 2);

                    // A zero balance counts as positive and is shown in black. Only a strictly
                    // negative balance gets the red code.
                    if (cat.TotalCredit + cat.TotalDebit >= 0)
                    {
                        cat.CodeForegroundTotal = "#FF000000";
                    }
                    else
                    {
                        cat.CodeForegroundTotal = "#FFB80404";
                    }
                }

                this.TotalCredit = Math.Round(globalCre, 2) + " €";
                // Debits are summed as negatives, so the expenses total is shown with a minus
                // sign, for example "-80.25 €".
                this.TotalDepenses = Math.Round(globalDep, 2) + " €";
                // The global total is credits plus the negative debits, that is the net balance
                // over all displayed categories.
                this.TotalGlobal = Math.Round(globalCre + globalDep, 2) + " €";
            }
        }

        /**
         * Permet d'exporter les données encodées par l'utilisateur dans un fichier pdf
         */
        public override void CreatePDF()
        {
            //On démarre la page html pour la comptabilité.
            String content = HtmlBuilder.StartPageHtml("");

            //On créée une ligne à la page html qui reprend l'affichage des données sélectionées sous forme d'un paragraphe mis en forme en HTML.
            String paragrapheTitle = HtmlBuilder.AddBaliseFont("Résultat des statistiques", 4, string.Empty, string.Empty);
            paragrapheTitle = HtmlBuilder.AddBaliseUnderlined(paragrapheTitle);
            paragrapheTitle = HtmlBuilder.AddBaliseBold(paragrapheTitle);
            paragrapheTitle = HtmlBuilder.AddBaliseCenter(paragrapheTitle);

            String title = HtmlBuilder.AddBaliseUnderlined("Paramètres:");
            title = HtmlBuilder.AddBaliseBold(title);

            // Day and month are not zero-padded, so day 5 of month 3 is written "5/3".
            String dateDebut = "Du " + DateDeb.Day + "/" + DateDeb.Month + "/" + DateDeb.Year;
            String dateFinale = "Au " + DateFin.Day + "/" + DateFin.Month + "/" + DateFin.Year;

            title = HtmlBuilder.StartTable(title);
            title = HtmlBuilder.StartNewLineTable(title);
            title = HtmlBuilder.StartNewCellTable(title);
            title = title + dateDebut;
            title = HtmlBuilder.EndNewCellTable(title);
            title = HtmlBuilder.StartNewCellTable(title);
            title = title + dateFinale;
            title = HtmlBuilder.EndNewCellTable(title);
            title = HtmlBuilder.EndNewLineTable(title);
            title = HtmlBuilder.StartNewLineTable(title);
            title = HtmlBuilder.StartNewCellTable(title);
            title = title + "Période(s) sélectionnée(s)";
            title = HtmlBuilder.EndNewCellTable(title);
            title = HtmlBuilder.StartNewCellTable(title);

            // The label depends on the checkboxes at export time, not on those used for the last
            // search, so it can differ from the exported rows.
            String periodes = string.Empty;

            if (this.IsOtherPeriods == true)
            {
                periodes = "Autres périodes";
            }

            if (this.IsVacances == true)
            {
                // The separator is only added when both period types are ticked, which gives
                // "Autres périodes - Vacances".
                if (periodes != string.Empty)
                {
                    periodes = periodes + " - ";
                }

                periodes = periodes + "Vacances";
            }

            title = title + periodes;
            title = HtmlBuilder.EndNewCellTable(title);
            title = HtmlBuilder.EndNewLineTable(title);
            title = HtmlBuilder.StartNewLineTable(title);
            title = HtmlBuilder.StartNewCellTable(title);
            title = title + "Comptabilité liée à";
            title = HtmlBuilder.EndNewCellTable(title);
            title = HtmlBuilder.StartNewCellTable(title);
            String utilisateurLie = this.UserSelectedKey;

            //On vérifie si l'utilisateur a décidé de ne pas lier sa comptabilité vacances avec une autre utilisateur. Si c'est le cas, alors on entre le nom en dur pour des questions améliorations de clarté.
            if (this.UserSelectedKey == UserManager.NO_USER)
            {
                utilisateurLie = "Aucun utilisateur";
            }

            title = title + utilisateurLie;
            title = HtmlBuilder.EndNewCellTable(title);
            title = HtmlBuilder.EndNewLineTable(title);
            title = HtmlBuilder.EndTable(title);

            //On démarre un tableau à 4 colonnes afin de permettre l'ajout en HTML des catégories et de leur total crédit et débit.
            String datas = HtmlBuilder.StartTable("");

            //On démarre la première ligne, contenant les noms des colonnes.
            datas = HtmlBuilder.StartNewLineTable(datas);

            //On ajoute une première colonne à cette première ligne, qui contient le nom de la première colonne de données : le nom de la catégorie.
            datas = HtmlBuilder.StartNewCellTable(datas);
            //On souligne ce texte afin de le distinguer du reste. On remplit cette colonne.
            datas = datas + HtmlBuilder.AddBaliseUnderlined("Catégorie");

            datas = HtmlBuilder.EndNewCellTable(datas);

            //On ajoute une deuxième colonne de contenu.
            datas = HtmlBuilder.StartNewCellTable(datas);
            //On remplit cette deuxième colonne avec le nom de la seconde colonne, souligné.
            datas = datas + HtmlBuilder.AddBaliseUnderlined("Total");

            datas = HtmlBuilder.EndNewCellTable(datas);

            //On ajoute une troisième colonne

            datas = HtmlBuilder.StartNewCellTable(datas);
            //On remplit cette troisième colonne avec le nom de la troisième colonne, souligné.
            datas = datas + HtmlBuilder.AddBaliseUnderlined("Rentrées");

            datas = HtmlBuilder.EndNewCellTable(datas);

            //On ajoute une quatrième colonne de contenu.
            datas = HtmlBuilder.StartNewCellTable(datas);
            //On remplit cette quatrième et dernière colonne avec le nom de la quatrième colonne, souligné.
            datas = datas + HtmlBuilder.AddBaliseUnderlined("Dépenses");

            datas = HtmlBuilder.EndNewCellTable(datas);

            datas = HtmlBuilder.EndNewLineTable(datas);

            //Ensuite, pour chaque catégorie, on génère une ligne dans le tableau.
            foreach (CategorieDepense cat in ListeCategoriesAffichees)
            {
                datas = HtmlBuilder.StartNewLineTable(datas);
                datas = HtmlBuilder.StartNewCellTable(datas);

                //On met le nom de la catégorie à afficher.
                datas = datas + cat.NomCategorie;

                datas = HtmlBuilder.EndNewCellTable(datas);
                datas = HtmlBuilder.StartNewCellTable(datas);

                //On ajoute l'affichage du total de la catégorie.
                datas = datas + cat.TotalGlobal;

                datas = HtmlBuilder.EndNewCellTable(datas);
                datas = HtmlBuilder.StartNewCellTable(datas);

                //On ajoute l'affichage du total crédit.
                datas = datas + cat.TotalCreditAffiche;

                datas = HtmlBuilder.EndNewCellTable(datas);
                datas = HtmlBuilder.StartNewCellTable(datas);

                //On ajoute l'affichage du total débit.
                datas = datas + cat.TotalDebitAffiche;

                datas = HtmlBuilder.EndNewCellTable(datas);

                datas = HtmlBuilder.EndNewLineTable(datas);
            }

            datas = HtmlBuilder.EndTable(datas);
            datas = HtmlBuilder.AddBaliseCenter(datas);

            //Lorsque l'exportation a été réalisée, on notifie l'utilisateur en rajoutant la date de création du document en fin de document.
            string footer = HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);

            //On génère la dernière parti du contenu à afficher.
            string finalContent = paragrapheTitle;
            //On rajoute une ligne blanche.
            finalContent = HtmlBuilder.AddBaliseNewLine(finalContent);
            finalContent = finalContent + title;
            finalContent = HtmlBuilder.AddBaliseNewLine(finalContent);
            finalContent = finalContent + datas;
            finalContent = HtmlBuilder.AddBaliseNewLine(finalContent);
            finalContent = finalContent + footer;

            //On met à jour la variable de contenu finalisé.
            content = content + finalContent;

            //On clôture le fichier en fin.
            content = HtmlBuilder.EndPageHtml(content);

            //Via une boîte de dialogue, on récupère le nom du fichier à créer que l'utilisateur désire, pour autant bien sûr qu'il ait bien encodé un nom pour son fichier.
            String name = string.Empty;

            // The suggested name holds the current date and time formatted with the current
            // culture.
            name = ViewModelLocator.ServiceMessageBox.AskInfosToUser("Nom du fichier: ", "Sauvegarde des statistiques", "Statistiques_" + DateTime.Now);

            // A null or empty answer, such as a cancelled dialog, creates no file and reports an
            // error.
            if (!string.IsNullOrEmpty(name))
            {
                //On exporte le fichier PDF avec les données choisies dans le dossier de sortie de l'utilisateur.
                ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(name, content, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
                ViewModelLocator.ServiceMessageBox.ShowInformation("Le pdf est maintenant disponible au chemin d'accès suivant:\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            {
                //On notifie qu'aucun nom n'a été encodé au cas échéant.
                ViewModelLocator.ServiceMessageBox.ShowError("Aucun nom de fichier n'a été encodé.");
            }
        }

        /**
         * Permet de savoir si la commande peut être utilisée (condition de disponibilité).
         * Après vérification, retourne un code d'utilisation disponible ou non.
         */
        private bool CanHandleSearchDetails()
        {
            //On vérifie si l'index sélectionné en xaml est bon, c'est-à-dire si l'utilisateur a bien cliqué au moins une fois dans la DataGrid.
            if (SelectedIndexCategory < 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
