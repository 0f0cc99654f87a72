/*
 * Checks that validating the user parameters screen sends the updated user on the OTHER_USER
 * channel, writes the new output folder to the users file, and shows only the confirmation
 * message.
 */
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
                // L'écran de connexion reçoit OTHER_USER et réécrit le fichier des utilisateurs
                UserParametresViewModel vm = SimpleIoc.Default.GetInstance<UserParametresViewModel>();
                env.Connecter();
                User envoye = null;
                // Registration must come before Valider runs, or nothing is captured and envoye
                // stays null, making the next assertion throw.
                Messenger.Default.Register<User>(this, MessengerManager.OTHER_USER, u => envoye = u);

                vm.PathOutput = @"D:\Sorties\";
                vm.Valider.Execute(null);

                Assert.Equal(new[] { "Jean", @"D:\Sorties\" }, new[] { envoye.NameFolder, envoye.FolderOutput });
                // Reading the users file back shows the folder was saved, not only broadcast.
                Assert.Equal(@"D:\Sorties\", ViewModelLocator.ServiceFileXMLHandler.ReadUsers()["Jean"].FolderOutput);
                // Requires exactly one message box, the confirmation.
                Assert.Equal(new[] { lang.MsgConfirmUserUpdated }, env.MessageBox.Messages);
            }
        }
    }
}
