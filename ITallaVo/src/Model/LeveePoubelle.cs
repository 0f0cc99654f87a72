using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Levée de déchets (poids, coût, date) ou, selon l'usage, paramètres annuels des levées
    /// (passages et poids compris, prix des suppléments, taxe communale).
    /// </summary>
    public class LeveePoubelle
    {
        #region constructeurs

        public LeveePoubelle()
        {
        }

        public LeveePoubelle(double nbKg, DateTime dateLevee)
        {
            NbKg = nbKg;
            DateLevee = dateLevee;
        }

        public LeveePoubelle(int nbPassages, double nbKg, double prixKgSuppl, double prixPassageSuppl)
        {
            NbPassages = nbPassages;
            NbKg = nbKg;
            PrixKgSuppl = prixKgSuppl;
            PrixPassageSuppl = prixPassageSuppl;
        }

        #endregion


        #region accesseurs

        public double NbKg { get; set; }
        public double CoutLevee { get; set; }
        public DateTime DateLevee { get; set; }
        public int NbPassages { get; set; }
        public double PrixKgSuppl { get; set; }
        public double PrixPassageSuppl { get; set; }
        public double TaxeCommunale { get; set; }
        // Total des kilos depuis le début de l'année, calculé à l'affichage (non enregistré)
        public double KgTotal { get; set; }

        #endregion
    }
}
