using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Opération sur un compte bancaire, avec le solde du compte après l'opération.
    /// </summary>
    public class OperationBancaire
    {
        public double Montant { get; set; }
        public DateTime DateOperation { get; set; }
        public bool IsCredite { get; set; }
        public string Categorie { get; set; }
        public string Lieu { get; set; }
        public string Commentaire { get; set; }
        public string NomCompteBancaire { get; set; }
        public double SoldeCompteBancaire { get; set; }
        // Chemin du PDF joint, null si aucun
        public string PdfLinked { get; set; }
    }
}
