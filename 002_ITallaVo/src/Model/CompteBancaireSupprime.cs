using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Compte bancaire supprimé, gardé pour l'historique avec sa date de suppression.
    /// </summary>
    public class CompteBancaireSupprime : CompteBancaire
    {
        public CompteBancaireSupprime()
        {
        }

        public CompteBancaireSupprime(string name, string numeroCompte)
        {
            Name = name;
            NumeroCompte = numeroCompte;
        }

        public DateTime DateSuppression { get; set; }
    }
}
