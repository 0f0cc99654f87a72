/*
 * Tests simulated operations in a cost forecast. A simulation is created and launched through
 * SimuCoutsPrevisionViewModel, operations are encoded through EncodageOperationsSimuleesViewModel,
 * and results are read from GrapheSimuCoutsViewModel. All three are resolved from SimpleIoc before
 * connecting, so they exist when the account and simulation messages are sent. Every simulation
 * runs on Courant, which starts at 1000.
 */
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
        // Le compte Courant (solde 1000) tel que le gestionnaire des comptes l'envoie aux écrans
        private static void EnvoyerCompteCourant()
        {
            // The CHOOSE_ACCOUNT entry is included as a placeholder with a balance of 0, next to
            // the real Courant account.
            Messenger.Default.Send(new Dictionary<string, CompteBancaire>
            {
                { AccountsManager.CHOOSE_ACCOUNT, new CompteBancaire(AccountsManager.CHOOSE_ACCOUNT, 0) },
                { "Courant", new CompteBancaire("Courant", 1000) }
            }, MessengerManager.MAJ_COMPTES);
        }

        [Fact]
        public void DeuxOperationsChangentLeSoldeFinalDuGrapheEtSontSauvegardees()
        {
            using (ProgrammeTest env = new ProgrammeTest())
            {
                GrapheSimuCoutsViewModel graphe = SimpleIoc.Default.GetInstance<GrapheSimuCoutsViewModel>();
                SimuCoutsPrevisionViewModel simu = SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>();
                EncodageOperationsSimuleesViewModel vm = SimpleIoc.Default.GetInstance<EncodageOperationsSimuleesViewModel>();
                env.Connecter();
                EnvoyerCompteCourant();
                simu.NomSimulation = "Budget";
                simu.SelectedAccountKey = "Courant";
                simu.Ajouter.Execute(null);
                simu.Lancer.Execute(null);

                // Adding with an empty form shows lang.ErrorGiveAllInfos; the assertion further
                // down requires this to be the only message.
                vm.Ajouter.Execute(null);
                // Mensuelles depuis janvier sur 12 mois : +100 et -50 par mois
                foreach (string[] ope in new[] { new[] { "Salaire", "+60+40" }, new[] { "Loyer", "-50" } })
                {
                    vm.Description = ope[0];
                    // "+60+40" is accepted as a sum: the saved amounts read back as 100 and -50.
                    vm.Montant = ope[1];
                    vm.IndexPeriode = 0;
                    vm.DateOperation = new DateTime(2024, 1, 1);
                    vm.Ajouter.Execute(null);
                }

                // Over 12 months, 1000 + 12 × (100 - 50) = 1600.
                Assert.Equal(1600, graphe.ListeSoldes.Last());
                Assert.Equal(new[] { lang.ErrorGiveAllInfos }, env.MessageBox.Messages);
                vm.Sauvegarder.Execute(null);
                Assert.Equal(new[] { 100.0, -50.0 },
                    ViewModelLocator.ServiceFileHandlerCompta.ReadAllSimulations().Values.ElementAt(1).Select(o => o.Montant));
            }
        }

        [Fact]
        public void OperationsUniquesEtExceptionnellesNeComptentQuUneFois()
        {
            using (ProgrammeTest env = new ProgrammeTest())
            {
                GrapheSimuCoutsViewModel graphe = SimpleIoc.Default.GetInstance<GrapheSimuCoutsViewModel>();
                SimuCoutsPrevisionViewModel simu = SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>();
                EncodageOperationsSimuleesViewModel vm = SimpleIoc.Default.GetInstance<EncodageOperationsSimuleesViewModel>();
                env.Connecter();
                EnvoyerCompteCourant();
                simu.SelectedAccountKey = "Courant";
                // Each operation is dated 1 June 2025 and uses the period chosen by its index.
                void Encoder(string description, string montant, int indexPeriode)
                {
                    vm.Description = description;
                    vm.Montant = montant;
                    vm.IndexPeriode = indexPeriode;
                    vm.DateOperation = new DateTime(2025, 6, 1);
                    vm.Ajouter.Execute(null);
                }

                // 24 mois : Loyer mensuel, Prime unique (index 4), Voiture exceptionnelle (index 5)
                simu.NomSimulation = "Deux ans";
                simu.SelectedDuree = 24;
                simu.Ajouter.Execute(null);
                simu.Lancer.Execute(null);
                Encoder("Loyer", "-650", 0);
                Encoder("Prime", "+500", 4);
                Encoder("Voiture", "-1000", 5);
                // After the first year, 1000 - 12 × 650 + 500 - 1000 = -7300. After the second,
                // -7300 - 12 × 650 = -15100. So the Prime and the Voiture are counted only once.
                Assert.Equal(new[] { -7300.0, -15100.0 }, graphe.ListeSoldes);

                // 12 mois : la Prime unique seule
                simu.NomSimulation = "Un an";
                simu.SelectedDuree = 12;
                simu.Ajouter.Execute(null);
                simu.Lancer.Execute(null);
                // The one-year simulation gets only the Prime. Its incomes, listed as unique,
                // monthly, exceptional and total, must be 500, 0, 0 and 500.
                Encoder("Prime", "+500", 4);

                // Rentrées unique, mensuelle, exceptionnelle et total
                Assert.Equal(new[] { 500.0, 0, 0, 500 }, graphe.ListeRentrees.Take(4).Select(o => o.Montant));
            }
        }

        [Fact]
        public void UnMoisCompteLaMensualiteUneFois_TrimestrielleSurTroisAnsDansLesSorties()
        {
            using (ProgrammeTest env = new ProgrammeTest())
            {
                GrapheSimuCoutsViewModel graphe = SimpleIoc.Default.GetInstance<GrapheSimuCoutsViewModel>();
                SimuCoutsPrevisionViewModel simu = SimpleIoc.Default.GetInstance<SimuCoutsPrevisionViewModel>();
                EncodageOperationsSimuleesViewModel vm = SimpleIoc.Default.GetInstance<EncodageOperationsSimuleesViewModel>();
                // Tracking starts before connecting, so every name the graph announces during the
                // test is recorded.
                List<string> noms = Notifications.Suivre(graphe);
                env.Connecter();
                EnvoyerCompteCourant();
                simu.SelectedAccountKey = "Courant";
                void Lancer(string nom, int duree, string description, string montant, int indexPeriode)
                {
                    simu.NomSimulation = nom;
                    simu.SelectedDuree = duree;
                    simu.Ajouter.Execute(null);
                    simu.Lancer.Execute(null);
                    vm.Description = description;
                    vm.Montant = montant;
                    vm.IndexPeriode = indexPeriode;
                    // Operations are dated 5 June 2025.
                    vm.DateOperation = new DateTime(2025, 6, 5);
                    vm.Ajouter.Execute(null);
                }

                // 1 mois : le loyer mensuel du 5 est payé une fois, dans les 10 premiers jours
                Lancer("Un mois", 1, "Loyer", "-650", 0);
                // A one-month simulation pays the rent once: 1000 - 650 = 350, the same at each of
                // the three points.
                Assert.Equal(new[] { 350.0, 350, 350 }, graphe.ListeSoldes);

                // 36 mois : un loyer trimestriel compte dans les sorties trimestrielles et le total
                Lancer("Trois ans", 36, "Loyer", "-300", 1);
                // Each year has four quarterly payments of 300, 1200 in total, so the balance runs
                // 1000 - 1200 = -200, then -1400, then -2600. ListeSorties holds -300 at index 2
                // and -1200, four payments, at index 6.
                Assert.Equal(new[] { -200.0, -1400, -2600 }, graphe.ListeSoldes);
                Assert.Equal(new[] { -300.0, -1200 }, new[] { graphe.ListeSorties[2].Montant, graphe.ListeSorties[6].Montant });

                // Le graphe remplacé et les résultats sont annoncés
                Assert.All(new[] { "ValuesGraphique", "SoldeDeb", "SoldeFinal", "CoutMensuel", "AEcoMensuel", "ListeRentrees", "ListeSorties" }, n => Assert.Contains(n, noms));
            }
        }
    }
}
