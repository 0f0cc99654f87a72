/*
 * Reads and writes the user's category names through the XML file service, with CHOOSE_CATEGORY
 * inserted at index 0 on reading and removed on writing.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ITallaVo.Services.Interfaces;

namespace ITallaVo.Model.Managers
{
    /// <summary>
    /// Catégories de l'utilisateur connecté, précédées de CHOOSE_CATEGORY qui n'est jamais
    /// enregistrée.
    /// </summary>
    public static class CategoriesManager
    {
        #region constantes

        public static string CHOOSE_CATEGORY = "Choisir une catégorie...";

        #endregion

        #region methodes

        public static ObservableCollection<string> ReadAllCategories()
        {
            ObservableCollection<string> categories = new ObservableCollection<string>(ServiceProvider.GetService<IFileXmlHandlerService>().ReadCategories());
            categories.Insert(0, CHOOSE_CATEGORY);
            return categories;
        }

        public static void WriteAllCategories(ObservableCollection<string> categories)
        {
            // Drops every entry equal to the prompt text, wherever it sits and however many times
            // it occurs, so a category with exactly that name is never saved.
            ServiceProvider.GetService<IFileXmlHandlerService>().WriteFileCategories(categories.Where(c => c != CHOOSE_CATEGORY).ToList());
        }

        #endregion
    }
}
