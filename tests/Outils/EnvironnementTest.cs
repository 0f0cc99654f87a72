using System;
using System.IO;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Services;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Interfaces;
using ServicesGeneraux.Model;

namespace TallaVo.Tests.Outils
{
    /// <summary>
    /// Services de l'application dans SimpleIoc.Default (boîte de message et hôte de test), données
    /// dans un dossier temporaire (FilesManager.RACINE) où l'utilisateur connecté a son dossier et
    /// Paramètres. Dispose supprime le dossier.
    /// </summary>
    public class EnvironnementTest : IDisposable
    {
        public MessageBoxTest MessageBox { get; } = new MessageBoxTest();

        public HostProviderTest Hote { get; } = new HostProviderTest();

        public FileXmlHandlerService Xml { get; } = new FileXmlHandlerService();

        private readonly string racine = Path.Combine(Path.GetTempPath(), "tallavo-" + Guid.NewGuid().ToString("N"));

        public EnvironnementTest(string utilisateur = "Jean")
        {
            SimpleIoc.Default.Reset();
            Messenger.Reset();
            FilesManager.RACINE = this.racine;

            SimpleIoc.Default.Register<IMessageBoxService>(() => this.MessageBox);
            SimpleIoc.Default.Register<IFileHandlerBasiqueService, FileHandlerBasiqueService>();
            SimpleIoc.Default.Register<IFileXmlHandlerService>(() => this.Xml);
            SimpleIoc.Default.Register<IHostProvider>(() => this.Hote);

            this.Hote.Utilisateur = new User(utilisateur, utilisateur);
            new FileHandlerService().CreationDossier(utilisateur);
        }

        public void Dispose()
        {
            Directory.Delete(this.racine, true);
        }
    }
}
