using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services.Interfaces;

namespace TallaVo.Model.Plugins
{
    /// <summary>
    /// Services of the host offered to the plugins. The connected user is followed through the
    /// messages of the main view model: USER_CONNECTED at login, LOGOUT at logout.
    /// </summary>
    public class HostProvider : IHostProvider
    {
        #region attributs

        public static string NAME = "TallaVo";
        public static Version VERSION = new Version(5, 2, 1);
        // Une version enregistrée plus ancienne (majeure ou mineure) demande le plugin de maintenance
        public static Version VERSION_UPDATE = new Version(5, 2, 1);

        // Déconnecté jusqu'au premier login : le même utilisateur "profil" qu'à la déconnexion
        User currentUser = new User(InfosMenuTallaVo.PROFIL, string.Empty);

        #endregion


        #region constructeur

        public HostProvider()
        {
            Messenger.Default.Register<User>(this, MessengerManager.USER_CONNECTED, user => currentUser = user);
            // Même utilisateur "profil" que celui que le main view model met à la déconnexion
            Messenger.Default.Register<int>(this, MessengerManager.LOGOUT, logout => currentUser = new User(InfosMenuTallaVo.PROFIL, string.Empty));
        }

        #endregion


        #region methodes

        public Version CurrentVersion()
        {
            return VERSION;
        }

        public User CurrentUser()
        {
            return currentUser;
        }

        /// <summary>
        /// Enregistre le nouveau solde du compte de même nom parmi les comptes de l'utilisateur.
        /// </summary>
        public void ModifierSoldeCompteBancaire(CompteBancaire cpte)
        {
            Dictionary<string, CompteBancaire> comptes = AccountsManager.ReadAllAccounts();
            CompteBancaire compte;
            if (comptes.TryGetValue(cpte.Name, out compte))
            {
                compte.SoldeActu = cpte.SoldeActu;
                AccountsManager.WriteAllAccounts(comptes);
            }
        }

        #endregion
    }
}
