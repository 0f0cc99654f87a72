/*
 * Manages the saved financial-forecast simulations and the form that creates, edits, deletes and
 * launches them. The list is read from the compta file handler on USER_CONNECTED or
 * READ_SIMULATIONS. It is kept as a dictionary keyed by PrevisionFinanciere, whose key positions
 * match NomsSimulations, so one index picks the same simulation in both; index 0 is the
 * placeholder and every command refuses it. Accounts come from MAJ_COMPTES, and the chosen account
 * is copied with its current balance into each saved simulation. Each change writes the file, then
 * shows a confirmation that a one-second DispatcherTimer clears a few seconds later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using TallaVo.Model.Datas;
using TallaVo.Languages;
using TallaVo.Services;

namespace TallaVo.ViewModel.Outils
{
    /// <summary>
    /// Préparation des simulations : la liste lue par IFileHandlerCompta (la simulation vide
    /// "Choisir une simulation..." en tête), la création, la modification et la suppression d'une
    /// simulation (nom, compte, durée en mois), et son lancement par PREVISION_FINANCIERE_START.
    /// </summary>
    public class SimuCoutsPrevisionViewModel : AbsTallaVoViewModel
    {
        #region Attributs
        /// <summary>
        /// Created again by each StartTimerMsgConfirm call; while it runs, its ticks count down
        /// decompteTimerMsgConfirm and finally blank MsgConfirm.
        /// </summary>
        private DispatcherTimer timerMsgConfirm;
        /// <summary>
        /// Set to 5 at start and lowered by one on each one-second tick; the tick that finds it
        /// already at 0 clears the message. Ticks 1 to 5 take it from 5 to 0 and tick 6 clears, so
        /// a confirmation stays about six seconds.
        /// </summary>
        private int decompteTimerMsgConfirm;

        /// <summary>
        /// The position of a key in Keys is the selection index used everywhere: IndexSimulation
        /// and the Modifier, Supprimer and Lancer handlers all call Keys.ElementAt. NomsSimulations
        /// is built and edited at the same positions, so the name shown and the dictionary entry
        /// stay paired.
        /// </summary>
        private Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> listeSimulations;
        private ObservableCollection<string> nomsSimulations;
        /// <summary>
        /// Accounts by name, as received on MAJ_COMPTES; SelectedAccountKey looks its value up
        /// here.
        /// </summary>
        private Dictionary<string, CompteBancaire> listeComptes;
        private ObservableCollection<int> listeDurees;
        /// <summary>
        /// Filled as the out argument of TryGetValue in SelectedAccountKey, and null whenever no
        /// real account is chosen. VerifierValeursEncodees treats null as a missing account, and
        /// CopierCompte reads it only after that check has passed.
        /// </summary>
        private CompteBancaire compteSelectionne;

        private string nomSimulation;
        private string selectedAccountKey;
        private string soldeSelectedAccount;
        private string msgConfirm;

        /// <summary>
        /// 0 is the placeholder entry; every command that acts on a simulation refuses it.
        /// </summary>
        private int indexSimulation;
        private int selectedDuree;
        #endregion

        #region Constructeur
        /// <summary>
        /// Order matters here. ListeDurees is filled before InitGen selects 12 months. InitGen then
        /// runs while ListeSimulations and ListeComptes are still null, which works because index 0
        /// skips the dictionary lookup and the account reset is guarded.
        /// </summary>
        public SimuCoutsPrevisionViewModel()
        {
            // Les durées sont celles que GrapheSimuCoutsViewModel découpe : 1 mois en 3 x 10
            // jours, 3, 6 et 12 mois par mois, puis des années entières.
            ListeDurees = new ObservableCollection<int>() { 1, 3, 6, 12 };
            // Adds whole years from 24 to 120 months, giving 13 choices in all: 1, 3, 6, 12, 24,
            // 36 and so on up to 120.
            for (int annees = 2; annees <= 10; annees++)
            {
                ListeDurees.Add(annees * 12);
            }
            RegisterMessengers();
            InitCommands();
            InitGen();
        }
        #endregion

        #region Commandes
        /// <summary>
        /// These are plain RelayCommands with no CanExecute, so the buttons are always enabled and
        /// each handler does its own checks.
        /// </summary>
        public ICommand Ajouter { get; set; }
        public ICommand Modifier { get; set; }
        public ICommand Supprimer { get; set; }
        public ICommand Lancer { get; set; }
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
        /** Les simulations et leurs opérations, la simulation vide en premier */
        public Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> ListeSimulations
        {
            get { return listeSimulations; }
            set
            {
                listeSimulations = value;
                RaisePropertyChanged("ListeSimulations");
            }
        }
        /** Les noms des simulations, dans l'ordre de ListeSimulations */
        public ObservableCollection<string> NomsSimulations
        {
            get { return nomsSimulations; }
            set
            {
                nomsSimulations = value;
                RaisePropertyChanged("NomsSimulations");
            }
        }
        /** Index de la simulation choisie (0 = aucune) ; la choisir remplit le formulaire */
        public int IndexSimulation
        {
            get { return indexSimulation; }
            set
            {
                indexSimulation = value;
                // Index 0 only records the value: the form keeps its contents, and InitGen blanks
                // the fields itself.
                if (value > 0)
                {
                    // Keys.ElementAt walks the keys in enumeration order. For a value of 2 it
                    // takes the third key, whose name sits at NomsSimulations[2].
                    PrevisionFinanciere prevision = ListeSimulations.Keys.ElementAt(value);
                    NomSimulation = prevision.Name;
                    SelectedDuree = prevision.DureeMois;
                    // Setting the account through its property also refreshes compteSelectionne
                    // and the shown balance. A later Modifier therefore reuses the simulation's
                    // account unless the user picks another.
                    SelectedAccountKey = prevision.CompteConcerne.Name;
                }
                RaisePropertyChanged("IndexSimulation");
            }
        }
        /** Les comptes reçus par MAJ_COMPTES */
        public Dictionary<string, CompteBancaire> ListeComptes
        {
            get { return listeComptes; }
            set
            {
                listeComptes = value;
                RaisePropertyChanged("ListeComptes");
            }
        }
        /** Compte de la simulation */
        public string SelectedAccountKey
        {
            get { return selectedAccountKey; }
            set
            {
                selectedAccountKey = value;
                // Un compte supprimé depuis l'enregistrement de la simulation n'a plus de solde à
                // montrer.
                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT && ListeComptes.TryGetValue(value, out compteSelectionne))
                {
                    // Shows the live balance of the account found in ListeComptes, not the balance
                    // saved in the simulation; a balance of 1200 gives "1200 €".
                    SoldeSelectedAccount = compteSelectionne.SoldeActu + " €";
                }
                else
                {
                    // Clearing compteSelectionne here is what makes VerifierValeursEncodees report
                    // the account as missing.
                    compteSelectionne = null;
                    SoldeSelectedAccount = string.Empty;
                }
                RaisePropertyChanged("SelectedAccountKey");
            }
        }
        /** Solde du compte choisi */
        public string SoldeSelectedAccount
        {
            get { return soldeSelectedAccount; }
            set
            {
                soldeSelectedAccount = value;
                RaisePropertyChanged("SoldeSelectedAccount");
            }
        }
        /** Les durées proposées, en mois */
        public ObservableCollection<int> ListeDurees
        {
            get { return listeDurees; }
            set
            {
                listeDurees = value;
                RaisePropertyChanged("ListeDurees");
            }
        }
        /** Durée choisie, en mois */
        public int SelectedDuree
        {
            get { return selectedDuree; }
            set
            {
                selectedDuree = value;
                RaisePropertyChanged("SelectedDuree");
            }
        }
        /** Nom de la simulation */
        public string NomSimulation
        {
            get { return nomSimulation; }
            set
            {
                nomSimulation = value;
                RaisePropertyChanged("NomSimulation");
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
            // connexion d'un utilisateur
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED,
                user => LireSimulations()
            );
            // retour de la simulation en cours
            Messenger.Default.Register<int>(this, MessengerManager.READ_SIMULATIONS,
                x => LireSimulations()
            );
            // comptes de l'utilisateur
            Messenger.Default.Register<Dictionary<string, CompteBancaire>>(this, MessengerManager.MAJ_COMPTES,
                comptes => MaJComptes(comptes)
            );
            // deconnexion d'un utilisateur
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT,
                logout => Logout(logout)
            );
        }

        private void InitCommands()
        {
            Ajouter = new RelayCommand(AjouterSimulation);
            Modifier = new RelayCommand(ModifierSimulation);
            Supprimer = new RelayCommand(SupprimerSimulation);
            Lancer = new RelayCommand(LancerSimulation);
        }

        /// <summary>
        /// Stops the previous timer first, so a second confirmation gets a full countdown instead
        /// of being blanked early by the earlier timer.
        /// </summary>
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

        /// <summary>
        /// DispatcherTimer ticks run on the dispatcher thread, so MsgConfirm can be set here
        /// directly.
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

        // Lecture de toutes les simulations de l'utilisateur
        private void LireSimulations()
        {
            // Returns every stored simulation with its operations; the order of the keys this
            // service returns decides the index of each name.
            Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> simulations = ViewModelLocator.ServiceFileHandlerCompta.ReadAllSimulations();
            // Après une erreur de lecture (null, déjà signalée), la liste précédente reste.
            if (simulations != null)
            {
                ListeSimulations = simulations;
                // A new collection is assigned rather than the old one cleared, so the view
                // rebinds through the NomsSimulations notification.
                NomsSimulations = new ObservableCollection<string>();
                foreach (PrevisionFinanciere prevision in ListeSimulations.Keys)
                {
                    NomsSimulations.Add(prevision.Name);
                }
            }
            // Runs even when the read failed, putting the selection back on the placeholder so
            // that no old index points past a new, shorter list.
            InitGen();
        }

        /// <summary>
        /// Ignores null. Otherwise it replaces the accounts and resets the choice to the
        /// placeholder, which also nulls compteSelectionne and empties the balance, so an edit in
        /// progress must pick its account again.
        /// </summary>
        private void MaJComptes(Dictionary<string, CompteBancaire> comptes)
        {
            if (comptes != null)
            {
                ListeComptes = comptes;
                SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            }
        }

        // Deconnexion
        private void Logout(int logout)
        {
            // Only the form is reset; ListeSimulations and ListeComptes keep their contents until
            // the next read or MAJ_COMPTES replaces them.
            InitGen();
        }

        // Initialisation du formulaire
        private void InitGen()
        {
            // The index goes back to the placeholder before the fields are blanked; 12 months is
            // the default duration.
            IndexSimulation = 0;
            NomSimulation = string.Empty;
            SelectedDuree = 12;
            MsgConfirm = string.Empty;
            // Before any accounts have arrived the account choice is left untouched; after
            // MAJ_COMPTES it returns to the placeholder.
            if (ListeComptes != null)
            {
                SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            }
        }

        /// <summary>
        /// Builds a simulation from the form with an empty operation list. It appends the
        /// simulation to the dictionary, the names and the file, then selects it.
        /// </summary>
        private void AjouterSimulation()
        {
            string checkValues = VerifierValeursEncodees();
            // VerifierValeursEncodees returns only its title line when nothing is missing, so
            // equality with that line is the success test.
            if (checkValues.Equals(lang.CheckValuesErrorTitle + "\n"))
            {
                // The account is a snapshot taken by CopierCompte. Names are not checked, so a
                // repeated name adds a second entry.
                PrevisionFinanciere prevision = new PrevisionFinanciere(CopierCompte(), SelectedDuree, NomSimulation);
                ObservableCollection<OperationSimulee> operations = new ObservableCollection<OperationSimulee>();
                ListeSimulations.Add(prevision, operations);
                NomsSimulations.Add(prevision.Name);
                // WriteInFileSimulations receives only the new simulation, whereas Modifier and
                // Supprimer rewrite the whole list.
                ViewModelLocator.ServiceFileHandlerCompta.WriteInFileSimulations(prevision, operations);
                // The new name is last in NomsSimulations; assigning its index refills the form
                // from the stored simulation through the IndexSimulation setter.
                IndexSimulation = NomsSimulations.Count - 1;
                MsgConfirm = lang.MsgConfirmSimuSaved;
                StartTimerMsgConfirm();
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(checkValues);
            }
        }

        private void ModifierSimulation()
        {
            // Index 0 is the placeholder and cannot be edited.
            if (IndexSimulation > 0)
            {
                string checkValues = VerifierValeursEncodees();
                if (checkValues.Equals(lang.CheckValuesErrorTitle + "\n"))
                {
                    // La simulation garde sa place (et ses opérations) dans le dictionnaire : seule
                    // la clé est modifiée, puis tout le fichier est réécrit.
                    int index = IndexSimulation;
                    PrevisionFinanciere prevision = ListeSimulations.Keys.ElementAt(index);
                    prevision.Name = NomSimulation;
                    prevision.DureeMois = SelectedDuree;
                    // The account is copied again, so the saved balance becomes the one current at
                    // the time of the edit.
                    prevision.CompteConcerne = CopierCompte();
                    NomsSimulations[index] = prevision.Name;
                    ViewModelLocator.ServiceFileHandlerCompta.WriteFileSimulations(ListeSimulations);
                    // Assigning the same index again re-runs the setter, so the form and its
                    // notifications are refreshed from the updated key.
                    IndexSimulation = index;
                    MsgConfirm = lang.MsgConfirmSimuUpdated;
                    StartTimerMsgConfirm();
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(checkValues);
                }
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorSelectSimu);
            }
        }

        private void SupprimerSimulation()
        {
            if (IndexSimulation > 0)
            {
                int index = IndexSimulation;
                // Both collections drop the same position, and the operations stored under that
                // key go with it.
                ListeSimulations.Remove(ListeSimulations.Keys.ElementAt(index));
                NomsSimulations.RemoveAt(index);
                // WriteFileSimulations n'écrit rien quand seule la simulation vide reste : le
                // fichier est alors supprimé.
                if (ListeSimulations.Count > 1)
                {
                    ViewModelLocator.ServiceFileHandlerCompta.WriteFileSimulations(ListeSimulations);
                }
                else
                {
                    // The path is the user's parameters folder, followed by FILESIMULATION and
                    // ".txt".
                    ViewModelLocator.ServiceFileHandlerBasique.DeleteFile(FileHandlerCompta.FILESIMULATION, FilesManager.GetPathUserParametres() + FileHandlerCompta.FILESIMULATION + ".txt");
                }
                // InitGen blanks MsgConfirm, so it must run before the confirmation text is set;
                // in the reverse order the message would vanish at once.
                InitGen();
                MsgConfirm = lang.MsgConfirmSimulationRemoved;
                StartTimerMsgConfirm();
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorSelectSimu);
            }
        }

        private void LancerSimulation()
        {
            if (IndexSimulation > 0)
            {
                // The payload is the stored PrevisionFinanciere instance itself, taken at the
                // selected position.
                Messenger.Default.Send(ListeSimulations.Keys.ElementAt(IndexSimulation), MessengerManager.PREVISION_FINANCIERE_START);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorSelectSimu);
            }
        }

        // Copie du compte choisi, avec son solde du moment, comme ReadAllSimulations la relira
        private CompteBancaire CopierCompte()
        {
            // Copies the name, current balance and account number into a new object, so later
            // balance changes in ListeComptes leave the saved simulation as it was.
            // compteSelectionne must be non-null here, and both callers get here only after
            // VerifierValeursEncodees has accepted the form.
            return new CompteBancaire(compteSelectionne.Name, compteSelectionne.SoldeActu, 0.0, compteSelectionne.NumeroCompte);
        }

        /// <summary>
        /// Builds the error text as the title line plus one "- " line per missing field. With an
        /// empty name and no account, the result is the title, then "- " with lang.Name, then "- "
        /// with lang.TheAccount, each on its own line.
        /// </summary>
        private string VerifierValeursEncodees()
        {
            string result = lang.CheckValuesErrorTitle + "\n";
            // Only the empty string counts as missing; a name made only of spaces is accepted.
            if (NomSimulation.Equals(string.Empty))
            {
                result += "- " + lang.Name + "\n";
            }
            if (compteSelectionne == null)
            {
                result += "- " + lang.TheAccount + "\n";
            }
            return result;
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
