namespace ITallaVo.Model
{
    /// <summary>
    /// Modèle de virement interne : le compte débité est NomCompteBancaire, le compte crédité NomCompteCredite.
    /// </summary>
    public class OperationBancaireInterne : OperationBancaire
    {
        public string NomCompteCredite { get; set; }
        public string NomTemplate { get; set; }
        public string NomDepensePrevue { get; set; }
    }
}
