/*
 * Maintains the user's list of category names. It loads the list when a user connects and adds or
 * deletes entries. After each change it saves the whole list through CategoriesManager and
 * broadcasts it on MAJ_CATEGORIES so other listeners can refresh. The two commands built in
 * InitCommands share ListeCategories, SelectedCategorie and NomCategorie with the view. After a
 * successful change, a confirmation text is set and a DispatcherTimer clears it a few seconds
 * later. When the list is sorted, the entry at index 0 stays first.
 */
using TallaVo.Languages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace TallaVo.ViewModel.Profil
{
    public class GestionCategoriesViewModel : AbsTallaVoViewModel
    {
        #region Attributs

        /// <summary>
        /// Null until the first confirmation; StartTimerMsgConfirm replaces it with a new instance
        /// each time, and StopTimerMsgConfirm stops the current one.
        /// </summary>
        DispatcherTimer timerMsgConfirm;
        /// <summary>
        /// Ticks left before the confirmation text is cleared; StartTimerMsgConfirm sets it to 5
        /// and GestionTimerMsgConfirm counts it down.
        /// </summary>
        private int decompteTimerMsgConfirm;
        private int canvasTopMsgConfirm;

        private string nomCategorie;
        private string selectedCategorie;
        private string msgConfirm;
        private ObservableCollection<string> listeCategories;

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur principal de GestionCategoriesViewModel
        /// </summary>
        public GestionCategoriesViewModel()
            : base()
        {
            // ListeCategories stays null until the first USER_CONNECTED message runs
            // MaJCategories, because nothing else here fills it.
            RegisterMessages();
            CanvasTopMsgConfirm = 416;
            InitCommands();
        }

        #endregion

        #region Commandes

        public ICommand AjouterCategorie { get; set; }

        public ICommand SupprCategorie { get; set; }

        #endregion

        #region Propriétés

        public string MsgConfirm
        {
            get { return msgConfirm; }
            set { msgConfirm = value; RaisePropertyChanged("MsgConfirm"); }
        }

        public string NomCategorie
        {
            get { return nomCategorie; }
            set { nomCategorie = value; RaisePropertyChanged("NomCategorie"); }
        }

        public string SelectedCategorie
        {
            get { return selectedCategorie; }
            set { selectedCategorie = value; RaisePropertyChanged("SelectedCategorie"); }
        }

        public ObservableCollection<string> ListeCategories
        {
            get { return listeCategories; }
            set { listeCategories = value; RaisePropertyChanged("ListeCategories"); }
        }

        public int CanvasTopMsgConfirm
        {
            get { return canvasTopMsgConfirm; }
            set { canvasTopMsgConfirm = value; RaisePropertyChanged("CanvasTopMsgConfirm"); }
        }

        #region Propriétés Override/New/Virtuelles

        public override bool CanCreatePDF
        {
            get { return false; }
        }

        #endregion

        #endregion

        #region Méthodes

        /// <summary>
        /// Méthode d'initialisation du générale. Utilisée lorsqu'un nouvel utilisteur se connecte.
        /// </summary>
        private void InitGen()
        {
            NomCategorie = string.Empty;
            // CHOOSE_CATEGORY is the same value that ExecuterSupprCategorie refuses to delete.
            SelectedCategorie = CategoriesManager.CHOOSE_CATEGORY;
            MsgConfirm = string.Empty;
        }

        private void InitCommands()
        {
            AjouterCategorie = new RelayCommand(ExecuterAjoutCategorie);
            SupprCategorie = new RelayCommand(ExecuterSupprCategorie);
        }

        #region Messager

        /// <summary>
        /// Méthode d'enregistrement des messages.
        /// </summary>
        private void RegisterMessages()
        {
            // The User payload is not used; any connection reloads the list and resets the form.
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED, (user) => HandleNewUserConnected());
        }

        #endregion

        #region Gestionnaire de messages

        /// <summary>
        /// Méthode de gestion du message de connexion d'un nouvel utilisateur.
        /// </summary>
        private void HandleNewUserConnected()
        {
            // MaJCategories runs first and selects element 0. InitGen then overrides that
            // selection with CHOOSE_CATEGORY and clears the name field and the confirmation text.
            MaJCategories();
            InitGen();
        }

        #endregion

        #endregion

        #region Méthodes liées à la Gestion des catégories

        /// <summary>
        /// Méthode de récupération des catégories.
        /// </summary>
        private void MaJCategories()
        {
            // Replaces the whole collection, so bindings receive the new instance. ElementAt(0) on
            // the next line expects at least one entry and throws on an empty list.
            ListeCategories = CategoriesManager.ReadAllCategories();
            SelectedCategorie = ListeCategories.ElementAt(0);
            // Sends the collection instance itself, so receivers that keep the reference also see
            // later in-place Add, Remove and Clear calls made here.
            Messenger.Default.Send<ObservableCollection<string>>(ListeCategories, MessengerManager.MAJ_CATEGORIES);
        }

        /// <summary>
        /// Méthode de suppression d'une catégorie.
        /// </summary>
        private void ExecuterSupprCategorie()
        {
            // "Choisir une catégorie..." n'est pas une catégorie : il reste en tête de la liste.
            if (SelectedCategorie == null || SelectedCategorie == CategoriesManager.CHOOSE_CATEGORY)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorCategoryNotMentionned);
                return;
            }
            // Remove deletes the first equal string. The list is saved only after the removal and
            // the selection reset, so storage matches what is shown.
            ListeCategories.Remove(SelectedCategorie);
            SelectedCategorie = CategoriesManager.CHOOSE_CATEGORY;
            CategoriesManager.WriteAllCategories(ListeCategories);

            MsgConfirm = lang.MsgConfirmCategoryDeleted;
            // Delete and add use different CanvasTopMsgConfirm values (416 here, 175 after an
            // add), and each raises a change for bindings.
            CanvasTopMsgConfirm = 416;
            StartTimerMsgConfirm();

            Messenger.Default.Send<ObservableCollection<string>>(ListeCategories, MessengerManager.MAJ_CATEGORIES);
        }

        #endregion

        #region Méthodes liées à l'ajout d'une catégorie

        /// <summary>
        /// Méthode d'ajout d'une catégorie aux catégories existantes.
        /// </summary>
        private void ExecuterAjoutCategorie()
        {
            // The duplicate check comes before the empty check. Contains uses case-sensitive
            // string equality, so "Auto" is refused when "Auto" exists but "auto" is accepted.
            if (ListeCategories.Contains(NomCategorie))
            {
                ViewModelLocator.ServiceMessageBox.ShowInformation(lang.ErrorCategoryAlreadyExists);
            }
            else
            {
                if (NomCategorie != string.Empty)
                {
                    ListeCategories.Add(NomCategorie);
                    // Sorting comes before saving and broadcasting, so storage and receivers get
                    // the ordered list.
                    TrierListeCategories();
                    CategoriesManager.WriteAllCategories(ListeCategories);

                    Messenger.Default.Send<ObservableCollection<string>>(ListeCategories, MessengerManager.MAJ_CATEGORIES);

                    MsgConfirm = lang.MsgConfirmCategoryAdded;
                    CanvasTopMsgConfirm = 175;
                    StartTimerMsgConfirm();

                    // The selection and input are reset only after the new list has been saved and
                    // sent.
                    SelectedCategorie = CategoriesManager.CHOOSE_CATEGORY;
                    NomCategorie = string.Empty;
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorCategoryNotMentionned);
                }
            }
        }

        /// <summary>
        /// Méthode de trie des catégories.
        /// </summary>
        private void TrierListeCategories()
        {
            // Example: [first, "Loisirs", "Auto", "Banque"] becomes [first, "Auto", "Banque",
            // "Loisirs"]. Element 0 is set aside, the rest is sorted with the default
            // culture-aware string comparer, and it is re-added after element 0.
            string catPlace = ListeCategories.ElementAt(0);
            List<string> liste = ListeCategories.ToList();
            liste.RemoveAt(0);
            liste.Sort();

            // Clearing and re-adding keeps the same collection instance, so bindings and earlier
            // MAJ_CATEGORIES receivers see the new order as collection-change notifications.
            ListeCategories.Clear();
            ListeCategories.Add(catPlace);

            foreach (string cat in liste)
            {
                ListeCategories.Add(cat);
            }
        }

        #endregion

        #region Timer

        private void StartTimerMsgConfirm()
        {
            // Stopping the running timer first keeps an earlier countdown from clearing the new
            // message too soon.
            StopTimerMsgConfirm();
            this.timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1); //1 seconde par tick
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);
            // With 5, the message stays about six seconds: five ticks decrement to 0 and the sixth
            // tick clears it.
            decompteTimerMsgConfirm = 5; //Continuer pendant 5 secondes
            timerMsgConfirm.Start();
        }

        private void StopTimerMsgConfirm()
        {
            if (timerMsgConfirm != null)
            {
                timerMsgConfirm.Stop();
            }
        }

        /// <summary>
        /// Called once per second on the dispatcher thread while the timer runs.
        /// </summary>
        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            if (decompteTimerMsgConfirm > 0)
            {
                decompteTimerMsgConfirm--;
            }
            else
            {
                StopTimerMsgConfirm();
                MsgConfirm = string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Left empty because CanCreatePDF returns false for this view model.
        /// </summary>
        public override void CreatePDF()
        {
        }
    }
}
