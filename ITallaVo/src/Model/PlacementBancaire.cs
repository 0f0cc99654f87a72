/*
 * Data holder for an investment. The full constructor fills every property except PdfLinked, and
 * nothing here relates Montant to ValeurActu or checks the dates.
 */
using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Placement bancaire : montant placé, valeur actuelle, compte lié et date d'échéance.
    /// </summary>
    public class PlacementBancaire
    {
        #region constructeurs

        /// <summary>
        /// Leaves every value at its default: null strings, zero amounts and DateTime.MinValue
        /// dates.
        /// </summary>
        public PlacementBancaire()
        {
        }

        public PlacementBancaire(string nomPlacement, DateTime dateOperation, DateTime dateEcheance, double montant, double valeurActu, string nomCompte)
        {
            NomPlacement = nomPlacement;
            DateOperation = dateOperation;
            DateEcheance = dateEcheance;
            Montant = montant;
            ValeurActu = valeurActu;
            NomCompte = nomCompte;
        }

        #endregion


        #region accesseurs

        public string NomPlacement { get; set; }
        public double Montant { get; set; }
        /// <summary>
        /// Stored separately from Montant, so a gain or loss shows only by comparing the two.
        /// </summary>
        public double ValeurActu { get; set; }
        public DateTime DateOperation { get; set; }
        public string NomCompte { get; set; }
        public DateTime DateEcheance { get; set; }
        // Chemin du PDF joint, null si aucun
        public string PdfLinked { get; set; }

        #endregion
    }
}
