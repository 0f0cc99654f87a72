/*
 * Drives the internal transfer screen, fed by the messenger. USER_CONNECTED loads the user's
 * templates, and MAJ_COMPTES splits the accounts into selectable ones and placement ones. LOGOUT
 * resets the form, and DEL_TEMPLATE_OPEINT drops one template. Choosing an account key resolves
 * the account object and shows its balance. Valider checks the inputs, then changes both balances
 * in place and persists them. Its own MAJ_COMPTES broadcast is guarded by isAccountMaJ so that the
 * current selections survive it. Confirmation text is cleared by a one-second timer after a short
 * countdown.
 */
using TallaVo.Languages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using ServicesGeneraux.Interfaces;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;

namespace TallaVo.ViewModel.Encodages
{
    /// <summary>
    /// Encodage d'un virement interne : le montant quitte le compte débité et arrive sur le compte
    /// crédité à la même date. Les deux opérations sont écrites, les deux soldes enregistrés et
    /// MAJ_COMPTES envoyé. Les templates sont des OperationBancaireInterne.
    /// </summary>
    public class EncodageOperationInterneViewModel : AbsTallaVoViewModel
    {

        /// <summary>
        /// Key and label of the placeholder that HandleNewUser puts first in both template lists,
        /// mapped to a null template.
        /// </summary>
        private static String CHOIX_TEMPLATE = "Choisir un template...";

        #region Attributes

        /// <summary>
        /// Recreated by each StartTimerMsgConfirm and null until the first confirmation message.
        /// </summary>
        private DispatcherTimer timerMsgConfirm;

        private DateTime dateOperation;

        /// <summary>
        /// Selectable, non-placement accounts keyed by name; null until the first MAJ_COMPTES is
        /// handled.
        /// </summary>
        private Dictionary<string, CompteBancaire> listeComptes;

        /// <summary>
        /// Placement accounts split off by MaJComptes; ExecuterOperation merges them back before
        /// writing the accounts file.
        /// </summary>
        private Dictionary<string, CompteBancaire> listeOtherComptes;

        /// <summary>
        /// Templates keyed by name, starting with the placeholder entry whose value is null.
        /// </summary>
        private Dictionary<string, OperationBancaireInterne> listeTemplatesOperations;

        /// <summary>
        /// compteDebite and compteCredite are the very objects stored in ListeComptes, so changing
        /// their SoldeActu changes the entries that are later written.
        /// </summary>
        private CompteBancaire compteDebite;

        private CompteBancaire compteCredite;

        private String selectedDebitAccountKey;

        private String selectedCreditAccountKey;

        private string soldeDebitAccount;

        private string soldeCreditAccount;

        private string montant;

        private String commentaire;

        private String msgConfirm;

        /// <summary>
        /// A false value makes MaJComptes skip exactly one non-null MAJ_COMPTES message.
        /// </summary>
        private bool isAccountMaJ;

        private bool isNewTemplateOperation;

        /// <summary>
        /// Ticks left before the confirmation message is cleared.
        /// </summary>
        private int decompteTimerMsgConfirm;

        private int indexTemplateOperation;

        /// <summary>
        /// Names shown in the template picker, kept in the same order as ListeTemplatesOperations
        /// so that one index means the same entry in both.
        /// </summary>
        private ObservableCollection<String> templatesOperations;

        #endregion



        #region Commands

        /// <summary>
        /// Both are RelayCommands without a CanExecute, so they stay enabled and ExecuterOperation
        /// does its own checks.
        /// </summary>
        public ICommand Valider { get; set; }
        public ICommand Cancel { get; set; }

        #endregion



        #region Constructors

        ///<summary>
        ///Constructeur pour la fenêtre d'encodage d'un virement interne.
        ///</summary>
        public EncodageOperationInterneViewModel()
        {
            // Registration comes before InitGen; InitGen can run while no template list exists
            // yet, because index 0 never reads it.
            RegisterMessages();
            InitGen();
            InitCommands();
            // Must be true so that the first MAJ_COMPTES received builds ListeComptes; until then
            // only CHOOSE_ACCOUNT or null may be selected, since any other key is looked up in
            // ListeComptes.
            this.isAccountMaJ = true;
            this.IsNewTemplateOperation = false;
            this.MsgConfirm = string.Empty;
        }

        #endregion



        #region DataContext

        ///<summary>
        ///Set ou Get la date du virement.
        ///</summary>
        public DateTime DateOperation
        {
            get
            {
                return this.dateOperation;
            }
            set
            {
                this.dateOperation = value;
                this.RaisePropertyChanged("DateOperation");
            }
        }



        ///<summary>
        ///Set ou Get la liste des comptes bancaires (sans les comptes de placement).
        ///</summary>
        public Dictionary<string, CompteBancaire> ListeComptes
        {
            get
            {
                return this.listeComptes;
            }
            set
            {
                this.listeComptes = value;
                this.RaisePropertyChanged("ListeComptes");
            }
        }



        ///<summary>
        ///Set ou Get la liste des templates de virements internes.
        ///</summary>
        public Dictionary<string, OperationBancaireInterne> ListeTemplatesOperations
        {
            get
            {
                return this.listeTemplatesOperations;
            }
            set
            {
                this.listeTemplatesOperations = value;
                this.RaisePropertyChanged("ListeTemplatesOperations");
            }
        }



        ///<summary>
        ///Set ou Get la clé du compte débité.
        ///</summary>
        public string SelectedDebitAccountKey
        {
            get
            {
                return this.selectedDebitAccountKey;
            }
            set
            {
                this.selectedDebitAccountKey = value;
                // Le choix "Choisir un compte..." vide seulement le solde affiché.
                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    // TryGetValue writes straight into compteDebite, so the selected account is
                    // the same instance held in ListeComptes.
                    ListeComptes.TryGetValue(this.selectedDebitAccountKey, out compteDebite);
                    // Shows the unrounded double in the current culture's format; for example, a
                    // balance of 1234.5 becomes "1234.5 €" under a dot culture and "1234,5 €"
                    // under a comma culture.
                    this.SoldeDebitAccount = this.compteDebite.SoldeActu + " €";
                }
                else
                {
                    // The resolved account object is cleared as well as the shown balance.
                    this.compteDebite = null;
                    this.SoldeDebitAccount = string.Empty;
                }
                this.RaisePropertyChanged("SelectedDebitAccountKey");
            }
        }



        ///<summary>
        ///Set ou Get la clé du compte crédité.
        ///</summary>
        public string SelectedCreditAccountKey
        {
            get
            {
                return this.selectedCreditAccountKey;
            }
            set
            {
                this.selectedCreditAccountKey = value;
                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    // Same resolution as the debit side, into compteCredite.
                    ListeComptes.TryGetValue(this.selectedCreditAccountKey, out compteCredite);
                    this.SoldeCreditAccount = this.compteCredite.SoldeActu + " €";
                }
                else
                {
                    this.compteCredite = null;
                    this.SoldeCreditAccount = string.Empty;
                }
                this.RaisePropertyChanged("SelectedCreditAccountKey");
            }
        }



        ///<summary>
        ///Set ou Get le solde du compte débité.
        ///</summary>
        public string SoldeDebitAccount
        {
            get
            {
                return this.soldeDebitAccount;
            }
            set
            {
                this.soldeDebitAccount = value;
                this.RaisePropertyChanged("SoldeDebitAccount");
            }
        }



        ///<summary>
        ///Set ou Get le solde du compte crédité.
        ///</summary>
        public string SoldeCreditAccount
        {
            get
            {
                return this.soldeCreditAccount;
            }
            set
            {
                this.soldeCreditAccount = value;
                this.RaisePropertyChanged("SoldeCreditAccount");
            }
        }



        ///<summary>
        ///Set ou Get le message sur la confirmation du virement.
        ///</summary>
        public string MsgConfirm
        {
            get
            {
                return this.msgConfirm;
            }
            set
            {
                this.msgConfirm = value;
                this.RaisePropertyChanged("MsgConfirm");
            }
        }



        ///<summary>
        ///Set ou Get le commentaire.
        ///</summary>
        public string Commentaire
        {
            get
            {
                return this.commentaire;
            }
            set
            {
                this.commentaire = value;
                this.RaisePropertyChanged("Commentaire");
            }
        }



        ///<summary>
        ///Set ou Get le montant.
        ///</summary>
        public string Montant
        {
            get
            {
                return this.montant;
            }
            // Le texte est calculé comme une expression (voir EncodageMvtBancaireViewModel) et
            // arrondi à 2 décimales; le sens du virement vient des comptes, donc le signe est
            // retiré.
            set
            {
                try
                {
                    // The raw text is stored first, so an empty string passes through unchanged
                    // and clears the field.
                    this.montant = value;
                    if (value != string.Empty)
                    {
                        // For example, "12.5" becomes "12,5" before it reaches the calculator.
                        if (this.montant.Contains('.'))
                        {
                            this.montant = this.montant.Replace(".", ",");
                        }
                        CalculManager calcMan = new CalculManager();
                        // For example, "-10,456" evaluates to -10.456, rounds to -10.46, and Abs
                        // makes it 10.46. ToString uses the current culture, and ExecuterOperation
                        // reads it back with double.Parse in that same culture.
                        this.montant = Math.Abs(Math.Round(calcMan.CalculerExpressionBasique(this.montant), 2)).ToString();
                    }
                    this.RaisePropertyChanged("Montant");
                }
                catch (FormatException)
                {
                    // Only a FormatException is turned into this message; any other exception
                    // propagates to the caller.
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                }
            }
        }



        /// <summary>
        /// This screen offers no PDF export, so CreatePDF does nothing.
        /// </summary>
        public override bool CanCreatePDF
        {
            get
            {
                return false;
            }
        }



        ///<summary>
        ///Set ou Get si le virement doit aussi être enregistré comme template.
        ///</summary>
        public bool IsNewTemplateOperation
        {
            get
            {
                return this.isNewTemplateOperation;
            }
            set
            {
                this.isNewTemplateOperation = value;
                this.RaisePropertyChanged("IsNewTemplateOperation");
            }
        }



        ///<summary>
        ///Set ou Get l'index du template sélectionné.
        ///</summary>
        public int IndexTemplateOperation
        {
            get
            {
                return this.indexTemplateOperation;
            }
            set
            {
                this.indexTemplateOperation = value;
                // L'index 0 est "Choisir un template...", dont la valeur est null.
                if (value > 0)
                {
                    // ElementAt picks by position in the dictionary, so the index chosen in
                    // TemplatesOperations must point at the same entry; both collections are added
                    // to and removed from together.
                    OperationBancaireInterne tempOpe = ListeTemplatesOperations.ElementAt(value).Value;
                    // Going through the key setters resolves the account objects and refreshes
                    // both shown balances.
                    this.SelectedDebitAccountKey = tempOpe.NomCompteBancaire;
                    this.SelectedCreditAccountKey = tempOpe.NomCompteCredite;
                    // A template saved with a zero amount shows an empty field to fill in instead
                    // of "0".
                    if (tempOpe.Montant != 0)
                    {
                        // Concatenation formats in the current culture; the Montant setter then
                        // evaluates and rounds it again.
                        this.Montant = tempOpe.Montant + string.Empty;
                    }
                    else
                    {
                        this.Montant = string.Empty;
                    }
                    this.Commentaire = tempOpe.Commentaire;
                }
                this.RaisePropertyChanged("IndexTemplateOperation");
            }
        }



        ///<summary>
        ///Set ou Get la liste des noms des templates de virements internes.
        ///</summary>
        public ObservableCollection<string> TemplatesOperations
        {
            get
            {
                return this.templatesOperations;
            }
            set
            {
                this.templatesOperations = value;
                this.RaisePropertyChanged("TemplatesOperations");
            }
        }

        #endregion



        #region Methods

        private void StartTimerMsgConfirm()
        {
            // Stopping any previous timer first keeps a single timer ticking when confirmations
            // follow each other quickly.
            StopTimerMsgConfirm();
            timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);
            // Five ticks count down from 5 to 0 and the sixth clears the message, so it stays
            // about six seconds.
            decompteTimerMsgConfirm = 5;
            timerMsgConfirm.Start();
        }

        private void StopTimerMsgConfirm()
        {
            if (timerMsgConfirm != null)
                timerMsgConfirm.Stop();
        }

        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            if (decompteTimerMsgConfirm > 0)
                decompteTimerMsgConfirm--;
            else
            {
                StopTimerMsgConfirm();
                this.MsgConfirm = string.Empty;
            }
        }



        private void RegisterMessages()
        {
            // The payloads of USER_CONNECTED and LOGOUT are ignored; only the event matters.
            Messenger.Default.Register<User>(
                this,
                MessengerManager.USER_CONNECTED,
                (user) => HandleNewUser());

            Messenger.Default.Register<Dictionary<string, CompteBancaire>>(
                this,
                MessengerManager.MAJ_COMPTES,
                (newComptes) => MaJComptes(newComptes));

            Messenger.Default.Register<int>(
                this,
                MessengerManager.LOGOUT,
                (logout) => Logout(logout));

            // The string payload is the name of the template to drop from both of this screen's
            // lists.
            Messenger.Default.Register<string>(
                this,
                MessengerManager.DEL_TEMPLATE_OPEINT,
                (oldTemplate) => DeleteTemplate(oldTemplate));
        }

        private void DeleteTemplate(string oldTemplate)
        {
            // A null name is ignored; an unknown name changes nothing, because Remove on both
            // collections just returns false.
            if (oldTemplate != null)
            {
                this.ListeTemplatesOperations.Remove(oldTemplate);
                this.TemplatesOperations.Remove(oldTemplate);
            }
        }

        /// <summary>
        /// The account lists are kept; only the form fields and both selections are reset.
        /// </summary>
        private void Logout(int logout)
        {
            this.InitGen();
            this.SelectedDebitAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            this.SelectedCreditAccountKey = AccountsManager.CHOOSE_ACCOUNT;
        }

        private void HandleNewUser()
        {
            // Both lists are rebuilt from scratch at each login, placeholder first, so the
            // previous user's templates do not remain.
            Dictionary<string, OperationBancaireInterne> templatesLus = ViewModelLocator.ServiceFileXMLHandler.ReadTemplatesOperationsBancairesInternes();
            this.TemplatesOperations = new ObservableCollection<string>();
            this.TemplatesOperations.Add(CHOIX_TEMPLATE);
            this.ListeTemplatesOperations = new Dictionary<string, OperationBancaireInterne>();
            this.ListeTemplatesOperations.Add(CHOIX_TEMPLATE, null);
            foreach (KeyValuePair<string, OperationBancaireInterne> template in templatesLus)
            {
                this.ListeTemplatesOperations.Add(template.Key, template.Value);
                this.TemplatesOperations.Add(template.Key);
            }
            // Index 0 selects the placeholder and leaves the rest of the form untouched.
            this.IndexTemplateOperation = 0;
        }

        private void MaJComptes(Dictionary<string, CompteBancaire> newComptes)
        {
            if (newComptes != null)
            {
                // isAccountMaJ à false : c'est le propre envoi de ExecuterOperation, les listes
                // ne sont pas reconstruites pour garder les comptes sélectionnés.
                if (this.isAccountMaJ)
                {
                    // New dictionaries are assigned instead of clearing the old ones, so the
                    // setter's change notice gives the view a fresh reference.
                    this.ListeComptes = new Dictionary<string, CompteBancaire>();
                    this.listeOtherComptes = new Dictionary<string, CompteBancaire>();
                    foreach (CompteBancaire c in newComptes.Values)
                    {
                        // Les comptes de placement ne se choisissent pas ici mais sont réécrits
                        // avec les autres.
                        if (!c.IsPlacement)
                        {
                            this.ListeComptes.Add(c.Name, c);
                        }
                        else
                        {
                            this.listeOtherComptes.Add(c.Name, c);
                        }
                    }
                    // Selections are reset after every rebuild, because the previously resolved
                    // account objects are not in the new lists.
                    this.SelectedDebitAccountKey = AccountsManager.CHOOSE_ACCOUNT;
                    this.SelectedCreditAccountKey = AccountsManager.CHOOSE_ACCOUNT;
                }
                else
                {
                    // Only a non-null dictionary consumes the flag; a null payload leaves it
                    // false.
                    this.isAccountMaJ = true;
                }
            }
        }

        private void InitGen()
        {
            // Index 0 never reads the template dictionary, so this reset works before any user is
            // connected.
            this.IndexTemplateOperation = 0;
            // Date only; ExecuterOperation adds the current time of day when the transfer is
            // recorded.
            this.DateOperation = DateTime.Today;
            this.Commentaire = string.Empty;
            // An empty amount skips the calculator in the Montant setter.
            this.Montant = string.Empty;
        }

        private void InitCommands()
        {
            this.Valider = new RelayCommand(ExecuterOperation);
            this.Cancel = new RelayCommand(AnnulerOperation);
        }

        private void AnnulerOperation()
        {
            // Unlike a completed transfer, cancelling also resets both account keys and clears the
            // template checkbox.
            this.InitGen();
            this.MsgConfirm = lang.MsgConfirmTransactionCancelled;
            this.SelectedDebitAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            this.SelectedCreditAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            this.IsNewTemplateOperation = false;
            this.StartTimerMsgConfirm();
        }

        private void ExecuterOperation()
        {
            string checkValues = this.VerifierValeursEncodees();
            // Le virement n'a lieu que si aucune ligne d'erreur n'a été ajoutée après le titre.
            if (checkValues.Equals(lang.CheckValuesErrorTitle + "\n"))
            {
                // Montant holds the setter's positive, rounded text, so Parse in the current
                // culture reads it back.
                double montant = double.Parse(this.Montant);
                // The chosen day is combined with the current time of day, so the debit and credit
                // entries share one timestamp.
                DateTime dateOpe = new DateTime(this.DateOperation.Year, this.DateOperation.Month, this.DateOperation.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
                // These change the objects inside ListeComptes directly, so the dictionary written
                // below carries the new balances; for example, 500 and 200 with a transfer of 50
                // become 450 and 250.
                this.compteDebite.SoldeActu -= montant;
                this.compteCredite.SoldeActu += montant;
                this.SoldeDebitAccount = this.compteDebite.SoldeActu + " €";
                this.SoldeCreditAccount = this.compteCredite.SoldeActu + " €";

                // Each side stores its own balance after the transfer; the debit keeps a positive
                // amount and is marked by IsCredite false.
                OperationBancaire opeDebit = new OperationBancaire()
                {
                    NomCompteBancaire = this.compteDebite.Name,
                    IsCredite = false,
                    DateOperation = dateOpe,
                    Montant = montant,
                    Categorie = lang.InternalOpe,
                    Lieu = string.Empty,
                    Commentaire = this.Commentaire,
                    SoldeCompteBancaire = this.compteDebite.SoldeActu
                };
                OperationBancaire opeCredit = new OperationBancaire()
                {
                    NomCompteBancaire = this.compteCredite.Name,
                    IsCredite = true,
                    DateOperation = dateOpe,
                    Montant = montant,
                    Categorie = lang.InternalOpe,
                    Lieu = string.Empty,
                    Commentaire = this.Commentaire,
                    SoldeCompteBancaire = this.compteCredite.SoldeActu
                };
                ViewModelLocator.ServiceFileXMLHandler.WriteInFileOpeBancaire(opeDebit);
                ViewModelLocator.ServiceFileXMLHandler.WriteInFileOpeBancaire(opeCredit);

                // Les comptes de placement écartés de cet écran sont réécrits aussi, sinon ils
                // disparaîtraient du fichier.
                Dictionary<string, CompteBancaire> allComptesBancaires = new Dictionary<string, CompteBancaire>();
                // MaJComptes placed each account in exactly one of the two lists, so merging them
                // gives back the full set.
                foreach (CompteBancaire cb in this.ListeComptes.Values)
                {
                    allComptesBancaires.Add(cb.Name, cb);
                }
                foreach (CompteBancaire cb in this.listeOtherComptes.Values)
                {
                    allComptesBancaires.Add(cb.Name, cb);
                }
                AccountsManager.WriteAllAccounts(allComptesBancaires);

                // Mis à false avant l'envoi : MaJComptes saute alors la reconstruction et le remet
                // à true.
                this.isAccountMaJ = false;
                Messenger.Default.Send(allComptesBancaires, MessengerManager.MAJ_COMPTES);

                // Template copy of the transfer with both account names, the amount and the
                // comment, and a balance left at 0.
                OperationBancaireInterne opeInterne = new OperationBancaireInterne()
                {
                    NomCompteBancaire = this.compteDebite.Name,
                    NomCompteCredite = this.compteCredite.Name,
                    IsCredite = false,
                    DateOperation = dateOpe,
                    Montant = montant,
                    Categorie = lang.InternalOpe,
                    Lieu = string.Empty,
                    Commentaire = this.Commentaire,
                    SoldeCompteBancaire = 0
                };
                // For example, accounts named A and B give "A -> B".
                string updatedAccountsNames = this.compteDebite.Name + " -> " + this.compteCredite.Name;
                // The message is cleared here; HandleNewTemplate may then set the template line,
                // and the transfer line is appended after it.
                this.MsgConfirm = string.Empty;
                // InitGen leaves the account selections and the template checkbox as they are, so
                // the same accounts stay chosen for another transfer.
                this.InitGen();
                if (this.IsNewTemplateOperation)
                {
                    this.HandleNewTemplate(opeInterne);
                }
                this.MsgConfirm += (lang.MsgConfirmTransactionMade + " " + updatedAccountsNames);
                this.StartTimerMsgConfirm();
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(checkValues);
            }
        }

        private void HandleNewTemplate(OperationBancaireInterne opeInterne)
        {
            // Each retry calls this method again with the same opeInterne, until a name is
            // accepted or the user answers no.
            string nomTemplate = ViewModelLocator.ServiceMessageBox.AskInfosToUser(lang.TemplateName, lang.NewTemplate, string.Empty);
            // Un nom vide ou déjà pris laisse l'utilisateur réessayer; répondre non annule.
            if (nomTemplate != string.Empty)
            {
                // The check runs on the name list, which also holds the placeholder, so the
                // placeholder's text is refused as a name too.
                if (this.TemplatesOperations.Contains(nomTemplate))
                {
                    if (CustomDialogResults.Yes == ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.TemplateAlreadyExistsTryAgain, lang.ErrorTemplateName, CustomDialogIcons.Error))
                    {
                        this.HandleNewTemplate(opeInterne);
                    }
                }
                else
                {
                    opeInterne.NomTemplate = nomTemplate;
                    // The template is written to file before it is added to the in-memory lists.
                    // NEW_TEMPLATE_OPEINT then carries the whole dictionary, placeholder included.
                    ViewModelLocator.ServiceFileXMLHandler.WriteInFileTemplateOpeInterne(opeInterne);

                    this.ListeTemplatesOperations.Add(nomTemplate, opeInterne);
                    this.TemplatesOperations.Add(nomTemplate);
                    this.MsgConfirm = lang.MsgConfirmTemplateAdded + "\n";
                    // Only a saved template clears the checkbox; declining a retry leaves it
                    // checked.
                    this.IsNewTemplateOperation = false;
                    Messenger.Default.Send(this.ListeTemplatesOperations, MessengerManager.NEW_TEMPLATE_OPEINT);
                }
            }
            else
            {
                if (CustomDialogResults.Yes == ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.NoValidTemplateNameTryAgain, lang.ErrorTemplateName, CustomDialogIcons.Error))
                {
                    this.HandleNewTemplate(opeInterne);
                }
            }
        }

        private string VerifierValeursEncodees()
        {
            string result = lang.CheckValuesErrorTitle + "\n";
            if (this.SelectedDebitAccountKey.Equals(AccountsManager.CHOOSE_ACCOUNT))
            {
                result += "- " + lang.TheDebitedAccount + "\n";
            }
            if (this.SelectedCreditAccountKey.Equals(AccountsManager.CHOOSE_ACCOUNT))
            {
                result += "- " + lang.TheCreditedAccount + "\n";
            }
            else if (this.SelectedCreditAccountKey.Equals(this.SelectedDebitAccountKey))
            {
                result += "- " + lang.SameAccounts + "\n";
            }
            // Montant is compared as the setter's normalised text, so an entry that evaluates to
            // zero, such as "0,00", arrives as "0" and is caught.
            if (this.Montant.Equals("0"))
            {
                result += "- " + lang.AmountIsZero + "\n";
            }
            else if (this.Montant.Equals(string.Empty))
            {
                result += "- " + lang.InvalidAmount + "\n";
            }
            // The caller compares this string with the bare title line; one missing account, for
            // example, gives the title plus one "- " line and blocks the transfer.
            return result;
        }

        public override void CreatePDF()
        {

        }

        #endregion
    }
}
