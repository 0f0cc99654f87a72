/*
 * Lists the bank operations recorded for one car over a date range and merges them into a single
 * date-sorted list with a running total, as a view model for a details screen. StartSearch reads
 * non-holiday operations, holiday operations, or both, through the XML file handler and keeps them
 * in ListeComptesAffiches. It also keeps the same operation objects in myOpesAuto and
 * myOpesAutoVac, and those two collections are what GetMoreInfos and CreatePDF later read.
 * Messenger messages replace the car list, add or replace users, and reset the screen on logout.
 * InitGen sets the state that the commands and setters depend on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using TallaVo.Model.Datas;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Errors;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using ITallaVo.Services.Interfaces;

namespace TallaVo.ViewModel.Affichage
{
    public class DetailsVoitureViewModel : AbsTallaVoViewModel
    {
        /// <summary>
        /// Row index in ListeComptesAffiches; -1 means no row is selected. GetMoreInfos, OpenPDF
        /// and both command predicates read it before they index the list.
        /// </summary>
        private int selectedOpeIndex;
        private bool isVacances;
        private bool isOtherPeriods;
        /// <summary>
        /// Keyed by user Name. The constructor adds the UserManager.NO_USER entry first, and
        /// StartSearch treats the key at index 0 as "no associated user".
        /// </summary>
        private Dictionary<string, User> userList;
        /// <summary>
        /// Filled only by the UserSelectedKey setter, through TryGetValue on UserList.
        /// </summary>
        private User userSelected;
        /// <summary>
        /// Holds either a Modele key of listeVoitures or CarsManager.CHOOSE_CAR, which means no car
        /// is chosen.
        /// </summary>
        private string selectedCarKey;
        private string userSelectedKey;
        private string msgImmCar;
        private string montantGlobal;
        private DateTime dateDeb;
        private DateTime dateFin;
        /// <summary>
        /// Written directly by the SelectedCarKey setter's TryGetValue, so no VoitureGeree change
        /// notification is raised on that path.
        /// </summary>
        private Voiture voitureGeree;
        /// <summary>
        /// Keyed by Voiture.Modele, the same value StartSearch compares with each operation's
        /// ModeleVoiture.
        /// </summary>
        private Dictionary<string, Voiture> listeVoitures;
        /// <summary>
        /// Display rows of both operation kinds, kept in ascending DateOperation order by
        /// StartSearch's insertion loop.
        /// </summary>
        private ObservableCollection<OperationBancaireAffichee> listeComptesAffiches;
        /// <summary>
        /// Holiday operations kept by the last search, with debits already negated. GetMoreInfos
        /// and CreatePDF read them.
        /// </summary>
        private ObservableCollection<OpeBancaireAutoVacances> myOpesAutoVac;
        /// <summary>
        /// Non-holiday operations kept by the last search, with debits already negated, for the
        /// same two readers.
        /// </summary>
        private ObservableCollection<OperationBancaireAuto> myOpesAuto;
        private string uriPlaque;

        private ICommand search;
        private ICommand detailsOperation;
        private ICommand seePDF;

        /// <summary>
        /// The order of steps matters: UserList must exist before the UserSelectedKey setter looks
        /// a key up in it, and InitGen must create the collections before any command can run.
        /// </summary>
        public DetailsVoitureViewModel()
        {
            // Chargement des users et ajout des possibilités de comptabilité sur les users
            this.UserList = new Dictionary<string, User>();
            // Added first so that index 0 of the dictionary is the "no user" choice. StartSearch
            // and the initial selection both rely on that position.
            this.UserList.Add(UserManager.NO_USER, UserManager.NoUser);
            // Dictionary.Add throws ArgumentException if a name read here repeats an existing key,
            // including the NO_USER key.
            Dictionary<string, User> usersTmp = ViewModelLocator.ServiceFileXMLHandler.ReadUsers();
            foreach (User user in usersTmp.Values)
            {
                this.UserList.Add(user.Name, user);
            }
            // Selects the first entry, the NO_USER one. The setter then resolves userSelected from
            // UserList.
            UserSelectedKey = this.UserList.Values.ElementAt(0).Name;

            this.InitGen();
            this.RegisterMessages();
            // CHOOSE_CAR makes the setter skip the ListeVoitures lookup. That matters here because
            // ListeVoitures stays null until a MAJ_VOITURES message arrives.
            this.SelectedCarKey = CarsManager.CHOOSE_CAR;

            this.Search = new RelayCommand(StartSearch);
            // The CanExecuteDetailsOperation predicate disables MoreInfos until a row with a car
            // category is selected.
            this.MoreInfos = new RelayCommand(GetMoreInfos, CanExecuteDetailsOperation);
            // The CanSeePDF predicate disables SeePDF until the selected row carries a non-null
            // PdfLinked.
            this.SeePDF = new RelayCommand(OpenPDF, CanSeePDF);
            // Starts with no row selected, so both predicates return false at first.
            this.SelectedOpeIndex = -1;
            this.IsVacances = false;
            // By default only non-holiday operations are searched. The user can switch on holiday
            // operations or turn off the others.
            this.IsOtherPeriods = true;

        }

        /// <summary>
        /// Gets/Sets l'indice sélectionnée dans ListeCompteAffiches
        /// </summary>
        public int SelectedOpeIndex
        {
            get
            {
                // A value of -1 or any row index of ListeComptesAffiches.
                return selectedOpeIndex;
            }
            set
            {
                // The predicates of MoreInfos and SeePDF depend on this value, so the commands'
                // enabled state follows the selection.
                selectedOpeIndex = value;
                RaisePropertyChanged("SelectedOpeIndex");
            }
        }

        /// <summary>
        /// Gets si il est possible de générer un PDF selon la VM actuelle.
        /// </summary>
        public override bool CanCreatePDF
        {
            get
            {
                // Returns true with no condition. CreatePDF then prints whatever the last search
                // left behind and skips empty tables.
                return true;
            }
        }

        /// <summary>
        /// Gets/Sets si l'on veut les comptes de vacances
        /// </summary>
        public bool IsVacances
        {
            get
            {
                // When true, StartSearch adds holiday operations of the current user and, if one
                // is chosen, of the associated user.
                return isVacances;
            }
            set
            {
                isVacances = value;
                RaisePropertyChanged("IsVacances");
            }
        }

        /// <summary>
        /// Gets/Sets si l'on veut les autres comptes en dehors des vacances
        /// </summary>
        public bool IsOtherPeriods
        {
            get
            {
                // When true, StartSearch adds the non-holiday operations from
                // ReadOperationsBancairesAuto.
                return isOtherPeriods;
            }
            set
            {
                isOtherPeriods = value;
                RaisePropertyChanged("IsOtherPeriods");
            }
        }

        /// <summary>
        /// The collection bound for display. StartSearch clears this same instance instead of
        /// replacing it.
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
        /// The same dictionary the messenger handlers add to and replace entries in.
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
        /// Unlike the other properties, the setter raises no PropertyChanged. InitGen is its only
        /// writer in this class.
        /// </summary>
        public string UriPlaque
        {
            get
            {
                return uriPlaque;
            }
            set
            {
                uriPlaque = value;
            }
        }

        /// <summary>
        /// Text of the form "Total: &lt;sum&gt; €". StartSearch fills it from the signed amounts,
        /// and InitGen resets it.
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
        /// Gets/Sets le nom de l'utilisateur dont les Operations Bancaires liées aux vacances sont associées (defaut: aucun utilisateur).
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
                // The empty string skips the lookup. Any other key missing from UserList leaves
                // userSelected null, because TryGetValue writes the default value when it finds
                // nothing.
                if (userSelectedKey != string.Empty)
                {
                    // Writes the backing field directly, so no separate notification is raised for
                    // the resolved user.
                    this.UserList.TryGetValue(this.UserSelectedKey, out this.userSelected);
                }
                RaisePropertyChanged("UserSelectedKey");
            }
        }

        /// <summary>
        /// Gets/Sets la voiture à afficher
        /// </summary>
        public string SelectedCarKey
        {
            get
            {
                return selectedCarKey;
            }
            set
            {
                this.selectedCarKey = value;

                // Both null and CHOOSE_CAR clear the plate message instead of looking up a car.
                if (value != null && value != CarsManager.CHOOSE_CAR)
                {
                    // The plate text reaches the view through MsgImmCar, because this TryGetValue
                    // fills voitureGeree without notifying.
                    this.ListeVoitures.TryGetValue(value, out this.voitureGeree);
                    this.MsgImmCar = this.voitureGeree.PlaqueImmatriculation;
                }
                else
                {
                    // Keeps the plate label empty while no car is chosen.
                    this.MsgImmCar = string.Empty;
                }

                RaisePropertyChanged("SelectedCarKey");
            }
        }

        /// <summary>
        /// Gets/Sets le message de l'immatriculation d'une voiture à afficher
        /// </summary>
        public string MsgImmCar
        {
            get
            {
                return msgImmCar;
            }
            set
            {
                msgImmCar = value;
                RaisePropertyChanged("MsgImmCar");
            }
        }

        /// <summary>
        /// Gestion de la liste des voitures.
        /// </summary>
        public Dictionary<string, Voiture> ListeVoitures
        {
            get
            {
                return this.listeVoitures;
            }
            set
            {
                // Only MaJVoitures assigns this, after a MAJ_VOITURES message.
                this.listeVoitures = value;
                RaisePropertyChanged("ListeVoitures");
            }
        }

        /// <summary>
        /// Voiture en edition.
        /// </summary>
        public Voiture VoitureGeree
        {
            get
            {
                return this.voitureGeree;
            }
            set
            {
                // InitGen sets an empty Voiture here, so the bound car has a value before any
                // selection.
                this.voitureGeree = value;
                RaisePropertyChanged("VoitureGeree");
            }
        }

        /// <summary>
        /// La date de fin de la période de filtrage.
        /// </summary>
        public DateTime DateFin
        {
            get
            {
                return dateFin;
            }
            set
            {
                // StartSearch may push this value to 23:59:59 of the same day before it filters.
                dateFin = value;
                RaisePropertyChanged("DateFin");
            }
        }

        /// <summary>
        /// La date de début de la période de filtrage.
        /// </summary>
        public DateTime DateDeb
        {
            get
            {
                return dateDeb;
            }
            set
            {
                // This is an inclusive lower bound. Operations on or after this instant pass
                // StartSearch's filter.
                dateDeb = value;
                RaisePropertyChanged("DateDeb");
            }
        }

        // COMMANDES
        public ICommand Search
        {
            get
            {
                // Assigned once in the constructor. The setters of the three commands raise no
                // notification.
                return search;
            }
            set
            {
                search = value;
            }
        }

        public ICommand MoreInfos
        {
            get
            {
                // Backed by the field detailsOperation rather than a field named after the
                // property.
                return detailsOperation;
            }
            set
            {
                detailsOperation = value;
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

        /// <summary>
        /// Méthode permettant d'enregistrer différent messages pour recevoir les modifications.
        /// </summary>
        private void RegisterMessages()
        {
            // pour la mise à jour des listes des voitures
            Messenger.Default.Register<Dictionary<string, Voiture>>(this, MessengerManager.MAJ_VOITURES, (newVoitures) => this.MaJVoitures(newVoitures));
            // The int payload is ignored. Any LOGOUT message resets the screen through Logout.
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT, (logout) => this.Logout(logout));

            // pour la mise à jour des listes des users
            Messenger.Default.Register<User>(this, MessengerManager.MAJ_USERS, (newUser) => this.MaJUsers(newUser));
            // An OTHER_USER message carries edited settings for an existing user, and ChangeUser
            // swaps that user into UserList.
            Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, (newUser) => this.ChangeUser(newUser));
        }

        /// <summary>
        /// Méthode permettant de mettre à jour la liste des utilisateurs lors de l'envoi d'un nouvel utilisateur.
        /// </summary>
        /// <param name="newUser">le nouvel utilisateur envoyé.</param>
        private void MaJUsers(User newUser)
        {
            // A null message is ignored. A user whose Name is already a key makes Dictionary.Add
            // throw ArgumentException.
            if (newUser != null)
            {
                UserList.Add(newUser.Name, newUser);
            }
        }

        /// <summary>
        /// Finds the user by NameFolder rather than by Name, so a user whose Name changed can still
        /// be matched.
        /// </summary>
        private void ChangeUser(User newUser)
        {
            if (newUser != null)
            {
                int i = 0;
                // Linear scan over UserList.Values in enumeration order. It stops at the first
                // entry whose NameFolder matches.
                while (i < this.UserList.Count && this.UserList.Values.ElementAt(i).NameFolder != newUser.NameFolder)
                {
                    ++i;
                }

                // If i reached Count, no entry matched, and only an error message is shown.
                if (i == this.UserList.Count)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Utilisateur introuvable lors de la modification de ses paramètres.");
                }
                else
                {
                    // ElementAt(i) on the dictionary walks the same enumeration as Values, so it
                    // reaches the matched user. Its old Name is the key that gets removed.
                    this.UserList.Remove(this.UserList.ElementAt(i).Value.Name);
                    // Re-added under the new Name, which may differ from the removed key.
                    this.UserList.Add(newUser.Name, newUser);

                    // Selection falls back to the first key, so a removed key is never left
                    // selected.
                    this.UserSelectedKey = this.UserList.Keys.ElementAt(0);
                }
            }
        }

        /// <summary>
        /// Méthode permettant de mettre à jour la liste des voitures
        /// </summary>
        /// <param name="newVoitures">les nouvelles voitures à charger</param>
        private void MaJVoitures(Dictionary<string, Voiture> newVoitures)
        {
            // Rebuilds the dictionary from scratch and keys it by Modele. Two cars with the same
            // Modele make Add throw ArgumentException.
            this.ListeVoitures = new Dictionary<string, Voiture>();

            foreach (Voiture voiture in newVoitures.Values)
            {
                ListeVoitures.Add(voiture.Modele, voiture);
            }

            // The previous key may no longer exist in the new dictionary, so the selection returns
            // to CHOOSE_CAR. This also clears the plate message.
            this.SelectedCarKey = CarsManager.CHOOSE_CAR;
        }

        /// <summary>
        /// Méthode permettant d'éffectuer les traitements en cas de déconnexion.
        /// </summary>
        /// <param name="logout">le paramètre envoyé</param>
        private void Logout(int logout)
        {
            // Initialisation générale
            this.InitGen();

            // InitGen clears results, dates and totals, but ListeVoitures and UserList keep their
            // contents.
            this.SelectedCarKey = CarsManager.CHOOSE_CAR;
        }

        /// <summary>
        /// Méthode permettant d'initialiser les variables
        /// </summary>
        private void InitGen()
        {
            // Voiture selectionnée
            this.VoitureGeree = new Voiture();

            // Liste des comptes affichées
            this.ListeComptesAffiches = new ObservableCollection<OperationBancaireAffichee>();

            // Opérations de la dernière recherche, vides avant la première
            this.myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
            // Both start empty, so GetMoreInfos reports an error and CreatePDF prints no tables
            // before the first search.
            this.myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();

            // Montant des comptes affichées
            this.MontantGlobal = "Total: 0 €";

            // Cleared here; the SelectedCarKey setter refills it once a car is chosen.
            this.MsgImmCar = string.Empty;

            // Reset to the ImagesManager plate image. No notification is raised for it.
            this.UriPlaque = ImagesManager.IMG_PLAQUE;

            // Dates par défaut
            this.DateDeb = DateTime.Now;
            // Both dates carry the current time of day. StartSearch's end-of-day extension applies
            // only when DateFin has zero seconds.
            this.DateFin = DateTime.Now;
        }

        /// <summary>
        /// Méthode permettant d'obtenir des informations sur l'opération bancaire auto ciblée
        /// </summary>
        private void GetMoreInfos()
        {
            // Gives a message when no row is selected. The command predicate also returns false in
            // that case.
            if (this.SelectedOpeIndex == -1)
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Sélectionnez une opération à détailler!");
            }
            else
            {
                // Re-checks the category rule, so only car categories are detailed.
                if (this.CanExecuteDetailsOperation())
                {
                    int i = 0;
                    // Selected display row. The raw operation is then found again by comparing its
                    // DateOperation.
                    OperationBancaireAffichee ope = this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex);
                    bool errorSearch = false;

                    // Holiday rows are recognised by lang.Holidays in their category. Those rows are
                    // looked up in myOpesAutoVac, and all other rows in myOpesAuto.
                    if (ope.Categorie.Contains(TallaVo.Languages.lang.Holidays))
                    {
                        // Matches on DateOperation alone, and the first operation with an equal
                        // date wins. For two holiday fuel rows at the same instant, either row
                        // shows the details of whichever comes first in myOpesAutoVac.
                        while (i < this.myOpesAutoVac.Count && this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).DateOperation != this.myOpesAutoVac.ElementAt(i).DateOperation)
                        {
                            ++i;
                        }

                        // i is an index into myOpesAutoVac; if no match is found, i equals the
                        // count and ElementAt(i) is not evaluated.
                        if (i < this.myOpesAutoVac.Count && this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).DateOperation == this.myOpesAutoVac.ElementAt(i).DateOperation)
                        {
                            // Shows the raw operation's ToString text in an information box.
                            ViewModelLocator.ServiceMessageBox.ShowInformation(this.myOpesAutoVac.ElementAt(i).ToString());
                        }
                        else
                        {
                            // Reported once, after both branches, through the shared error message
                            // below.
                            errorSearch = true;
                        }
                    }
                    else
                    {
                        // Scans myOpesAuto with the same date-only matching used in the holiday
                        // branch.
                        while (i < this.myOpesAuto.Count && this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).DateOperation != this.myOpesAuto.ElementAt(i).DateOperation)
                        {
                            ++i;
                        }

                        // This applies the same bound and date check as in the holiday branch,
                        // but against myOpesAuto.
                        if (i < this.myOpesAuto.Count && this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).DateOperation == this.myOpesAuto.ElementAt(i).DateOperation)
                        {
                            // Shows the matched non-holiday operation's ToString text.
                            ViewModelLocator.ServiceMessageBox.ShowInformation(this.myOpesAuto.ElementAt(i).ToString());
                        }
                        else
                        {
                            errorSearch = true;
                        }
                    }

                    if (errorSearch)
                    {
                        ViewModelLocator.ServiceMessageBox.ShowError("Une erreur est survenue lors du traitement de l'opération.");
                    }

                    // The selection is cleared after every attempt, successful or not. The user
                    // must select a row again before the next details request.
                    this.SelectedOpeIndex = -1;
                }
            }
        }

        /// <summary>
        /// Permet d'ouvrir un fichier pdf en relation avec l'operation bancaire auto associée
        /// </summary>
        private void OpenPDF()
        {
            // Same no-selection message as in GetMoreInfos; the SeePDF predicate also blocks this
            // case.
            if (this.SelectedOpeIndex == -1)
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Sélectionnez une opération à détailler!");
            }
            else
            {
                // Re-checks that the row has a non-null PdfLinked before opening it.
                if (this.CanSeePDF())
                {
                    // PdfLinked holds a file name, which ServiceLoadHandler.OpenPDF resolves and
                    // opens.
                    string namePDF = this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).PdfLinked;

                    try
                    {
                        ViewModelLocator.ServiceLoadHandler.OpenPDF(namePDF);
                    }
                    catch (Exception err)
                    {
                        string pathUser = FilesManager.GetPathUser();
                        // Any exception from the loader is caught here. It is used to build a
                        // TallaVoException with code CGN-006, the original message, a French
                        // user-facing text and the user's folder path.
                        TallaVoException errorPDF = new TallaVoException("CGN-006", err.Message, "Une erreur est survenue lors du chargement du PDF.", pathUser);
                    }
                }
            }
        }

        /// <summary>
        /// Méthode permettant de démarrer la recherche
        /// </summary>
        private void StartSearch()
        {
            // A DateFin with zero seconds, such as midnight, is moved to 23:59:59 of the same day
            // so that the whole last day is included. After that its Second is 59, so a repeated
            // search does not extend it again.
            if (this.DateFin.Second == 0)
            {
                // Adding 23 h, then 59 min, then 59 s turns 00:00:00 into 23:59:59.
                DateFin = DateFin.AddHours(23);
                DateFin = DateFin.AddMinutes(59);
                DateFin = DateFin.AddSeconds(59);
            }
            
            // This check runs after the extension. A start at 10:15:30 and an end entered as
            // midnight of the same day passes, because the end has become 23:59:59.
            if (this.DateDeb > this.DateFin)
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Les dates encodées sont incohérentes.\nLa date de début doit être avant la date de fin.");
                return;
            }

            // The current user's name comes from the MainViewModel registered in SimpleIoc. It is
            // used both for the self-association check and as the owner of the holiday operations
            // read below.
            string currentUserName = SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser.Name;
            // The current user's holiday operations are read in every holiday search, so choosing
            // the same user as the associated one would add them twice.
            if (this.IsVacances && this.UserSelectedKey.Equals(currentUserName))
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Votre comptabilité ne peut pas être associée à vous-même une 2ème fois!\nElle l'est déjà de base.");
                return;
            }

            // Mise à vide des listes d'affichage
            if (!this.SelectedCarKey.Equals(CarsManager.CHOOSE_CAR))
            {
                // Clearing keeps the collection instance already bound to the view. The two raw
                // lists are replaced with new, empty ones.
                this.ListeComptesAffiches.Clear();
                this.myOpesAuto = new ObservableCollection<OperationBancaireAuto>();
                this.myOpesAutoVac = new ObservableCollection<OpeBancaireAutoVacances>();

                // The two flags are independent. With both on, the rows are merged; with both off,
                // nothing is read and the "no operation found" error follows.
                if (this.IsOtherPeriods)
                {
                    // The reader receives the range, yet each operation is still checked against
                    // both bounds below.
                    List<OperationBancaireAuto> opesBancaires = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAuto(this.DateDeb, this.DateFin);
                    foreach (OperationBancaireAuto opeBancaire in opesBancaires)
                    {
                        // Both bounds are inclusive.
                        if (opeBancaire.DateOperation >= this.DateDeb && opeBancaire.DateOperation <= this.DateFin)
                        {
                            // Keeps only operations whose ModeleVoiture equals the selected car's
                            // Modele key.
                            if (opeBancaire.ModeleVoiture == this.SelectedCarKey)
                            {
                                int i = 0;
                                // Finds the first row whose date is not earlier than the new one.
                                // With rows dated 1, 5 and 9, a new operation dated 5 gets i = 1
                                // and goes before the existing 5.
                                while (i < this.ListeComptesAffiches.Count && this.ListeComptesAffiches.ElementAt(i).DateOperation < opeBancaire.DateOperation)
                                {
                                    ++i;
                                }

                                if (opeBancaire.IsCredite == false)
                                {
                                    // Debits become negative on the operation object itself. The
                                    // display row, myOpesAuto, the total and the PDF therefore all
                                    // see the signed amount.
                                    opeBancaire.Montant *= -1;
                                }

                                // When no later row exists, i equals Count and the row is appended
                                // at the end.
                                if (i == this.ListeComptesAffiches.Count)
                                {
                                    this.ListeComptesAffiches.Add(new OperationBancaireAffichee(opeBancaire));
                                }
                                else
                                {
                                    this.ListeComptesAffiches.Insert(i, new OperationBancaireAffichee(opeBancaire));
                                }

                                // Kept so that GetMoreInfos and CreatePDF can reach the full
                                // operation behind each display row.
                                this.myOpesAuto.Add(opeBancaire);
                            }
                        }
                    }
                }

                // Holiday operations are merged into the same date-sorted list as the non-holiday
                // ones.
                if (this.IsVacances)
                {
                    // The current user's holiday operations for the range are read first.
                    List<OpeBancaireAutoVacances> opesAutoVacances = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(this.DateDeb, this.DateFin, currentUserName);
                    // The first key is the NO_USER entry added by the constructor. Any other
                    // selection appends that user's holiday operations as well.
                    if (this.UserSelectedKey != this.UserList.Keys.ElementAt(0))
                    {
                        List<OpeBancaireAutoVacances> opesAutoVacancesAssociees = ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancairesAutoVacances(this.DateDeb, this.DateFin, this.UserSelectedKey);
                        opesAutoVacances.AddRange(opesAutoVacancesAssociees);
                    }

                    // Applies the same bounds, car match, debit negation and ordered insertion as
                    // the non-holiday loop.
                    foreach (OpeBancaireAutoVacances opeBancaire in opesAutoVacances)
                    {
                        if (opeBancaire.DateOperation >= this.DateDeb && opeBancaire.DateOperation <= this.DateFin)
                        {
                            if (opeBancaire.ModeleVoiture == this.SelectedCarKey)
                            {
                                int i = 0;
                                while (i < this.ListeComptesAffiches.Count && this.ListeComptesAffiches.ElementAt(i).DateOperation < opeBancaire.DateOperation)
                                {
                                    ++i;
                                }

                                if (opeBancaire.IsCredite == false)
                                {
                                    opeBancaire.Montant *= -1;
                                }

                                if (i == this.ListeComptesAffiches.Count)
                                {
                                    this.ListeComptesAffiches.Add(new OperationBancaireAffichee(opeBancaire));
                                }
                                else
                                {
                                    this.ListeComptesAffiches.Insert(i, new OperationBancaireAffichee(opeBancaire));
                                }

                                // Kept for the holiday branch of GetMoreInfos and for the holiday
                                // table of CreatePDF.
                                this.myOpesAutoVac.Add(opeBancaire);
                            }
                        }
                    }
                }

                if (this.ListeComptesAffiches.Count == 0)
                {
                    // The total is reset explicitly, because an earlier search may have left a
                    // non-zero value.
                    this.MontantGlobal = "Total: 0 €";
                    ViewModelLocator.ServiceMessageBox.ShowError("Aucune opération n'a été trouvée.");
                }
                else
                {
                    // Sums the signed amounts. Credits of 100 and a debit of 30.5 give 69.5, shown
                    // as "Total: 69.5 €".
                    double res = 0;
                    foreach (OperationBancaire ele in this.listeComptesAffiches)
                    {
                        res += ele.Montant;
                    }

                    // Math.Round with two digits uses the default to-even rule for exact
                    // midpoints.
                    this.MontantGlobal = "Total: " + Math.Round(res, 2) + " €";
                }
            }
            else
            {
                // Reached when SelectedCarKey is still CHOOSE_CAR. The earlier results are left
                // untouched.
                ViewModelLocator.ServiceMessageBox.ShowError("Aucun compte n'a été sélectionné.");
            }
        }

        /// <summary>
        /// Méthode permettant de créer le PDF du détail par véhicule
        /// </summary>
        public override void CreatePDF()
        {
            // entête du pdf
            string corpsPDF = ServicesGeneraux.Model.HtmlBuilder.StartPageHtml(string.Empty);

            // titre du fichier pdf
            string title = ServicesGeneraux.Model.HtmlBuilder.AddBaliseFont("Résultat du détails par véhicule", 4);
            // The title is wrapped in font size 4, then underline, then bold, then center, in that
            // order.
            title = ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined(title);
            title = ServicesGeneraux.Model.HtmlBuilder.AddBaliseBold(title);
            title = ServicesGeneraux.Model.HtmlBuilder.AddBaliseCenter(title);

            // ligne 1 du tableau contenant les periodes sélectionées
            string tableRecap = ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Paramètres:");
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.AddBaliseBold(tableRecap);
            // Day, month and year are joined by slashes without zero padding, and the time of day
            // is dropped.
            string dateDebTable = "Du " + this.DateDeb.Day + "/" + this.DateDeb.Month + "/" + this.DateDeb.Year;
            string dateFinTable = "Au " + this.DateFin.Day + "/" + this.DateFin.Month + "/" + this.DateFin.Year;

            // affichage de la table
            // Ligne 1 - dates
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartTable(tableRecap);
            // Each HtmlBuilder call receives the text built so far, and the returned string is
            // kept.
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableRecap);
            tableRecap += dateDebTable;
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableRecap);
            tableRecap += dateFinTable;
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(tableRecap);

            // Ligne 2 - periode correspondance
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableRecap);
            tableRecap += "Période(s) sélectionnée(s)";
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableRecap);
            // Produces "Autres périodes", "Vacances", both joined by " - ", or an empty cell when
            // neither flag is set.
            string period = string.Empty;
            if (this.IsOtherPeriods)
            {
                period = "Autres périodes";
            }

            if (this.IsVacances)
            {
                if (period != string.Empty)
                {
                    period += " - ";
                }

                period += "Vacances";
            }

            tableRecap += period;
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(tableRecap);

            // Ligne 3 - utilisateur associé pour les vacances
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableRecap);
            tableRecap += "Comptabilité liée à";
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableRecap);
            string user = this.UserSelectedKey;
            // The NO_USER key is printed as "Aucun utilisateur" instead of its raw value.
            if (this.UserSelectedKey == UserManager.NO_USER)
            {
                user = "Aucun utilisateur";
            }

            tableRecap += user;
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(tableRecap);

            // Ligne 4 - véhicule
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableRecap);
            tableRecap += "Véhicule";
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(tableRecap);
            // Prints the current key, which is CHOOSE_CAR if no car is selected.
            tableRecap += this.SelectedCarKey;
            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(tableRecap);

            tableRecap = ServicesGeneraux.Model.HtmlBuilder.EndTable(tableRecap);

            // Affichage des différentes opes liées au véhicule hors vacances
            string corpsTmp = string.Empty;
            // The recap above reads the current filter properties, while this table reads the
            // operations kept by the last StartSearch.
            if (this.myOpesAuto.Count > 0)
            {
                // The heading takes the model from the first operation. All kept operations
                // matched the car that was selected at search time.
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseParagraph(ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires liées au véhicule: " + this.myOpesAuto.ElementAt(0).ModeleVoiture));
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(corpsTmp);
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Date");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Compte");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Montant");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Catégorie");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Lieu");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Litre acheté");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Km au compteur");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(corpsTmp);

                foreach (OperationBancaireAuto ele in this.myOpesAuto)
                {
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    // Same unpadded day/month/year format as the recap table.
                    corpsTmp += ele.DateOperation.Day + "/" + ele.DateOperation.Month + "/" + ele.DateOperation.Year;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.NomCompteBancaire;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    // Prints the signed amount, so debits appear negative.
                    corpsTmp += ele.Montant + "€";
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.Categorie;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.Lieu;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.LitresAchetes;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.KmCompteur;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(corpsTmp);
                }

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndTable(corpsTmp);
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(corpsTmp);
            }

            // Affichage des différentes opebanc liées au compte et à des vacances
            if (this.myOpesAutoVac.Count > 0)
            {
                // This section is written only when the last search kept holiday operations.
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseParagraph(ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("- Opérations bancaires, lors des vacances, liées au véhicule: " + this.myOpesAutoVac.ElementAt(0).ModeleVoiture));
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.AddBaliseParagraph(corpsTmp);
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(corpsTmp);
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Date");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Compte");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Montant");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Catégorie");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Lieu");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                // Holiday rows get an extra Utilisateur column because they may belong to the
                // current user or to the associated user.
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Utilisateur");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Litre acheté");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                corpsTmp += ServicesGeneraux.Model.HtmlBuilder.AddBaliseUnderlined("Km au compteur");
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(corpsTmp);

                foreach (OpeBancaireAutoVacances ele in this.myOpesAutoVac)
                {
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewLineTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.DateOperation.Day + "/" + ele.DateOperation.Month + "/" + ele.DateOperation.Year;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.NomCompteBancaire;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.Montant + "€";
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.Categorie;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.Lieu;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.NameUser;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.LitresAchetes;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.StartNewCellTable(corpsTmp);
                    corpsTmp += ele.KmCompteur;
                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewCellTable(corpsTmp);

                    corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndNewLineTable(corpsTmp);
                }

                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.EndTable(corpsTmp);
                corpsTmp = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(corpsTmp);
            }

            // partie du fichier pdf contenant les informations
            string createdOn = ServicesGeneraux.Model.HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);
            // The body is assembled in this order: title, recap table, operation tables, then the
            // creation timestamp.
            string contentPDF = title;
            contentPDF = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(contentPDF);
            contentPDF += tableRecap;
            contentPDF = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(contentPDF);
            contentPDF += corpsTmp;
            contentPDF = ServicesGeneraux.Model.HtmlBuilder.AddBaliseNewLine(contentPDF);
            contentPDF += createdOn;

            corpsPDF += contentPDF;
            // Closes the HTML page opened by StartPageHtml. The finished HTML is what gets written
            // as the PDF.
            corpsPDF = ServicesGeneraux.Model.HtmlBuilder.EndPageHtml(corpsPDF);

            // nom du fichier
            string fileName = string.Empty;

            // demande du nom du fichier
            fileName = ViewModelLocator.ServiceMessageBox.AskInfosToUser("Nom du fichier: ", "Sauvegarde du détails par véhicule", "DetailsVehicule_" + DateTime.Now);
            // A null or empty answer writes nothing and shows an error instead.
            if (!string.IsNullOrEmpty(fileName))
            {
                // Writes to the current user's FolderOutput obtained from IHostProvider. That same
                // folder is shown in the confirmation message.
                ViewModelLocator.ServiceFileHandlerBasique.WriteFilePDF(fileName, corpsPDF, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
                ViewModelLocator.ServiceMessageBox.ShowInformation("Le pdf est maintenant disponible au chemin d'accès suivant:\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Aucun nom de fichier n'a été encodé.");
            }
        }

        /// <summary>
        /// Permet de savoir si l'on peut détailler une opérations bancaire liée aux autos sélectionnée
        /// </summary>
        /// <returns>true si l'opération bancaire est de type détaillable, sinon false</returns>
        private bool CanExecuteDetailsOperation()
        {
            // This guard must come before ElementAt, because -1 would be out of range.
            if (this.SelectedOpeIndex < 0)
            {
                return false;
            }

            // The category of the selected display row decides whether it can be detailed.
            string categorie = this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).Categorie;
            if (categorie.Contains(TallaVo.Languages.lang.Holidays))
            {
                // When the category contains lang.Holidays, its prefix is dropped so the remainder
                // can be compared with the ordinary car categories.
                categorie = categorie.Remove(0, (TallaVo.Languages.lang.Holidays + " - ").Length);
            }

            DicoCategories dic = new DicoCategories();
            // Only fuel, other car categories and car maintenance categories allow details.
            if (DicoCategories.CARBURANT_AUTO == categorie || dic.AutresCategoriesAuto.Contains(categorie) || dic.EntretienCategoriesAuto.Contains(categorie))
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Gestion du click sur "Afficher le PDF lié"
        /// </summary>
        /// <returns>true si l'opération bancaire a un lien avec un pdf.</returns>
        private bool CanSeePDF()
        {
            // Rejects the -1 "no selection" value before indexing the list.
            if (this.SelectedOpeIndex < 0)
            {
                return false;
            }     

            string nomPDF = this.ListeComptesAffiches.ElementAt(this.SelectedOpeIndex).PdfLinked;
            // Only null means there is no link. An empty PdfLinked string still enables the
            // command.
            if (nomPDF != null)
            {
                return true;
            }

            return false;
        }
    }
}
