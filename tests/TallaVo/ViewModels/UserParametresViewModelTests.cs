using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using TallaVo.Languages;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Fichier;
using TallaVo.ViewModel.Profil;
using Xunit;

namespace TallaVo.Tests.TallaVo.ViewModels
{
    public class UserParametresViewModelTests
    {
        [Fact]
        public void ValiderEnvoieOtherUserAvecLeNouveauDossierDeSortie()
        {
            using (ProgrammeTest env = new ProgrammeTest())
            {
                User jean = new User("Jean", "Jean") { FolderOutput = @"C:\Sorties\" };
                ViewModelLocator.ServiceFileXMLHandler.WriteInFileUsers(jean);
                // L'écran de connexion reçoit OTHER_USER et réécrit le fichier des utilisateurs
                Assert.NotNull(SimpleIoc.Default.GetInstance<EcranConnexionViewModel>());
                UserParametresViewModel vm = SimpleIoc.Default.GetInstance<UserParametresViewModel>();
                Messenger.Default.Send(jean, MessengerManager.USER_CONNECTED);
                User envoye = null;
                Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, u => envoye = u);

                vm.PathOutput = @"D:\Sorties\";
                vm.Valider.Execute(null);

                Assert.Equal(new[] { "Jean", @"D:\Sorties\" }, new[] { envoye.NameFolder, envoye.FolderOutput });
                Assert.Equal(@"D:\Sorties\", ViewModelLocator.ServiceFileXMLHandler.ReadUsers()["Jean"].FolderOutput);
                Assert.Equal(new[] { lang.MsgConfirmUserUpdated }, env.MessageBox.Messages);
            }
        }
    }
}
