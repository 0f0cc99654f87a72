using System;
using System.Configuration;
using System.IO;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Services;
using ServicesGeneraux.Interfaces;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Fichier;

namespace TallaVo.Tests.Outils
{
    /// <summary>
    /// Le programme démarré comme App.xaml le fait (le locator, puis Locator.Main), avec une
    /// MessageBoxTest à la place de la boîte WPF, ses données dans un dossier temporaire et le serveur
    /// SMTP réglé sur ce poste. Un nom donné crée cet utilisateur par l'écran de création puis oublie
    /// les messages du démarrage ; Connecter le connecte par l'écran de connexion.
    /// </summary>
    public class ProgrammeTest : IDisposable
    {
        /// <summary>
        /// Port local où rien n'écoute : le mail des statistiques du premier démarrage n'aboutit pas.
        /// </summary>
        public const int PORT_FERME = 1;

        public MessageBoxTest MessageBox { get; } = new MessageBoxTest();

        public ViewModelLocator Locator { get; }

        public MainViewModel Main { get; }

        public User Utilisateur { get; }

        private readonly string racine = Path.Combine(Path.GetTempPath(), "tallavo-" + Guid.NewGuid().ToString("N"));

        public ProgrammeTest(string nom = "Jean", int portSmtp = PORT_FERME)
        {
            SimpleIoc.Default.Reset();
            Messenger.Reset();
            FilesManager.RACINE = this.racine;
            Reglages["ServeurSmtp"] = "127.0.0.1";
            Reglages["PortSmtp"] = portSmtp;

            this.Locator = new ViewModelLocator();
            SimpleIoc.Default.Unregister<IMessageBoxService>();
            SimpleIoc.Default.Register<IMessageBoxService>(() => this.MessageBox);
            this.Main = this.Locator.Main;

            if (nom != null)
            {
                this.Utilisateur = this.CreerUtilisateur(nom);
                this.MessageBox.Messages.Clear();
            }
        }

        /// <summary>
        /// L'utilisateur créé par l'écran de création, ses PDF dans le dossier Sorties.
        /// </summary>
        public User CreerUtilisateur(string nom)
        {
            CreateUserViewModel creation = this.Locator.CreateUserVM;
            creation.NameUser = nom;
            creation.PathOutput = Path.Combine(this.racine, "Sorties") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(creation.PathOutput);
            creation.Valider.Execute(null);
            return this.Locator.StartScreen.UserList[nom];
        }

        /// <summary>
        /// Les réglages du programme (Properties.Settings, interne à TallaVo).
        /// </summary>
        public static ApplicationSettingsBase Reglages
        {
            get { return (ApplicationSettingsBase)typeof(ViewModelLocator).Assembly.GetType("TallaVo.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        /// <summary>
        /// Connecte l'utilisateur du test, ou celui nommé.
        /// </summary>
        public void Connecter(string nom = null)
        {
            this.Locator.StartScreen.UserSelectedKey = nom ?? this.Utilisateur.Name;
            this.Locator.StartScreen.Connect.Execute(null);
        }

        public void Dispose()
        {
            Reglages.Reload();
            Directory.Delete(this.racine, true);
        }
    }
}
