/*
 * A view model for managing planned spendings. Users pick, create, edit or delete named spendings
 * with an amount, a first date, a yearly frequency, a bank account and an optional saved amount. A
 * user-connected message resets the form and loads every spending from SpendingManager into a
 * name-keyed dictionary plus a parallel list of names for display. An accounts message rebuilds
 * the account lookup. Choosing a spending name fills the form; choosing the placeholder clears it.
 * Each successful change is persisted through SpendingManager and broadcast with RELOAD_SPENDING,
 * and a confirmation text is cleared again by a one-second timer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using TallaVo.Languages;
using TallaVo.Model.Workers;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Linq;

namespace TallaVo.ViewModel.Profil
{
    public class GestionDepensesPrevuesViewModel : AbsTallaVoViewModel
    {
        #region attributes
        /// <summary>
        /// Recreated on each StartTimerMsgConfirm and only stopped, never disposed, by
        /// StopTimerMsgConfirm.
        /// </summary>
        private DispatcherTimer timerMsgConfirm;
        private DateTime dateDeb, dateEco;
        /// <summary>
        /// Mirrors the keys of listeDepenses in display order; every add, edit and delete updates
        /// both collections together.
        /// </summary>
        private ObservableCollection<string> listeDepensesAffichees;
        /// <summary>
        /// Keyed by NomDepense, so two spendings can never share a name; Dictionary.Add rejects a
        /// repeated key.
        /// </summary>
        private Dictionary<string, DepensePrevue> listeDepenses;
        /// <summary>
        /// Maps a frequency label to its count per year; CountYear holds a label and commands
        /// translate it back through this table.
        /// </summary>
        private Dictionary<string, int> listeFrequences;
        private Dictionary<string, CompteBancaire> listeComptes;
        /// <summary>
        /// The amounts are kept as text so the bound fields can show the normalised value written
        /// back by their setters.
        /// </summary>
        private string nomDepense, montant, montantEco, msgConfirm, countYear, selectedDepenseKey,
                        selectedAccountKey, msgNumCompte, uriCpteBancaire;
        /// <summary>
        /// Number of one-second ticks left before the confirmation message is cleared.
        /// </summary>
        private int decompteTimerMsgConfirm, canvasTopMsgConfirm;
        /// <summary>
        /// Written directly through the out argument of TryGetValue in SelectedAccountKey.
        /// </summary>
        private CompteBancaire selectedAccount;
        private bool isNew, isNewEpargne;
        private ICommand ajouterDepenseCommand, supprDepenseCommand, editerDepenseCommand;
        #endregion

        #region constructors
        /// <summary>
        /// Only the commands, the icon and the frequency table are set here; ListeDepenses,
        /// ListeDepensesAffichees and ListeComptes stay null until the USER_CONNECTED and
        /// MAJ_COMPTES messages arrive.
        /// </summary>
        public GestionDepensesPrevuesViewModel()
        {
            this.AjouterDepense = new RelayCommand(this.ExecuteAjouterDepense);
            this.SupprDepense = new RelayCommand(this.ExecuteDeleteDepense);
            this.EditerDepense = new RelayCommand(this.ExecuteEditDepense);
            this.UriCpteBancaire = ImagesManager.IMG_COMPTE;
            this.ListeFrequences = new Dictionary<string, int>();
            // Six choices: 1, 2, 3, 4, 6 and 12 times a year, so the period between spendings
            // always divides the year evenly into whole months.
            this.ListeFrequences.Add("1 fois/an", 1);
            this.ListeFrequences.Add("2 fois/an", 2);
            this.ListeFrequences.Add("3 fois/an", 3);
            this.ListeFrequences.Add("4 fois/an", 4);
            this.ListeFrequences.Add("6 fois/an", 6);
            this.ListeFrequences.Add("12 fois/an", 12);
            // The form starts on the first label, "1 fois/an".
            this.CountYear = this.ListeFrequences.ElementAt(0).Key;

            this.RegisterMessages();
        }
        #endregion

        #region properties
        /// <summary>
        /// Vertical position of the confirmation message; adding and deleting each set their own
        /// value before showing it.
        /// </summary>
        public int CanvasTopMsgConfirm
        {
            get { return this.canvasTopMsgConfirm; }
            set
            {
                this.canvasTopMsgConfirm = value;
                RaisePropertyChanged("CanvasTopMsgConfirm");
            }
        }

        public bool IsNew
        {
            get { return this.isNew; }
            set 
            {
                this.isNew = value;
                // A non-empty Montant enables the saving fields only while a new spending is being
                // entered.
                this.IsNewEpargne = value && this.Montant != string.Empty;
                RaisePropertyChanged("IsNew");
            }
        }

        /// <summary>
        /// When true, ExecuteAjouterDepense copies DateEco and MontantEco into the new spending;
        /// otherwise it uses the default last-spending date.
        /// </summary>
        public bool IsNewEpargne
        {
            get { return this.isNewEpargne; }
            set 
            {
                this.isNewEpargne = value;
                RaisePropertyChanged("IsNewEpargne");
            }
        }

        public DateTime DateDeb
        {
            get { return this.dateDeb; }
            set 
            { 
                this.dateDeb = value;
                RaisePropertyChanged("DateDeb");
            }
        }

        public DateTime DateEco
        {
            get { return this.dateEco; }
            set
            {
                this.dateEco = value;
                RaisePropertyChanged("DateEco");
            }
        }

        public ObservableCollection<string> ListeDepensesAffichees
        {
            get { return this.listeDepensesAffichees; }
            set
            {
                this.listeDepensesAffichees = value;
                RaisePropertyChanged("ListeDepensesAffichees");
            }
        }

        public Dictionary<string, DepensePrevue> ListeDepenses
        {
            get { return this.listeDepenses; }
            set
            {
                this.listeDepenses = value;
                RaisePropertyChanged("ListeDepenses");
            }
        }

        public Dictionary<string, int> ListeFrequences
        {
            get { return this.listeFrequences; }
            set { this.listeFrequences = value; }
        }

        public Dictionary<string, CompteBancaire> ListeComptes
        {
            get { return this.listeComptes; }
            set 
            { 
                this.listeComptes = value;
                RaisePropertyChanged("ListeComptes");
            }
        }

        public string MsgConfirm
        {
            get { return this.msgConfirm; }
            set 
            {
                this.msgConfirm = value;
                RaisePropertyChanged("MsgConfirm");
            }
        }

        public string SelectedDepenseKey
        {
            get { return this.selectedDepenseKey; }
            set 
            {
                this.selectedDepenseKey = value;
                // IsNew is set before InitGen, so IsNewEpargne is first computed from the previous
                // Montant; InitGen then empties MontantEco, whose setter sets IsNewEpargne to
                // IsNew && false, leaving it false.
                this.IsNew = value == SpendingManager.CHOOSE_SPENDING;
                if (value == SpendingManager.CHOOSE_SPENDING)
                {
                    this.InitGen();
                }
                else if (value != null)
                {
                    DepensePrevue depense;
                    // The key is expected to be one of the loaded names, since the form is filled
                    // from the found spending.
                    this.ListeDepenses.TryGetValue(value, out depense);
                    this.NomDepense = depense.NomDepense;
                    this.DateDeb = depense.DateFirstTime;
                    this.Montant = depense.ExpectedAmount + "";
                    this.SelectedAccountKey = depense.AccountName;
                    // Reverse lookup from the stored count to its label; a count outside the six
                    // choices gives the default pair, so CountYear becomes null.
                    this.CountYear = this.ListeFrequences.FirstOrDefault(f => f.Value == depense.CountByYears).Key;
                    this.DateEco = depense.LastSpending;
                    // Amounts are turned into text and pass back through the Montant and
                    // MontantEco setters, which normalise them again.
                    this.MontantEco = depense.CurrentAmount + "";
                }
                RaisePropertyChanged("SelectedDepenseKey");
            }
        }

        public string CountYear
        {
            get { return this.countYear; }
            set
            {
                this.countYear = value;
                RaisePropertyChanged("CountYear");
            }
        }

        /// <summary>
        /// Accepts a typed expression and stores its evaluated, rounded, non-negative result as
        /// text.
        /// </summary>
        public string Montant
        {
            get { return this.montant; }
            set
            {
                try
                {
                    // An empty value is kept as is and marks the amount as missing for the
                    // validation methods.
                    this.montant = value;
                    if (value != string.Empty)
                    {
                        // Example: "+12.345" loses its sign here and becomes "12,345" below before
                        // being evaluated.
                        if (this.montant.ElementAt(0) == '+')
                        {
                            this.montant = this.montant.Substring(1);
                        }
                        // Dots are turned into commas, so the evaluator receives a comma as the
                        // decimal separator.
                        if (this.montant.Contains('.'))
                        {
                            this.montant = this.montant.Replace(".", ",");
                        }
                        CalculManager calculManager = new CalculManager();
                        // The result is rounded to two decimals, e.g. 12.345 becomes 12.35, and
                        // converted back to text.
                        this.montant = Math.Round(calculManager.CalculerExpressionBasique(this.montant), 2) + "";
                        // A negative result is stored as its absolute value, so "-40" ends up as
                        // "40".
                        if (double.Parse(this.montant) < 0)
                        {
                            this.montant = (double.Parse(this.montant) * -1) + "";
                        }
                    }
                    RaisePropertyChanged("Montant");
                }
                catch (FormatException)
                {
                    // Only a FormatException is handled: the field is emptied and the change
                    // notified so the view shows it cleared.
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                    this.montant = string.Empty;
                    RaisePropertyChanged("Montant");
                }
            }
        }

        /// <summary>
        /// Same normalisation as Montant, applied to the amount already saved.
        /// </summary>
        public string MontantEco
        {
            get { return this.montantEco; }
            set 
            {
                try
                {
                    this.montantEco = value;
                    if (value != string.Empty)
                    {
                        if (this.montantEco.ElementAt(0) == '+')
                        {
                            this.montantEco = this.montantEco.Substring(1);
                        }
                        if (this.montantEco.Contains('.'))
                        {
                            this.montantEco = this.montantEco.Replace(".", ",");
                        }
                        CalculManager calculManager = new CalculManager();
                        this.montantEco = Math.Round(calculManager.CalculerExpressionBasique(this.montantEco), 2) + "";
                        if (double.Parse(this.montantEco) < 0)
                        {
                            this.montantEco = (double.Parse(this.montantEco) * -1) + "";
                        }
                    }
                    // Tests the raw value, so any non-empty input enables the saving fields for a
                    // new spending.
                    this.IsNewEpargne = this.IsNew && value != string.Empty;
                    RaisePropertyChanged("MontantEco");
                }
                catch (FormatException)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                    this.montantEco = string.Empty;
                    // A rejected saved amount also disables the saving fields.
                    this.IsNewEpargne = false;
                    RaisePropertyChanged("MontantEco");
                }
            }
        }

        /// <summary>
        /// Raises no change notification; it is set once in the constructor.
        /// </summary>
        public string UriCpteBancaire
        {
            get { return this.uriCpteBancaire; }
            set { this.uriCpteBancaire = value; }
        }

        public string NomDepense
        {
            get { return this.nomDepense; }
            set
            {
                this.nomDepense = value;
                RaisePropertyChanged("NomDepense");
            }
        }

        public string MsgNumCompte
        {
            get { return this.msgNumCompte; }
            set 
            {
                this.msgNumCompte = value;
                RaisePropertyChanged("MsgNumCompte");
            }
        }

        /// <summary>
        /// This screen offers no PDF export, and CreatePDF does nothing.
        /// </summary>
        public override bool CanCreatePDF
        {
            get { return false; }
        }

        /// <summary>
        /// Selecting a real account shows its number in MsgNumCompte; null or the placeholder
        /// clears that message.
        /// </summary>
        public string SelectedAccountKey
        {
            get { return this.selectedAccountKey; }
            set 
            {
                this.selectedAccountKey = value;
                
                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    // The key is expected to exist in ListeComptes, since the number is read from
                    // the found account.
                    this.ListeComptes.TryGetValue(value, out this.selectedAccount);
                    this.MsgNumCompte = this.selectedAccount.NumeroCompte;
                }
                else
                {
                    this.MsgNumCompte = string.Empty;
                }

                RaisePropertyChanged("SelectedAccountKey");
            }
        }
        #endregion

        #region commands
        public ICommand AjouterDepense
        {
            get { return this.ajouterDepenseCommand; }
            set { this.ajouterDepenseCommand = value; }
        }

        public ICommand SupprDepense
        {
            get { return this.supprDepenseCommand; }
            set { this.supprDepenseCommand = value; }
        }

        public ICommand EditerDepense
        {
            get { return this.editerDepenseCommand; }
            set { this.editerDepenseCommand = value; }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Stopping the previous timer first keeps only one countdown running when confirmations
        /// follow each other.
        /// </summary>
        private void StartTimerMsgConfirm()
        {
            this.StopTimerMsgConfirm();

            this.timerMsgConfirm = new DispatcherTimer();
            this.timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            this.timerMsgConfirm.Tick += GestionTimerMsgConfirm;
            // With the counter at 5 the handler decrements on ticks one to five and clears the
            // message on the sixth, about six seconds after the start.
            this.decompteTimerMsgConfirm = 5;
            this.timerMsgConfirm.Start();
        }

        private void StopTimerMsgConfirm()
        {
            if (this.timerMsgConfirm != null)
            {
                this.timerMsgConfirm.Stop();
            }
        }

        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            // Counts down to zero before acting, so the branch below runs once the counter is
            // already exhausted.
            if (this.decompteTimerMsgConfirm > 0)
            {
                this.decompteTimerMsgConfirm--;
            }
            else
            {
                this.StopTimerMsgConfirm();
                this.MsgConfirm = string.Empty;
            }
        }

        /// <summary>
        /// Both handlers are registered with message tokens, so only messages sent with
        /// USER_CONNECTED or MAJ_COMPTES reach them.
        /// </summary>
        private void RegisterMessages()
        {
            // The connected user is ignored; only the event matters.
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED, user =>
                this.HandleNewUserConnected());
            Messenger.Default.Register<Dictionary<string, CompteBancaire>>(this, MessengerManager.MAJ_COMPTES,
                newComptes => this.MaJComptes(newComptes));
        }

        private void HandleNewUserConnected()
        {
            // The form is cleared first, then the spendings of the new user are loaded, which
            // selects the first displayed name.
            this.InitGen();
            this.MaJDepenses();
        }

        private void MaJDepenses()
        {
            // New collections are created rather than cleared, so bindings receive a change
            // notification for each.
            this.ListeDepensesAffichees = new ObservableCollection<string>();
            this.ListeDepenses = new Dictionary<string, DepensePrevue>();

            Dictionary<string, DepensePrevue> depensesLues = SpendingManager.ReadAllSpendings();
            foreach (DepensePrevue d in depensesLues.Values)
            {
                this.ListeDepensesAffichees.Add(d.NomDepense);
                // Names loaded from storage must be unique, since Add rejects a repeated key.
                this.ListeDepenses.Add(d.NomDepense, d);
            }
            // Setting the selection runs the SelectedDepenseKey setter, which fills or resets the
            // form for that entry.
            this.SelectedDepenseKey = this.ListeDepensesAffichees.ElementAt(0);

            // Tells other listeners that the spendings changed; the same message follows every
            // successful add, edit and delete.
            Messenger.Default.Send<int>(1, MessengerManager.RELOAD_SPENDING);
        }

        private void MaJComptes(Dictionary<string, CompteBancaire> newComptes)
        {
            // A null accounts message is ignored and leaves the current list in place.
            if (newComptes != null)
            {
                // Accounts are re-keyed by their Name, the value stored in a spending's
                // AccountName.
                this.ListeComptes = new Dictionary<string, CompteBancaire>();
                foreach (CompteBancaire cpt in newComptes.Values)
                {
                    this.ListeComptes.Add(cpt.Name, cpt);
                }
                // The placeholder is reselected after each refresh, which also clears the
                // displayed account number.
                this.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            }
        }

        /// <summary>
        /// Resets every spending field except the account, which keeps its selection.
        /// </summary>
        private void InitGen()
        {
            this.NomDepense = string.Empty;
            this.DateDeb = DateTime.Now;
            this.Montant = string.Empty;
            this.CountYear = this.ListeFrequences.ElementAt(0).Key;
            this.MontantEco = string.Empty;
            // The last-spending date defaults to January 1 of the previous year, the same default
            // ExecuteAjouterDepense uses without a saved amount.
            this.DateEco = new DateTime(DateTime.Now.Year - 1, 1, 1);
        }

        private void ExecuteAjouterDepense()
        {
            string errors = this.VerifierValeursEncodees();
            // Validation succeeded only if nothing was appended after the title line.
            if (errors.Equals(lang.CheckValuesErrorTitle + "\n"))
            {
                int freq = 0;
                // If CountYear is not a known label, freq stays 0.
                this.ListeFrequences.TryGetValue(this.CountYear, out freq);

                DepensePrevue depense = new DepensePrevue(this.NomDepense, this.DateDeb, double.Parse(this.Montant), 0,
                    freq, this.SelectedAccountKey);
                // Saved amount and date are used only for a new spending with a saved amount
                // entered; otherwise the current amount stays as set by the constructor.
                if (this.IsNewEpargne)
                {
                    depense.LastSpending = this.DateEco;
                    depense.CurrentAmount = double.Parse(this.MontantEco);
                }
                else
                {
                    depense.LastSpending = new DateTime(DateTime.Now.Year - 1, 1, 1);
                }

                // The new spending is added to both local collections before being written,
                // keeping them in step with storage.
                this.ListeDepenses.Add(depense.NomDepense, depense);
                this.ListeDepensesAffichees.Add(depense.NomDepense);
                // Only the new spending is written here, while deletion rewrites the full list.
                SpendingManager.WriteSpending(depense);
                Messenger.Default.Send<int>(1, MessengerManager.RELOAD_SPENDING);

                // Resets only the account; the other fields keep their values, so adding again at
                // once fails the duplicate-name check.
                this.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;

                this.CanvasTopMsgConfirm = 356;
                this.MsgConfirm = "La dépense a été ajoutée.";
                this.StartTimerMsgConfirm();
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(errors);
            }
        }

        /// <summary>
        /// Returns the title line followed by one line per problem, so an unchanged title means
        /// valid input.
        /// </summary>
        private string VerifierValeursEncodees()
        {
            string errors = lang.CheckValuesErrorTitle + "\n";

            if (this.NomDepense == string.Empty)
            {
                errors += "- le nom de la dépense\n";
            }
            else
            {
                // A name is rejected if any loaded spending already uses it, exactly as Dictionary
                // keys are compared.
                if (this.ListeDepenses.ContainsKey(this.NomDepense))
                {
                    errors += "- ce nom existe déjà pour une dépense prévue\n";
                }
            }

            if (this.Montant == string.Empty)
            {
                errors += "- le montant\n";
            }

            // Catches both an empty label and the null label produced when a stored frequency has
            // no matching choice.
            if (string.IsNullOrEmpty(this.CountYear))
            {
                errors += "- la fréquence de l'opération\n";
            }

            // A null account key passes this check; only the placeholder is reported.
            if (this.SelectedAccountKey == AccountsManager.CHOOSE_ACCOUNT)
            {
                errors += "- le nom du compte\n";
            }

            return errors;
        }

        /// <summary>
        /// Requires both amounts, unlike adding, and allows the spending to keep its own name.
        /// </summary>
        private void ExecuteEditDepense()
        {
            if (this.SelectedDepenseKey != SpendingManager.CHOOSE_SPENDING)
            {
                // Les deux montants sont lus ci-dessous, le compte se choisit comme à l'ajout et le nom
                // d'une autre dépense ne peut pas être repris : rien n'est écrit avant.
                string errors = lang.CheckValuesErrorTitle + "\n";
                if (this.Montant == string.Empty)
                {
                    errors += "- le montant\n";
                }
                if (this.MontantEco == string.Empty)
                {
                    errors += "- le montant épargné\n";
                }
                // Renaming is allowed as long as the new name is not taken by another spending.
                if (this.NomDepense != this.SelectedDepenseKey && this.ListeDepenses.ContainsKey(this.NomDepense))
                {
                    errors += "- ce nom existe déjà pour une dépense prévue\n";
                }
                if (this.SelectedAccountKey == AccountsManager.CHOOSE_ACCOUNT)
                {
                    errors += "- le nom du compte\n";
                }
                if (!errors.Equals(lang.CheckValuesErrorTitle + "\n"))
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(errors);
                    return;
                }

                // Frequency resolution matches adding: an unknown label leaves freq at 0.
                int freq = 0;
                this.ListeFrequences.TryGetValue(this.CountYear, out freq);

                DepensePrevue depenseModif = new DepensePrevue(this.NomDepense, this.DateDeb, double.Parse(this.Montant), 0,
                    freq, this.SelectedAccountKey);
                // Editing always stores the saved date and amount from the form.
                depenseModif.LastSpending = this.DateEco;
                depenseModif.CurrentAmount = double.Parse(this.MontantEco);

                // Storage is updated under the old key, so renaming replaces the stored entry.
                SpendingManager.UpdateSpendingDatas(depenseModif, this.SelectedDepenseKey);

                // The old name is removed and the new one appended, so an edited spending moves to
                // the end of the displayed list.
                this.ListeDepenses.Remove(this.SelectedDepenseKey);
                this.ListeDepensesAffichees.Remove(this.SelectedDepenseKey);
                this.ListeDepenses.Add(depenseModif.NomDepense, depenseModif);
                this.ListeDepensesAffichees.Add(depenseModif.NomDepense);

                // Returning to the placeholder runs the SelectedDepenseKey setter, which clears
                // the form through InitGen.
                this.SelectedDepenseKey = SpendingManager.CHOOSE_SPENDING;
                
                Messenger.Default.Send<int>(1, MessengerManager.RELOAD_SPENDING);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Sélectionnez une dépense à modifier.");
            }
        }

        /// <summary>
        /// Deletes the selected spending from both collections and storage, then clears the form
        /// and shows a confirmation.
        /// </summary>
        private void ExecuteDeleteDepense()
        {
            if (this.SelectedDepenseKey != SpendingManager.CHOOSE_SPENDING)
            {
                DepensePrevue depenseToDelete = null;
                // A key with no matching spending leaves depenseToDelete null and leads to the
                // error below.
                this.ListeDepenses.TryGetValue(this.SelectedDepenseKey, out depenseToDelete);

                if (depenseToDelete != null)
                {
                    this.ListeDepenses.Remove(this.SelectedDepenseKey);
                    this.ListeDepensesAffichees.Remove(this.SelectedDepenseKey);
                    // The whole remaining list is rewritten instead of removing a single stored
                    // entry.
                    SpendingManager.WriteAllSpendings(this.ListeDepenses);
                    // Resetting the selection clears the form through InitGen before the
                    // confirmation appears.
                    this.SelectedDepenseKey = SpendingManager.CHOOSE_SPENDING;

                    // Places the deletion confirmation at its own vertical offset, distinct from
                    // the one used after adding.
                    this.CanvasTopMsgConfirm = 596;
                    this.MsgConfirm = "La dépense a été supprimée.";
                    this.StartTimerMsgConfirm();

                    Messenger.Default.Send<int>(1, MessengerManager.RELOAD_SPENDING);
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("La dépense est introuvable et n'a pas pu être supprimée.");
                }
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError("Sélectionnez une dépense à supprimer.");
            }
        }
        #endregion

        #region methods
        public override void CreatePDF()
        {
        }
        #endregion
    }
}
