using System;
using ITallaVo.Model;
using ITallaVo.Model.Errors;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Interfaces;

namespace ITallaVo.Services
{
    /// <summary>
    /// Dossiers des utilisateurs et fichiers texte (.txt) de leurs paramètres.
    /// </summary>
    public class FileHandlerService : IFileHandlerService
    {
        #region methodes

        /// <summary>
        /// Crée le dossier de l'utilisateur et son sous-dossier Paramètres. Un dossier qui existe
        /// déjà lève l'exception de IFileHandlerBasiqueService.
        /// </summary>
        public void CreationDossier(String nameFolder)
        {
            ServiceProvider.GetService<IFileHandlerBasiqueService>().CreationDossier(nameFolder, FilesManager.GetPathFichiers() + nameFolder);
        }

        public void DeleteUserFileWithDate(String fileName, int year)
        {
            this.DeleteUserFile(FilesManager.CreateNameFileWithDate(fileName, year));
        }

        public void DeleteUserFile(String fileName)
        {
            try
            {
                // Un fichier absent n'est pas une erreur
                ServiceProvider.GetService<IFileHandlerBasiqueService>().DeleteFile(fileName, FilesManager.GetPathUserParametres() + fileName + ".txt");
            }
            catch (Exception ex)
            {
                TallaVoException exception = new TallaVoException("ICG-050 - " + fileName, ex.Message, "Une erreur est survenue lors de la suppression du fichier " + fileName + ".", FilesManager.GetPathUser());
            }
        }

        #endregion
    }
}
