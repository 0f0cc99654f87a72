using ITallaVo.Model.Managers;
using ITallaVo.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using TallaVo.Languages;
using GalaSoft.MvvmLight.Ioc;
using ServicesGeneraux.Interfaces;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace TallaVo.ViewModel.Profil
{
    /// <summary>
    /// Tab for the household's cars. A car is keyed by its model, and the list shows that same
    /// model text and the selection holds it, so one string identifies a car everywhere.
    /// </summary>
    public class GestionVoituresViewModel : AbsTallaVoViewModel
    {
        #region Attributs

        /// <summary>
        /// Set in MaJCars after a user connects; before that it is null.
        /// </summary>
        private Dictionary<string, Voiture> listeVoitures;
        private ObservableCollection<string> listeVoituresAffiches;
        private Voiture voitureGeree;
        
        string immatriculation;
        string kilometrage;
        string selectedCarKey;
        string modeleCar;

        ICommand ajouterVoiture;
        ICommand supprVoiture;

        DispatcherTimer timerMsgConfirm;
        string msgConfirm;

        string msgImmCar;
        int indexVoiture;

        int decompteTimerMsgConfirm;
        int canvasTopMsgConfirm;
        #endregion

        #region Constructeur

        public GestionVoituresViewModel()
        {
            RegisterMessages();
            UriPlaque = ImagesManager.IMG_PLAQUE;
            InitCommands();
        }

        #endregion

        #region Propriétés

        /** Liste des voitures present dans le foyer, affichées */
        public ObservableCollection<string> ListeVoituresAffiches { get => listeVoituresAffiches; set { listeVoituresAffiches = value; RaisePropertyChanged("ListeVoituresAffiches"); } }
        /** Liste des voitures present dans le foyer */
        public Dictionary<string, Voiture> ListeVoitures {
            get => listeVoitures;
            set
            {
                listeVoitures = value;
                RaisePropertyChanged("ListeVoitures");
            }
        }
        /** Voiture ajoutée */
        public Voiture VoitureGeree { get => voitureGeree; set { voitureGeree = value; RaisePropertyChanged("VoitureGeree"); } }

        /** Commande Ajouter une voiture (controle affichages et conditions) */
        public ICommand AjouterVoiture { get => ajouterVoiture; set => ajouterVoiture = value; }
        /** Commande Supprimer une voiture (controle affichages et conditions) */
        public ICommand SupprVoiture { get => supprVoiture; set { supprVoiture = value; } }
        /** Position verticale du message de confirmation */
        public int CanvasTopMsgConfirm { get => canvasTopMsgConfirm; set { canvasTopMsgConfirm = value; RaisePropertyChanged("CanvasTopMsgConfirm"); } }
        /** Indice de la voiture géré */
        public int IndexVoiture { get => indexVoiture; set { indexVoiture = value; RaisePropertyChanged("IndexVoiture"); } }
        /** Uri de l'image de plaque */
        public string UriPlaque { get; set; }
        /** Msg plaque de la voiture */
        public string MsgImmCar { get => msgImmCar; set { msgImmCar = value; RaisePropertyChanged("MsgImmCar"); } }
        /** Immatriculation de la voiture */
        public string Immatriculation { get => immatriculation; set { immatriculation = value; RaisePropertyChanged("Immatriculation"); } }
        /** Message de confirmation */
        public string MsgConfirm { get => msgConfirm; set { msgConfirm = value; RaisePropertyChanged("MsgConfirm"); } }
        /** Kilométrage de la voiture */
        public string Kilometrage
        {
            get { return kilometrage; }
            set
            {
                try
                {
                    // The raw text is stored first. The version with the decimal point turned into
                    // the culture's separator replaces it once it parses; text that fails is cleared.
                    kilometrage = value;
                    if (kilometrage != string.Empty)
                    {
                        // Accepts "12.5" by normalising the dot to the current culture's decimal
                        // separator, the one double.Parse reads.
                        if(value.Contains("."))
                        {
                            value = value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        }
                        // Parsed only to check the text; the number is read again when the car is
                        // added.
                        double.Parse(value);
                        kilometrage = value;
                    }
                    RaisePropertyChanged("Kilometrage");
                }
                catch (FormatException)
                {
                    SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le kilométrage n'est pas un nombre!");
                    kilometrage = string.Empty;
                    RaisePropertyChanged("Kilometrage");
                }
            }
        }
        /** Clé de la voiutre selectionnée */
        public string SelectedCarKey
        {
            get { return selectedCarKey; }
            set
            {
                selectedCarKey = value;
                // CHOOSE_CAR counts as no selection and clears the plate message.
                if (value != null && value != CarsManager.CHOOSE_CAR)
                {
                    ListeVoitures.TryGetValue(value, out voitureGeree);
                    MsgImmCar = voitureGeree.PlaqueImmatriculation;
                }
                else
                {
                    MsgImmCar = string.Empty;
                }
                RaisePropertyChanged("SelectedCarKey");
            }
        }
        /** Modele de la voiture */
        public string ModeleCar { get => modeleCar; set { modeleCar = value; RaisePropertyChanged("ModeleCar"); } }

        /** Indique si le bouton créer PDF peut être actif */
        public override bool CanCreatePDF
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Methodes

        // Initialisation des données de l'onglet
        private void InitGen()
        {
            Kilometrage = string.Empty;
            ModeleCar = string.Empty;
            MsgConfirm = string.Empty;
            Immatriculation = string.Empty;
            CanvasTopMsgConfirm = 256;
        }
        // Initialisation des commandes liées a l'onglet
        private void InitCommands()
        {
            AjouterVoiture = new RelayCommand(ExecuterAjoutVoiture);
            SupprVoiture = new RelayCommand(ExecuterSupprVoiture);
        }
        // Enregistrement et gestion des messagers ecoutés
        private void RegisterMessages()
        {
            //gestion d'un utilisateur connecté au foyer
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED,
                user => HandleNewUserConnected()
            );
        }
        // MaJ des informations des voitures apres connexion utilisateur
        private void HandleNewUserConnected()
        {
            InitGen();
            MaJCars();
        }
        /* Charge les voitures enregistrées */
        private void MaJCars()
        {
            ListeVoitures = CarsManager.ReadAllCars();
            ListeVoituresAffiches = new ObservableCollection<string>();
            foreach (Voiture voiture in ListeVoitures.Values)
            {
                // Null entries stay in the dictionary but are not listed.
                if (voiture != null)
                {
                    ListeVoituresAffiches.Add(voiture.Modele);
                }
            }
            SelectedCarKey = ListeVoituresAffiches.ElementAt(0);
            // Other views receive this same dictionary instance after every load, addition and
            // deletion.
            Messenger.Default.Send(ListeVoitures, MessengerManager.MAJ_VOITURES);
        }
        /* Gestion de la suppression d'une voiture */
        private void ExecuterSupprVoiture()
        {
            Voiture voitureASuppr = null;
            // The lookup uses the model text. The placeholder, whose entry holds no car, or a key
            // that is not in the dictionary leaves voitureASuppr null and shows the error.
            if (SelectedCarKey != CarsManager.CHOOSE_CAR)
            {
                ListeVoitures.TryGetValue(SelectedCarKey, out voitureASuppr);
            }
            if (voitureASuppr != null)
            {
                VoitureSupprimee voitureSupprimee = new VoitureSupprimee(voitureASuppr.Modele, voitureASuppr.KmParcourus, voitureASuppr.PlaqueImmatriculation);
                // The deleted car is written to its own file before either list changes.
                ViewModelLocator.ServiceFileXMLHandler.WriteInFileVoituresDeleted(voitureSupprimee);
                // Both removals use SelectedCarKey, so the selection may only be reset after them.
                ListeVoitures.Remove(SelectedCarKey);
                ListeVoituresAffiches.Remove(SelectedCarKey);
                SelectedCarKey = CarsManager.CHOOSE_CAR;
                CarsManager.WriteAllCars(ListeVoitures);
                MsgConfirm = lang.MsgConfirmVehicleDeleted;
                // A deletion shows the message at a different height; InitGen puts it back at 256
                // for additions.
                CanvasTopMsgConfirm = 516;
                StartTimerMsgConfirm();
                Messenger.Default.Send(ListeVoitures, MessengerManager.MAJ_VOITURES);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorVehicleCantBeDeleted);
            }
        }
        /* Conditions pour ajouter une voiture et message/confirmation utilisateur */
        private void ExecuterAjoutVoiture()
        {
            if (Kilometrage != string.Empty)
            {
                if (ModeleCar != string.Empty)
                {
                    // The model is the dictionary key, so Add would throw on a duplicate. It is
                    // refused here instead.
                    if (ListeVoitures.ContainsKey(ModeleCar))
                    {
                        ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorVehicleNameAlreadyExists);
                    }
                    else
                    {
                        VoitureGeree = new Voiture();
                        VoitureGeree.Modele = ModeleCar;
                        VoitureGeree.KmParcourus = Double.Parse(Kilometrage);
                        VoitureGeree.PlaqueImmatriculation = Immatriculation;
                        ListeVoitures.Add(VoitureGeree.Modele, VoitureGeree);
                        ListeVoituresAffiches.Add(VoitureGeree.Modele);
                        CarsManager.WriteAllCars(ListeVoitures);
                        Messenger.Default.Send(ListeVoitures, MessengerManager.MAJ_VOITURES);
                        // InitGen empties MsgConfirm, so the confirmation text must be set after
                        // it.
                        InitGen();
                        MsgConfirm = lang.MsgConfirmVehicleAdded;
                        StartTimerMsgConfirm();
                    }
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoModelForVehicle);
                }
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoMileageForVehicle);
            }
        }
        /* Enclenche le timer du message de confirmation si l'on applique une action concluante */
        private void StartTimerMsgConfirm()
        {
            // The old timer shares the countdown field. Left running, it would tick that field
            // down too and clear the new message early.
            StopTimerMsgConfirm();
            timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);
            // Five one-second ticks count this down to zero and the sixth clears the message, so
            // it stays about six seconds.
            decompteTimerMsgConfirm = 5;
            timerMsgConfirm.Start();
        }
        // Arrete le timer du message de confirmation
        private void StopTimerMsgConfirm()
        {
            if (timerMsgConfirm != null)
            {
                timerMsgConfirm.Stop();
            }
        }
        // Gestion logique du timer et vidage du message de confirmation a la fin du decompte (5s)
        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            // A DispatcherTimer ticks on the UI thread, so MsgConfirm can be set from here
            // directly.
            if (decompteTimerMsgConfirm > 0)
            {
                decompteTimerMsgConfirm = decompteTimerMsgConfirm - 1;
            }
            else
            {
                StopTimerMsgConfirm();
                MsgConfirm = string.Empty;
            }
        }

        #endregion

        #region PDF

        // Rien a imprimmer dans cet onglet
        public override void CreatePDF()
        {
        }

        #endregion
    }
}
