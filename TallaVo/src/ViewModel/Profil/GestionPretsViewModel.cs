/*
 * View model behind a form that records a new loan and keeps an in-memory table of the connected
 * user's loans, keyed by loan name. The bound setters clean and check each field as it is typed:
 * amounts may be arithmetic expressions and are rounded, counts must be whole numbers, and a bad
 * value shows an error and empties the field. A USER_CONNECTED message reloads the table from the
 * XML store and broadcasts it, and PRET_UPDATED messages update or drop entries. Valider checks
 * the fields against the table, writes and broadcasts the new loan, resets the form and shows a
 * confirmation that a one-second timer clears. listePrets is only created by HandleNewUser, so a
 * user-connected message must arrive before Valider is used.
 */
using ITallaVo.Interfaces;
using System;
using System.Globalization;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using TallaVo.Model.Workers;
using System.Windows;
using ITallaVo.Model.Managers;
using ITallaVo.Model;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace TallaVo.ViewModel.Profil
{
	public class GestionPretsViewModel : AbsTallaVoViewModel
    {
        #region Constructor

        public GestionPretsViewModel()
        {
            // InitGen runs before the commands exist; every field it sets is empty, so each setter
            // skips its parsing and only raises PropertyChanged, which gives the view a blank form
            // from the start.
            InitGen();
            InitCommand();
            RegisterMessengers();
		}

        #endregion

        #region Properties
        #region Variables

        private DateTime dateDeb;
        /// <summary>
        /// Keyed by NomPret with the default comparer, so loan names are unique and compared
        /// case-sensitively; it is replaced on each user connection and read when a name is checked
        /// for reuse.
        /// </summary>
        private Dictionary<String, PretFinancier> listePrets;

        private DispatcherTimer timerMsgConfirm;
        /// <summary>
        /// Number of one-second ticks left before the confirmation message is cleared.
        /// </summary>
        private int decompteTimerMsgConfirm;

        private string nomPret;
        private string montantEmprunte;
        private string mensualiteTh;
        private string dureeMoisPret;
        private string soldePaye;

        #endregion

        #region Public accessors

        public override bool CanCreatePDF
        {
            get
            {
                // Always false for this view model; CreatePDF below has an empty body.
                return false;
            }
        }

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

        #region Commands
        private ICommand addPretCommand;
        public ICommand Valider
        {
            get
            {
                return this.addPretCommand;
            }
            set
            {
                this.addPretCommand = value;
            }
        }
        private ICommand cancelPretCommand;
        public ICommand Cancel
        {
            get
            {
                return this.cancelPretCommand;
            }
            set
            {
                this.cancelPretCommand = value;
            }
        }

        private ICommand seeAstucesCommand;
        public ICommand SeeAstuces
        {
            get
            {
                return this.seeAstucesCommand;
            }
            set
            {
                this.seeAstucesCommand = value;
            }
        }

        #endregion

        private string msgConfirm;

		public string MsgConfirm
        {
            get
            {
                return msgConfirm;
            }
            set
            {
				msgConfirm = value;
                this.RaisePropertyChanged("MsgConfirm");
			}
		}

		public String NomPret
        {
            get
            {
                return nomPret;
            }
            set
            {
				nomPret = value;
                RaisePropertyChanged("NomPret");
			}
		}

		/// <summary>
		/// Accepts an arithmetic expression. A leading '+' is removed, '.'
		/// is turned into ',' as the decimal separator, and the result is rounded to 2 decimals.
		/// For example, "10/3" is stored as "3,33". A negative result shows an error and empties
		/// the field.
		/// </summary>
		public String MontantEmprunte
        {
            get
            {
                return montantEmprunte;
            }
            set
            {
                try
                {
                    montantEmprunte = value;
                    // An empty string skips all checks and is stored as is, which is how InitGen
                    // and the error paths clear the field.
                    if (value != string.Empty)
                    {
                        if (montantEmprunte.ElementAt(0) == '+')
                        {
                            montantEmprunte = montantEmprunte.Substring(1);
                        }
                        if (montantEmprunte.Contains('.'))
                        {
                            montantEmprunte = montantEmprunte.Replace(".", ",");
                        }

                        CalculManager calcul = new CalculManager();
                        // The text is evaluated, rounded to two decimals and turned back into a
                        // string in the current culture, so the stored value is a plain number
                        // rather than the expression typed; for example "+2.5*2" becomes "2,5*2"
                        // and then "5".
                        montantEmprunte = Math.Round(calcul.CalculerExpressionBasique(montantEmprunte), 2) + "";

                        // The rounded text is parsed again only to test its sign; zero is
                        // accepted.
                        if (double.Parse(montantEmprunte) < 0)
                        {
                            ViewModelLocator.ServiceMessageBox.ShowError("Le montant doit être positif!");
                            montantEmprunte = string.Empty;
                        }
                    }

                    RaisePropertyChanged("MontantEmprunte");
                }
                catch (FormatException e)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                    montantEmprunte = string.Empty;
                    RaisePropertyChanged("MontantEmprunte");
                }
			}
		}

		public String MensualiteTh
        {
            get
            {
                return mensualiteTh;
            }
            set
            {
                try
                {
                    mensualiteTh = value;
                    if (value != string.Empty)
                    {
                        // Unlike the other amounts, no expression is evaluated and no rounding is
                        // done here; only '.' is swapped for the current culture's decimal
                        // separator, so "450.5" becomes "450,5" under a comma culture and is kept
                        // as typed.
                        if (mensualiteTh.Contains('.'))
                        {
                            mensualiteTh = mensualiteTh.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        }

                        // Text that is not a plain number, such as "100+20", throws
                        // FormatException and ends in the catch block, which shows an error and
                        // empties the field.
                        if (double.Parse(mensualiteTh) < 0)
                        {
                            ViewModelLocator.ServiceMessageBox.ShowError("Le montant doit être positif!");
                            mensualiteTh = string.Empty;
                        }
                    }

                    RaisePropertyChanged("MensualiteTh");
                }
                catch (FormatException e)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                    mensualiteTh = string.Empty;
                    RaisePropertyChanged("MensualiteTh");
                }
            }
		}

		public String SoldePaye
        {
            get
            {
                return soldePaye;
            }
            set
            {
                try
                {
                    // Same cleaning as MontantEmprunte: leading '+' dropped, '.' made ',',
                    // expression evaluated, rounded to two decimals, negatives refused.
                    soldePaye = value;
                    if (value != string.Empty)
                    {
                        if (soldePaye.ElementAt(0) == '+')
                        {
                            soldePaye = soldePaye.Substring(1);
                        }
                        if (soldePaye.Contains('.'))
                        {
                            soldePaye = soldePaye.Replace(".", ",");
                        }

                        CalculManager calcul = new CalculManager();
                        soldePaye = Math.Round(calcul.CalculerExpressionBasique(soldePaye), 2) + "";

                        if (double.Parse(soldePaye) < 0)
                        {
                            ViewModelLocator.ServiceMessageBox.ShowError("Le montant doit être positif!");
                            soldePaye = string.Empty;
                        }
                    }

                    RaisePropertyChanged("SoldePaye");
                }
                catch (FormatException e)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Le montant n'est pas un nombre!");
                    soldePaye = string.Empty;
                    RaisePropertyChanged("SoldePaye");
                }
            }
		}

		public String DureeMoisPret
        {
            get
            {
                return dureeMoisPret;
            }
            set
            {
                try
                {
                    dureeMoisPret = value;
                    if (value != string.Empty)
                    {
                        // int.Parse takes whole numbers only, so "12.5" or "12 mois" goes to the
                        // catch block and the field is emptied; "0" passes.
                        if(int.Parse(dureeMoisPret) < 0)
                        {
                            ViewModelLocator.ServiceMessageBox.ShowError("La durée doit être positive!");
                            dureeMoisPret = string.Empty;
                        }
                    }

                    RaisePropertyChanged("DureeMoisPret");
                }
                catch (FormatException e)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("La durée n'est pas un nombre!");
                    dureeMoisPret = string.Empty;
                    RaisePropertyChanged("DureeMoisPret");
                }
            }
		}

		private string nbMensPayees;
		public String NbMensPayees
        {
            get
            {
                return nbMensPayees;
            }
            set
            {
                try
                {
                    nbMensPayees = value;
                    if (value != string.Empty)
                    {
                        // Same whole-number rule as DureeMoisPret, and the error texts are the
                        // same duration messages.
                        if (int.Parse(nbMensPayees) < 0)
                        {
                            ViewModelLocator.ServiceMessageBox.ShowError("La durée doit être positive!");
                            nbMensPayees = string.Empty;
                        }
                    }

                    RaisePropertyChanged("NbMensPayees");
                }
                catch (FormatException e)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("La durée n'est pas un nombre!");
                    nbMensPayees = string.Empty;
                    RaisePropertyChanged("NbMensPayees");
                }
            }
		}

        #endregion
        #endregion

        #region Functions

        /// <summary>
        /// Each start builds a fresh timer after stopping any running one, so a second confirmation
        /// restarts the countdown instead of running two timers side by side.
        /// </summary>
        private void StartTimerMsgConfirm()
        {
            StopTimerMsgConfirm();
            timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);
            // With 5 and a one-second interval, ticks 1 to 5 bring the count down to 0 and tick 6
            // clears the message, so it stays about six seconds.
            decompteTimerMsgConfirm = 5;
            timerMsgConfirm.Start();
        }

        private void StopTimerMsgConfirm()
        {
            if (timerMsgConfirm != null)
                timerMsgConfirm.Stop();
        }

        /// <summary>
        /// Runs on the dispatcher thread on each tick; it decrements while the count is above zero
        /// and, on the tick that finds zero, stops the timer and empties MsgConfirm.
        /// </summary>
        private void GestionTimerMsgConfirm(object sender, System.EventArgs e)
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

        /// <summary>
        /// Both registrations use message tokens, so only messages sent with USER_CONNECTED or
        /// PRET_UPDATED reach these handlers; the User payload itself is ignored.
        /// </summary>
        private void RegisterMessengers()
        {
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED,
                                                (User user) => HandleNewUser());

            Messenger.Default.Register<PretFinancier>(this, MessengerManager.PRET_UPDATED,
                                                (PretFinancier pret) => MaJPret(pret));
        }

        /// <summary>
        /// Finds the entry by its position in the key list, which reaches the same object as
        /// listePrets[pret.NomPret].
        /// </summary>
        private void MaJPret(PretFinancier pret)
        {
            int index = listePrets.Keys.ToList().IndexOf(pret.NomPret);
            // An update for a name that is not in the table is ignored.
            if (index > -1)
            {
                if (pret.IsEnCours)
                {
                    // Only the paid amount and the count of paid instalments are copied onto the
                    // stored object; its other values stay as they were.
                    listePrets.ElementAt(index).Value.MontantVerse = pret.MontantVerse;
                    listePrets.ElementAt(index).Value.NbMensualitesPayees = pret.NbMensualitesPayees;
                }
                else
                {
                    // A loan that is no longer in progress leaves the table, so
                    // VerifierValeursEncodees will accept its name again for a new loan.
                    listePrets.Remove(pret.NomPret);
                }
            }

        }

        private void HandleNewUser()
        {
            // A new dictionary replaces the previous one, so loans of an earlier user are dropped
            // on each connection.
            listePrets = new Dictionary<String, PretFinancier>();
            List<PretFinancier> pretsLus = ViewModelLocator.ServiceFileXMLHandler.ReadAllPrets();

            foreach (PretFinancier p in pretsLus)
            {
                // Dictionary.Add throws on a repeated key, so two stored loans with the same name
                // would stop the loading at the second one.
                listePrets.Add(p.NomPret, p);
            }
            // The dictionary object itself is sent, not a copy, so later adds and removals here
            // act on the same object the receivers were given.
            Messenger.Default.Send<Dictionary<String, PretFinancier>>(listePrets, MessengerManager.ALL_PRETS);
        }

        private void InitGen()
        {
            NomPret = string.Empty;
            MontantEmprunte = string.Empty;
            MensualiteTh = string.Empty;
            DureeMoisPret = string.Empty;
            // The start date is reset to the current moment rather than emptied, since DateTime
            // cannot be empty.
            DateDeb = DateTime.Now;
            SoldePaye = string.Empty;
            NbMensPayees = string.Empty;
        }

        private void InitCommand()
        {
            Valider = new RelayCommand(ExecuterAjoutPret);
            Cancel = new RelayCommand(ExecuterCancelPret);
            SeeAstuces = new RelayCommand(ShowAstuces);
        }

        /// <summary>
        /// Builds the help text from localized strings, listing the operators the amount fields
        /// accept as expressions.
        /// </summary>
        private void ShowAstuces()
        {
            string textAide = Languages.lang.TipAmountTitle + ":\n" +
               "- " + Languages.lang.TipAmountMathOpe + ": + - * / ( )\n" +
               Languages.lang.TipAmountAutoCalculated + "\n";

            ViewModelLocator.ServiceMessageBox.ShowInformation(textAide);
        }

        private void ExecuterAjoutPret()
        {
            string msgInformations = VerifierValeursEncodees();

            // The check passes only when nothing was appended to the header line, that is, when
            // the returned text equals the header plus its newline exactly.
            if (msgInformations.Equals(Languages.lang.CheckValuesErrorTitle + "\n"))
            {
                // The two optional fields default to zero when left empty; VerifierValeursEncodees
                // has already made sure they are both filled or both empty.
                double soldePaye = 0;
                if (SoldePaye != string.Empty && SoldePaye != null)
                    soldePaye = double.Parse(SoldePaye);

                int nbMensRemboursees = 0;
                if (NbMensPayees != string.Empty && NbMensPayees != null)
                    nbMensRemboursees = int.Parse(NbMensPayees);

                // The stored strings are parsed back in the current culture, which matches the
                // form the setters gave them.
                PretFinancier pret = new PretFinancier(NomPret, double.Parse(MontantEmprunte),
                                                        double.Parse(MensualiteTh), int.Parse(DureeMoisPret),
                                                        true,soldePaye,nbMensRemboursees,dateDeb);
                
                // The loan is written to the XML store first, then added to the table and
                // announced, so listeners of NEW_PRET get a loan that is already saved.
                ViewModelLocator.ServiceFileXMLHandler.WriteInFilePrets(pret);

                //On l'ajoute a la liste
                listePrets.Add(pret.NomPret, pret);

                Messenger.Default.Send<PretFinancier>(pret, MessengerManager.NEW_PRET);

                // The form is reset only after the loan object has been built from the fields,
                // since InitGen empties them.
                InitGen();
                MsgConfirm = "Le prêt a bien été créé!";

                StartTimerMsgConfirm();

            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(msgInformations);
            }
        }

        /// <summary>
        /// Starts from the localized header and appends one line per problem, so the caller can
        /// tell success by comparing against the bare header.
        /// </summary>
        private string VerifierValeursEncodees()
        {
            string msgInformations = Languages.lang.CheckValuesErrorTitle + "\n";

            // The name is checked against listePrets, so a name already held by a loan in progress
            // is refused.
            if (NomPret != string.Empty)
            {
                //On teste si le nom est dispo
                if (listePrets.ContainsKey(NomPret))
                    msgInformations += "- le nom du prêt est déjà utilisé\n";
            }
            else
                msgInformations += "- le nom du prêt n'est pas mentionné\n";

            if (MontantEmprunte == string.Empty)
                msgInformations += "- le montant emprunté n'est pas mentionné\n";

            if (MensualiteTh == string.Empty)
                msgInformations += "- la mensualité théorique n'est pas mentionnée\n";

            if (DureeMoisPret == string.Empty)
                msgInformations += "- la durée du prêt n'est pas mentionnée\n";

            // Null counts as empty for the two optional fields, unlike the checks above, which
            // only compare with string.Empty.
            bool nbMensPayeesIsEmpty = false;
            if (NbMensPayees == string.Empty || NbMensPayees == null)
                nbMensPayeesIsEmpty = true;

            bool soldePayeIsEmpty = false;
            if (SoldePaye == string.Empty || SoldePaye == null)
                soldePayeIsEmpty = true;

            // True when exactly one of the two optional fields is filled: count given without
            // balance, or balance given without count.
            if ((nbMensPayeesIsEmpty && !soldePayeIsEmpty) || (!nbMensPayeesIsEmpty && soldePayeIsEmpty))
                msgInformations += "- le nombre de mensualités payées et le solde payé doivent être renseignés tous les 2 ou doivent être ignorés tous les 2";

            return msgInformations;

        }

        /// <summary>
        /// Only clears the form and shows a message through the same timer; nothing is written or
        /// sent.
        /// </summary>
        private void ExecuterCancelPret()
        {
            InitGen();
            MsgConfirm = "Prêt annulé!";
            StartTimerMsgConfirm();
        }

		public override void CreatePDF(){
			
		}
		
		#endregion
	}
}
