/*
 * Edits the waste-collection parameters. When a user connects, it reads a LeveePoubelle from the
 * XML file service, broadcasts it on LEVEE_POUBELLE and loads its values into text properties. The
 * Modifier command parses those texts back into a new LeveePoubelle, writes it through the same
 * service and broadcasts it again. Each numeric setter checks the typed value and falls back to
 * "0" after showing an error, so ModifierParametres parses text that was already accepted once. A
 * DispatcherTimer clears the confirmation text a few seconds after saving.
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
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace TallaVo.ViewModel.Profil
{
    public class GestionDechetsViewModel : AbsTallaVoViewModel
    {
        #region Attributs

        /// <summary>
        /// Null until the first save; StartTimerMsgConfirm replaces it with a new instance each
        /// time.
        /// </summary>
        DispatcherTimer timerMsgConfirm;

        private DateTime dateDeb;
        private string nbPassagesAn;
        private string supplKg;
        private string supplLevee;
        private string nbKgAn;
        private string msgConfirm;
        private string taxeCommunale;
        private int decompteTimerMsgConfirm;

        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur principal de GestionDechetsViewModel
        /// </summary>
        public GestionDechetsViewModel()
            : base()
        {
            // InitGen is the only place the Modifier command is created, so it runs before
            // anything can invoke it.
            InitGen();

            // Until the first USER_CONNECTED message, the text fields stay null.
            RegisterMessenger();
        }

        #endregion

        #region Commandes

        public ICommand Modifier { get; set; }

        #endregion

        #region Propriétés

        #region Propriétés override/new/virtuelles

        public override bool CanCreatePDF
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// InitParametresLevee sets it to 1 January of the current year, and ModifierParametres
        /// saves it as DateLevee.
        /// </summary>
        public DateTime DateDeb
        {
            get { return dateDeb; }
            set { dateDeb = value; RaisePropertyChanged("DateDeb"); }
        }

        public string TaxeCommunale
        {
            get { return taxeCommunale; }
            set
            {
                try
                {
                    taxeCommunale = value;
                    // Each numeric setter follows the same pattern: store the raw text, turn dots
                    // into the culture's decimal separator, parse with the current culture, and
                    // replace a negative value with "0" after an error. For example, "-3.5"
                    // parses as negative and ends as "0". Text that fails to parse also ends as "0"
                    // after an error.
                    if (taxeCommunale.Contains('.'))
                    {
                        taxeCommunale = taxeCommunale.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    }

                    if (Double.Parse(taxeCommunale) < 0)
                    {
                        SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("La taxe doit être positive!");
                        taxeCommunale = "0";
                    }

                    RaisePropertyChanged("TaxeCommunale");
                }
                catch (FormatException)
                {
                    SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("La taxe n'est pas un nombre!");
                    taxeCommunale = "0";
                    RaisePropertyChanged("TaxeCommunale");
                }
            }
        }

        public string MsgConfirm
        {
            get { return msgConfirm; }
            set { msgConfirm = value; RaisePropertyChanged("MsgConfirm"); }
        }

        public string NbPassagesAn
        {
            get { return nbPassagesAn; }
            set
            {
                try
                {
                    nbPassagesAn = value;
                    // Commas are refused along with dots, so only whole numbers reach int.Parse.
                    // For example, "3,5" shows the whole-number error and becomes "0", which
                    // parses as 0 and passes the sign check, so only one error appears.
                    if (nbPassagesAn.Contains('.') || nbPassagesAn.Contains(','))
                    {
                        SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le nombre de passages doit être un nombre entier!");
                        nbPassagesAn = "0";
                    }

                    // "-2" parses and is replaced by "0", while "abc" throws FormatException and
                    // is handled in the catch block.
                    if (int.Parse(nbPassagesAn) < 0)
                    {
                        SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le nombre de passages doit être positif!");
                        nbPassagesAn = "0";
                    }
                    RaisePropertyChanged("NbPassagesAn");
                }
                catch (FormatException)
                {
                    SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le nombre de passages n'est pas un nombre!");
                    nbPassagesAn = "0";
                    RaisePropertyChanged("NbPassagesAn");
                }
            }
        }

        public string NbKgAn
        {
            get { return nbKgAn; }
            set
            {
                try
                {
                    nbKgAn = value;
                    if (nbKgAn.Contains('.'))
                    {
                        nbKgAn = nbKgAn.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    }

                    // Double.Parse reads the text with the current culture after the dot has been
                    // replaced.
                    if (Double.Parse(nbKgAn) < 0)
                    {
                        SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le nombre de kg doit être positif!");
                        nbKgAn = "0";
                    }
                    RaisePropertyChanged("NbKgAn");
                }
                catch (FormatException)
                {
                    SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le nombre de kg n'est pas un nombre!");
                    nbKgAn = "0";
                    RaisePropertyChanged("NbKgAn");
                }
            }
        }

        public string SupplLevee
        {
            get { return supplLevee; }
            set
            {
                try
                {
                    supplLevee = value;
                    if (supplLevee.Contains('.'))
                    {
                        supplLevee = supplLevee.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    }

                    // Same checks as NbKgAn, with the amount messages.
                    if (Double.Parse(supplLevee) < 0)
                    {
                        SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le montant doit être positif!");
                        supplLevee = "0";
                    }
                    RaisePropertyChanged("SupplLevee");
                }
                catch (FormatException)
                {
                    SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le montant n'est pas un nombre!");
                    supplLevee = "0";
                    RaisePropertyChanged("SupplLevee");
                }
            }
        }

        public string SupplKg
        {
            get { return supplKg; }
            set
            {
                try
                {
                    supplKg = value;
                    if (supplKg.Contains('.'))
                    {
                        supplKg = supplKg.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    }

                    // Same checks as SupplLevee, applied to the extra price per kilogram field.
                    if (Double.Parse(supplKg) < 0)
                    {
                        SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le montant doit être positif!");
                        supplKg = "0";
                    }
                    RaisePropertyChanged("SupplKg");
                }
                catch (FormatException)
                {
                    SimpleIoc.Default.GetInstance<IMessageBoxService>().ShowError("Le montant n'est pas un nombre!");
                    supplKg = "0";
                    RaisePropertyChanged("SupplKg");
                }
            }
        }

        #endregion

        #region Méthodes

        #region Tick

        private void StartTimerMsgConfirm()
        {
            // Stops the running countdown so that only the newest timer clears MsgConfirm.
            StopTimerMsgConfirm();
            this.timerMsgConfirm = new DispatcherTimer();
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1); //1 seconde par tick
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);
            // With 5, the message clears on the sixth tick, about six seconds after saving.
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

        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            // Counts down once per second on the dispatcher thread, then stops the timer and
            // clears the text at zero.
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

        #region Initialisation

        private void InitGen()
        {
            MsgConfirm = string.Empty;
            // Resets the countdown alongside the message.
            decompteTimerMsgConfirm = 0;
            Modifier = new RelayCommand(ModifierParametres);
        }

        private void InitParametresLevee()
        {
            // Read again on every connection. It is broadcast before the text fields are filled,
            // so receivers get the values as read, not as rewritten by the setters.
            LeveePoubelle leveeLue = ViewModelLocator.ServiceFileXMLHandler.ReadParametresLeveePoubelle();
            Messenger.Default.Send<LeveePoubelle>(leveeLue, MessengerManager.LEVEE_POUBELLE);

            // Convert.ToString formats with the current culture, so decimals already use its
            // separator. Each assignment still passes through its checking setter.
            NbKgAn = Convert.ToString(leveeLue.NbKg);
            NbPassagesAn = Convert.ToString(leveeLue.NbPassages);
            SupplKg = Convert.ToString(leveeLue.PrixKgSuppl);
            SupplLevee = Convert.ToString(leveeLue.PrixPassageSuppl);
            TaxeCommunale = Convert.ToString(leveeLue.TaxeCommunale);
            // The start date is not taken from the file; it is set to 1 January of the current
            // year.
            DateDeb = new DateTime(DateTime.Now.Year, 1, 1);
        }

        #endregion

        #region Enregistrement des messages

        private void RegisterMessenger()
        {
            // The User payload is not used; any connection reloads the parameters.
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED,
                (newUser) => InitParametresLevee());
        }

        #endregion

        #region Modification des paramètres

        /// <summary>
        /// Méthode appelée pour la modification des paramètres de récupérations des déchets.
        /// </summary>
        private void ModifierParametres()
        {
            // The text fields are parsed again with the current culture. The setters have already
            // replaced dots with the culture's decimal separator, and negative or unreadable
            // values with "0".
            LeveePoubelle levee = new LeveePoubelle(int.Parse(NbPassagesAn),
                Double.Parse(NbKgAn), Double.Parse(SupplKg), Double.Parse(SupplLevee));
            // The tax has no constructor parameter, so it is assigned afterwards, together with
            // the date.
            levee.TaxeCommunale = Double.Parse(TaxeCommunale);
            levee.DateLevee = DateDeb;

            // Written before the broadcast, so the file already holds the new values when
            // LEVEE_POUBELLE receivers react.
            ViewModelLocator.ServiceFileXMLHandler.WriteFileParametresLeveePoubelle(levee);

            // Set after the file write and before the timer starts, which clears it after its six
            // ticks.
            MsgConfirm = lang.MsgConfirmParamsUpdated;
            Messenger.Default.Send<LeveePoubelle>(levee, MessengerManager.LEVEE_POUBELLE);

            StartTimerMsgConfirm();
        }

        #endregion

        /// <summary>
        /// Left empty; CanCreatePDF returns false for this view model.
        /// </summary>
        public override void CreatePDF()
        {
        }

        #endregion
    }
}
