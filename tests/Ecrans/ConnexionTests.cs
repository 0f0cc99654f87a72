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
    /// Menu Fichier : l'écran de connexion (J04) et la création d'un utilisateur (J05).
    /// </summary>
    public class ConnexionTests
    {
        [Fact]
        public void ConnexionListeLesUtilisateursEtEnvoieOtherUser_EntreeCreationDemandeLeFormulaire()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                prog.Utilisateur.IsBandeauUsed = true;
                prog.Utilisateur.CodeCouleur = "#FF112233";
                ViewModelLocator.ServiceFileXMLHandler.WriteInFileUsers(prog.Utilisateur);
                EcranConnexionViewModel vm = prog.Locator.StartScreen;
                int creations = 0;
                User connecte = null;
                Messenger.Default.Register<int>(this, MessengerManager.CREATE_USER, i => creations++);
                Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, u => connecte = u);

                Assert.Equal(new[] { UserManager.CREATE_USER, "Jean" }, vm.UserList.Keys);
                Assert.Equal(lang.Next, vm.LabelButtonConnexion);
                vm.Connect.Execute(null);
                Assert.Equal(1, creations);
                Assert.Null(connecte);

                vm.UserSelectedKey = "Jean";
                vm.Connect.Execute(null);
                Assert.Equal("Jean", connecte.NameFolder);
                Assert.Equal(new[] { lang.Connexion, "#DA112233" }, new[] { vm.LabelButtonConnexion, vm.CodeCouleurBandeau });
                // Le fichier des utilisateurs, réécrit à la connexion, ne reçoit pas l'entrée de création
                Assert.Equal(new[] { "Jean" }, ViewModelLocator.ServiceFileXMLHandler.ReadUsers().Keys);
                Assert.Empty(prog.MessageBox.Messages);
            }
        }

        [Fact]
        public void CreerUtilisateurEcritSonDossierEtSonEntree_NomDUneLettreRefuse()
        {
            using (ProgrammeTest prog = new ProgrammeTest())
            {
                EcranConnexionViewModel ecran = prog.Locator.StartScreen;
                CreateUserViewModel vm = prog.Locator.CreateUserVM;

                vm.NameUser = "J";
                vm.Valider.Execute(null);
                Assert.Equal(new[] { lang.ErrorNameTooShort }, prog.MessageBox.Messages);
                Assert.False(Directory.Exists(FilesManager.GetPathFichiers() + "J"));
                Assert.Empty(ViewModelLocator.ServiceFileXMLHandler.ReadUsers());

                // Le dossier Jean existe déjà : le nouvel utilisateur prend Jean_1
                vm.NameUser = "Jean";
                vm.Valider.Execute(null);
                Assert.True(Directory.Exists(Path.Combine(FilesManager.GetPathFichiers() + "Jean_1", "Paramètres")));
                Assert.Equal("Jean_1", ViewModelLocator.ServiceFileXMLHandler.ReadUsers()["Jean"].NameFolder);
                Assert.Equal("Jean_1", ecran.UserList["Jean"].NameFolder);
                Assert.Equal(new[] { lang.MsgConfirmUserAdded, "" }, new[] { vm.MsgConfirm, vm.NameUser });
            }
        }
    }
}
