/*
 * Records a car-related bank operation (fuel, maintenance or other) entered in a form. Property
 * setters parse typed numbers, evaluate the amount, recompute fuel consumption and cascade
 * selections; picking an account, for example, rebuilds the planned-spending list. Cars, accounts,
 * planned spendings, loans and templates arrive through Messenger handlers registered in the
 * constructor. Valider checks the fields, writes the operation to file, updates the car's km, the
 * account balance, planned spendings and an optional loan or template, broadcasts the changes and
 * resets the form through InitGen. The isAccountMaJ and mustUpdatePret flags are cleared just
 * before this instance broadcasts, so its own handlers skip rebuilding when the message reaches
 * them.
 */
using TallaVo.Languages;
using TallaVo.Model.Workers;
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
using System.Windows.Input;
using System.Windows.Threading;

namespace TallaVo.ViewModel.Encodages
{
    /// <summary>
    /// Loans, spendings and templates are each kept twice: a dictionary from display name to
    /// object, and an ObservableCollection of the names for the view. Both are rebuilt together,
    /// and the code adds a placeholder name mapped to null first, so position 0 means nothing
    /// chosen.
    /// </summary>
    public class OperationAutoViewModel : AbsTallaVoViewModel
    {
        /// <summary>
        /// Placeholder shown first in TemplatesOperations and mapped to null in
        /// ListeTemplatesOperations; IndexTemplateOperation 0 points at it and loads nothing.
        /// </summary>
        private static string CHOIX_TEMPLATE = "Choisir un template...";

        /// <summary>
        /// Placeholder key mapped to null at the head of ListePrets; while it is selected,
        /// ExecuterOperation updates no loan.
        /// </summary>
        private static string CHOIX_PRET = "Choisir un prêt...";

        private bool isCarburant;

        private bool isEntretien;

        private bool isAutre;

        private bool isEnabledOpe;

        private bool isEnabledKM;

        private bool isVacances;

        /// <summary>
        /// True while lists should be rebuilt from MAJ_COMPTES and MAJ_VOITURES messages.
        /// ExecuterOperation sets it false just before broadcasting its own changes, and the
        /// handler that receives that broadcast then resets it to true instead of rebuilding.
        /// </summary>
        private bool isAccountMaJ;

        /// <summary>
        /// Set when the operation being saved should also be stored as a template;
        /// HandleNewTemplate clears it once a template is written.
        /// </summary>
        private bool isNewTemplateOperation;

        private bool isCredite;

        private bool isDebite;

        /// <summary>
        /// When set, UpdatePret marks the selected loan as no longer running and drops it from both
        /// loan lists.
        /// </summary>
        private bool isPretStop;

        /// <summary>
        /// Cleared by UpdatePret before it broadcasts PRET_UPDATED, so MaJPret does not copy back
        /// values already updated here; MaJPret sets it true again.
        /// </summary>
        private bool mustUpdatePret;

        /// <summary>
        /// Account object found for SelectedAccountKey. Its Name is written into the operation
        /// while its balance is read through IndexCompte, so both must point at the same account.
        /// </summary>
        private CompteBancaire selectedAccount;

        private DateTime dateOperation;

        /// <summary>
        /// Spending found for SelectedDepenseKey, or null when the placeholder is chosen;
        /// MaJValuesDepensesPrevues changes its current amount.
        /// </summary>
        private DepensePrevueAffichee selectedDepense;

        private DicoCategories dicoCategories;

        /// <summary>
        /// Clears MsgConfirm a few seconds after a confirmation is shown; a new instance replaces
        /// it on each start.
        /// </summary>
        private DispatcherTimer timerMsgConfirm;

        private ObservableCollection<string> listePretsAffichees;

        private ObservableCollection<string> listeOpeEntretien;

        private ObservableCollection<string> templatesOperations;

        private ObservableCollection<string> listeDepensesAffichees;

        private Voiture voitureGeree;

        private Dictionary<string, PretFinancier> listePrets;

        private string msgImmCar;

        private string msgNumCompte;

        private string selectedCarKey;

        private string selectedEntretien;

        private string selectedAccountKey;

        /// <summary>
        /// Holds "Visible" or "Hidden", the names of WPF Visibility values, so the fuel fields show
        /// only for fuel operations.
        /// </summary>
        private string stateVisibility;

        private string msgConso;

        private string lieu;

        private string montant;

        private string kmParcourus;

        private string litresAchetes;

        private string msgConfirm;

        private string commentaire;

        private string soldeSelectedAccount;

        private string pdfUri;

        private string selectedDepenseKey;

        private string soldeSelectedDepense;

        private string selectedPretKey;

        /// <summary>
        /// Expected amount of the chosen spending as text, without its two-character " €" suffix;
        /// ExecuterOperation compares it with Montant as strings before a debit is accepted.
        /// </summary>
        private string amountDepensePrevueRef;

        private int indexCompte;

        private int indexVoiture;

        /// <summary>
        /// Ticks left before the confirmation message is cleared.
        /// </summary>
        private int decompteTimerMsgConfirm;

        private int indexTemplateOperation;

        private Dictionary<string, CompteBancaire> listeComptes;

        /// <summary>
        /// Placement accounts, kept out of ListeComptes but merged back in before accounts are
        /// written, so the saved set stays complete.
        /// </summary>
        private Dictionary<string, CompteBancaire> listeOtherComptes;

        private Dictionary<string, Voiture> listeVoitures;

        private Dictionary<string, TemplateOperationBancaireAuto> listeTemplatesOperations;

        private Dictionary<string, DepensePrevueAffichee> listeDepenses;

        private string uriCpteBancaire;

        private string uriPlaque;

        private ICommand valider;

        private ICommand cancel;

        private ICommand seeAstuces;

        private ICommand createTemplate;

        private ICommand choosePdf;

        /// <summary>
        /// InitGen runs first because it creates dicoCategories, which the IsAutre setter reads,
        /// and gives every text field a non-null value. The lists stay null until the Messenger
        /// handlers fill them, so the setters called here take branches that do not touch the
        /// lists.
        /// </summary>
        public OperationAutoViewModel()
        {
            this.InitGen();
            this.SelectedCarKey = CarsManager.CHOOSE_CAR;
            this.IndexCompte = 0;
            this.IndexVoiture = 0;
            this.IsVacances = false;
            // Starts true so the first MAJ_COMPTES and MAJ_VOITURES messages fill the lists.
            this.isAccountMaJ = true;
            this.IsNewTemplateOperation = false;
            this.mustUpdatePret = true;
            this.MsgConfirm = string.Empty;

            this.RegisterMessengers();

            // Each command is built without a CanExecute condition, so RelayCommand reports every
            // one as always executable.
            this.Valider = new RelayCommand(this.ExecuterOperation);
            this.Cancel = new RelayCommand(this.AnnulerOperation);
            this.SeeAstuces = new RelayCommand(this.VoirAstuces);
            this.CreateTemplate = new RelayCommand(this.ExecuterCreationTemplate);
            this.ChoosePdf = new RelayCommand(this.ExecuterChoixPdf);
        }

        /// <summary>
        /// Only the date part is used; ExecuterOperation and ExecuterCreationTemplate add the
        /// current time of day.
        /// </summary>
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

        public Dictionary<string, PretFinancier> ListePrets
        {
            get
            {
                return this.listePrets;
            }

            set
            {
                this.listePrets = value;
                this.RaisePropertyChanged("ListePrets");
            }
        }

        /// <summary>
        /// Besides real spendings it holds the placeholder mapped to null and, after a reload, the
        /// generated "pay all" entry.
        /// </summary>
        public Dictionary<string, DepensePrevueAffichee> ListeDepenses
        {
            get
            {
                return this.listeDepenses;
            }           

            set
            {
                this.listeDepenses = value;
                this.RaisePropertyChanged("ListeDepenses");
            }
        }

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

        public Dictionary<string, Voiture> ListeVoitures
        {
            get
            {
                return this.listeVoitures;
            }

            set
            {
                this.listeVoitures = value;
                this.RaisePropertyChanged("ListeVoitures");
            }
        }

        public Dictionary<string, TemplateOperationBancaireAuto> ListeTemplatesOperations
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

        public bool IsPretStop
        {
            get
            {
                return this.isPretStop;
            }

            set
            {
                this.isPretStop = value;
                this.RaisePropertyChanged("IsPretStop");
            }
        }

        /// <summary>
        /// Always false, so this view offers no PDF export; CreatePDF at the end does nothing.
        /// </summary>
        public override bool CanCreatePDF
        {
            get
            {
                return false;
            }
        }

        public bool IsCredite
        {
            get
            {
                return this.isCredite;
            }

            set
            {
                this.isCredite = value;

                // The list is rebuilt on every change because the "pay all" entry sums monthly
                // amounts for a credit and expected amounts for a debit. The rebuild selects the
                // placeholder, so any chosen spending is lost.
                this.ReloadListeDepensesByAccount();

                this.RaisePropertyChanged("IsCredite");
            }
        }

        public bool IsDebite
        {
            get
            {
                return this.isDebite;
            }

            set
            {
                // Setting a debit triggers no reload; only IsCredite decides which totals the
                // spending list shows.
                this.isDebite = value;
                this.RaisePropertyChanged("IsDebite");
            }
        }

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

        /// <summary>
        /// When true, the saved operation goes to the holiday writer together with the current
        /// user's name.
        /// </summary>
        public bool IsVacances
        {
            get
            {
                return this.isVacances;
            }

            set
            {
                this.isVacances = value;
                this.RaisePropertyChanged("IsVacances");
            }
        }

        /// <summary>
        /// Driven by SelectedEntretien; when false, a km value of "0" passes the checks in
        /// VerifierValeursEncodees.
        /// </summary>
        public bool IsEnabledKM
        {
            get
            {
                return this.isEnabledKM;
            }

            set
            {
                this.isEnabledKM = value;
                this.RaisePropertyChanged("IsEnabledKM");
            }
        }

        /// <summary>
        /// Cleared for fuel, which has no type to pick, and set again by IsAutre and IsEntretien.
        /// </summary>
        public bool IsEnabledOpe
        {
            get
            {
                return this.isEnabledOpe;
            }

            set
            {
                this.isEnabledOpe = value;
                this.RaisePropertyChanged("IsEnabledOpe");
            }
        }

        public bool IsAutre
        {
            get
            {
                return this.isAutre;
            }

            set
            {
                this.isAutre = value;

                // Only setting true rebuilds the type list; setting false leaves the last list in
                // place. The first entry is selected, and VerifierValeursEncodees treats that
                // first entry as no type chosen. The category list must hold at least one entry,
                // or ElementAt(0) throws.
                if (this.isAutre)
                {
                    this.ListeOpeEntretien = new ObservableCollection<string>();

                    foreach (var cat in this.dicoCategories.AutresCategoriesAuto)
                    {
                        this.ListeOpeEntretien.Add(cat);
                    }

                    this.SelectedEntretien = this.ListeOpeEntretien.ElementAt(0);
                    // Re-enables the type selector, which IsCarburant disables.
                    this.IsEnabledOpe = true;
                }

                this.RaisePropertyChanged("IsAutre");
            }
        }

        public bool IsEntretien
        {
            get
            {
                return this.isEntretien;
            }

            set
            {
                this.isEntretien = value;

                // Same as IsAutre but with maintenance categories; here too the first entry counts
                // as no type chosen for a maintenance operation.
                if (this.isEntretien)
                {
                    this.ListeOpeEntretien = new ObservableCollection<string>();

                    foreach (string cat in this.dicoCategories.EntretienCategoriesAuto)
                    {
                        this.ListeOpeEntretien.Add(cat);
                    }

                    this.SelectedEntretien = ListeOpeEntretien.ElementAt(0);
                    this.IsEnabledOpe = true;
                }

                this.RaisePropertyChanged("IsEntretien");
            }
        }

        public bool IsCarburant
        {
            get
            {
                return this.isCarburant;
            }

            set
            {
                this.isCarburant = value;

                // Choosing fuel shows the fuel fields and disables the type selector. Leaving fuel
                // hides them and puts liters back to "0"; that setter recomputes the consumption
                // message, which with "0" liters reads no consumption available.
                if (this.isCarburant)
                {
                    this.StateVisibility = "Visible";
                    this.IsEnabledOpe = false;
                }
                else
                {
                    this.StateVisibility = "Hidden";
                    this.LitresAchetes = "0";
                }

                this.RaisePropertyChanged("IsCarburant");
            }
        }

        public Voiture VoitureGeree
        {
            get
            {
                return this.voitureGeree;
            }

            set
            {
                this.voitureGeree = value;
                // Consumption depends on the car's stored km, so it is recomputed whenever the car
                // is replaced through this setter.
                this.AfficherConso();
                this.RaisePropertyChanged("VoitureGeree");
            }
        }

        public string SelectedPretKey
        {
            get
            {
                return this.selectedPretKey;
            }

            set
            {
                // Only stores the key; UpdatePret looks the loan up by it when the operation is
                // saved, and nothing happens while it equals CHOIX_PRET.
                this.selectedPretKey = value;

                this.RaisePropertyChanged("SelectedPretKey");
            }
        }

        public string SelectedDepenseKey
        {
            get
            {
                return this.selectedDepenseKey;
            }

            set
            {
                this.selectedDepenseKey = value;

                // Any key other than null and the placeholder is looked up; TryGetValue leaves
                // selectedDepense null for an unknown key.
                if (value != null && value != SpendingManager.CHOOSE_SPENDING)
                {
                    this.ListeDepenses.TryGetValue(value, out selectedDepense);

                    // A credit shows the monthly amount to pay, and a debit shows the expected
                    // amount. Example: for a debit, an expected amount of "50 €" shows "A
                    // épargner: 50 €" and stores "50" as the reference.
                    if (this.IsCredite)
                    {
                        this.SoldeSelectedDepense = "A payer: " + selectedDepense.SpendingMonthly;
                        this.amountDepensePrevueRef = selectedDepense.SpendingMonthly.Remove(selectedDepense.SpendingMonthly.Length - 2);
                    }
                    else
                    {
                        this.SoldeSelectedDepense = "A épargner: " + selectedDepense.ExpectedAmountAffiche;
                        this.amountDepensePrevueRef = selectedDepense.ExpectedAmountAffiche.Remove(selectedDepense.ExpectedAmountAffiche.Length - 2);
                    }
                }
                else
                {
                    // The placeholder clears the spending and its display. amountDepensePrevueRef
                    // keeps its old value, but ExecuterOperation does not compare it while the
                    // placeholder is chosen.
                    this.selectedDepense = null;
                    this.SoldeSelectedDepense = string.Empty;
                }

                this.RaisePropertyChanged("SelectedDepenseKey");
            }
        }

        public string SoldeSelectedDepense
        {
            get
            {
                return this.soldeSelectedDepense;
            }

            set
            {
                this.soldeSelectedDepense = value;
                this.RaisePropertyChanged("SoldeSelectedDepense");
            }
        }

        /// <summary>
        /// No change notification is raised; InitGen is the only place in this class that sets it.
        /// </summary>
        public string UriCpteBancaire
        {
            get
            {
                return this.uriCpteBancaire;
            }

            set
            {
                this.uriCpteBancaire = value;
            }
        }

        /// <summary>
        /// No change notification is raised; InitGen is the only place in this class that sets it.
        /// </summary>
        public string UriPlaque
        {
            get
            {
                return this.uriPlaque;
            }

            set
            {
                this.uriPlaque = value;
            }
        }

        /// <summary>
        /// Empty when no PDF is chosen; ExecuterOperation links it to the operation only when it is
        /// non-empty.
        /// </summary>
        public string PdfUri
        {
            get
            {
                return this.pdfUri;
            }

            set
            {
                this.pdfUri = value;
                this.RaisePropertyChanged("PdfUri");
            }
        }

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

        public string MsgImmCar
        {
            get
            {
                return this.msgImmCar;
            }

            set
            {
                this.msgImmCar = value;
                this.RaisePropertyChanged("MsgImmCar");
            }
        }

        public string MsgNumCompte
        {
            get
            {
                return this.msgNumCompte;
            }

            set
            {
                this.msgNumCompte = value;
                this.RaisePropertyChanged("MsgNumCompte");
            }
        }

        /// <summary>
        /// Confirmation text cleared by the timer. ExecuterOperation appends to it, so a
        /// template-added line set by HandleNewTemplate stays above the transaction message.
        /// </summary>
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

        public string SelectedCarKey
        {
            get
            {
                return this.selectedCarKey;
            }

            set
            {
                this.selectedCarKey = value;

                // A real car fills in the plate and resets the km field to the car's stored km, so
                // the km difference starts at zero. The car is written straight into the field,
                // not through VoitureGeree, so only the KMParcourus setter recomputes consumption
                // here.
                if (value != null && value != CarsManager.CHOOSE_CAR)
                {
                    this.ListeVoitures.TryGetValue(value, out voitureGeree);
                    this.MsgImmCar = voitureGeree.PlaqueImmatriculation;
                    this.KMParcourus = voitureGeree.KmParcourus + string.Empty;
                }
                else
                {
                    // The placeholder clears the plate but leaves the previous car object and the
                    // km field as they were.
                    this.MsgImmCar = string.Empty;
                }

                this.RaisePropertyChanged("SelectedCarKey");
            }
        }

        public string SelectedAccountKey
        {
            get
            {
                return this.selectedAccountKey;
            }

            set
            {
                // The field is set before the reload so that the "pay all" entry built there takes
                // the new account name.
                this.selectedAccountKey = value;

                if (value != null && value != AccountsManager.CHOOSE_ACCOUNT)
                {
                    this.ListeComptes.TryGetValue(value, out selectedAccount);
                    this.MsgNumCompte = this.selectedAccount.NumeroCompte;

                    // Shows the balance followed by a euro sign, for example "1250,5 €" under a
                    // culture that uses a comma.
                    this.SoldeSelectedAccount = this.selectedAccount.SoldeActu + " €";
                }
                else
                {
                    this.MsgNumCompte = string.Empty;
                    this.SoldeSelectedAccount = string.Empty;
                }

                // The reload also resets the spending selection to the placeholder.
                this.ReloadListeDepensesByAccount();

                this.RaisePropertyChanged("SelectedAccountKey");
            }
        }

        public string SoldeSelectedAccount
        {
            get
            {
                return this.soldeSelectedAccount;
            }

            set
            {
                this.soldeSelectedAccount = value;
                this.RaisePropertyChanged("SoldeSelectedAccount");
            }
        }

        /// <summary>
        /// Text built by AfficherConso; a fuel debit copies it into the saved comment.
        /// </summary>
        public string MsgConso
        {
            get
            {
                return this.msgConso;
            }

            set
            {
                this.msgConso = value;
                this.RaisePropertyChanged("MsgConso");
            }
        }

        public string StateVisibility
        {
            get
            {
                return this.stateVisibility;
            }

            set
            {
                this.stateVisibility = value;
                this.RaisePropertyChanged("StateVisibility");
            }
        }

        public string SelectedEntretien
        {
            get
            {
                return this.selectedEntretien;
            }

            set
            {
                this.selectedEntretien = value;

                // Linear search of the categories that carry no km. If the choice is the third
                // entry of that list, i stops at 2, below Count, and IsEnabledKM becomes false; a
                // choice not in the list runs i up to Count and enables the field.
                int i = 0;
                while (i < dicoCategories.CategoriesAutoWithNoKM.Count &&
                       this.selectedEntretien != this.dicoCategories.CategoriesAutoWithNoKM.ElementAt(i))
                {
                    ++i;
                }

                if (i < dicoCategories.CategoriesAutoWithNoKM.Count)
                {
                    this.IsEnabledKM = false;
                }
                else
                {
                    this.IsEnabledKM = true;
                }

                this.RaisePropertyChanged("SelectedEntretien");
            }
        }

        public string LitresAchetes
        {
            get
            {
                return this.litresAchetes;
            }

            set
            {
                // Empty text is stored as it is and skips parsing, which lets InitGen clear the
                // field.
                try
                {
                    this.litresAchetes = value;

                    if (litresAchetes != string.Empty)
                    {
                        // A point is accepted as the decimal mark by swapping it for the culture's
                        // separator, and the swapped text is what gets stored, so later
                        // double.Parse calls read it the same way. Example: under a culture using
                        // a comma, "45.3" is stored as "45,3".
                        if (value.Contains('.'))
                        {
                            value = value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        }

                        // A negative value is rejected and the field is cleared. An unparsable
                        // value raises FormatException, and the field is cleared as well.
                        if (double.Parse(value) < 0)
                        {
                            ViewModelLocator.ServiceMessageBox.ShowError("Les litres achetés doivent être positifs!");
                            this.litresAchetes = string.Empty;
                        }
                        else
                        {
                            this.litresAchetes = value;
                            // Liters feed the consumption message, so it is rebuilt on each valid
                            // change.
                            this.AfficherConso();
                        }
                    }

                    this.RaisePropertyChanged("LitresAchetes");
                }
                catch (FormatException)
                {
                    // Text that double.Parse cannot read ends up here; the field is cleared and
                    // the view notified.
                    ViewModelLocator.ServiceMessageBox.ShowError("Les litres achetés ne sont pas un nombre!");
                    this.litresAchetes = string.Empty;
                    this.RaisePropertyChanged("LitresAchetes");
                }
            }
        }

        public string KMParcourus
        {
            get
            {
                return this.kmParcourus;
            }

            set
            {
                try
                {
                    this.kmParcourus = value;

                    // Parsed the same way as the liters field: empty text is kept, a point becomes
                    // the culture separator, and negative or unreadable input clears the field.
                    if (value != string.Empty)
                    {
                        if (value.Contains('.'))
                        {
                            value = value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        }

                        // Negative km are rejected and the field is cleared, and so is unparsable
                        // input.
                        if (double.Parse(value) < 0)
                        {
                            ViewModelLocator.ServiceMessageBox.ShowError("Les km doivent être positifs!");
                            this.kmParcourus = string.Empty;
                        }
                        else
                        {
                            this.kmParcourus = value;
                            // The km field holds a cumulative reading: AfficherConso subtracts the
                            // car's stored km from it, and ExecuterOperation saves it as the car's
                            // new km.
                            this.AfficherConso();
                        }
                    }

                    this.RaisePropertyChanged("KMParcourus");
                }
                catch (FormatException)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Les km ne sont pas un nombre!");
                    this.kmParcourus = string.Empty;
                    this.RaisePropertyChanged("KMParcourus");
                }
            }
        }
        
        public string Montant
        {
            get
            {
                return this.montant;
            }

            set
            {
                try
                {
                    this.montant = value;
                    if (value != string.Empty)
                    {
                        // A leading plus marks a credit and is dropped before evaluation; setting
                        // IsCredite reloads the spending list and clears the chosen spending.
                        if (montant.ElementAt(0) == '+')
                        {
                            this.IsCredite = true;
                            this.montant = montant.Substring(1);
                        }

                        // Points become commas here, not the culture separator used by the liters
                        // and km fields, before the text is handed to CalculManager.
                        if (montant.Contains('.'))
                        {
                            this.montant = montant.Replace(".", ",");
                        }

                        // The text may be an arithmetic expression; its result is rounded to two
                        // decimals and stored as text in the current culture. Example: "+12.5*2"
                        // marks a credit and becomes "25". A positive result without a plus sign
                        // leaves the credit and debit flags as they were.
                        CalculManager cm = new CalculManager();
                        this.montant = Math.Round(cm.CalculerExpressionBasique(this.montant), 2) + string.Empty;

                        // A negative result marks the operation as a debit, and the absolute value
                        // is stored. A credit already set, by a credit template for example, is
                        // cleared; only then, because clearing it reloads the spending list.
                        if (double.Parse(this.montant) < 0)
                        {
                            this.IsDebite = true;
                            if (this.IsCredite)
                            {
                                this.IsCredite = false;
                            }

                            this.montant = (double.Parse(this.montant) * -1) + string.Empty;
                        }
                    }

                    this.RaisePropertyChanged("Montant");
                }
                catch (FormatException)
                {
                    // Any FormatException raised while evaluating or parsing clears the amount
                    // after the error is shown.
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                    this.montant = string.Empty;
                    this.RaisePropertyChanged("Montant");
                }
            }
        }

        public string Lieu
        {
            get
            {
                return this.lieu;
            }

            set
            {
                this.lieu = value;
                this.RaisePropertyChanged("Lieu");
            }
        }

        public ObservableCollection<string> ListePretsAffichees
        {
            get
            {
                return this.listePretsAffichees;
            }

            set
            {
                this.listePretsAffichees = value;
                this.RaisePropertyChanged("ListePretsAffichees");
            }
        }

        public ObservableCollection<string> ListeDepensesAffichees
        {
            get
            {
                return this.listeDepensesAffichees;
            }

            set
            {
                this.listeDepensesAffichees = value;
                this.RaisePropertyChanged("ListeDepensesAffichees");
            }
        }

        public ObservableCollection<string> ListeOpeEntretien
        {
            get
            {
                return this.listeOpeEntretien;
            }

            set
            {
                this.listeOpeEntretien = value;
                this.RaisePropertyChanged("ListeOpeEntretien");
            }
        }

        /// <summary>
        /// Names shown in the template selector, in the order IndexTemplateOperation counts them,
        /// with the placeholder at 0.
        /// </summary>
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

        public ICommand Valider
        {
            get
            {
                return this.valider;
            }

            set
            {
                this.valider = value;
            }
        }

        public ICommand Cancel
        {
            get
            {
                return this.cancel;
            }

            set
            {
                this.cancel = value;
            }
        }

        public ICommand SeeAstuces
        {
            get
            {
                return this.seeAstuces;
            }

            set
            {
                this.seeAstuces = value;
            }
        }

        public ICommand CreateTemplate
        {
            get
            {
                return this.createTemplate;
            }

            set
            {
                this.createTemplate = value;
            }
        }

        public ICommand ChoosePdf
        {
            get
            {
                return this.choosePdf;
            }

            set
            {
                this.choosePdf = value;
            }
        }

        /// <summary>
        /// Choosing a template fills the form through the public setters, so each field's own
        /// cascade runs, and the order of the assignments below matters.
        /// </summary>
        public int IndexTemplateOperation
        {
            get
            {
                return this.indexTemplateOperation;
            }

            set
            {
                this.indexTemplateOperation = value;

                // Index 0 is the "choose a template" placeholder. Only higher indexes load a
                // template, picked by the name shown at that position in TemplatesOperations.
                if (value > 0)
                {
                    // The template is found by the name shown at the chosen index, so
                    // TemplatesOperations and ListeTemplatesOperations must hold the same names.
                    TemplateOperationBancaireAuto template = this.ListeTemplatesOperations[this.TemplatesOperations.ElementAt(value)];

                    // The account comes first because its setter reloads the spending list and
                    // clears the chosen spending; the spending itself is restored last.
                    this.SelectedAccountKey = template.NomCompteBancaire;

                    // A zero amount leaves the field empty, which the checks then treat as a free
                    // maintenance or as an invalid amount.
                    if (template.Montant != 0)
                    {
                        this.Montant = template.Montant + string.Empty;
                    }
                    else
                    {
                        this.Montant = string.Empty;
                    }

                    DicoCategories dico = new DicoCategories();

                    // The type flag is set before SelectedEntretien because IsEntretien and
                    // IsAutre rebuild the type list and select its first entry, which would
                    // overwrite the template's category.
                    if (DicoCategories.CARBURANT_AUTO == template.Categorie)
                    {
                        this.IsCarburant = true;
                    }
                    else
                    {
                        if (dico.EntretienCategoriesAuto.Contains(template.Categorie))
                        {
                            this.IsEntretien = true;
                        }
                        else
                        {
                            this.IsAutre = true;
                        }
                    }

                    this.SelectedEntretien = template.Categorie;

                    this.Commentaire = template.Commentaire;
                    this.Lieu = template.Lieu;
                    // The car is chosen before the km and liters because its setter replaces the
                    // km field with the car's stored km; a template km of zero keeps that value.
                    this.SelectedCarKey = template.ModeleVoiture;

                    if (template.KmCompteur != 0)
                    {
                        this.KMParcourus = template.KmCompteur + string.Empty;
                    }
                    if (template.LitresAchetes != 0)
                    {
                        this.LitresAchetes = template.LitresAchetes + string.Empty;
                    }

                    // Credit is applied after Montant, whose setter may have changed it. Its
                    // reload clears the spending again, so the spending is selected only
                    // afterwards.
                    this.IsCredite = template.IsCredite;
                    this.IsDebite = !template.IsCredite;

                    if (template.NomDepensePrevue != null && template.NomDepensePrevue != string.Empty)
                    {
                        this.SelectedDepenseKey = template.NomDepensePrevue;
                    }

                    // An unknown loan name does no harm here: UpdatePret skips keys it cannot
                    // find.
                    if (template.NomPret != null && template.NomPret != string.Empty)
                    {
                        this.SelectedPretKey = template.NomPret;
                    }
                }

                this.RaisePropertyChanged("IndexTemplateOperation");
            }
        }

        /// <summary>
        /// Position of the selected car in ListeVoitures. ExecuterOperation reads the car through
        /// it, so it must follow SelectedCarKey.
        /// </summary>
        public int IndexVoiture
        {
            get
            {
                return this.indexVoiture;
            }

            set
            {
                this.indexVoiture = value;
                this.RaisePropertyChanged("IndexVoiture");
            }
        }

        /// <summary>
        /// Position of the selected account in ListeComptes. ExecuterOperation reads and updates
        /// the balance through it, so it must follow SelectedAccountKey.
        /// </summary>
        public int IndexCompte
        {
            get
            {
                return this.indexCompte;
            }

            set
            {
                this.indexCompte = value;
                this.RaisePropertyChanged("IndexCompte");
            }
        }

        /// <summary>
        /// Any running timer is stopped first, so only one countdown clears the message. The new
        /// DispatcherTimer ticks every second on the dispatcher thread, which lets the handler
        /// raise property changes for the view.
        /// </summary>
        private void StartTimerMsgConfirm()
        {
            this.StopTimerMsgConfirm();

            timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);
            this.decompteTimerMsgConfirm = 5;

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
        /// Each tick lowers the count, and the tick that finds it at zero stops the timer and
        /// clears the message. Starting from 5, ticks one to five count down and the sixth clears
        /// it, about six seconds after the start.
        /// </summary>
        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            if (this.decompteTimerMsgConfirm > 0)
            {
                --this.decompteTimerMsgConfirm;
            }
            else
            {
                this.StopTimerMsgConfirm();
                this.MsgConfirm = string.Empty;
            }
        }

        /// <summary>
        /// Each handler is tied to a MessengerManager token and a payload type.
        /// Messenger.Default.Send calls the matching handlers synchronously, which is why a flag
        /// cleared just before a Send is still cleared when this instance's handler runs.
        /// </summary>
        private void RegisterMessengers()
        {
            // Messenger MAJ voitures
            Messenger.Default.Register<Dictionary<string, Voiture>>(this,
                 MessengerManager.MAJ_VOITURES, newVoitures => this.MaJVoitures(newVoitures));

            Messenger.Default.Register<int>(this,
                MessengerManager.LOGOUT, logout => this.Logout(logout));

            Messenger.Default.Register<string>(this,
                MessengerManager.DEL_TEMPLATE_OPEAUTO, oldTemplate => this.DeleteTemplate(oldTemplate));

            Messenger.Default.Register<ObservableCollection<DepensePrevueAffichee>>(this,
                MessengerManager.SEND_SPENDING_DATAS, depenses => this.MaJSpendingDatas(depenses));

            Messenger.Default.Register<Dictionary<string, PretFinancier>>(this,
                MessengerManager.ALL_PRETS, pret => this.MaJAllPrets(pret));
                
            // Mise à jour d'un pret de la liste
            Messenger.Default.Register<PretFinancier>(this,
                MessengerManager.PRET_UPDATED, pret => this.MaJPret(pret));

            // Ajout d'un pret dans la liste
            Messenger.Default.Register<PretFinancier>(this,
                MessengerManager.NEW_PRET, pret => this.AddPret(pret));

            // The user payload is not read; a new login only reloads the templates from file.
            Messenger.Default.Register<User>(this,
                MessengerManager.USER_CONNECTED, user => this.HandleNewUser());

            // Messenger MAJ comptes
            Messenger.Default.Register<Dictionary<string, CompteBancaire>>(this,
                 MessengerManager.MAJ_COMPTES, newComptes => this.MaJComptes(newComptes));
        }

        /// <summary>
        /// ListePrets must already exist, so ALL_PRETS has to arrive before NEW_PRET, and a loan
        /// name already present makes Dictionary.Add throw. Afterwards the first key is selected,
        /// which is the placeholder when MaJAllPrets built the list.
        /// </summary>
        private void AddPret(PretFinancier pret)
        {            
            this.ListePrets.Add(pret.NomPret, pret);
            this.ListePretsAffichees.Add(pret.NomPret);
            this.SelectedPretKey = this.ListePrets.ElementAt(0).Key;
        }

        /// <summary>
        /// When this instance sent the update itself, mustUpdatePret is false and the values are
        /// not copied again. A running loan gets its paid amount and count of monthly payments
        /// refreshed; an ended loan leaves both lists. Either way the first key is selected and the
        /// flag is set again for the next message.
        /// </summary>
        private void MaJPret(PretFinancier pret)
        {
            if (this.mustUpdatePret)
            {
                int index = this.ListePrets.Keys.ToList().IndexOf(pret.NomPret);

                if (index > -1)
                {
                    if (pret.IsEnCours)
                    {
                        this.ListePrets.ElementAt(index).Value.MontantVerse = pret.MontantVerse;
                        this.ListePrets.ElementAt(index).Value.NbMensualitesPayees = pret.NbMensualitesPayees;
                    }
                    else
                    {
                        this.ListePretsAffichees.Remove(pret.NomPret);
                        this.ListePrets.Remove(pret.NomPret);
                    }
                }
            }

            this.SelectedPretKey = this.ListePrets.Keys.ElementAt(0);
            this.mustUpdatePret = true;
        }    
        
        /// <summary>
        /// Rebuilds both loan lists from scratch with the placeholder first and only loans still
        /// running. It then selects the first key, relying on the dictionary to yield the
        /// placeholder first since it was added first.
        /// </summary>
        private void MaJAllPrets(Dictionary<string, PretFinancier> allPrets)
        {
            this.ListePrets = new Dictionary<string, PretFinancier>();
            this.ListePretsAffichees = new ObservableCollection<string>();

            this.ListePrets.Add(CHOIX_PRET, null);
            this.ListePretsAffichees.Add(CHOIX_PRET);

            foreach (PretFinancier pret in allPrets.Values)
            {
                if (pret.IsEnCours)
                {
                    this.ListePrets.Add(pret.NomPret, pret);
                    this.ListePretsAffichees.Add(pret.NomPret);
                }
            }

            this.SelectedPretKey = this.ListePrets.ElementAt(0).Key;
        }

        /// <summary>
        /// Rebuilds the spending dictionary with the placeholder mapped to null first; names must
        /// be unique or Add throws. The display list and the "pay all" entry are made by the
        /// reload.
        /// </summary>
        private void MaJSpendingDatas(ObservableCollection<DepensePrevueAffichee> spendings)
        {
            this.ListeDepenses = new Dictionary<string, DepensePrevueAffichee>();
            this.ListeDepenses.Add(SpendingManager.CHOOSE_SPENDING, null);

            foreach (var depense in spendings)
            {
                this.ListeDepenses.Add(depense.NomDepense, depense);
            }

            this.ReloadListeDepensesByAccount();
        }

        /// <summary>
        /// Removes a deleted template's name from both lists; both Remove calls ignore a name that
        /// is not present.
        /// </summary>
        private void DeleteTemplate(string oldTemplate)
        {
            this.ListeTemplatesOperations.Remove(oldTemplate);
            this.TemplatesOperations.Remove(oldTemplate);
        }

        /// <summary>
        /// Reads the templates from file and rebuilds both template lists with the placeholder
        /// first, in the order the returned dictionary yields them. Setting the index to 0
        /// afterwards points the selector back at the placeholder without loading any template.
        /// </summary>
        private void HandleNewUser()
        {
            Dictionary<string, TemplateOperationBancaireAuto> templatesOperations = ViewModelLocator.ServiceFileXMLHandler.ReadTemplatesOperationsBancairesAuto();
            this.TemplatesOperations = new ObservableCollection<string>();

            this.TemplatesOperations.Add(CHOIX_TEMPLATE);

            this.ListeTemplatesOperations = new Dictionary<string, TemplateOperationBancaireAuto>();
            this.ListeTemplatesOperations.Add(CHOIX_TEMPLATE, null);

            int i = 0;
            while (i < templatesOperations.Count)
            {
                this.ListeTemplatesOperations.Add(templatesOperations.ElementAt(i).Key, templatesOperations.ElementAt(i).Value);
                this.TemplatesOperations.Add(templatesOperations.ElementAt(i).Key);
               
                ++i;
            }

            this.IndexTemplateOperation = 0;
        }

        /// <summary>
        /// Clears the form and returns both selectors to their placeholders; the lists themselves
        /// stay until new messages replace them.
        /// </summary>
        private void Logout(int logout)
        {
            this.InitGen();
            this.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;

            this.SelectedCarKey = CarsManager.CHOOSE_CAR;

            this.IsVacances = false;
        }

        /// <summary>
        /// Cars are keyed by model, so two cars with the same model make Add throw. The car
        /// selector is reset to the placeholder after each rebuild.
        /// </summary>
        private void MaJVoitures(Dictionary<string, Voiture> newVoitures)
        {
            if (this.isAccountMaJ)
            {
                this.ListeVoitures = new Dictionary<string, Voiture>();

                foreach (var voiture in newVoitures.Values)
                {
                   this.ListeVoitures.Add(voiture.Modele, voiture);
                }

                this.SelectedCarKey = CarsManager.CHOOSE_CAR;
            }
            else
            {
                this.isAccountMaJ = true;
            }
        }

        /// <summary>
        /// Non-placement accounts go to ListeComptes, and placement accounts are kept aside to be
        /// written back later. The first entry of ListeComptes is then selected; ElementAt(0)
        /// throws when no non-placement account arrived.
        /// </summary>
        private void MaJComptes(Dictionary<string, CompteBancaire> newComptes)
        {
            if (this.isAccountMaJ)
            {
                this.ListeComptes = new Dictionary<string, CompteBancaire>();
                this.listeOtherComptes = new Dictionary<string, CompteBancaire>();
                foreach (var compte in newComptes.Values)
                {
                    if (!compte.IsPlacement)
                    {
                        this.ListeComptes.Add(compte.Name, compte);
                    }
                    else
                    {
                        this.listeOtherComptes.Add(compte.Name, compte);
                    }
                }

                this.SelectedAccountKey = this.ListeComptes.ElementAt(0).Key;
            }
            else
            {
                this.isAccountMaJ = true;
            }
        }

        /// <summary>
        /// Resets every typed field, the loan and template selection and all flags, without
        /// touching the account or car selection, which callers reset when needed. dicoCategories
        /// is created first because InitBooleans reads it through IsAutre.
        /// </summary>
        private void InitGen()
        {
            this.dicoCategories = new DicoCategories();

            this.Montant = string.Empty;
            // Liters end up "0", not empty, because InitBooleans later sets IsCarburant false,
            // whose setter writes "0"; ExecuterOperation can therefore parse liters for non-fuel
            // operations.
            this.LitresAchetes = string.Empty;
            this.KMParcourus = string.Empty;
            this.Lieu = string.Empty;
            this.Commentaire = string.Empty;
            this.PdfUri = string.Empty;

            this.SelectedPretKey = CHOIX_PRET;
            this.IndexTemplateOperation = 0;

            this.ListeOpeEntretien = new ObservableCollection<string>();

            this.InitBooleans();
            this.DateOperation = DateTime.Today;
            
            this.UriCpteBancaire = ImagesManager.IMG_COMPTE;
            this.UriPlaque = ImagesManager.IMG_PLAQUE;
        }

        /// <summary>
        /// Every new form starts as an "other" operation with neither credit nor debit chosen;
        /// ExecuterOperation asks which one when both stay false.
        /// </summary>
        private void InitBooleans()
        {
            this.IsCarburant = false;
            this.IsEntretien = false;
            this.IsAutre = true;
            this.IsCredite = false;
            this.IsDebite = false;
            this.IsPretStop = false;
        }

        private void ReloadListeDepensesByAccount()
        {
            if (this.ListeDepenses != null)
            {
                // The "pay all" entry is rebuilt on every reload, so any copy left from an earlier
                // reload is removed first, before the list and the total are built from the
                // spendings. Otherwise it would be listed twice and counted in the new total.
                int index = this.ListeDepenses.Keys.ToList().IndexOf(SpendingManager.PAYMENT_ALL_SPENDINGS);

                // Objet créé à chaque ouverture de cette méthode et pas détruit pour le moment
                // On vérifie qu'il n'est pas déjà dans notre collection par securité
                if (index >= 0)
                {
                    ListeDepenses.Remove(SpendingManager.PAYMENT_ALL_SPENDINGS);
                }

                // The display list always starts with the placeholder and ends with the "pay all"
                // entry, with the real spendings between. MaJValuesDepensesPrevues relies on this
                // layout when it counts spendings as Count minus 2.
                this.ListeDepensesAffichees = new ObservableCollection<string>();
                this.ListeDepensesAffichees.Add(SpendingManager.CHOOSE_SPENDING);
                double totalAmount = 0;

                foreach (var depense in this.ListeDepenses.Values)
                {
                    // The null value is the placeholder added by MaJSpendingDatas and is skipped.
                    if (depense != null)
                    {
   
                        this.ListeDepensesAffichees.Add(depense.NomDepense);
                        totalAmount += double.Parse(depense.SpendingMonthly.Remove(depense.SpendingMonthly.Length - 2));
                    }
                }

                // Built only after the old entry is gone, so the new total counts real spendings
                // only.
                DepensePrevueAffichee payAll = this.RecalculateTotalAmountSpendings();

                ListeDepenses.Add(payAll.NomDepense, payAll);
                ListeDepensesAffichees.Add(payAll.NomDepense);

                // Every reload leaves the placeholder selected.
                this.SelectedDepenseKey = this.ListeDepensesAffichees.ElementAt(0);
            }
        }

        /// <summary>
        /// When crediting, it sums monthly amounts, parsing each after dropping its last two
        /// characters (the " €" suffix); when debiting, it sums expected amounts. Example: monthly
        /// amounts "50 €" and "30 €" give a credit total of 80, stored as "80 €". The result is a
        /// new entry named PAYMENT_ALL_SPENDINGS for the selected account.
        /// </summary>
        private DepensePrevueAffichee RecalculateTotalAmountSpendings()
        {
            double totalAmount = 0;

            foreach (var depense in this.ListeDepenses.Values)
            {
                if (depense != null)
                {
                        if (this.IsCredite)
                        {
                            totalAmount += double.Parse(depense.SpendingMonthly.Remove(depense.SpendingMonthly.Length - 2));
                        }
                        else
                        {
                            totalAmount += depense.ExpectedAmount;
                        }
                }
            }

            return new DepensePrevueAffichee(new DepensePrevue(SpendingManager.PAYMENT_ALL_SPENDINGS))
            {
                AccountName = this.SelectedAccountKey,
                SpendingMonthly = totalAmount + " €",
                // Un débit lit le montant prévu affiché, qui reçoit donc la même somme.
                ExpectedAmountAffiche = totalAmount + " €"
            };
        }

        /// <summary>
        /// Stores the path returned by the load service; ExecuterOperation links it only when it is
        /// non-empty.
        /// </summary>
        private void ExecuterChoixPdf()
        {
            PdfUri = ViewModelLocator.ServiceLoadHandler.ChargerPDF();
        }

        /// <summary>
        /// Shows the amount tips, including the operators the amount field accepts.
        /// </summary>
        private void VoirAstuces()
        {
            string message = lang.TipAmountTitle + ":\n" 
                + "- " + lang.TipAmountMathOpe + ": + - * / ( )\n"
                + lang.TipAmountAutoCalculated + "\n\n"
                + "- " + lang.TipAmountSign + "\n" + lang.TipAmountNotExpMath;
            ViewModelLocator.ServiceMessageBox.ShowInformation(message);
        }

        /// <summary>
        /// Clears the form, returns every selector to its first entry and shows a cancellation
        /// message that the timer clears.
        /// </summary>
        private void AnnulerOperation()
        {
            this.InitGen();
            this.MsgConfirm = lang.MsgConfirmTransactionCancelled;

            this.SelectedAccountKey = AccountsManager.CHOOSE_ACCOUNT;
            this.SelectedCarKey = CarsManager.CHOOSE_CAR;

            this.IndexCompte = 0;
            this.IndexVoiture = 0;
            this.IndexTemplateOperation = 0;

            this.IsNewTemplateOperation = false;

            this.StartTimerMsgConfirm();
        }

        /// <summary>
        /// Consumption is liters times 100 over the km driven since the car's stored reading,
        /// rounded to two decimals. Example: 40 liters with a stored reading of 10000 and 10500
        /// entered gives 40*100/500 = 8 l/100 km. With no car chosen, or a field empty or "0", the
        /// no-consumption text is shown instead.
        /// </summary>
        private void AfficherConso()
        {
            if ((LitresAchetes != string.Empty) && (KMParcourus != string.Empty) &&
                (LitresAchetes != "0") && (KMParcourus != "0") && SelectedCarKey != CarsManager.CHOOSE_CAR)
            {
                MsgConso = lang.Consumption + " "  + Math.Round((double.Parse(LitresAchetes) * 100) / (double.Parse(KMParcourus) - VoitureGeree.KmParcourus), 2) + " l/100 km";
            }
            else
            {
                MsgConso = lang.NoConsumptionAvailable;
            }
        }

        private void ExecuterOperation()
        {
            // The checks return just the title line when every field passed; anything longer lists
            // the problems.
            string messageErreur = this.VerifierValeursEncodees();
            if (messageErreur.Equals(lang.CheckValuesErrorTitle + "\n"))
            {
                bool isCreditOk = IsCredite;
                // When neither credit nor debit is set, the user is asked; answering No makes it a
                // credit. Setting IsCredite reloads the spending list, so the chosen spending is
                // chosen again afterwards.
                if (!IsCredite && !IsDebite)
                {
                    string depenseChoisie = this.SelectedDepenseKey;
                    CustomDialogResults res = ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.ErrorTransactionNotDebitOrCredit + "\n" + lang.ShouldTransactionBeDebited + "\n" + lang.IfNotThenTransactionCredited, lang.AskTransactionDebit, CustomDialogIcons.Question);
                    if (res == CustomDialogResults.Yes)
                    {
                        isCreditOk = false;
                        this.IsDebite = true;
                        this.IsCredite = false;
                    }
                    else
                    {
                        isCreditOk = true;
                        this.IsDebite = false;
                        this.IsCredite = true;
                    }

                    this.SelectedDepenseKey = depenseChoisie;
                }
                
                // A debit tied to a spending is accepted only when the amount text equals the
                // spending's reference text exactly. Example: a reference of "50" accepts "50" but
                // not "49,99". Credits and operations without a spending always pass.
                if (isCreditOk || (SelectedDepenseKey == SpendingManager.CHOOSE_SPENDING) || amountDepensePrevueRef == Montant)
                {
                    // Cleared so that only messages from this save are shown.
                    MsgConfirm = string.Empty;

                    string categorie = DicoCategories.CARBURANT_AUTO;
                    string commentaire = this.Commentaire;          

                    if (!IsCarburant)
                    {
                        categorie = SelectedEntretien;

                    }
                    else
                    {
                        // For a fuel debit, the consumption message is kept in the comment, either
                        // alone or after the user's comment with a dash.
                        if (!isCreditOk)
                        {
                            if (this.Commentaire == string.Empty)
                            {
                                commentaire = this.MsgConso;
                            }
                            else
                            {
                                commentaire += " - " + this.MsgConso;
                            }
                        }
                        
                        // Any fuel operation, credit or debit, saves the km entered as the car's
                        // new reading. The car is taken by IndexVoiture, which must match the
                        // selected car.
                        this.ListeVoitures.ElementAt(this.IndexVoiture).Value.KmParcourus = double.Parse(this.KMParcourus);
                        CarsManager.WriteAllCars(this.ListeVoitures);
                        // Cleared so that this instance's MAJ_VOITURES handler, called during the
                        // Send below, skips rebuilding and sets the flag again.
                        this.isAccountMaJ = false;
                        Messenger.Default.Send(this.ListeVoitures, MessengerManager.MAJ_VOITURES);
                    }

                    double montant = double.Parse(this.Montant);
                    // Example: a balance of 500 with a debit of 60 gives 440, and with a credit of
                    // 60 gives 560. The operation stores the new balance.
                    double soldeActu = 0;
                    if (!isCreditOk)
                    {
                        soldeActu = this.ListeComptes.ElementAt(this.IndexCompte).Value.SoldeActu - montant;
                    }
                    else
                    {
                        soldeActu = this.ListeComptes.ElementAt(this.IndexCompte).Value.SoldeActu + montant;
                    }

                    // The date comes from the picker and the time of day from the clock, so
                    // operations saved on the same day carry distinct times in the order they were
                    // saved.
                    OperationBancaireAuto tmpOBA = new OperationBancaireAuto(
                            categorie, commentaire,
                            new DateTime(this.DateOperation.Year, this.DateOperation.Month, this.DateOperation.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond),
                            this.Lieu, montant, selectedAccount.Name, VoitureGeree.Modele,
                            double.Parse(this.KMParcourus), double.Parse(this.LitresAchetes), soldeActu);

                    // The direction is stored on the operation; UpdatePret and
                    // MaJValuesDepensesPrevues read it from here.
                    tmpOBA.IsCredite = isCreditOk;

                    if (PdfUri != null && pdfUri != string.Empty)
                    {
                        tmpOBA.PdfLinked = this.PdfUri;
                    }

                    // A holiday operation is written instead of the normal one, with its category
                    // prefixed by the holidays label and the current user's name added. tmpOBA is
                    // still used below for spendings, the template and the loan.
                    if (this.IsVacances)
                    {
                        OpeBancaireAutoVacances ope = new OpeBancaireAutoVacances(
                            lang.Holidays + " - " + categorie, commentaire,
                            new DateTime(this.DateOperation.Year, this.DateOperation.Month, this.DateOperation.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond),
                            this.Lieu, montant, selectedAccount.Name, VoitureGeree.Modele,
                            double.Parse(this.KMParcourus), double.Parse(this.LitresAchetes), soldeActu, SimpleIoc.Default.GetInstance<MainViewModel>().CurrentUser.Name);

                        if (PdfUri != null && pdfUri != string.Empty)
                        {
                            ope.PdfLinked = PdfUri;
                        }

                        ope.IsCredite = isCreditOk;

                        ViewModelLocator.ServiceFileXMLHandler.WriteInFileOpeBancaireAutoVacances(ope);
                    }
                    else
                    {
                        ViewModelLocator.ServiceFileXMLHandler.WriteInFileOpeBancaireAuto(tmpOBA);
                    }

                    // The in-memory account is updated before the lists are merged, so the
                    // accounts written below carry the new balance.
                    this.ListeComptes.ElementAt(this.IndexCompte).Value.SoldeActu = soldeActu;
                    this.SoldeSelectedAccount = this.ListeComptes.ElementAt(this.IndexCompte).Value.SoldeActu + " €";

                    // Current and placement accounts are merged into one dictionary for writing
                    // and broadcasting; a name found in both would make Add throw.
                    Dictionary<string, CompteBancaire> listeAllComptes = new Dictionary<string, CompteBancaire>();
                    foreach (var compte in this.ListeComptes.Values)
                    {
                        listeAllComptes.Add(compte.Name, compte);
                    }

                    foreach (var compte in this.listeOtherComptes.Values)
                    {
                        listeAllComptes.Add(compte.Name, compte);
                    }

                    AccountsManager.WriteAllAccounts(listeAllComptes);
                    // Read before InitGen for the confirmation message.
                    string nomCompte = this.ListeComptes.ElementAt(this.IndexCompte).Key;
                    // Spendings are updated from the saved operation before the reset clears the
                    // chosen spending.
                    this.MaJValuesDepensesPrevues(tmpOBA);

                    // The same echo guard as for cars: this instance's MAJ_COMPTES handler sets
                    // the flag again instead of rebuilding the lists.
                    this.isAccountMaJ = false;
                    Messenger.Default.Send(listeAllComptes, MessengerManager.MAJ_COMPTES);

                    // The template is made before the loan update and the reset, which both clear
                    // the chosen loan.
                    if (this.IsNewTemplateOperation)
                    {
                        this.HandleNewTemplate(tmpOBA);
                    }
                 
                    // Loans are touched only when a real loan is chosen.
                    if (SelectedPretKey != CHOIX_PRET)
                    {
                        this.UpdatePret(tmpOBA);
                    }             

                    // After the reset, the km field is refilled with the car's new reading, so the
                    // next refuelling starts from it.
                    this.InitGen();
                    this.KMParcourus = this.ListeVoitures.ElementAt(this.IndexVoiture).Value.KmParcourus + string.Empty;

                    // Appends, so a template-added line set earlier in this save stays in front.
                    MsgConfirm += lang.MsgConfirmTransactionMade + " " + nomCompte;

                    this.StartTimerMsgConfirm();
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant de l'opération débitée ne correspond pas \navec le montant prévu de la facture.");
                }
            }
            else
            {
                // When the checks fail but a template was requested, the template is made from the
                // fields as they are, and the transaction is reported as cancelled instead of
                // showing the errors.
                if (this.IsNewTemplateOperation)
                {
                    this.ExecuterCreationTemplate();
                    this.MsgConfirm += lang.MsgConfirmAutoCancelTransaction;
                    this.StartTimerMsgConfirm();
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(messageErreur);
                }
            }
        }

        /// <summary>
        /// Marks the chosen loan as running or stopped from IsPretStop; a debit also counts one
        /// more monthly payment and adds the amount paid, while a credit changes only the status.
        /// All loans are then written to file and broadcast with mustUpdatePret cleared, so this
        /// instance's own MaJPret only resets the selection. A stopped loan leaves both lists after
        /// the broadcast.
        /// </summary>
        private void UpdatePret(OperationBancaireAuto ope)
        {
            PretFinancier prt = null;
            int index = this.ListePrets.Keys.ToList().IndexOf(this.SelectedPretKey);

            if (index > -1)
            {
                this.ListePrets.ElementAt(index).Value.IsEnCours = !this.IsPretStop;

                if (!ope.IsCredite)
                {
                    this.ListePrets.ElementAt(index).Value.NbMensualitesPayees += 1;
                    this.ListePrets.ElementAt(index).Value.MontantVerse += ope.Montant;
                }

                this.ListePrets.TryGetValue(this.SelectedPretKey, out prt);

                if (prt != null)
                {
                    ViewModelLocator.ServiceFileXMLHandler.WriteFilePrets(this.ListePrets.Values.ToList());
                    this.mustUpdatePret = false;
                    Messenger.Default.Send(prt, MessengerManager.PRET_UPDATED);

                    if (IsPretStop)
                    {
                        this.ListePrets.Remove(prt.NomPret);
                        ListePretsAffichees.Remove(prt.NomPret);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the operation to planned spendings and then sends RELOAD_SPENDING. With the
        /// placeholder chosen, nothing changes and no message is sent.
        /// </summary>
        private void MaJValuesDepensesPrevues (OperationBancaireAuto ope)
        {
            double montant = ope.Montant;

            if (this.SelectedDepenseKey != SpendingManager.CHOOSE_SPENDING)
            {
                // For "pay all", selectedDepense is the generated entry, whose monthly text holds
                // the total of all monthly amounts.
                if (this.SelectedDepenseKey == SpendingManager.PAYMENT_ALL_SPENDINGS)
                {
                    if (ope.IsCredite)
                    {
                        double totalMensuel = double.Parse(this.selectedDepense.SpendingMonthly.Remove(this.selectedDepense.SpendingMonthly.Length - 2));
                        // The surplus over the total is shared evenly among the real spendings;
                        // Count minus 2 leaves out the placeholder and "pay all". Example: monthly
                        // amounts of 50, 30 and 20 total 100, so a credit of 130 gives 30/3 = 10
                        // extra each, and they gain 60, 40 and 30.
                        double montantAdd = (montant - totalMensuel) / (ListeDepensesAffichees.Count - 2);

                        if (montantAdd >= 0)
                        {
                            foreach (string depName in ListeDepensesAffichees)
                            {
                                DepensePrevueAffichee tmpAff;

                                ListeDepenses.TryGetValue(depName, out tmpAff);
                                if (depName != SpendingManager.CHOOSE_SPENDING &&
                                    depName != SpendingManager.PAYMENT_ALL_SPENDINGS && tmpAff != null)
                                {
                                    tmpAff.CurrentAmount += (double.Parse(tmpAff.SpendingMonthly.Remove(tmpAff.SpendingMonthly.Length - 2)) + montantAdd);
                                    SpendingManager.UpdateSpending(tmpAff);
                                }
                            }
                        }
                        else
                        {
                            int cpt = 0;
                            // When the credit is short, the amount credited is shared from the
                            // first displayed spending onward, each getting its full monthly
                            // amount, until it is used up; the first one it cannot cover gets
                            // what is left.
                            while (cpt < ListeDepensesAffichees.Count - 1 && montant > 0)
                            {
                                string name = ListeDepensesAffichees.ElementAt(cpt);
                                DepensePrevueAffichee tmpAff;

                                ListeDepenses.TryGetValue(name, out tmpAff);
                                if (name != SpendingManager.CHOOSE_SPENDING &&
                                        name != SpendingManager.PAYMENT_ALL_SPENDINGS && tmpAff != null)
                                {
                                    // Example: with monthly amounts of 50, 30 and 20 and a credit
                                    // of 70, the first gains 50, the second gains the 20 left and
                                    // the third nothing. The loop bound stops before the last
                                    // displayed entry, which is "pay all".
                                    double montantMensuel = double.Parse(tmpAff.SpendingMonthly.Remove(tmpAff.SpendingMonthly.Length - 2));
                                    if (montant - montantMensuel >= 0)
                                    {
                                        tmpAff.CurrentAmount += montantMensuel;
                                        montant -= montantMensuel;
                                        SpendingManager.UpdateSpending(tmpAff);
                                    }
                                    else if (montant - montantMensuel < 0 && montant > 0)
                                    {
                                        tmpAff.CurrentAmount += montant;
                                        montant = 0;
                                        SpendingManager.UpdateSpending(tmpAff);
                                    }
                                }

                                ++cpt;
                            }

                            // Shown after every short credit, once the amount has been shared out.
                            ViewModelLocator.ServiceMessageBox.ShowInformation("Le montant n'était pas suffisant pour épargner dans toutes les dépenses prévues.");
                        }
                    }
                    else
                    {
                        // A debit against "pay all" lowers each real spending by its own expected
                        // amount, not by a share of the operation amount.
                        foreach (string depName in ListeDepensesAffichees)
                        {
                            DepensePrevueAffichee tmpAff;

                            ListeDepenses.TryGetValue(depName, out tmpAff);
                            if (depName != SpendingManager.CHOOSE_SPENDING &&
                                depName != SpendingManager.PAYMENT_ALL_SPENDINGS && tmpAff != null)
                            {
                                tmpAff.CurrentAmount -= tmpAff.ExpectedAmount;
                                SpendingManager.UpdateSpending(tmpAff);
                            }
                        }
                    }
                }
                else
                {
                    // For a single spending, as for "pay all", a credit raises its current amount
                    // and a debit lowers it.
                    if (ope.IsCredite)
                    {
                        this.selectedDepense.CurrentAmount += montant;
                    }
                    else
                    {
                        this.selectedDepense.CurrentAmount -= montant;
                    }

                    SpendingManager.UpdateSpending(this.selectedDepense);
                }

                // Sent after every spending change; the integer payload is a fixed 1.
                Messenger.Default.Send(1, MessengerManager.RELOAD_SPENDING);
            }
        }

        /// <summary>
        /// Builds a template from whatever is filled in, without the checks of
        /// VerifierValeursEncodees. An empty amount, km or liters becomes 0, a missing car becomes
        /// the car placeholder, a missing account object the account placeholder, and the balance
        /// is 0.
        /// </summary>
        private void ExecuterCreationTemplate()
        {
            double montant = 0;
            if (this.Montant != string.Empty)
            {
                montant = double.Parse(this.Montant);
            }

            string compte = AccountsManager.CHOOSE_ACCOUNT;
            if (selectedAccount != null)
            {
                compte = selectedAccount.Name;
            }

            string voitureModel = CarsManager.CHOOSE_CAR;
            if(this.VoitureGeree != null)
            {
                voitureModel = this.VoitureGeree.Modele;
            }

            double kmParc = 0;
            if(this.KMParcourus != string.Empty)
            {
                kmParc = double.Parse(this.KMParcourus);
            }
            
            double litresA = 0;
            if(this.LitresAchetes != string.Empty)
            {
                litresA = double.Parse(this.LitresAchetes);
            }

            string categorie = DicoCategories.CARBURANT_AUTO;
            if (!IsCarburant)
            {
                categorie = SelectedEntretien;
            }
            
            OperationBancaireAuto tmpOBA = new OperationBancaireAuto(categorie, this.Commentaire,
                                                new DateTime(this.DateOperation.Year, this.DateOperation.Month, this.DateOperation.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond),
                                                 this.Lieu, montant, compte, voitureModel, kmParc, litresA, 0);
            tmpOBA.IsCredite = IsCredite;

            this.HandleNewTemplate(tmpOBA);

            this.StartTimerMsgConfirm();
        }

        /// <summary>
        /// Asks for a name until the user gives a new, non-empty one or declines a retry; each
        /// retry is a recursive call. The check runs against TemplatesOperations, which also holds
        /// the placeholder, so its text counts as taken. A new template keeps the chosen loan key,
        /// is written to file, added to both lists and broadcast as the whole dictionary.
        /// </summary>
        private void HandleNewTemplate(OperationBancaireAuto opeBanc)
        {
            string nomTemplate = ViewModelLocator.ServiceMessageBox.AskInfosToUser(lang.TemplateName, lang.NewTemplate, string.Empty);

            if (nomTemplate != string.Empty)
            {
                if (this.TemplatesOperations.Contains(nomTemplate))
                {
                    CustomDialogResults mr = ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.TemplateAlreadyExistsTryAgain, lang.ErrorTemplateName, CustomDialogIcons.Question);
                    if (mr == CustomDialogResults.Yes)
                    {
                        this.HandleNewTemplate(opeBanc);
                    }
                }
                else
                {
                    TemplateOperationBancaireAuto template = new TemplateOperationBancaireAuto(opeBanc, nomTemplate, SelectedPretKey);
                    ViewModelLocator.ServiceFileXMLHandler.WriteInFileTemplateOpeBancaireAuto(template);
                    this.ListeTemplatesOperations.Add(nomTemplate, template);

                    this.TemplatesOperations.Add(nomTemplate);
                    this.MsgConfirm = lang.MsgConfirmTemplateAdded + "\n";
                    this.IsNewTemplateOperation = false;

                    Messenger.Default.Send(
                        this.ListeTemplatesOperations,
                        MessengerManager.NEW_TEMPLATE_OPEAUTO);
                }
            }
            else
            {
                CustomDialogResults reponse = ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.NoValidTemplateNameTryAgain, lang.ErrorTemplateName, CustomDialogIcons.Question);
                if (reponse == CustomDialogResults.Yes)
                {
                    this.HandleNewTemplate(opeBanc);
                }
            }
        }

        /// <summary>
        /// Collects every problem as a "- item" line under the title instead of stopping at the
        /// first one. It also has a side effect: an empty amount on maintenance becomes "0" with
        /// IsDebite set, so ExecuterOperation does not ask for credit or debit.
        /// </summary>
        private string VerifierValeursEncodees()
        {
            string messageErreur = lang.CheckValuesErrorTitle + "\n";

            if(!IsCarburant && !IsEntretien && !IsAutre)
            {
                messageErreur += "- " + lang.TransactionCategory + "\n";
            }
            if (SelectedEntretien == ListeOpeEntretien.ElementAt(0) && IsEntretien)
            {
                messageErreur += "- " + lang.MaintenanceType + "\n";
            }
            if (this.SelectedEntretien == ListeOpeEntretien.ElementAt(0) && IsAutre)
            {
                messageErreur += "- " + lang.OtherType + "\n";
            }
            if (this.SelectedAccountKey.Equals(AccountsManager.CHOOSE_ACCOUNT))
            {
                messageErreur += "- " + lang.TheAccount + "\n";
            }
            if (this.SelectedCarKey.Equals(CarsManager.CHOOSE_CAR))
            {
                messageErreur += "- " + lang.TheVehicle + "\n";
            }
            // A zero amount is allowed only for maintenance.
            if(Montant.Equals("0") && !IsEntretien)
            {
                messageErreur += "- " + lang.AmountIsZero +  "\n";
            }
            else
            {
                if (Montant.Equals(string.Empty))
                {
                    if (!IsEntretien)
                    {
                        messageErreur += "- " + lang.InvalidAmount +  "\n";
                    }
                    else
                    {
                        // Si c'est de l'entretien et que le montant est vide c'est un geste de la part du garagiste. 
                        Montant = "0";
                        this.IsDebite = true;
                    }
                }
            }
            // The liters and travelled-km checks apply only to fuel debits.
            if(IsCarburant && IsDebite)
            {
                if (IsCarburant && (LitresAchetes == "0" || LitresAchetes.Equals(string.Empty)))
                {
                    messageErreur += "- " + lang.PurchasedLitersEqualsZero + "\n";
                }
                if (IsCarburant)
                {
                    // For a fuel debit, the odometer must have moved since the last refuelling.
                    // A missing car or an empty km field is reported by its own check.
                    if (this.VoitureGeree != null && this.KMParcourus != string.Empty &&
                        this.VoitureGeree.KmParcourus == double.Parse(this.KMParcourus))
                    {
                            messageErreur += "- " + lang.NoMoreKmTraveledLastRefueling +  "\n";
                    }
                }
            }
            // An empty km field is reported too, as the operation could not be built without it.
            if((KMParcourus == "0" && IsEnabledKM) || KMParcourus.Equals(string.Empty))
            {
                messageErreur += "- " + lang.NoKmTraveled + "\n";
            }

            return messageErreur;
        }

        /// <summary>
        /// Does nothing; CanCreatePDF reports false for this view.
        /// </summary>
        public override void CreatePDF()
        {            
        }
    }
}
