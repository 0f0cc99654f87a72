/*
 * Extends a vehicle operation with a template name and the names of a planned expense and a loan.
 */
namespace ITallaVo.Model
{
    /// <summary>
    /// Modèle d'opération bancaire liée à un véhicule, enregistré sous un nom.
    /// </summary>
    public class TemplateOperationBancaireAuto : OperationBancaireAuto
    {
        #region constructeurs

        public TemplateOperationBancaireAuto()
        {
        }

        /// <summary>
        /// Copies the eight base fields and the three vehicle fields of ope, then the template and
        /// loan names; ope must not be null.
        /// </summary>
        public TemplateOperationBancaireAuto(OperationBancaireAuto ope, string nomTemplate, string nomPret)
        {
            Montant = ope.Montant;
            DateOperation = ope.DateOperation;
            IsCredite = ope.IsCredite;
            Categorie = ope.Categorie;
            Lieu = ope.Lieu;
            Commentaire = ope.Commentaire;
            NomCompteBancaire = ope.NomCompteBancaire;
            SoldeCompteBancaire = ope.SoldeCompteBancaire;
            ModeleVoiture = ope.ModeleVoiture;
            LitresAchetes = ope.LitresAchetes;
            KmCompteur = ope.KmCompteur;
            NomTemplate = nomTemplate;
            NomPret = nomPret;
        }

        #endregion


        #region accesseurs

        public string NomTemplate { get; set; }
        /// <summary>
        /// The copying constructor does not set this, so it stays null until assigned.
        /// </summary>
        public string NomDepensePrevue { get; set; }
        public string NomPret { get; set; }

        #endregion
    }
}
