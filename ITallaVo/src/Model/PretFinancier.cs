/*
 * Holds one loan as plain data with settable properties. Nothing here links the payments counted
 * or the amount repaid to the borrowed sum, the monthly payment or the duration, so keeping those
 * values consistent is left to the code that fills them.
 */
using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Prêt : montant emprunté, mensualité, durée en mois et ce qui est déjà remboursé.
    /// </summary>
    public class PretFinancier
    {
        #region constructeur

        /// <summary>
        /// Copies every argument as given, with no checks on signs or ranges.
        /// </summary>
        public PretFinancier(string nomPret, double montantEmprunt, double mensualiteTh, int dureeNbMois, bool isEnCours,
            double montantVerse, int nbMensualitesPayees, DateTime datePret)
        {
            NomPret = nomPret;
            MontantEmprunt = montantEmprunt;
            MensualiteTh = mensualiteTh;
            DureeNbMois = dureeNbMois;
            IsEnCours = isEnCours;
            MontantVerse = montantVerse;
            NbMensualitesPayees = nbMensualitesPayees;
            DatePret = datePret;
        }

        #endregion


        #region accesseurs

        public string NomPret { get; set; }
        public double MontantEmprunt { get; set; }
        public double MensualiteTh { get; set; }
        public int DureeNbMois { get; set; }
        public bool IsEnCours { get; set; }
        public double MontantVerse { get; set; }
        public int NbMensualitesPayees { get; set; }
        public DateTime DatePret { get; set; }

        #endregion
    }
}
