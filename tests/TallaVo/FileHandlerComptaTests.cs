using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ITallaVo.Model;
using TallaVo.Model.Datas;
using TallaVo.Services.Interfaces;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using Xunit;

namespace TallaVo.Tests.TallaVo
{
    public class FileHandlerComptaTests
    {
        [Fact]
        public void EcritDeuxSimulationsEtLesRelitApresLaSimulationVide()
        {
            using (ProgrammeTest programme = new ProgrammeTest())
            {
                programme.Connecter();
                IFileXMLHandlerCompta compta = ViewModelLocator.ServiceFileXMLHandlerCompta;
                DateTime date = new DateTime(2024, 3, 15);
                OperationSimulee loyer = new OperationSimulee("Loyer", 650, false, 12, true, date);
                OperationSimulee prime = new OperationSimulee("Prime", 300.25, true, 1, false, date);
                Func<OperationSimulee, object[]> champs = o => new object[] { o.Description, o.Montant, o.IsCredite, o.Periode, o.IsUsed, o.DateOperation };

                // Sans fichier, seule la simulation vide est lue
                Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> simulations = compta.ReadAllSimulations();
                simulations.Add(new PrevisionFinanciere(new CompteBancaire("Courant", 1000.5, 0.0, "BE01"), 12, "Vacances"),
                    new ObservableCollection<OperationSimulee> { loyer, prime });
                simulations.Add(new PrevisionFinanciere(new CompteBancaire("Epargne", 20, 0.0, "BE02"), 6, "Voiture"),
                    new ObservableCollection<OperationSimulee>());
                compta.WriteFileSimulations(simulations);

                Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> relues = compta.ReadAllSimulations();
                Assert.Equal(new[] { "Choisir une simulation...", "Vacances", "Voiture" }, relues.Keys.Select(p => p.Name));
                Assert.Null(relues.Values.First());
                PrevisionFinanciere vacances = relues.Keys.ElementAt(1);
                Assert.Equal(new object[] { "Courant", 1000.5, "BE01", 12 },
                    new object[] { vacances.CompteConcerne.Name, vacances.CompteConcerne.SoldeActu, vacances.CompteConcerne.NumeroCompte, vacances.DureeMois });
                Assert.Equal(new[] { champs(loyer), champs(prime) }, relues[vacances].Select(champs));
                Assert.Empty(relues.Values.ElementAt(2));
                Assert.Empty(programme.MessageBox.Messages);
            }
        }
    }
}
