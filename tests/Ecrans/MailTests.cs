/*
 * Starts a Python SMTP server for each test, which saves every mail it receives as a .eml file in
 * a temporary folder, and checks the mails the program sends to it. The constructor starts the
 * server on the given port and waits until it reports that it is ready; Dispose stops it and
 * deletes the folder. The tests cover the first startup with its statistics mail and menu
 * handling, a startup whose plug-in folder cannot be read, the support mail, and a send refused
 * for want of a valid address. AttendreMail polls the folder for the first mail to arrive.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using ITallaVo.Services;
using TallaVo.Languages;
using TallaVo.Model.Datas;
using TallaVo.Model.Plugins;
using TallaVo.Model.Workers;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Fichier;
using TallaVo.ViewModel.Outils;
using Xunit;

namespace TallaVo.Tests.Ecrans
{
    /// <summary>
    /// Le démarrage du programme et ses mails, qui partent vers le stand-in SMTP de stubs/smtp que
    /// chaque test démarre et arrête sur 127.0.0.1:2587.
    /// </summary>
    public class MailTests : IDisposable
    {
        private const int PORT = 2587;
        /// <summary>
        /// A new folder for each test instance, so mails left over from other runs cannot be read.
        /// </summary>
        private readonly string boite = Path.Combine(Path.GetTempPath(), "tallavo-mails-" + Guid.NewGuid().ToString("N"));
        private readonly Process serveur;

        public MailTests()
        {
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "smtp", "serveur_smtp.py");
            // The script receives the port to listen on and the folder to write mails into.
            this.serveur = Process.Start(new ProcessStartInfo("/usr/bin/python3", "\"" + script + "\" " + PORT + " \"" + this.boite + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Reading the first output line blocks until the server reports that it is ready; any
            // other line fails the test setup.
            Assert.Equal("pret", this.serveur.StandardOutput.ReadLine());
            // Le certificat du stand-in est auto-signé : le test l'accepte
            ServicePointManager.ServerCertificateValidationCallback = (s, certificat, chaine, erreurs) => true;
        }

        public void Dispose()
        {
            // Resets the process-wide callback so that certificates are checked again once this
            // test is done.
            ServicePointManager.ServerCertificateValidationCallback = null;
            this.serveur.Kill();
            this.serveur.WaitForExit();
            if (Directory.Exists(this.boite))
            {
                Directory.Delete(this.boite, true);
            }
        }

        [Fact]
        public void Demarrage_PremierDemarragePuisDossierDesPluginsIllisible()
        {
            // Passing the port sends the first-start statistics mail to the local server.
            using (ProgrammeTest prog = new ProgrammeTest(null, PORT))
            {
                MainViewModel main = prog.Main;
                Assert.True(Directory.Exists(FilesManager.GetPathHolidays()));
                Assert.Equal(HostProvider.VERSION, ViewModelLocator.ServiceFileXMLHandler.ReadVersionAppComtaGen());
                Assert.StartsWith("L'application s'est initialisée avec succès!", prog.MessageBox.Messages.Single());
                Assert.Contains("Subject: TallaVo - Statistiques", this.AttendreMail());
                Assert.IsType<EcranConnexionViewModel>(main.CurrentVMenu);

                // Un item du programme montre son écran, un item de plug-in l'écran des plug-ins
                List<string> noms = Notifications.Suivre(main);
                main.MenuItemOutils.Single(m => m.Plugin == main.ItemCalculateurMonnaie).Charger.Execute(null);
                Assert.IsType<CalculateurMonnaieViewModel>(main.CurrentVMenu);
                Assert.Contains("CurrentVMenu", noms);
                MenuItemPerso notes = main.MenuItemOutils.Single(m => m.Header == "Mes notes");
                notes.Charger.Execute(null);
                Assert.Same(prog.Locator.PluginAfficheVM, main.CurrentVMenu);
                Assert.Same(notes.Plugin, prog.Locator.PluginAfficheVM.CurrentPlugin);

                // Le manuel qu'ouvre Aide > "Manuel utilisateur" est à côté de l'exécutable, où le programme le cherche
                string manuel = Path.Combine(FilesManager.GetExePath(), @"Manuel\Manuel_Utilisateur.pdf".Replace('\\', Path.DirectorySeparatorChar));
                Assert.StartsWith("%PDF", File.ReadAllText(manuel));
            }

            // This static folder name is shared with other tests, so the finally block restores it
            // whatever happens.
            PluginsLoader.FOLDER_PLUGINS = "Absent";
            try
            {
                using (ProgrammeTest prog = new ProgrammeTest(null))
                {
                    MainViewModel main = prog.Main;
                    Assert.Equal(lang.ErrorLoadingPlugins, prog.MessageBox.Messages.Last());
                    // The loading failure is also logged with its error code in the error file.
                    Assert.Contains("CGN-010", File.ReadAllText(FilesManager.GetPathFichiers() + FilesManager.FILEERREURS + ".txt"));
                    // Only the program's own items remain when the plug-ins cannot be loaded.
                    Assert.All(main.MenuItemOutils, m => Assert.IsType<PluginTallaVo>(m.Plugin));

                    main.MenuItemFichier.Single(m => m.Plugin == main.ItemEcranConnexion).Charger.Execute(null);
                    Assert.IsType<EcranConnexionViewModel>(main.CurrentVMenu);
                }
            }
            finally
            {
                PluginsLoader.FOLDER_PLUGINS = "Plugins";
            }
        }

        [Fact]
        public void Support_LeMailConstruitArriveAuServeur()
        {
            using (ProgrammeTest programme = new ProgrammeTest())
            {
                // Setting the port here sends the support mail to the local server.
                ProgrammeTest.Reglages["PortSmtp"] = PORT;
                var support = programme.Locator.ContactSupportVM;
                programme.Connecter();
                support.FromMail = "jean@exemple.be";
                support.SubjectMail = "Question";
                support.ContentMail = "Bonjour";

                support.SendToSupport.Execute(null);

                string mail = this.AttendreMail();
                Assert.Contains("Subject: TallaVo - Support: Question", mail);
                // The sender and the content are joined in the mail body.
                Assert.Contains("From: jean@exemple.be .<br/><p>Bonjour</p>", mail);
                Assert.Contains("To: " + MailManager.ADR_MAIL_TALLAVO, mail);
                Assert.Empty(programme.MessageBox.Messages);
            }
        }

        [Fact]
        public void SendMail_SansAdresseValide_MontreLErreurEtNEnvoieRien()
        {
            using (ProgrammeTest programme = new ProgrammeTest())
            {
                ProgrammeTest.Reglages["PortSmtp"] = PORT;
                Assert.False(MailManager.SendMail("Sujet", "Corps", new List<string> { "pas-une-adresse" }));

                Assert.StartsWith(lang.ErrorNoValidMail, programme.MessageBox.Messages.Single());
                // Waits in case a mail went out anyway, then checks that the folder holds none.
                Thread.Sleep(500);
                Assert.False(Directory.Exists(this.boite) && Directory.GetFiles(this.boite, "*.eml").Any());
            }
        }

        private string AttendreMail()
        {
            // Up to 100 tries, 100 ms apart, about ten seconds in all before giving up.
            for (int i = 0; i < 100; i++)
            {
                string fichier = Directory.GetFiles(this.boite, "*.eml").FirstOrDefault();
                if (fichier != null)
                {
                    return File.ReadAllText(fichier);
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("Aucun mail reçu");
        }
    }
}
