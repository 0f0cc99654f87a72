using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ITallaVo.Services.Interfaces;

namespace ITallaVo.Model.Managers
{
    /// <summary>
    /// Dépenses prévues de l'utilisateur connecté, repérées par leur nom. La dépense
    /// CHOOSE_SPENDING vient en tête de la lecture et n'est jamais enregistrée.
    /// </summary>
    public static class SpendingManager
    {
        #region constantes

        public static string CHOOSE_SPENDING = "Choisir une dépense...";
        public static string PAYMENT_ALL_SPENDINGS = "Payer toutes les dépenses";

        #endregion

        #region accesseurs

        /// <summary>
        /// Dernière liste affichée par le récapitulatif des dépenses futures.
        /// </summary>
        public static ObservableCollection<DepensePrevueAffichee> ALL_SPENDING_DATAS { get; set; } = new ObservableCollection<DepensePrevueAffichee>();

        #endregion

        #region methodes

        public static Dictionary<string, DepensePrevue> ReadAllSpendings()
        {
            Dictionary<string, DepensePrevue> depenses = new Dictionary<string, DepensePrevue>();
            depenses.Add(CHOOSE_SPENDING, new DepensePrevue(CHOOSE_SPENDING));
            foreach (DepensePrevue depense in ServiceProvider.GetService<IFileXmlHandlerService>().ReadDepensesPrevues())
            {
                depenses.Add(depense.NomDepense, depense);
            }
            return depenses;
        }

        public static void WriteSpending(DepensePrevue depense)
        {
            ServiceProvider.GetService<IFileXmlHandlerService>().WriteInFileDepensesPrevues(depense);
        }

        public static void WriteAllSpendings(Dictionary<string, DepensePrevue> depenses)
        {
            ServiceProvider.GetService<IFileXmlHandlerService>().WriteFileDepensesPrevues(depenses.Where(d => d.Key != CHOOSE_SPENDING).Select(d => d.Value).ToList());
        }

        /// <summary>
        /// Enregistre le nouveau montant épargné de la dépense de même nom, daté d'aujourd'hui
        /// (le récapitulatif ne propose plus d'épargne ce mois-ci).
        /// </summary>
        public static void UpdateSpending(DepensePrevue depense)
        {
            IFileXmlHandlerService service = ServiceProvider.GetService<IFileXmlHandlerService>();
            List<DepensePrevue> depenses = service.ReadDepensesPrevues();
            foreach (DepensePrevue depenseEnregistree in depenses.Where(d => d.NomDepense == depense.NomDepense))
            {
                depenseEnregistree.CurrentAmount = depense.CurrentAmount;
                depenseEnregistree.LastSpending = DateTime.Now;
            }
            service.WriteFileDepensesPrevues(depenses);
        }

        /// <summary>
        /// Remplace les données de la dépense de même nom, ou de celle nommée ancienNom quand elle
        /// est renommée.
        /// </summary>
        public static void UpdateSpendingDatas(DepensePrevue depense, string ancienNom = null)
        {
            IFileXmlHandlerService service = ServiceProvider.GetService<IFileXmlHandlerService>();
            string nom = ancienNom ?? depense.NomDepense;
            service.WriteFileDepensesPrevues(service.ReadDepensesPrevues().Select(d => d.NomDepense == nom ? depense : d).ToList());
        }

        #endregion
    }
}
