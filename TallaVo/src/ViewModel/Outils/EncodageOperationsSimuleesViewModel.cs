using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ServicesGeneraux.Interfaces;
using ITallaVo.Interfaces;
using ITallaVo.Model.Managers;
using TallaVo.Model.Datas;
using TallaVo.Languages;

namespace TallaVo.ViewModel.Outils
{
    /// <summary>
    /// Encodage des opérations de la simulation lancée. Chaque ajout ou retrait envoie la liste
    /// par LISTE_SIMULATION à GrapheSimuCoutsViewModel, qui recalcule les soldes. Un débit est
    /// gardé en montant négatif, car le graphe ajoute les montants tels quels aux soldes.
    /// </summary>
    public class EncodageOperationsSimuleesViewModel : AbsTallaVoViewModel
    {
        #region Attributs
        private DispatcherTimer timerMsgConfirm;
        private int decompteTimerMsgConfirm;

        private PrevisionFinanciere currentPrevision;
        private Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> listeSimulations;
        private ObservableCollection<OperationSimulee> listeOperations;
        private ObservableCollection<string> listePeriodes;
        private OperationSimulee selectedOperation;

        private string description;
        private string montant;
        private string msgConfirm;
        private bool isCredite;
        private bool isDebite;
        private int indexPeriode;
        private DateTime dateOperation;
        #endregion

        #region Constructeur
        public EncodageOperationsSimuleesViewModel()
        {
            // Même ordre que les périodes de ConvertirPeriode.
            ListePeriodes = new ObservableCollection<string>() { lang.PeriodMonthly, lang.PeriodQuarterly, lang.PeriodSixMonth, lang.PeriodAnnual, lang.PeriodUnique, lang.PeriodExceptional };
            ListeOperations = new ObservableCollection<OperationSimulee>();
            RegisterMessengers();
            InitCommands();
            InitGen();
        }
        #endregion

        #region Commandes
        public ICommand Ajouter { get; set; }
        public ICommand Supprimer { get; set; }
        public ICommand Simuler { get; set; }
        public ICommand AfficherFenetre { get; set; }
        public ICommand Sauvegarder { get; set; }
        public ICommand Quitter { get; set; }
        #endregion

        #region Propriétés
        /** Bouton créer PDF désactivé */
        public override bool CanCreatePDF
        {
            get
            {
                return false;
            }
        }
        /** La simulation lancée */
        public PrevisionFinanciere CurrentPrevision
        {
            get { return currentPrevision; }
            set
            {
                currentPrevision = value;
                RaisePropertyChanged("CurrentPrevision");
            }
        }
        /** Les opérations simulées ; IsUsed coché les écarte du calcul (voir Simuler) */
        public ObservableCollection<OperationSimulee> ListeOperations
        {
            get { return listeOperations; }
            set
            {
                listeOperations = value;
                RaisePropertyChanged("ListeOperations");
            }
        }
        /** L'opération sélectionnée dans la liste */
        public OperationSimulee SelectedOperation
        {
            get { return selectedOperation; }
            set
            {
                selectedOperation = value;
                RaisePropertyChanged("SelectedOperation");
            }
        }
        /** Les noms des périodes proposées */
        public ObservableCollection<string> ListePeriodes
        {
            get { return listePeriodes; }
            set
            {
                listePeriodes = value;
                RaisePropertyChanged("ListePeriodes");
            }
        }
        /** Index de la période choisie (-1 = aucune) */
        public int IndexPeriode
        {
            get { return indexPeriode; }
            set
            {
                indexPeriode = value;
                RaisePropertyChanged("IndexPeriode");
            }
        }
        /** Date à partir de laquelle l'opération compte */
        public DateTime DateOperation
        {
            get { return dateOperation; }
            set
            {
                dateOperation = value;
                RaisePropertyChanged("DateOperation");
            }
        }
        /** Description de l'opération */
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                RaisePropertyChanged("Description");
            }
        }
        /** Montant de l'opération, calculé comme dans EncodageMvtBancaireViewModel : un "+" en tête
         * marque un crédit, un résultat négatif un débit, et le montant gardé est positif */
        public string Montant
        {
            get { return montant; }
            set
            {
                try
                {
                    montant = value;
                    if (value != string.Empty)
                    {
                        if (montant.ElementAt(0) == '+')
                        {
                            IsCredite = true;
                            montant = montant.Substring(1);
                        }
                        if (montant.Contains('.'))
                        {
                            montant = montant.Replace(".", ",");
                        }
                        CalculManager calcMan = new CalculManager();
                        montant = (Math.Round(calcMan.CalculerExpressionBasique(montant), 2)).ToString();
                        if (double.Parse(montant) < 0)
                        {
                            IsDebite = true;
                            montant = (double.Parse(montant) * -1).ToString();
                        }
                    }
                    RaisePropertyChanged("Montant");
                }
                catch (FormatException)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                }
            }
        }
        /** L'opération est un crédit */
        public bool IsCredite
        {
            get { return isCredite; }
            set
            {
                isCredite = value;
                RaisePropertyChanged("IsCredite");
            }
        }
        /** L'opération est un débit */
        public bool IsDebite
        {
            get { return isDebite; }
            set
            {
                isDebite = value;
                RaisePropertyChanged("IsDebite");
            }
        }
        /** Message de confirmation */
        public string MsgConfirm
        {
            get { return msgConfirm; }
            set
            {
                msgConfirm = value;
                RaisePropertyChanged("MsgConfirm");
            }
        }
        #endregion

        #region Methodes

        //Enregistrement des differents messagers
        private void RegisterMessengers()
        {
            //demarrage de la prevision financiere choisie
            Messenger.Default.Register<PrevisionFinanciere>(this, MessengerManager.PREVISION_FINANCIERE_START,
                prevision => InitPrevisionFinanciere(prevision)
            );
            // deconnexion d'un utilisateur
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT,
                logout => Logout(logout)
            );
        }

        private void InitCommands()
        {
            Ajouter = new RelayCommand(AjouterOperation);
            Supprimer = new RelayCommand(SupprimerOperation, () => SelectedOperation != null);
            Simuler = new RelayCommand(EnvoyerOperations);
            AfficherFenetre = new RelayCommand(() => Messenger.Default.Send(1, MessengerManager.AFFICHER_FENETRE_SIMULATION));
            Sauvegarder = new RelayCommand(SauvegarderSimulation);
            Quitter = new RelayCommand(QuitterSimulation);
        }

        private void StartTimerMsgConfirm()
        {
            StopTimerMsgConfirm();
            timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            timerMsgConfirm.Tick += GestionTimerMsgConfirm;
            decompteTimerMsgConfirm = 5;
            timerMsgConfirm.Start();
        }

        private void StopTimerMsgConfirm()
        {
            if (timerMsgConfirm != null)
            {
                timerMsgConfirm.Stop();
            }
        }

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

        /* Chargement des opérations de la simulation lancée par SimuCoutsPrevisionViewModel */
        private void InitPrevisionFinanciere(PrevisionFinanciere prevision)
        {
            // La prévision est une clé du dictionnaire de SimuCoutsPrevisionViewModel ; les
            // opérations sont copiées pour que seul Sauvegarder les y remette.
            listeSimulations = SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>().ListeSimulations;
            CurrentPrevision = prevision;
            ListeOperations = new ObservableCollection<OperationSimulee>(listeSimulations[prevision]);
            InitGen();
            // GrapheSimuCoutsViewModel a déjà reçu la prévision (il est construit avant), il
            // calcule donc les opérations enregistrées.
            EnvoyerOperations();
        }

        // Deconnexion
        private void Logout(int logout)
        {
            CurrentPrevision = null;
            ListeOperations = new ObservableCollection<OperationSimulee>();
            InitGen();
        }

        // Initialisation du formulaire
        private void InitGen()
        {
            Description = string.Empty;
            Montant = string.Empty;
            IsCredite = false;
            IsDebite = false;
            IndexPeriode = -1;
            DateOperation = DateTime.Today;
        }

        /* Période lue par GrapheSimuCoutsViewModel : 1 mensuel, 3 trimestriel, 6 semestriel,
         * 12 annuel, la durée de la simulation pour une seule fois, 0 exceptionnel */
        private int ConvertirPeriode(int index)
        {
            int[] periodes = { 1, 3, 6, 12, CurrentPrevision.DureeMois, 0 };
            return periodes[index];
        }

        private void AjouterOperation()
        {
            if (Description != string.Empty && Montant != string.Empty && IndexPeriode > -1 && (IsCredite || IsDebite))
            {
                double montantOpe = double.Parse(Montant);
                if (!IsCredite)
                {
                    montantOpe = -montantOpe;
                }
                ListeOperations.Add(new OperationSimulee(Description, montantOpe, IsCredite, ConvertirPeriode(IndexPeriode), false, DateOperation));
                InitGen();
                EnvoyerOperations();
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorGiveAllInfos);
            }
        }

        private void SupprimerOperation()
        {
            ListeOperations.Remove(SelectedOperation);
            EnvoyerOperations();
        }

        // Envoi des opérations au graphe, qui écarte celles dont IsUsed est coché
        private void EnvoyerOperations()
        {
            Messenger.Default.Send(ListeOperations, MessengerManager.LISTE_SIMULATION);
        }

        private void SauvegarderSimulation()
        {
            listeSimulations[CurrentPrevision] = new ObservableCollection<OperationSimulee>(ListeOperations);
            ViewModelLocator.ServiceFileHandlerCompta.WriteFileSimulations(listeSimulations);
            MsgConfirm = lang.MsgConfirmSimuUpdated;
            StartTimerMsgConfirm();
        }

        private void QuitterSimulation()
        {
            if (CustomDialogResults.Yes == ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.LeaveSimu, lang.Simulator, CustomDialogIcons.Question))
            {
                // La fenêtre de simulation se ferme, puis MainViewModel revient aux simulations.
                Messenger.Default.Send(1, MessengerManager.CLOSE_WINDOW);
                Messenger.Default.Send(1, MessengerManager.STOP_SIMULATION);
            }
        }
        #endregion

        #region PDF
        // Aucun PDF pour cet onglet
        public override void CreatePDF()
        {
        }
        #endregion
    }
}
