/*
 * View model behind the new-user form: its properties hold the typed name, colours, image, output
 * folder and mail address, and its commands fill them through picker services and finally save the
 * user. On validation, AjouterUser rejects short names, a missing mail address when sign-up is
 * ticked, and names already taken. It then creates a free folder, writes the profile, adds it to
 * the local name list and broadcasts it on MAJ_USERS. Afterwards the form is reset and a
 * confirmation text is shown until a one-second timer clears it. A LOGOUT message also resets the
 * form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TallaVo.Model.Workers;
using TallaVo.Languages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using System.IO;
using System.Windows.Threading;
using GalaSoft.MvvmLight;

namespace TallaVo.ViewModel.Fichier
{
    public class CreateUserViewModel : AbsTallaVoViewModel 
    {
        /// <summary>
        /// Clears MsgConfirm after a delay; replaced by a new instance on each successful add.
        /// </summary>
        private DispatcherTimer timerMsgConfirm;
        /// <summary>
        /// Ticks left before the message is cleared; set to 5 on each start.
        /// </summary>
        private int decompteTimerMsgConfirm;

        private String nameUser, nameFolder, msgConfirm;
        private String colorUser,colorTxtUser,imgUri,pathOutput,adrMail;
        /// <summary>
        /// Existing users keyed by name, used to refuse duplicate names; filled once in the
        /// constructor and extended after each add.
        /// </summary>
        private Dictionary<String, User> userList;
        private Boolean isRegistered;

        /// <summary>
        /// InitGen runs before ReadAllUsers so the form fields have defaults even if reading the
        /// users file throws.
        /// </summary>
        public CreateUserViewModel()
         {
            this.InitGen();
            this.RegisterMessenger();
            this.InitCommands();
            this.ReadAllUsers();
         }

        #region Getters & Setters

        public Boolean IsRegistered
        {
            get { return isRegistered; }
            set { isRegistered = value; this.RaisePropertyChanged("IsRegistered"); }
        }

        /// <summary>
        /// This screen has no PDF output; CreatePDF below is empty to match.
        /// </summary>
        public override Boolean CanCreatePDF { get { return false; } }

        public String AdrMail
        {
            get { return adrMail; }
            set { adrMail = value; this.RaisePropertyChanged("AdrMail"); }
        }

        public String PathOutput
        {
            get { return pathOutput; }
            set { pathOutput = value; this.RaisePropertyChanged("PathOutput"); }
        }
        public String ImgUri
        {
            get { return imgUri; }
            set{imgUri = value; this.RaisePropertyChanged("ImgUri");}
        }
        public String ColorTxtUser
        {
          get{return colorTxtUser;}
          set { colorTxtUser = value; this.RaisePropertyChanged("ColorTxtUser"); }
        }

        public String ColorUser
        {
            get { return colorUser; }
            set { colorUser = value; this.RaisePropertyChanged("ColorUser"); }
        }

        public String MsgConfirm
        {
            get { return msgConfirm; }
            set { msgConfirm = value; this.RaisePropertyChanged("MsgConfirm"); }
        }

        public String NameFolder
        {
            get { return nameFolder; }
            set { nameFolder = value; this.RaisePropertyChanged("NameFolder"); }
        }

        public String NameUser
        {
            get { return nameUser; }
            set { nameUser = value; this.RaisePropertyChanged("NameUser"); }
        }

        #endregion

        #region Working Heart

       /// <summary>
       /// The previous timer is stopped first so two countdowns never clear the same message.
       /// Trace: ticks 1 to 5 lower the count from 5 to 0, and tick 6 clears the text, so it stays
       /// about six seconds.
       /// </summary>
       private void StartTimerMsgConfirm()
        {
            this.StopTimerMsgConfirm();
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
        /// Decrements while above zero; once at zero it stops the timer and empties the message.
        /// </summary>
        private void GestionTimerMsgConfirm(object sender, EventArgs e)
        {
            if (decompteTimerMsgConfirm > 0)
            {
                decompteTimerMsgConfirm--;
            }
            else
            {
                this.StopTimerMsgConfirm();
                this.MsgConfirm = string.Empty;
            }
        }




        private void RegisterMessenger()
        {
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT, (logout) => this.Logout(logout));
        }

        /// <summary>
        /// The int payload is not used; logging out only resets the form fields, while userList
        /// keeps its entries.
        /// </summary>
        private void Logout(int logout)
        {
            this.InitGen();
        }

        /// <summary>
        /// Resets every input to the NoUser defaults and clears sign-up, so the next user starts
        /// from a blank form.
        /// </summary>
        private void InitGen()
        {
            this.NameFolder = string.Empty;
            this.NameUser   = string.Empty;
            this.MsgConfirm = string.Empty;
            this.ColorUser  = UserManager.NoUser.CodeCouleur;
            this.ColorTxtUser = UserManager.NoUser.CodeForeground;
            this.ImgUri = UserManager.NoUser.ImgUri;
            this.PathOutput = UserManager.NoUser.FolderOutput;
            this.AdrMail = string.Empty;
            this.IsRegistered = false;
        }

        /// <summary>
        /// The commands take no can-execute predicate, so they stay enabled; all checks happen
        /// inside AjouterUser.
        /// </summary>
        private void InitCommands()
        {
            this.Valider           = new RelayCommand(() => AjouterUser());
            this.ChooseColor       = new RelayCommand(() => ChoisirCouleur());
            this.ChooseTxtColor    = new RelayCommand(() => ChoisirTxtCouleur());
            this.ChooseImg         = new RelayCommand(() => ChoisirImg());
            this.ChoosePathOutput  = new RelayCommand(() => ChoisirOutput());
        }

        /// <summary>
        /// Re-keys the loaded users by Name rather than by the source keys; Dictionary.Add throws
        /// if two users share a name.
        /// </summary>
        private void ReadAllUsers()
        {
            userList = new Dictionary<string, User>();
            Dictionary<String, User> allUsers = ViewModelLocator.ServiceFileXMLHandler.ReadUsers();
            foreach (User user in allUsers.Values)
            {
                userList.Add(user.Name, user);
            }
        }

        private void ChoisirCouleur()
        {
            this.ColorUser = ViewModelLocator.ServiceLoadHandler.ChoisirCouleur();
        }

        private void ChoisirTxtCouleur()
        {
            this.ColorTxtUser = ViewModelLocator.ServiceLoadHandler.ChoisirCouleur();
        }

        private void ChoisirImg()
        {
            this.ImgUri = ViewModelLocator.ServiceLoadHandler.ChargerImage();
        }

        /// <summary>
        /// The trailing backslash lets later code append a file name straight onto PathOutput. An
        /// empty answer leaves the previous path and shows an error.
        /// </summary>
        private void ChoisirOutput()
        {
            string chemin = ViewModelLocator.ServiceLoadHandler.ChoisirFolder();

            if (chemin != string.Empty)
            {
                this.PathOutput = chemin + @"\";
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorIncorrectPath);
            }
        }

        /// <summary>
        /// Each check throws, and the catch shows the message, so nothing is written when the input
        /// is rejected.
        /// </summary>
        private void AjouterUser()
        {

            try
            {
                // Count() here counts characters, so a one-letter name is refused.
                if (NameUser.Count() < 2)
                {
                    throw new Exception(lang.ErrorNameTooShort);
                }
                // A mail address is only required when sign-up is ticked; five characters is the
                // minimum accepted.
                if (IsRegistered && AdrMail.Count() < 5)
                {
                    throw new Exception(lang.ErrorNoValidMail);
                }
                // Le nom est la clé des listes d'utilisateurs : un nom déjà connu, ou celui d'une
                // entrée de ces listes, est refusé avant que le dossier et le profil soient écrits.
                if (userList.ContainsKey(NameUser) || NameUser == UserManager.CREATE_USER || NameUser == UserManager.NO_USER)
                {
                    throw new Exception("Un utilisateur porte déjà ce nom!");
                }
                // The folder name starts as the user name and gets a numeric suffix if taken: with
                // folders Alice and Alice_1 present, the loop stops at i = 2 and the folder
                // becomes Alice_2.
                this.NameFolder = this.NameUser;
                if (!Directory.Exists(FilesManager.GetPathFichiers() + this.NameFolder))
                {
                    ViewModelLocator.ServiceFileHandlerCompta.CreationDossier(this.NameFolder);
                }
                else
                {
                    int i = 1;
                    while (Directory.Exists(FilesManager.GetPathFichiers() + this.NameFolder + "_" + i))
                    {
                        i++;
                    }
                    this.NameFolder = this.NameFolder + "_" + i;
                    ViewModelLocator.ServiceFileHandlerCompta.CreationDossier(this.NameFolder);
                }
                // Falls back to the user name if the folder name came out shorter than two
                // characters.
                if (this.NameFolder.Count() < 2)
                {
                    this.NameFolder = this.NameUser;
                }
                // The user is built from the form fields before InitGen clears them below.
                User monUser = new User(NameUser, NameFolder);
                monUser.CodeCouleur = this.ColorUser;
                monUser.CodeForeground = this.ColorTxtUser;
                monUser.ImgUri = this.ImgUri;
                monUser.IsBandeauUsed = true;
                monUser.FolderOutput = this.PathOutput;
                monUser.AdrMail = this.AdrMail;
                // Sending the mail also shows its own success or error box.
                if(IsRegistered){
                    this.IsRegistered = SendRegisterMail(this.AdrMail);
                }
                // Read after the send: a failed send has just set IsRegistered back to false, so
                // the saved profile then records that sign-up did not happen.
                monUser.IsRegisteredByMail = this.IsRegistered;
                // The profile is written before the name goes into userList, so a write failure
                // leaves the list unchanged.
                ViewModelLocator.ServiceFileXMLHandler.WriteInFileUsers(monUser);
                userList.Add(monUser.Name, monUser);
                // Other view models listening on MAJ_USERS receive the new user.
                Messenger.Default.Send(monUser, MessengerManager.MAJ_USERS);
                this.InitGen();
                // Set after InitGen, which would otherwise empty it, and then timed out by the
                // countdown.
                MsgConfirm = lang.MsgConfirmUserAdded ;
                StartTimerMsgConfirm();
            }
            catch (Exception e)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(e.Message);
            }
        }

        /// <summary>
        /// Sends the notice to MailManager.ADR_MAIL_TALLAVO, not to the user's address. The
        /// user's address only appears in the message body. Returns whether the mail was sent; the
        /// user parameters screen sends the same notice.
        /// </summary>
        internal static Boolean SendRegisterMail(String adrMail)
        {
            // The subject and body are fixed French text with the address inserted between
            // brackets.
            String subject = "TallaVo - Inscription aux mises à jour";
            String msg = "L'utilisateur avec l'adresse mail [ "+adrMail  +" ] souhaite être informé de l'existence des futures mises à jour.";
            List<String> listAdrMail = new List<String>();
            listAdrMail.Add(MailManager.ADR_MAIL_TALLAVO);
            // SendMail's result is both reported to the user here and returned to the caller.
            Boolean isOk = MailManager.SendMail(subject, msg, listAdrMail);
            if (isOk)
            {
                ViewModelLocator.ServiceMessageBox.ShowInformation(lang.ConfirmRegisterMail);
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorMailNotSent + "\n" + lang.ErrorInternet + "\nsupport@mail.example");
            }
            return isOk;
        }

        /// <summary>
        /// Needed to satisfy the base class; this screen makes no PDF.
        /// </summary>
        public override void CreatePDF()
        {
            // do nothing (obligatoire pour l'absinterface)
        }
        #endregion

        #region Commands

        /// <summary>
        /// Runs AjouterUser; like the other commands, it is assigned once in InitCommands.
        /// </summary>
        public ICommand Valider { get; set; }

        /// <summary>
        /// Opens the colour picker for the background colour.
        /// </summary>
        public ICommand ChooseColor { get; set; }

        /// <summary>
        /// Opens the same colour picker, for the text colour.
        /// </summary>
        public ICommand ChooseTxtColor { get; set; }

        /// <summary>
        /// Loads an image and stores the returned URI in ImgUri.
        /// </summary>
        public ICommand ChooseImg { get; set; }

        /// <summary>
        /// Asks for the output folder; see ChoisirOutput for the empty-answer case.
        /// </summary>
        public ICommand ChoosePathOutput { get; set; }

        #endregion
    }
}
