/*
 * Backs the form that sends a message to support by mail, either as a plain support request or as
 * an error report. A SEND_ERROR_MAIL message stores the exception and pre-fills the body with a
 * prompt sentence. While an exception is stored, sending strips that prompt and appends the
 * exception's CustomMessage and Message. Both paths turn line breaks into HTML new-line tags,
 * prefix a From line and send to MailManager.ADR_MAIL_TALLAVO through MailManager.SendMail. After
 * a successful send or a cancel, InitGen clears the form and the exception, and a one-second
 * DispatcherTimer clears the confirmation text after a short countdown.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using ITallaVo.Interfaces;
using ITallaVo.Model.Errors;
using ITallaVo.Model;
using System.Collections.Generic;
using TallaVo.Model.Workers;
using System.Windows.Input;
using TallaVo.Model.Plugins;
using ServicesGeneraux.Model;

namespace TallaVo.ViewModel.Help
{
    public class ContactSupportViewModel: AbsTallaVoViewModel
    {
        #region Attributs
        /// <summary>
        /// Non-null only after a SEND_ERROR_MAIL message; it switches SendMailSupport into
        /// error-report mode until InitGen clears it.
        /// </summary>
        private TallaVoException exceptionToSend;

        /// <summary>
        /// Starts as UserManager.NoUser and then follows OTHER_USER messages.
        /// </summary>
        private User currentUser;

        private String fromMail;
        private String subjectMail;
        private String contentMail;

        private String msgConfirm;

        /// <summary>
        /// Timer and countdown that later clear MsgConfirm, driven by GestionTimerMsgConfirm.
        /// </summary>
        private DispatcherTimer         timerMsgConfirm;
        private Int32                   decompteTimerMsgConfirm;

        private ICommand sendToSupport;
        private ICommand cancel;
        #endregion

        #region Constructeur
        public ContactSupportViewModel()
        {
            // Neither command has a CanExecute, so all checks happen inside SendMailSupport.
            SendToSupport = new RelayCommand(() => SendMailSupport());
            Cancel = new RelayCommand(() => CancelSendMailSupport());

            CurrentUser = ITallaVo.Model.Managers.UserManager.NoUser;

            RegisterMessengers();

            // Sets the mail fields to empty strings rather than null, which the Replace calls and
            // comparisons in SendMailSupport rely on.
            InitGen();
        }
        #endregion

        #region Proprietes-WrappersMessages
        public User CurrentUser
        {
            get
            {
                return this.currentUser;
            }
            set
            {
                this.currentUser = value;
                RaisePropertyChanged("CurrentUser");
            }
        }

        public ICommand SendToSupport
        {
            get
            {
                return this.sendToSupport;
            }
            set
            {
                this.sendToSupport = value;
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
        #endregion

        #region Redefinitions
        //overrides from parent
        public override Boolean CanCreatePDF
        {
            get { return false; }
        }
        #endregion

        #region Proprietes-WrappersMessages
        public String ContentMail
        {
            get
            {
                return this.contentMail;
            }
            set
            {
                this.contentMail = value;
                RaisePropertyChanged("ContentMail");
            }
        }

        public String SubjectMail
        {
            get
            {
                return this.subjectMail;
            }
            set
            {
                this.subjectMail = value;
                RaisePropertyChanged("SubjectMail");
            }
        }

        public String FromMail
        {
            get
            {
                return this.fromMail;
            }
            set
            {
                this.fromMail = value;
                RaisePropertyChanged("FromMail");
            }
        }

        public String MsgConfirm
        {
            get
            {
                return this.msgConfirm;
            }
            set
            {
                this.msgConfirm = value;
                RaisePropertyChanged("MsgConfirm");
            }
        }
        #endregion

        #region MessengerReceiver
        private void RegisterMessengers()
        {
            //Current user changed
            Messenger.Default.Register<User>(this, ITallaVo.Model.Managers.MessengerManager.OTHER_USER, (newUser) => UserUpdated(newUser));

            //On envoi un mail en erreur---------------------------------------
            Messenger.Default.Register<TallaVoException>(this, ITallaVo.Model.Managers.MessengerManager.SEND_ERROR_MAIL, (ex) => HandleSendErrorMail(ex));
        }

        private void HandleSendErrorMail(TallaVoException ex)
        {
            // This prompt must match exactly the string removed in SendMailSupport's exception
            // branch, or it would be sent along with the report.
            ContentMail = "N'hésitez pas à communiquer ici d'éventuelles informations.";
            exceptionToSend = ex;
        }

        private void UserUpdated(User newUser)
        {
            CurrentUser = newUser;
        }
        #endregion

        #region Timer
        private void StartTimerMsgConfirm()
        {
            // Stops any running timer first so two countdowns never run at once; the field then
            // points to the new timer.
            StopTimerMsgConfirm();

            timerMsgConfirm = new DispatcherTimer();
            // DispatcherTimer ticks on the UI thread, so the tick handler can change the bound
            // MsgConfirm.
            timerMsgConfirm.Interval = TimeSpan.FromSeconds(1);
            timerMsgConfirm.Tick += new EventHandler(GestionTimerMsgConfirm);

            // Starting at 5 with one tick per second, ticks one to five count down to 0 and the
            // sixth tick clears the message, about six seconds after it appears.
            decompteTimerMsgConfirm = 5;

            timerMsgConfirm.Start();
        }

        private void StopTimerMsgConfirm()
        {
            if(timerMsgConfirm != null)
            {
                timerMsgConfirm.Stop();
            }
        }

        private void GestionTimerMsgConfirm(Object sender, EventArgs e)
        {
            // Decrements until zero; the tick that finds zero stops the timer and clears the
            // confirmation.
            if(decompteTimerMsgConfirm > 0)
            {
                decompteTimerMsgConfirm--;
            }
            else
            {
                StopTimerMsgConfirm();
                MsgConfirm = String.Empty;
            }
        }
        #endregion

        #region Methods
        private void InitGen()
        {
            // MsgConfirm is left alone, so a confirmation set right after InitGen stays visible.
            FromMail = String.Empty;
            ContentMail = String.Empty;
            SubjectMail = String.Empty;

            exceptionToSend = null;
        }

        private void CancelSendMailSupport()
        {
            InitGen();
            MsgConfirm = "Le mail a bien été annulé!";
            StartTimerMsgConfirm();
        }

        private void SendMailSupport()
        {
            // A null exception means a plain support request, which needs some body text; error
            // reports may be sent with an empty body.
            if(exceptionToSend == null)//Requete support
            {
                if (ContentMail == String.Empty)
                {
                    ViewModelLocator.ServiceMessageBox.ShowError("Veuillez ajouter un contenu au mail!");
                }
                else
                {
                    String objetMail = "TallaVo - Support: " + SubjectMail;
                    // Typed line breaks become HTML new-line tags. This rewrites the bound
                    // ContentMail itself, so the tags stay in the box if sending fails.
                    ContentMail = ContentMail.Replace("\n", HtmlBuilder.AddBaliseNewLine(""));
                    // Body layout is the From line followed by a new-line tag, then the content as
                    // a paragraph.
                    String contenuMail = HtmlBuilder.AddBaliseNewLine("From: " + FromMail + " .") +
                                         HtmlBuilder.AddBaliseParagraph(ContentMail);
                    List<String> destinataires = new List<String>();
                    destinataires.Add(MailManager.ADR_MAIL_TALLAVO);

                    // SendMail's Boolean result decides between resetting the form and showing an
                    // error.
                    Boolean mailSent = MailManager.SendMail(objetMail,
                                                            contenuMail,
                                                            destinataires);

                    if(mailSent)
                    {
                        InitGen();
                        MsgConfirm = "Le mail a bien été envoyé!";
                        StartTimerMsgConfirm();
                    }
                    else
                    {
                        // On failure nothing is reset, so the typed text and any stored exception
                        // remain.
                        ViewModelLocator.ServiceMessageBox.ShowError(Languages.lang.ErrorMailNotSent + "\n" + Languages.lang.ErrorInternet + "\nsupport@mail.example");
                    }
                }
            }
            else//Exception
            {
                // Removes the prompt sentence pre-filled by HandleSendErrorMail, leaving only what
                // the user added.
                ContentMail = ContentMail.Replace("N'hésitez pas à communiquer ici d'éventuelles informations.", "");
                String objetMail = "TallaVo - Support Exception: " + SubjectMail;
                ContentMail = ContentMail.Replace("\n", HtmlBuilder.AddBaliseNewLine(""));
                // Error details are appended as paragraphs: the exception's CustomMessage labelled
                // as the error code, then its Message.
                ContentMail = ContentMail + HtmlBuilder.AddBaliseNewLine("") +
                                            HtmlBuilder.AddBaliseParagraph("Code erreur: " + exceptionToSend.CustomMessage) +
                                            HtmlBuilder.AddBaliseNewLine("") +
                                            HtmlBuilder.AddBaliseParagraph(exceptionToSend.Message);
                String contenuMail = HtmlBuilder.AddBaliseNewLine("From: " + FromMail + " .") +
                                     HtmlBuilder.AddBaliseParagraph(ContentMail);
                List<String> destinataires = new List<String>();
                destinataires.Add(MailManager.ADR_MAIL_TALLAVO);

                Boolean mailSent = MailManager.SendMail(objetMail,
                                                        contenuMail,
                                                        destinataires);

                if(mailSent)
                {
                    // Success clears the stored exception, so the next send is a plain support
                    // request again.
                    InitGen();
                    MsgConfirm = "Le mail a bien été envoyé!";
                    StartTimerMsgConfirm();
                }
                else
                {
                    ViewModelLocator.ServiceMessageBox.ShowError(Languages.lang.ErrorMailNotSent + "\n" + Languages.lang.ErrorInternet + "\nsupport@mail.example");
                }
            }
        }
        #endregion

        #region PDF
        public override void CreatePDF()
        {
            
        }
        #endregion
    }
}
