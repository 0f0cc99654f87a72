using System;
using System.Collections.Generic;
using System.Linq;
using TallaVo.Languages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Interfaces;
using ITallaVo.Model;
using ITallaVo.Model.Managers;

namespace TallaVo.ViewModel.Fichier
{
    public class EcranConnexionViewModel : AbsTallaVoViewModel
    {

        #region Attributs

        private Dictionary<string, User> userList;
        private User userSelected;
        private string userSelectedKey;
        private string codeCouleurBandeau;
        private string labelButtonConnexion;

        #endregion

        #region Constructor

        public EcranConnexionViewModel()
        {           
        
            //cree le user pour identification
            UserList = new Dictionary<string, User>();
            // The creation entry goes in first so it stays at index 0; StartConnexion compares
            // against ElementAt(0) to tell it apart from real profiles, though a Dictionary does
            // not formally guarantee enumeration order.
            UserList.Add(UserManager.CREATE_USER, UserManager.CreateUser);

            Dictionary<string, User> users = ViewModelLocator.ServiceFileXMLHandler.ReadUsers();

            foreach (User user in users.Values)
            {
                // Profile names are the keys, so two saved profiles with the same name make Add
                // throw and stop the screen from being built.
                UserList.Add(user.Name, user);
            }

            //selectionne le premier user
            UserSelectedKey = UserList.Values.ElementAt(0).Name;  
            
            //cree le messenger pour les updates de langage, de user ajouter et de changement de user
            RegisterMessenger();

            //mise a jour des langages avec le user selectionne
            InitLanguages();

            //creation des commandes
            Connect        = new RelayCommand(StartConnexion);
        }

        #endregion

        #region Properties

        public override bool CanCreatePDF
        {
	        get 
	        {
                return false;
	        }
        }

        public string LabelButtonConnexion
        {
            get
            {
                return labelButtonConnexion;
            }
            set
            {
                labelButtonConnexion = value;
                RaisePropertyChanged("LabelButtonConnexion");
            }
        }

        public string CodeCouleurBandeau
        {
            get 
            {
                return codeCouleurBandeau; 
            }
            set
            {
                codeCouleurBandeau = value;
                RaisePropertyChanged("CodeCouleurBandeau");
            }
        }

        public string UserSelectedKey
        {
            get
            {
                return userSelectedKey;
            }
            set
            {
                userSelectedKey = value;

                //Session test
                if (userSelectedKey != string.Empty)
                {
                    // When the key is not in UserList, TryGetValue sets userSelected to null and
                    // the UserSelected setter then throws on IsBandeauUsed.
                    UserList.TryGetValue(UserSelectedKey, out userSelected);
                    UserSelected = userSelected;
                }

                //mise a jour des langages
                InitLanguages();
               
                RaisePropertyChanged("UserSelectedKey");
            }
        }

        public User UserSelected
        {
            get 
            {
                return userSelected; 
            }
            set
            {
                userSelected = value;

                //change le bandeau du haut si l'utilisateur en a defini un
                if (userSelected.IsBandeauUsed)
                {
                    // Characters 3 to 8 of CodeCouleur are kept and prefixed with alpha DA, so
                    // CodeCouleur must hold at least nine characters; for example "#FF112233"
                    // gives "#DA112233".
                    CodeCouleurBandeau = "#DA" + userSelected.CodeCouleur.ElementAt(3) + userSelected.CodeCouleur.ElementAt(4) + userSelected.CodeCouleur.ElementAt(5) + userSelected.CodeCouleur.ElementAt(6) + userSelected.CodeCouleur.ElementAt(7) + userSelected.CodeCouleur.ElementAt(8);
                }
                else
                {
                    // Fully transparent ARGB, so no banner colour shows when the profile does not
                    // use one.
                    CodeCouleurBandeau = "#00000000";
                }

                RaisePropertyChanged("UserSelected");
            }
        }

        public Dictionary<string, User> UserList
        {
            get 
            {
                return userList; 
            }
            set
            {
                userList = value;
                RaisePropertyChanged("UserList");
            }
        }

        public System.Windows.Input.ICommand Connect
        {
            get;
            set;
        }

        #endregion
 
        #region Public
        
        //ne sert a rien pour cette fenetre
        public override void CreatePDF()
        {
            
        }

        #endregion

        #region Private

        /// <summary>
        /// creer tous les messengers du viewmodel
        /// </summary>
        private void RegisterMessenger()
        {
            //creer un messenger pour la controle du changement des langages.
            Messenger.Default.Register<int>(this, MessengerManager.CHANGE_LANGUAGE, (val) => InitLanguages());

            //creer un messenger pour la maj des users ajoutes.
            Messenger.Default.Register<User>(this, MessengerManager.MAJ_USERS, (newUser) => MaJUsers(newUser));

            //creer un messenger pour le changement de user
            Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, (newUser) => ChangeUser(newUser));

        }

        /// <summary>
        /// initialise les langages du view model
        /// </summary>
        private void InitLanguages()
        {
            // The creation entry shows "Next" because it leads to the profile form instead of
            // logging in.
            if (UserSelectedKey == UserManager.CREATE_USER)
            {
                labelButtonConnexion = TallaVo.Languages.lang.Next;
            }
            else
            {
                labelButtonConnexion = TallaVo.Languages.lang.Connexion;
            }
            RaisePropertyChanged("LabelButtonConnexion");
        }

        /// <summary>
        /// methode utilisee par le messenger pour la maj des users ajoutes
        /// </summary>
        /// <param name="newUser"></param>
        private void MaJUsers(User newUser)
        {
            // A profile whose name is already listed makes Add throw.
            UserList.Add(newUser.Name, newUser);
        }

        /// <summary>
        /// methode utilisee par le messenger de la maj
        /// </summary>
        /// <param name="newUser"></param>
        private void ChangeUser(User newUser)
        {
            //recherche l'user a changer
            int iterUser = 0;
            // Profiles are matched on NameFolder rather than Name, because the incoming user may
            // have been renamed and its old key would no longer match.
            while (iterUser < UserList.Count && UserList.Values.ElementAt(iterUser).NameFolder != newUser.NameFolder)
            {
                iterUser++;
            }

            if (iterUser == UserList.Count)
            {
                ViewModelLocator.ServiceMessageBox.ShowError(TallaVo.Languages.lang.ErrorUpdateUsersList);
            }
            else
            {
                // The old entry is removed by its current name before the new one is added, so a
                // renamed profile does not keep a stale key.
                UserList.Remove(UserList.ElementAt(iterUser).Value.Name);
                UserList.Add(newUser.Name, newUser);
                UserSelected = newUser;
                // Setting the key also runs the lookup and language refresh, and the new entry
                // must already be in UserList for that lookup to succeed.
                UserSelectedKey = newUser.Name;

                //maj du xml des users
                ViewModelLocator.ServiceFileXMLHandler.WriteInFileAllUsers(UserList.Values.ToList<User>());
            }            
        }

        /// <summary>
        /// commence la connexion
        /// </summary>
        private void StartConnexion()
        {
            //si ce n'est pas vide et pas le user de creation
            if (userSelectedKey != string.Empty && userSelectedKey != UserList.ElementAt(0).Value.Name)
            {
                UserList.TryGetValue(UserSelectedKey, out userSelected);
                UserSelected = userSelected;
                // Reloads the profile from the list before broadcasting it, so listeners receive
                // the same instance held here.
                Messenger.Default.Send<User>(UserSelected, MessengerManager.OTHER_USER);
            }
            //si le user de creation, on signale a la main window qu'on veut creer un nouveau user
            else if (userSelectedKey != string.Empty && userSelectedKey == UserList.ElementAt(0).Value.Name)
            {
                // The integer payload is not read here; the token alone tells the main window to
                // start creating a profile.
                Messenger.Default.Send<int>(1, MessengerManager.CREATE_USER);
            }
        }
        #endregion
    }
}
