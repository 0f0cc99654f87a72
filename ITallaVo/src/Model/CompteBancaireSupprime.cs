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
            // Construit par l'écran qui supprime : la date est celle de la suppression
            DateSuppression = DateTime.Now;
        }

        public DateTime DateSuppression { get; set; }
    }
}
