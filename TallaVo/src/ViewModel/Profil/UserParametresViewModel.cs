/*
 * Keeps an editable copy of the connected user's colours, image, output folder, mail address and
 * mail subscription, filled on USER_CONNECTED. The pick commands each replace one field through
 * the load-handler service. Valider checks the address and handles a change of subscription, then
 * builds a new User from the stored user's name and folder plus the form values and sends it on
 * OTHER_USER. The stored user is needed throughout that step, both to compare the old subscription
 * state and to carry over fields that this form does not show.
 */
using System;
using System.Linq;
using System.Windows.Input;
using TallaVo.Languages;
using TallaVo.ViewModel.Fichier;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ServicesGeneraux.Interfaces;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;

namespace TallaVo.ViewModel.Profil
{
    /// <summary>
    /// Paramètres de l'utilisateur connecté : les couleurs, l'image, le dossier de sortie, l'adresse
    /// mail et l'inscription aux mails de mise à jour que CreateUserViewModel fixe à la création.
    /// Valider envoie OTHER_USER avec l'utilisateur mis à jour : l'écran de connexion réécrit le
    /// fichier des utilisateurs et la fenêtre principale relance la session.
    /// </summary>
    public class UserParametresViewModel : AbsTallaVoViewModel
    {
        /// <summary>
        /// The user as received at login, and null after LOGOUT. It supplies the name, folder and
        /// IsBandeauUsed, and the subscription state to compare against.
        /// </summary>
        private User currentUser;
        private String colorUser, colorTxtUser, imgUri, pathOutput, adrMail;
        private Boolean isRegistered;

        /// <summary>
        /// Registration comes first, so the next USER_CONNECTED fills the form.
        /// </summary>
        public UserParametresViewModel()
        {
            this.RegisterMessenger();
            this.InitCommands();
        }

        #region Getters & Setters

        public Boolean IsRegistered
        {
            get { return isRegistered; }
            set { isRegistered = value; this.RaisePropertyChanged("IsRegistered"); }
        }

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
            set { imgUri = value; this.RaisePropertyChanged("ImgUri"); }
        }

        public String ColorTxtUser
        {
            get { return colorTxtUser; }
            set { colorTxtUser = value; this.RaisePropertyChanged("ColorTxtUser"); }
        }

        public String ColorUser
        {
            get { return colorUser; }
            set { colorUser = value; this.RaisePropertyChanged("ColorUser"); }
        }

        #endregion

        #region Working Heart

        private void RegisterMessenger()
        {
            // L'utilisateur connecté remplit le formulaire; une déconnexion l'oublie.
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED, (user) => this.InitGen(user));
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT, (logout) => this.Logout(logout));
        }

        private void Logout(int logout)
        {
            this.currentUser = null;
        }

        /// <summary>
        /// Each value is copied through its property, so every bound control is notified; the form
        /// then edits these copies, not the User object.
        /// </summary>
        private void InitGen(User user)
        {
            this.currentUser = user;
            this.ColorUser = user.CodeCouleur;
            this.ColorTxtUser = user.CodeForeground;
            this.ImgUri = user.ImgUri;
            this.PathOutput = user.FolderOutput;
            this.AdrMail = user.AdrMail;
            this.IsRegistered = user.IsRegisteredByMail;
        }

        private void InitCommands()
        {
            // There is no CanExecute, so every button stays enabled and ModifierUser does the
            // checks.
            this.Valider           = new RelayCommand(() => ModifierUser());
            this.ChooseColor       = new RelayCommand(() => ChoisirCouleur());
            this.ChooseTxtColor    = new RelayCommand(() => ChoisirTxtCouleur());
            this.ChooseImg         = new RelayCommand(() => ChoisirImg());
            this.ChoosePathOutput  = new RelayCommand(() => ChoisirOutput());
        }

        private void ChoisirCouleur()
        {
            // Whatever string the colour picker returns replaces the field, with no check.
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

        private void ChoisirOutput()
        {
            string chemin = ViewModelLocator.ServiceLoadHandler.ChoisirFolder();

            // An empty path from the folder picker keeps the previous PathOutput and shows an
            // error. Otherwise a backslash is appended so that file names can be added directly,
            // turning C:\Docs into C:\Docs\.
            if (chemin != string.Empty)
            {
                this.PathOutput = chemin + @"\";
            }
            else
            {
                ViewModelLocator.ServiceMessageBox.ShowError(lang.ErrorIncorrectPath);
            }
        }

        private void ModifierUser()
        {
            try
            {
                if (IsRegistered && AdrMail.Count() < 5)
                {
                    throw new Exception(lang.ErrorNoValidMail);
                }
                // Seule une nouvelle inscription envoie un mail; une désinscription est
                // d'abord confirmée, sinon l'utilisateur reste inscrit.
                if (IsRegistered && !this.currentUser.IsRegisteredByMail)
                {
                    // The boolean returned by SendRegisterMail becomes the subscription state
                    // saved below.
                    this.IsRegistered = CreateUserViewModel.SendRegisterMail(this.AdrMail);
                }
                else if (!IsRegistered && this.currentUser.IsRegisteredByMail)
                {
                    // Any answer other than Yes puts the subscription back.
                    if (CustomDialogResults.Yes != ViewModelLocator.ServiceMessageBox.ShowYesNo(lang.ConfirmUnregisterMail, lang.UserParams, CustomDialogIcons.Question))
                    {
                        this.IsRegistered = true;
                    }
                }
                // Le nom et le dossier restent ceux de l'utilisateur : l'écran de connexion le
                // retrouve par son NameFolder.
                User monUser = new User(this.currentUser.Name, this.currentUser.NameFolder);
                monUser.CodeCouleur = this.ColorUser;
                monUser.CodeForeground = this.ColorTxtUser;
                monUser.ImgUri = this.ImgUri;
                // IsBandeauUsed is not on this form; it is carried over from the connected user
                // unchanged.
                monUser.IsBandeauUsed = this.currentUser.IsBandeauUsed;
                monUser.FolderOutput = this.PathOutput;
                monUser.AdrMail = this.AdrMail;
                monUser.IsRegisteredByMail = this.IsRegistered;
                // The information message is shown only after the send has returned.
                Messenger.Default.Send(monUser, MessengerManager.OTHER_USER);
                ViewModelLocator.ServiceMessageBox.ShowInformation(lang.MsgConfirmUserUpdated);
            }
            catch (Exception e)
            {
                // Shows the exception's message, which includes the invalid-mail text thrown
                // above.
                ViewModelLocator.ServiceMessageBox.ShowError(e.Message);
            }
        }

        public override void CreatePDF()
        {
            // do nothing (obligatoire pour l'absinterface)
        }
        #endregion

        #region Commands

        public ICommand Valider { get; set; }

        public ICommand ChooseColor { get; set; }

        public ICommand ChooseTxtColor { get; set; }

        public ICommand ChooseImg { get; set; }

        public ICommand ChoosePathOutput { get; set; }

        #endregion
    }
}
