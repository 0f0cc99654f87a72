/*
 * Describes one vehicle by model, plate and distance travelled, as plain settable properties.
 */
namespace ITallaVo.Model
{
    /// <summary>
    /// Véhicule de l'utilisateur.
    /// </summary>
    public class Voiture
    {
        public string Modele { get; set; }
        public string PlaqueImmatriculation { get; set; }
        public double KmParcourus { get; set; }
    }
}
