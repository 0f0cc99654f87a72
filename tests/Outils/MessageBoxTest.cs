using System.Collections.Generic;
using ServicesGeneraux.Interfaces;
using Xunit;

// Les tests partagent SimpleIoc.Default, le Messenger et la racine des fichiers : un à la fois.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TallaVo.Tests.Outils
{
    /// <summary>
    /// IMessageBoxService de test : retient ce qui serait montré et répond ce que le test a choisi.
    /// </summary>
    public class MessageBoxTest : IMessageBoxService
    {
        public List<string> Messages { get; } = new List<string>();

        public CustomDialogResults Reponse { get; set; } = CustomDialogResults.Yes;

        public string ReponseTexte { get; set; } = string.Empty;

        public void ShowError(string message) { this.Messages.Add(message); }

        public void ShowInformation(string message) { this.Messages.Add(message); }

        public void ShowWarning(string message) { this.Messages.Add(message); }

        public CustomDialogResults ShowYesNo(string message, string title, CustomDialogIcons icon) { this.Messages.Add(message); return this.Reponse; }

        public CustomDialogResults ShowYesNoCancel(string message, string title, CustomDialogIcons icon) { this.Messages.Add(message); return this.Reponse; }

        public CustomDialogResults ShowOkCancel(string message, string title, CustomDialogIcons icon) { this.Messages.Add(message); return this.Reponse; }

        public string AskInfosToUser(string question, string title, string defaultValue) { this.Messages.Add(question); return this.ReponseTexte; }
    }
}
