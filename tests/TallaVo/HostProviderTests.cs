/*
 * Checks the IHostProvider that ViewModelLocator exposes to plug-ins. It must return the connected
 * user object itself, save a new balance for one account without changing the others, and return
 * the profile user after logout.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services.Interfaces;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using Xunit;

namespace TallaVo.Tests.TallaVo
{
    public class HostProviderTests
    {
        [Fact]
        public void SuitLUtilisateurConnecteEtEnregistreLeNouveauSolde()
        {
            using (ProgrammeTest programme = new ProgrammeTest())
            {
                // The provider is taken before anyone connects. The assertion below therefore
                // shows that it follows the current user rather than keeping the user it had when
                // it was fetched.
                IHostProvider hote = ViewModelLocator.ServiceHostProvider;
                programme.Connecter();
                Assert.Same(programme.Utilisateur, hote.CurrentUser());

                AccountsManager.WriteAllAccounts(new Dictionary<string, CompteBancaire>
                {
                    { "Courant", new CompteBancaire("Courant", 100) },
                    { "Epargne", new CompteBancaire("Epargne", 500) }
                });
                // Only Courant changes, from 100 to 250.5; Epargne keeps 500 after the accounts
                // are read back.
                hote.ModifierSoldeCompteBancaire(new CompteBancaire("Courant", 250.5));
                Dictionary<string, CompteBancaire> comptes = AccountsManager.ReadAllAccounts();
                Assert.Equal(250.5, comptes["Courant"].SoldeActu);
                Assert.Equal(500, comptes["Epargne"].SoldeActu);

                // À la déconnexion, l'hôte rend le même utilisateur "profil" que le main view model
                Messenger.Default.Send(1, MessengerManager.LOGOUT);
                // Sending LOGOUT through the Messenger is the same path the main view model reacts
                // to.
                Assert.Equal(InfosMenuTallaVo.PROFIL, hote.CurrentUser().Name);
            }
        }
    }
}
