/*
 * Tests the login screen and user creation through a ProgrammeTest harness. The harness supplies a
 * locator, the main view model, a message box that records its texts, and a users file that
 * ViewModelLocator.ServiceFileXMLHandler reads back. From the first assertion, the user list
 * starts with the creation entry and "Jean". The first test selects the creation entry, checks
 * what goes out over Messenger.Default, and then logs in. The second test validates names and
 * checks which folders and entries get written.
 */
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using TallaVo.Languages;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Fichier;
using Xunit;

namespace TallaVo.Tests.Ecrans
{
    /// <summary>
    /// Menu Fichier : l'écran de connexion et la création d'un utilisateur.
    /// </summary>
    public class ConnexionTests
    {
        [Fact]
        public void ConnexionListeLesUtilisateursEtEnvoieOtherUser_EntreeCreationDemandeLeFormulaire()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                // The colour is set before logging in so the banner can be checked: "#FF112233"
                // becomes "#DA112233", with the leading FF replaced by DA and the rest kept.
                prog.Utilisateur.CodeCouleur = "#FF112233";
                EcranConnexionViewModel vm = prog.Locator.StartScreen;
                int creations = 0;
                User connecte = null;
                // Both handlers use this test as recipient: one counts CREATE_USER messages, the
                // other captures the user sent with OTHER_USER.
                Messenger.Default.Register<int>(this, MessengerManager.CREATE_USER, i => creations++);
                Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, u => connecte = u);

                Assert.Equal(new[] { UserManager.CREATE_USER, "Jean" }, vm.UserList.Keys);
                vm.UserSelectedKey = UserManager.CREATE_USER;
                Assert.Equal(lang.Next, vm.LabelButtonConnexion);
                // With the creation entry selected, Connect sends CREATE_USER, sends no
                // OTHER_USER, and makes the creation form the current menu.
                vm.Connect.Execute(null);
                Assert.Equal(1, creations);
                Assert.Null(connecte);
                Assert.IsType<CreateUserViewModel>(prog.Main.CurrentVMenu);

                // After this login, OTHER_USER carries the harness user instance itself, and the
                // button label goes back to Connexion.
                prog.Connecter();
                Assert.Same(prog.Utilisateur, connecte);
                Assert.Same(prog.Utilisateur, prog.Main.CurrentUser);
                Assert.Equal(new[] { lang.Connexion, "#DA112233" }, new[] { vm.LabelButtonConnexion, vm.CodeCouleurBandeau });
                // Le fichier des utilisateurs, réécrit à la connexion, ne reçoit pas l'entrée de création
                Assert.Equal(new[] { "Jean" }, ViewModelLocator.ServiceFileXMLHandler.ReadUsers().Keys);
                // No message box was shown at any step.
                Assert.Empty(prog.MessageBox.Messages);
            }
        }

        [Fact]
        public void CreerUtilisateurEcritSonDossierEtSonEntree_NomDUneLettreOuDejaPrisRefuse()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                EcranConnexionViewModel ecran = prog.Locator.StartScreen;
                CreateUserViewModel vm = prog.Locator.CreateUserVM;

                // The three refused names are recorded in this order, and the one-letter name gets
                // the too-short error.
                vm.NameUser = "J";
                vm.Valider.Execute(null);
                // Un nom déjà pris, ou celui de l'entrée de création, est refusé avant que son dossier
                // et son profil soient écrits
                vm.NameUser = "Jean";
                vm.Valider.Execute(null);
                vm.NameUser = UserManager.CREATE_USER;
                vm.Valider.Execute(null);
                Assert.Equal(new[] { lang.ErrorNameTooShort, "Un utilisateur porte déjà ce nom!", "Un utilisateur porte déjà ce nom!" }, prog.MessageBox.Messages);
                // Refused names leave no folder and no new entry.
                Assert.False(Directory.Exists(FilesManager.GetPathFichiers() + "J"));
                Assert.False(Directory.Exists(FilesManager.GetPathFichiers() + "Jean_1"));
                Assert.Equal(new[] { "Jean" }, ViewModelLocator.ServiceFileXMLHandler.ReadUsers().Keys);

                // Le dossier Anne existe déjà : le nouvel utilisateur prend Anne_1
                Directory.CreateDirectory(FilesManager.GetPathFichiers() + "Anne");
                vm.NameUser = "Anne";
                vm.Valider.Execute(null);
                // The new folder gets a Paramètres subfolder, and both the users file and the
                // screen's list key the entry by the name Anne, pointing to the folder Anne_1.
                Assert.True(Directory.Exists(Path.Combine(FilesManager.GetPathFichiers() + "Anne_1", "Paramètres")));
                Assert.Equal("Anne_1", ViewModelLocator.ServiceFileXMLHandler.ReadUsers()["Anne"].NameFolder);
                Assert.Equal("Anne_1", ecran.UserList["Anne"].NameFolder);
                // On success, the confirmation text is set and the name field is cleared.
                Assert.Equal(new[] { lang.MsgConfirmUserAdded, "" }, new[] { vm.MsgConfirm, vm.NameUser });
            }
        }
    }
}
