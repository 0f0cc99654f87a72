using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using TallaVo.Languages;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Outils;
using Xunit;

namespace TallaVo.Tests.TallaVo.ViewModels
{
    public class EncodageOperationsSimuleesViewModelTests
    {
        [Fact]
        public void DeuxOperationsChangentLeSoldeFinalDuGrapheEtSontSauvegardees()
        {
            using (ProgrammeTest env = new ProgrammeTest())
            {
                GrapheSimuCoutsViewModel graphe = SimpleIoc.Default.GetInstance<GrapheSimuCoutsViewModel>();
                SimuCoutsPrevisionViewModel simu = SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>();
                EncodageOperationsSimuleesViewModel vm = SimpleIoc.Default.GetInstance<EncodageOperationsSimuleesViewModel>();
                env.Connecter();
                Messenger.Default.Send(new Dictionary<string, CompteBancaire>
                {
                    { AccountsManager.CHOOSE_ACCOUNT, new CompteBancaire(AccountsManager.CHOOSE_ACCOUNT, 0) },
                    { "Courant", new CompteBancaire("Courant", 1000) }
                }, MessengerManager.MAJ_COMPTES);
                simu.NomSimulation = "Budget";
                simu.SelectedAccountKey = "Courant";
                simu.Ajouter.Execute(null);
                simu.Lancer.Execute(null);

                vm.Ajouter.Execute(null);
                // Mensuelles depuis janvier sur 12 mois : +100 et -50 par mois
                foreach (string[] ope in new[] { new[] { "Salaire", "+60+40" }, new[] { "Loyer", "-50" } })
                {
                    vm.Description = ope[0];
                    vm.Montant = ope[1];
                    vm.IndexPeriode = 0;
                    vm.DateOperation = new DateTime(2024, 1, 1);
                    vm.Ajouter.Execute(null);
                }

                Assert.Equal(1600, graphe.ListeSoldes.Last());
                Assert.Equal(new[] { lang.ErrorGiveAllInfos }, env.MessageBox.Messages);
                vm.Sauvegarder.Execute(null);
                Assert.Equal(new[] { 100.0, -50.0 },
                    ViewModelLocator.ServiceFileHandlerCompta.ReadAllSimulations().Values.ElementAt(1).Select(o => o.Montant));
            }
        }
    }
}
