/*
 * Declares the same three simulation members, with identical signatures, as IFileHandlerCompta,
 * but does not extend IFileHandlerService.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TallaVo.Model.Datas;

namespace TallaVo.Services.Interfaces
{
    public interface IFileXMLHandlerCompta
    {
        /// <summary>
        /// Returns the simulations as a dictionary, with each PrevisionFinanciere mapped to its own
        /// collection of operations.
        /// </summary>
        Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> ReadAllSimulations();

        void WriteInFileSimulations(PrevisionFinanciere prevision,
                                                        ObservableCollection<OperationSimulee> operations);

        void WriteFileSimulations(Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> simulations);

    }
}
