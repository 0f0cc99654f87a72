/*
 * Counts the operations at positions 0 through index whose category, once the Holidays prefix is
 * removed, neither contains DicoCategories.CARBURANT_AUTO nor appears in the AutresCategoriesAuto
 * or EntretienCategoriesAuto lists.
 */
using System;
using System.Linq;
using TallaVo.Model.Datas;
using System.Collections.ObjectModel;
using ITallaVo.Model;

namespace TallaVo.Model.Workers
{
    public class OpeBancaireManager
    {

        public static int CountOpesBancairesClassiques(int index, ObservableCollection<OperationBancaireAffichee> listeOpesAffichees)
        {
            int count = 0;
            // The bound is inclusive, so index 0 checks one item, and an index at or past the
            // collection's count throws from ElementAt.
            for(int i = 0; i<=index; i++)
            {
                if (!IsSelectedCarCategory(listeOpesAffichees.ElementAt(i).Categorie))
                    count++;
            }

            return count;
        }

        private static bool IsSelectedCarCategory(string category)
        {
            string categorieSearch = category.Replace(TallaVo.Languages.lang.Holidays + " - ", "");

            DicoCategories dico = new DicoCategories();

            //Traitement categorie carburant
            if (categorieSearch.Contains(DicoCategories.CARBURANT_AUTO) || dico.AutresCategoriesAuto.Contains(categorieSearch) || dico.EntretienCategoriesAuto.Contains(categorieSearch))
            {
                return true;
            }
            else
                return false;
        }
    }
}
