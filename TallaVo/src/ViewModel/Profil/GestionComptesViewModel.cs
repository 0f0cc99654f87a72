/*
 * Manages the user's bank accounts: it loads them when a user connects, adds a CompteBancaire
 * built from the form fields and deletes the selected one. ListeComptes holds the accounts by key,
 * with accounts added here keyed by their Name. ListeComptesAffiches holds the names offered for
 * selection. Both are changed together, and the dictionary is saved through AccountsManager and
 * broadcast on MAJ_COMPTES after each change. Selecting a name through SelectedAccountKey loads
 * the matching account into compteGere and shows its number. The Montant setter checks typed
 * amounts, and a DispatcherTimer clears the confirmation text a few seconds after each success.
 */
using TallaVo.Languages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ServicesGeneraux.Interfaces;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace TallaVo.ViewModel.Profil
{
    public class GestionComptesViewModel : AbsTallaVoViewModel
    {
        #region Attributs

        /// <summary>
        /// Copied into IsPlacement of the new account by ExecuterAjoutCompte; InitGen resets it to
        /// false.
        /// </summary>
        bool isCheckedPlacement;
        /// <summary>
        /// Copied into IsCredit of the new account by ExecuterAjoutCompte; InitGen resets it to
        /// false.
        /// </summary>
        bool isCheckedCredit;
        /// <summary>
        /// Replaced by a new instance on each StartTimerMsgConfirm; null until the first
        /// confirmation.
        /// </summary>
        DispatcherTimer timerMsgConfirm;

        private ObservableCollection<string> listeComptesAffiches;
        /// <summary>
        /// Written both through CompteGere and directly by TryGetValue in the SelectedAccountKey
        /// setter. The direct write raises no CompteGere notification.
        /// </summary>
        private CompteBancaire compteGere;

        private string numCompte;
        private string selectedAccountKey;
        private string nameAccount;
        private string msgConfirm;
        private string msgNumCompte;
        private string montant;

        private int indexCompte;
        private int decompteTimerMsgConfirm;
        private int canvasTopMsgConfirm;

        /// <summary>
        /// Stays null until MaJComptes runs on the first USER_CONNECTED message.
        /// </summary>
        private Dictionary<string, CompteBancaire> listeComptes;

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur principal de GestionComptesViewModel
        /// </summary>
        public GestionComptesViewModel()
            : base()
        {
            RegisterMessages();
            CanvasTopMsgConfirm = 206;
            UriCpteBancaire = ImagesManager.IMG_COMPTE;

            InitCommands();
        }

        #endregion

        #region Commandes

        public ICommand AjouterCompte { get; set; }

        public ICommand SupprCompte { get; set; }

        #endregion

        #region Propriétés

        #region Propriétés override/new/virtuelles

        public override bool CanCreatePDF
        {
            get { return false; }
        }

        #endregion

        public bool IsCheckedPlacement
        {
            get { return isCheckedPlacement; }
            set { isCheckedPlacement = value; RaisePropertyChanged("IsCheckedPlacement"); }
        }

        public bool IsCheckedCredit
        {
            get { return isCheckedCredit; }
            set { isCheckedCredit = value; RaisePropertyChanged("IsCheckedCredit"); }
        }
        /// <summary>
        /// Raises no change notification; the view gets names through ListeComptesAffiches instead.
        /// </summary>
        public Dictionary<string, CompteBancaire> ListeComptes
        {
            get { return listeComptes; }
            set { listeComptes = value; }
        }

        public ObservableCollection<string> ListeComptesAffiches
        {
            get { return listeComptesAffiches; }
            set { listeComptesAffiches = value; RaisePropertyChanged("ListeComptesAffiches"); }
        }

        public int CanvasTopMsgConfirm
        {
            get { return canvasTopMsgConfirm; }
            set { canvasTopMsgConfirm = value; RaisePropertyChanged("CanvasTopMsgConfirm"); }
        }

        public int IndexCompte
        {
            get { return indexCompte; }
            set { indexCompte = value; RaisePropertyChanged("IndexCompte"); }
        }

        public CompteBancaire CompteGere
        {
            get { return compteGere; }
            set { compteGere = value; RaisePropertyChanged("CompteGere"); }
        }

        public string UriCpteBancaire { get; set; }

        public string MsgNumCompte
        {
            get { return msgNumCompte; }
            set { msgNumCompte = value; RaisePropertyChanged("MsgNumCompte"); }
        }
        public string NumCompte
        {
            get { return numCompte; }
            set { numCompte = value; RaisePropertyChanged("NumCompte"); }
        }

        public string MsgConfirm
        {
            get { return msgConfirm; }
            set { msgConfirm = value; RaisePropertyChanged("MsgConfirm"); }
        }

        public string SelectedAccountKey
        {
            get { return selectedAccountKey; }
            set
            {
                selectedAccountKey = value;

                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    // Writes straight into the compteGere field, so CompteGere changes silently.
                    // ExecuterSupprCompte later relies on it holding the selected account.
                    ListeComptes.TryGetValue(value, out compteGere);
                    MsgNumCompte = compteGere.NumeroCompte;
                }
                else
                {
                    // A null selection or CHOOSE_ACCOUNT blanks the displayed account number.
                    MsgNumCompte = string.Empty;
                }
                RaisePropertyChanged("SelectedAccountKey");
            }
        }

        public string NameAccount
        {
            get { return nameAccount; }
            set { nameAccount = value; RaisePropertyChanged("NameAccount"); }
        }

        public string Montant
        {
            get { return montant; }
            set
            {
                try
                {
                    // The raw text is stored first; it is cleared below when parsing fails.
                    montant = value;
                    // An empty string is stored without parsing, which lets InitGen clear the
                    // field without an error.
                    if (montant != string.Empty)
                    {
                        // A dot becomes the current culture's decimal separator before parsing,
                        // so "12.50" is stored as "12,50" where the culture uses a comma.
                        if (value.Contains("."))
                        {
                            value = value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        }
                        // The parsed value is discarded: parsing only validates the text.
                        Double.Parse(value);

                        montant = value;
                    }
                    RaisePropertyChanged("Montant");
                }
                catch (FormatException)
                {
                    // Reached for text Double.Parse rejects, such as "abc". The error is shown and
                    // the field is emptied, so ExecuterAjoutCompte then reports a missing amount.
                    SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le montant n'est pas un nombre!");
                    montant = string.Empty;
                    RaisePropertyChanged("Montant");
                }
            }
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Méthode d'initialisation du générale. Utilisée lorsqu'un nouvel utilisteur se connecte.
        /// </summary>
        private void InitGen()
        {
            // Each assignment goes through its property setter and raises its change notification.
            IsCheckedPlacement = false;
            IsCheckedCredit = false;
            Montant = string.Empty;
            NumCompte = string.Empty;
            NameAccount = string.Empty;
            MsgConfirm = string.Empty;
        }

        private void InitCommands()
        {
            AjouterCompte = new RelayCommand(ExecuterAjoutCompte);
            SupprCompte = new RelayCommand(ExecuterSupprCompte);
        }

        #region Messager

        /// <summary>
        /// Méthode d'enregistrement des messages.
        /// </summary>
        private void RegisterMessages()
        {
            // The User payload is not used; any connection resets the form and reloads the
            // accounts.
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED, (user) => HandleNewUserConnected());
        }

        #endregion

        #region Gestionnaire de messages

        /// <summary>
        /// Méthode de gestion du message de connexion d'un nouvel utilisateur.
        /// </summary>
        private void HandleNewUserConnected()
        {
            // Fields are cleared before the accounts are reloaded and the first displayed name is
            // selected.
            InitGen();
            MaJComptes();
        }

        #endregion

        #endregion

        #region Méthodes liées à la Gestion des Comptes

        /// <summary>
        /// Méthode de récupération des comptes.
        /// </summary>
        private void MaJComptes()
        {
            ListeComptes = new Dictionary<string, CompteBancaire>();
            // The dictionary returned by AccountsManager replaces the local one; the setter raises
            // no notification.
            ListeComptes = AccountsManager.ReadAllAccounts();

            ListeComptesAffiches = new ObservableCollection<string>();
            foreach (CompteBancaire cpt in ListeComptes.Values)
            {
                // Null entries get no displayed name, so they can never be selected from the list.
                if (cpt != null)
                {
                    ListeComptesAffiches.Add(cpt.Name);
                }
            }

            // ElementAt(0) throws when there is no non-null account. Selecting the name runs the
            // SelectedAccountKey setter, which loads that account and its number.
            SelectedAccountKey = ListeComptesAffiches.ElementAt(0);

            Messenger.Default.Send<Dictionary<string, CompteBancaire>>(ListeComptes, MessengerManager.MAJ_COMPTES);
        }

        /// <summary>
        /// Méthode de suppression d'un compte de la liste des comptes bancaires.
        /// </summary>
        private void ExecuterSupprCompte()
        {
            CompteBancaire cptToDelete = null;
            // When the placeholder or an unknown name is selected, cptToDelete stays null and the
            // error branch runs: the placeholder's entry holds no account to delete.
            if (SelectedAccountKey != AccountsManager.CHOOSE_ACCOUNT)
            {
                ListeComptes.TryGetValue(SelectedAccountKey, out cptToDelete);
            }

            if (cptToDelete != null)
            {
                // The deletion record keeps the name and number, and it is written before the
                // account leaves ListeComptes.
                CompteBancaireSupprime cptDeleted = new CompteBancaireSupprime(cptToDelete.Name, cptToDelete.NumeroCompte);
                ViewModelLocator.ServiceFileXMLHandler.WriteInFileCompteBancairesDeleted(cptDeleted);

                ListeComptes.Remove(SelectedAccountKey);
                // CompteGere holds the same account as cptToDelete here, because the
                // SelectedAccountKey setter loaded it with the same key.
                ListeComptesAffiches.Remove(CompteGere.Name);
                AccountsManager.WriteAllAccounts(ListeComptes);
                // Going through the setter also resets MsgNumCompte to empty.
                SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;

                MsgConfirm = lang.MsgConfirmAccountDeleted;
                CanvasTopMsgConfirm = 516;
                StartTimerMsgConfirm();

                Messenger.Default.Send<Dictionary<string, CompteBancaire>>(ListeComptes, MessengerManager.MAJ_COMPTES);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorAccountCantBeDeleted);
            }
        }

        #endregion

        #region Méthodes liées à l'ajout d'un compte

        /// <summary>
        /// Méthode d'ajout d'un compte aux comptes existants.
        /// </summary>
        private void ExecuterAjoutCompte()
        {
            // Checks run in order: amount, then name, then duplicate name. The first failure shows
            // its error and nothing is saved.
            if (Montant != string.Empty)
            {
                if (NameAccount != string.Empty)
                {
                    // Names are the dictionary keys, so a second account with an existing name is
                    // refused instead of letting Add throw.
                    if (ListeComptes.ContainsKey(NameAccount))
                    {
                        ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorAccountNameAlreadyExists);
                    }
                    else
                    {
                        // Montant already passed the setter's check with the current culture, so
                        // this parse reads the same culture-adjusted text.
                        CompteGere = new CompteBancaire(NameAccount, Double.Parse(Montant));
                        CompteGere.NumeroCompte = NumCompte;
                        CompteGere.IsPlacement = IsCheckedPlacement;
                        CompteGere.IsCredit = IsCheckedCredit;
                        ListeComptes.Add(CompteGere.Name, CompteGere);
                        // The name is appended at the end of the displayed list without sorting.
                        ListeComptesAffiches.Add(CompteGere.Name);
                        AccountsManager.WriteAllAccounts(ListeComptes);

                        Messenger.Default.Send<Dictionary<string, CompteBancaire>>(ListeComptes, MessengerManager.MAJ_COMPTES);

                        // InitGen clears MsgConfirm, so it has to run before the confirmation text
                        // is set.
                        InitGen();
                        MsgConfirm = lang.MsgConfirmAccountAdded;
                        // The add confirmation uses 256 and the delete confirmation uses 516.
                        CanvasTopMsgConfirm = 256;
                        StartTimerMsgConfirm();
                    }
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoAccountNameFound);
                }
            }
            else //Montant vide
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorNoAccountAmountFound);
            }
        }
        #endregion

        #region Timer

        private void StartTimerMsgConfirm()
        {
            // Stops the current countdown so an older timer cannot clear this new confirmation
            // early.
            StopTimerMsgConfirm();
            this.timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1); //1 seconde par tick
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);
            // With 5, the text remains for about six one-second ticks: five decrements, then the
            // clearing tick.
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
        /// While decompteTimerMsgConfirm is above zero it only counts down; at zero the timer stops
        /// and the text is cleared.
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
        /// Left empty; CanCreatePDF returns false here.
        /// </summary>
        public override void CreatePDF()
        {
        }

    }
}
