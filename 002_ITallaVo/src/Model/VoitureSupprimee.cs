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
        }

        public DateTime DateSuppression { get; set; }
    }
}
