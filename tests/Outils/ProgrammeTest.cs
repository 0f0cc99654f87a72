using System;
using System.IO;
using System.Runtime.Serialization;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using ServicesGeneraux.Interfaces;
using TallaVo.ViewModel;

namespace TallaVo.Tests.Outils
{
    /// <summary>
    /// Le programme tel que ViewModelLocator le joint, avec une MessageBoxTest à la place de la boîte
    /// WPF et ses données dans un dossier temporaire ; Connecter fait ce que MainViewModel fait au login.
    /// </summary>
    public class ProgrammeTest : IDisposable
    {
        public MessageBoxTest MessageBox { get; } = new MessageBoxTest();

        public ViewModelLocator Locator { get; }

        public User Utilisateur { get; }

        public MainViewModel Main { get; }

        private readonly string racine = Path.Combine(Path.GetTempPath(), "tallavo-" + Guid.NewGuid().ToString("N"));

        public ProgrammeTest(string nom = "Jean")
        {
            SimpleIoc.Default.Reset();
            Messenger.Reset();
            FilesManager.RACINE = this.racine;
            this.Locator = new ViewModelLocator();
            // MainViewModel tient l'utilisateur connecté que les écrans lisent ; son constructeur démarre
            // tout le programme (dossiers, mails, plug-ins), donc il est pris sans constructeur.
            this.Main = (MainViewModel)FormatterServices.GetUninitializedObject(typeof(MainViewModel));
            SimpleIoc.Default.Unregister<MainViewModel>();
            SimpleIoc.Default.Register(() => this.Main);
            SimpleIoc.Default.Unregister<IMessageBoxService>();
            SimpleIoc.Default.Register<IMessageBoxService>(() => this.MessageBox);

            this.Utilisateur = new User(nom, nom) { FolderOutput = Path.Combine(this.racine, "Sorties") + Path.DirectorySeparatorChar };
            Directory.CreateDirectory(this.Utilisateur.FolderOutput);
            new FileHandlerService().CreationDossier(nom);
            // Le dossier des vacances, que le premier démarrage du programme crée
            Directory.CreateDirectory(FilesManager.GetPathHolidays());
        }

        public void Connecter()
        {
            this.Main.CurrentUser = this.Utilisateur;
            Messenger.Default.Send(this.Utilisateur, MessengerManager.OTHER_USER);
            Messenger.Default.Send(this.Utilisateur, MessengerManager.USER_CONNECTED);
        }

        public void Dispose()
        {
            Directory.Delete(this.racine, true);
        }
    }
}
