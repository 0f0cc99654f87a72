using System.Collections.Generic;

namespace ITallaVo.Model
{
    /// <summary>
    /// Catégories fixes des opérations liées à un véhicule. Le premier élément des listes
    /// d'entretien et des autres opérations sert d'invite (aucun type choisi).
    /// </summary>
    public class DicoCategories
    {
        #region constantes

        public static string CARBURANT_AUTO = "Carburant";

        #endregion


        #region constructeur

        public DicoCategories()
        {
            EntretienCategoriesAuto = new List<string>()
            {
                "Choisir un entretien...",
                "Entretien",
                "Vidange",
                "Pneus",
                "Réparation",
                "Contrôle technique"
            };

            AutresCategoriesAuto = new List<string>()
            {
                "Choisir une autre opération...",
                "Assurance auto",
                "Taxe de circulation",
                "Parking",
                "Péage",
                "Lavage",
                "Achat véhicule"
            };

            // Catégories pour lesquelles le kilométrage n'est pas demandé
            CategoriesAutoWithNoKM = new List<string>()
            {
                "Assurance auto",
                "Taxe de circulation",
                "Parking",
                "Péage",
                "Lavage"
            };
        }

        #endregion


        #region accesseurs

        public List<string> AutresCategoriesAuto { get; set; }
        public List<string> EntretienCategoriesAuto { get; set; }
        public List<string> CategoriesAutoWithNoKM { get; set; }

        #endregion
    }
}
