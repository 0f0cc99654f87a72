using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Copie d'une dépense prévue pour l'affichage. Les textes sont calculés une fois dans le
    /// constructeur ; SpendingMonthly est rempli par l'appelant.
    /// </summary>
    public class DepensePrevueAffichee : DepensePrevue
    {
        #region constructeur

        public DepensePrevueAffichee(DepensePrevue depense)
            : base(depense.NomDepense, depense.DateFirstTime, depense.ExpectedAmount, depense.CurrentAmount, depense.CountByYears, depense.AccountName)
        {
            LastSpending = depense.LastSpending;

            ExpectedAmountAffiche = ExpectedAmount + " €";
            CurrentAmountAffiche = CurrentAmount + " €";
        }

        #endregion


        #region accesseurs

        public string ExpectedAmountAffiche { get; set; }
        public string CurrentAmountAffiche { get; set; }
        // Montant à épargner (ou à payer) pour le mois, suivi de " €"
        public string SpendingMonthly { get; set; }
        public DateTime CurrentOccurence { get; set; }
        // Coché par l'utilisateur pour épargner ce mois-ci
        public bool MustBeUpdated { get; set; }

        #endregion
    }
}
