using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Véhicule supprimé, gardé pour l'historique avec sa date de suppression.
    /// </summary>
    public class VoitureSupprimee : Voiture
    {
        public VoitureSupprimee()
        {
        }

        public VoitureSupprimee(string modele, double kmParcourus, string plaqueImmatriculation)
        {
            Modele = modele;
            KmParcourus = kmParcourus;
            PlaqueImmatriculation = plaqueImmatriculation;
            // Construit par l'écran qui supprime : la date est celle de la suppression
            DateSuppression = DateTime.Now;
        }

        public DateTime DateSuppression { get; set; }
    }
}
