/*
 * Extends an operation with a template name and the names of a linked planned expense and loan, so
 * a saved operation can be filled in again from them.
 */
namespace ITallaVo.Model
{
    /// <summary>
    /// Modèle d'opération bancaire enregistré sous un nom, avec la dépense prévue et le prêt choisis.
    /// </summary>
    public class TemplateOperationBancaire : OperationBancaire
    {
        #region constructeurs

        public TemplateOperationBancaire()
        {
        }

        /// <summary>
        /// Copies the eight shown fields of ope one by one, then the three names; ope must not be
        /// null, because its members are read directly.
        /// </summary>
        public TemplateOperationBancaire(OperationBancaire ope, string nomTemplate, string nomDepensePrevue, string nomPret)
        {
            Montant = ope.Montant;
            DateOperation = ope.DateOperation;
            IsCredite = ope.IsCredite;
            Categorie = ope.Categorie;
            Lieu = ope.Lieu;
            Commentaire = ope.Commentaire;
            NomCompteBancaire = ope.NomCompteBancaire;
            SoldeCompteBancaire = ope.SoldeCompteBancaire;
            NomTemplate = nomTemplate;
            NomDepensePrevue = nomDepensePrevue;
            NomPret = nomPret;
        }

        #endregion


        #region accesseurs

        public string NomTemplate { get; set; }
        public string NomDepensePrevue { get; set; }
        public string NomPret { get; set; }

        #endregion
    }
}
