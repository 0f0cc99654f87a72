/*
 * Tests the lifecycle of one simulation. Launching with nothing selected shows an error. The
 * simulation is then created, the list of names is reloaded, the selected simulation is launched
 * with its account and balance, and finally it is deleted, leaving only the placeholder entry.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using TallaVo.Languages;
using TallaVo.Model.Datas;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Outils;
using Xunit;

namespace TallaVo.Tests.TallaVo.ViewModels
{
    public class SimuCoutsPrevisionViewModelTests
    {
        [Fact]
        public void SimulationCreeeRelueEtLanceePuisSupprimee()
        {
            using (ProgrammeTest env = new ProgrammeTest())
            {
                SimuCoutsPrevisionViewModel vm = SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>();
                env.Connecter();
                Messenger.Default.Send(new Dictionary<string, CompteBancaire>
                {
                    { AccountsManager.CHOOSE_ACCOUNT, new CompteBancaire(AccountsManager.CHOOSE_ACCOUNT, 0) },
                    { "Courant", new CompteBancaire("Courant", 1000, 0, "BE01") }
                }, MessengerManager.MAJ_COMPTES);
                PrevisionFinanciere lancee = null;
                // Captures the PrevisionFinanciere sent on launch. It is registered with the test
                // instance as recipient, and Messenger.Reset in the next ProgrammeTest clears it.
                Messenger.Default.Register<PrevisionFinanciere>(this, MessengerManager.PREVISION_FINANCIERE_START, p => lancee = p);

                // With no simulation selected, launching shows lang.ErrorSelectSimu, which must be
                // the only message of the whole test.
                vm.Lancer.Execute(null);
                vm.NomSimulation = "Vacances";
                vm.SelectedAccountKey = "Courant";
                vm.SelectedDuree = 6;
                vm.Ajouter.Execute(null);
                // READ_SIMULATIONS reloads the names. Index 0 is the placeholder, so the new
                // simulation sits at index 1.
                Messenger.Default.Send(1, MessengerManager.READ_SIMULATIONS);
                Assert.Equal(new[] { "Choisir une simulation...", "Vacances" }, vm.NomsSimulations);

                vm.IndexSimulation = 1;
                vm.Lancer.Execute(null);
                // The launched forecast carries the name, the duration in months, and the chosen
                // account with its balance of 1000.
                Assert.Equal(new object[] { "Vacances", 6, "Courant", 1000.0 },
                    new object[] { lancee.Name, lancee.DureeMois, lancee.CompteConcerne.Name, lancee.CompteConcerne.SoldeActu });
                Assert.Equal(new[] { lang.ErrorSelectSimu }, env.MessageBox.Messages);

                // Supprimer la dernière simulation vide aussi le fichier
                vm.IndexSimulation = 1;
                // Deleting the only simulation leaves just the placeholder after the names are
                // reloaded.
                vm.Supprimer.Execute(null);
                Messenger.Default.Send(1, MessengerManager.READ_SIMULATIONS);
                Assert.Equal(new[] { "Choisir une simulation..." }, vm.NomsSimulations);
            }
        }
    }
}
