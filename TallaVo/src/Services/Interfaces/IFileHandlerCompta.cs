/*
 * Declares a contract extending IFileHandlerService for reading and writing simulations, where
 * each PrevisionFinanciere key maps to an ObservableCollection of OperationSimulee.
 */
using TallaVo.Model.Datas;
using ITallaVo.Services.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TallaVo.Services.Interfaces
{
    public interface IFileHandlerCompta : IFileHandlerService
    {
        Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> ReadAllSimulations();

        /// <summary>
        /// Takes a single prevision with its operations, whereas WriteFileSimulations takes the
        /// whole dictionary.
        /// </summary>
        void WriteInFileSimulations(PrevisionFinanciere prevision, ObservableCollection<OperationSimulee> operations);

        void WriteFileSimulations(Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> simulations);
    }
}
