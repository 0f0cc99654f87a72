/*
 * Reads and writes the user's vehicles through the XML file service. A CHOOSE_CAR placeholder is
 * put first on reading and dropped on writing.
 */
using System.Collections.Generic;
using System.Linq;
using ITallaVo.Services.Interfaces;

namespace ITallaVo.Model.Managers
{
    /// <summary>
    /// Véhicules de l'utilisateur connecté, précédés du véhicule CHOOSE_CAR qui n'est jamais
    /// enregistré.
    /// </summary>
    public static class CarsManager
    {
        #region constantes

        public static string CHOOSE_CAR = "Choisir un véhicule...";

        #endregion

        #region methodes

        public static Dictionary<string, Voiture> ReadAllCars()
        {
            Dictionary<string, Voiture> voitures = new Dictionary<string, Voiture>();
            // Only Modele is set on the placeholder, and both its key and its Modele read
            // CHOOSE_CAR.
            voitures.Add(CHOOSE_CAR, new Voiture() { Modele = CHOOSE_CAR });
            foreach (KeyValuePair<string, Voiture> voiture in ServiceProvider.GetService<IFileXmlHandlerService>().ReadVoitures())
            {
                voitures.Add(voiture.Key, voiture.Value);
            }
            return voitures;
        }

        public static void WriteAllCars(Dictionary<string, Voiture> voitures)
        {
            // Only the key is compared, so the placeholder must keep CHOOSE_CAR as its key to be
            // left out of the file.
            ServiceProvider.GetService<IFileXmlHandlerService>().WriteFileVoitures(voitures.Where(v => v.Key != CHOOSE_CAR).Select(v => v.Value).ToList());
        }

        #endregion
    }
}
