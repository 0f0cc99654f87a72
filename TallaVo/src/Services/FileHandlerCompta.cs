/*
 * Saves and loads financial simulations in the FILESIMULATION file under the user-parameters
 * folder, one record per simulation with fields joined by FilesManager.CARACTERESEPARATEUR:
 * account name, balance, account number, DureeMois and simulation name, then six fields for each
 * OperationSimulee. ReadAllSimulations parses the records into a dictionary whose first entry is a
 * placeholder with a null value. WriteFileSimulations expects that same shape: it skips index 0,
 * writes the entry at index 1 itself and hands each later entry to WriteInFileSimulations. The
 * field order in the writers must match the order the reader parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ITallaVo.Services;
using ITallaVo.Model;
using TallaVo.Model.Datas;
using System.Collections.ObjectModel;
using ServicesGeneraux.Interfaces;
using TallaVo.Services.Interfaces;
using ITallaVo.Services.Interfaces;

namespace TallaVo.Services
{
    public class FileHandlerCompta: FileHandlerService, IFileHandlerCompta, IFileXMLHandlerCompta
    {
        #region attributs

        public static string FILESIMULATION = "Simulations";

        #endregion attributs

        #region methodes

        public Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> ReadAllSimulations()
        {
            Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> returnValue = new Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>>();
            try
            {
                //on ajoute initialement une prevision vide pour la première sélection
                returnValue.Add(new PrevisionFinanciere(null, 0, "Choisir une simulation..."), null);

                //on lit l'ensemble des simulations
                string path = FilesManager.GetPathUserParametres();
                // When the file service returns null, the result holds only the placeholder entry.
                string[] simulations = ServiceProvider.GetService<IFileHandlerBasiqueService>().ReadParametresFile(FILESIMULATION, path);
                if (simulations != null)
                {
                    //Création d'une simulation
                    for (int i = 0; i < simulations.Count(); i++)
                    {
                        //on récupère les éléments constitutifs de la simulation
                        string[] elements = simulations[i].Split(FilesManager.CARACTERESEPARATEUR);

                        // Parsing uses the current culture, as do the writers when they
                        // concatenate numbers and dates into text, so a balance such as 12.5 is
                        // stored with the current culture's decimal separator.
                        CompteBancaire compte = new CompteBancaire(elements[0], Double.Parse(elements[1]), 0.0, elements[2]);

                        PrevisionFinanciere prevision = new PrevisionFinanciere(compte, Int32.Parse(elements[3]), elements[4]);

                        ObservableCollection<OperationSimulee> operations = new ObservableCollection<OperationSimulee>();

                        // Operations start at field 5 and take six fields each: description,
                        // amount, IsCredite, Periode, IsUsed and date. With 17 fields, j takes the
                        // values 5 and 11, giving two operations. An operation part whose length
                        // is not a multiple of six makes elements[j + k] go out of range, and
                        // control jumps to the catch.
                        for (int j = 5; j < elements.Count(); j += 6)
                        {
                            OperationSimulee operation = new OperationSimulee(elements[j], Double.Parse(elements[j + 1]), Boolean.Parse(elements[j + 2]), Int32.Parse(elements[j + 3]), Boolean.Parse(elements[j + 4]), DateTime.Parse(elements[j + 5]));
                            operations.Add(operation);
                        }

                        //on ajoute la création sur le dico
                        returnValue.Add(prevision, operations);
                    }
                }
                            

                return returnValue;
            }
            catch (Exception e)
            {
                //on enregistre l'erreur
                string erreur = DateTime.Now + "\r\n" + e.Message;
                if (returnValue.Count > 0)
                {
                    // A record that fails is never added, so the last entry is the last simulation
                    // fully parsed. If only the placeholder exists, its name is reported, and its
                    // null value skips the operation line.
                    erreur += "\r\nDernière simulation chargée: " + returnValue.ElementAt(returnValue.Count - 1).Key.Name;
                    if (returnValue.ElementAt(returnValue.Count - 1).Value != null && returnValue.ElementAt(returnValue.Count - 1).Value.Count > 0)
                        erreur += "\r\nDernière opération chargée: " + returnValue.ElementAt(returnValue.Count-1).Value.ElementAt(returnValue.ElementAt(returnValue.Count-1).Value.Count -1).Description;
                }
                // The error is written to FilesManager.FILEERREURS in the user folder. The method
                // then returns null instead of the partial dictionary, so callers must handle
                // null.
                ServiceProvider.GetService<IFileHandlerBasiqueService>().WriteInfosIntoFileMaJ(FilesManager.FILEERREURS, erreur, FilesManager.GetPathUser());

                ServiceProvider.GetService<IMessageBoxService>().ShowError("Une erreur est survenue lors du chargement des simulations.\nContactez le développeur.");
                return null;
            }
        }


        public void WriteInFileSimulations(PrevisionFinanciere prevision, ObservableCollection<OperationSimulee> operations)
        {
            // Nothing is written if either argument is null. An empty operations collection still
            // writes the five header fields.
            if(prevision !=null && operations != null)
            {
                // Text fields must not contain CARACTERESEPARATEUR: they are joined without
                // escaping, and an extra separator shifts every later field when
                // ReadAllSimulations splits the record.
                string write = prevision.CompteConcerne.Name + FilesManager.CARACTERESEPARATEUR
                    + prevision.CompteConcerne.SoldeActu + FilesManager.CARACTERESEPARATEUR
                    + prevision.CompteConcerne.NumeroCompte + FilesManager.CARACTERESEPARATEUR
                    + prevision.DureeMois + FilesManager.CARACTERESEPARATEUR
                    + prevision.Name;

                foreach (OperationSimulee operation in operations)
                {
                    // Each operation appends six fields in the order ReadAllSimulations reads them
                    // back, from j to j + 5.
                    write += FilesManager.CARACTERESEPARATEUR
                    + operation.Description + FilesManager.CARACTERESEPARATEUR
                    + operation.Montant + FilesManager.CARACTERESEPARATEUR
                    + operation.IsCredite + FilesManager.CARACTERESEPARATEUR
                    + operation.Periode + FilesManager.CARACTERESEPARATEUR
                    + operation.IsUsed + FilesManager.CARACTERESEPARATEUR
                    + operation.DateOperation;
                }
                ServiceProvider.GetService<IFileHandlerBasiqueService>().WriteInfosIntoFileMaJ(FILESIMULATION, write, FilesManager.GetPathUserParametres());
            }
        }


        public void WriteFileSimulations(Dictionary<PrevisionFinanciere, ObservableCollection<OperationSimulee>> simulations)
        {
            if(simulations !=null)
            {
                // A count of 0 or 1 means there is nothing beyond the placeholder, so nothing is
                // written. The method relies on the dictionary enumerating in insertion order, so
                // that ElementAt(1) is the first real simulation.
                if(simulations.Count > 1)
                {
                    //on commence par écrire la première prévision
                    PrevisionFinanciere prevision = simulations.ElementAt(1).Key;
                    ObservableCollection<OperationSimulee> operations = simulations.ElementAt(1).Value;

                    string write = prevision.CompteConcerne.Name + FilesManager.CARACTERESEPARATEUR
                        + prevision.CompteConcerne.SoldeActu + FilesManager.CARACTERESEPARATEUR
                        + prevision.CompteConcerne.NumeroCompte + FilesManager.CARACTERESEPARATEUR
                        + prevision.DureeMois + FilesManager.CARACTERESEPARATEUR
                        + prevision.Name;

                    foreach (OperationSimulee operation in operations)
                    {
                        write += FilesManager.CARACTERESEPARATEUR
                        + operation.Description + FilesManager.CARACTERESEPARATEUR
                        + operation.Montant + FilesManager.CARACTERESEPARATEUR
                        + operation.IsCredite + FilesManager.CARACTERESEPARATEUR
                        + operation.Periode + FilesManager.CARACTERESEPARATEUR
                        + operation.IsUsed + FilesManager.CARACTERESEPARATEUR
                        + operation.DateOperation;
                    }
                    // The entry at index 1 is written with WriteInfosIntoFile. Entries from index
                    // 2 on go through WriteInFileSimulations, which builds the same record layout
                    // but writes with WriteInfosIntoFileMaJ.
                    ServiceProvider.GetService<IFileHandlerBasiqueService>().WriteInfosIntoFile(FILESIMULATION, write, FilesManager.GetPathUserParametres());

                    //on complete ensuite
                    for(int i=2;i<simulations.Count;i++)
                        WriteInFileSimulations(simulations.ElementAt(i).Key, simulations.ElementAt(i).Value);
                }
            }
        }

        #endregion
        
    }
}
