/*
 * Builds a display copy of a loan. Eight values from the given PretFinancier go to the base
 * constructor, and the body turns them into text fields ending in " €" or into a payment ratio.
 */
namespace ITallaVo.Model
{
    /// <summary>
    /// Copie d'un prêt pour l'affichage. Les textes sont calculés dans le constructeur.
    /// </summary>
    public class PretAffiche : PretFinancier
    {
        #region constructeur

        public PretAffiche(PretFinancier pret)
            : base(pret.NomPret, pret.MontantEmprunt, pret.MensualiteTh, pret.DureeNbMois, pret.IsEnCours,
                   pret.MontantVerse, pret.NbMensualitesPayees, pret.DatePret)
        {
            MensualiteThAffichee = MensualiteTh + " €";
            MontantPretAffiche = MontantEmprunt + " €";
            MontantVerseAffiche = MontantVerse + " €";
            // With MontantVerse 1000, MensualiteTh 200, DureeNbMois 12 and NbMensualitesPayees 5,
            // the ratio reads "5/12 mensualités payées" and the total is 1000 + 200 × 7 = "2400
            // €".
            RatioMensualitesPayeesAffichee = NbMensualitesPayees + "/" + DureeNbMois + " mensualités payées";
            // Déjà versé + mensualités restantes
            MontantGlobalAffiche = (MontantVerse + (MensualiteTh * (DureeNbMois - NbMensualitesPayees))) + " €";
        }

        #endregion


        #region accesseurs

        public string MensualiteThAffichee { get; set; }
        public string MontantPretAffiche { get; set; }
        public string MontantVerseAffiche { get; set; }
        public string RatioMensualitesPayeesAffichee { get; set; }
        public string MontantGlobalAffiche { get; set; }

        #endregion
    }
}
