/*
 * Clears the mail-registration flag of each user in the users XML file and saves the file again.
 * It then shows a message box saying either that the update is done or that no users file was
 * found. Both services come from the service provider on every call.
 */
using System.Linq;
using ITallaVo;
using ITallaVo.Model;
using ITallaVo.Services;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Interfaces;

namespace PluginPatchTallaVo.Model
{
    public class PatchManager
    {
        public static void HandleUsersProperties()
        {
            var xmlService = ServiceProvider.GetService<IFileXmlHandlerService>();
                        
            // Gère le cas ou le fichier Users existe
            if (xmlService.ExistsFile(FilesManager.GetPathFichiers(), FilesManager.GetPathFichiers() + FilesManager.FILEUSERS + FilesManager.XML_CODE))
            {
                // Lit le fichier des utilisateurs
                var allUsers = xmlService.ReadUsers();
                // MAJ des utilisateurs
                foreach (User user in allUsers.Values)
                {
                    // Every loaded user gets the flag set to false, whatever it held before, so
                    // running the patch twice gives the same file.
                    user.IsRegisteredByMail = false;
                }
                // Sauvegarde le fichier des utilisateurs
                xmlService.WriteInFileAllUsers(allUsers.Values.ToList());
                ServiceProvider.GetService<IMessageBoxService>().ShowInformation("Mise à jour terminée du fichier des utilisateurs.\nL'application est prête!");
            }
            else 
            {
                // This branch runs when the users file is absent, and nothing is read or written.
                ServiceProvider.GetService<IMessageBoxService>().ShowInformation("Pas d'utilisateur détecté.\nL'application est prête!");
            }
        }
    }
}
