/*
 * Plain data holder for a planned expense: the constructors and setters only store values, and
 * nothing here computes or checks them.
 */
using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Dépense prévue : montant attendu, revenant CountByYears fois par an, pour laquelle on épargne
    /// sur un compte.
    /// </summary>
    public class DepensePrevue
    {
        #region constructeurs

        /// <summary>
        /// Sets only the name and leaves every other value at its default, which is how
        /// SpendingManager builds its CHOOSE_SPENDING placeholder.
        /// </summary>
        public DepensePrevue(string nomDepense)
        {
            NomDepense = nomDepense;
        }

        public DepensePrevue(string nomDepense, DateTime dateFirstTime, double expectedAmount, double currentAmount, int countByYears, string accountName)
        {
            NomDepense = nomDepense;
            DateFirstTime = dateFirstTime;
            ExpectedAmount = expectedAmount;
            CurrentAmount = currentAmount;
            CountByYears = countByYears;
            AccountName = accountName;
        }

        #endregion


        #region accesseurs

        public string NomDepense { get; set; }
        public DateTime DateFirstTime { get; set; }
        public double ExpectedAmount { get; set; }
        // Montant déjà épargné
        public double CurrentAmount { get; set; }
        public int CountByYears { get; set; }
        /// <summary>
        /// Neither constructor sets this. SpendingManager.UpdateSpending stamps it with the current
        /// time when a saving is recorded.
        /// </summary>
        public DateTime LastSpending { get; set; }
        public string AccountName { get; set; }

        #endregion
    }
}
