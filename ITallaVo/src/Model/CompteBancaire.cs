namespace ITallaVo.Model
{
    /// <summary>
    /// Compte bancaire de l'utilisateur.
    /// </summary>
    public class CompteBancaire
    {
        #region constructeurs

        public CompteBancaire()
        {
        }

        public CompteBancaire(string name, double soldeActu)
        {
            Name = name;
            SoldeActu = soldeActu;
        }

        public CompteBancaire(string name, double soldeActu, double soldeLastMonth, string numeroCompte)
        {
            Name = name;
            SoldeActu = soldeActu;
            SoldeLastMonth = soldeLastMonth;
            NumeroCompte = numeroCompte;
        }

        #endregion


        #region accesseurs

        public string Name { get; set; }
        public double SoldeActu { get; set; }
        public string NumeroCompte { get; set; }
        public bool IsCredit { get; set; }
        public bool IsPlacement { get; set; }
        // Solde à la fin du mois précédent (non enregistré dans le fichier des comptes)
        public double SoldeLastMonth { get; set; }

        #endregion
    }
}
