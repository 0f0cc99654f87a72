using System;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using ServicesGeneraux.Interfaces;

namespace ITallaVo.Model.Errors
{
    /// <summary>
    /// Jamais levée : la construire suffit. L'erreur est ajoutée au fichier des erreurs du dossier
    /// donné, le message est montré à l'utilisateur et l'exception est envoyée (SEND_ERROR_MAIL)
    /// pour ouvrir le support.
    /// </summary>
    public class TallaVoException : Exception
    {
        #region accesseurs

        /// <summary>
        /// Code de l'erreur, repris dans le mail au support.
        /// </summary>
        public string CustomMessage { get; set; }

        #endregion

        #region constructeur

        public TallaVoException(string codeErreur, string message, string messageUtilisateur, string pathFichierErreur) : base(message)
        {
            this.CustomMessage = codeErreur;

            //on enregistre l'erreur
            string erreur = DateTime.Now + "\r\n" + codeErreur + "\r\n" + message;
            ServiceProvider.GetService<IFileHandlerBasiqueService>().WriteInfosIntoFileMaJ(FilesManager.FILEERREURS, erreur, pathFichierErreur);

            ServiceProvider.GetService<IMessageBoxService>().ShowError(messageUtilisateur);

            Messenger.Default.Send(this, MessengerManager.SEND_ERROR_MAIL);
        }

        #endregion
    }
}
