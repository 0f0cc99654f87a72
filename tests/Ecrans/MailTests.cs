using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Configuration;
using TallaVo.Languages;
using TallaVo.Model.Workers;
using TallaVo.Tests.Outils;
using Xunit;

namespace TallaVo.Tests.Ecrans
{
    /// <summary>
    /// Les mails partent vers le stand-in SMTP de stubs/smtp, que chaque test démarre et arrête,
    /// les réglages du serveur du programme pointés vers 127.0.0.1:2587.
    /// </summary>
    public class MailTests : IDisposable
    {
        private readonly string boite = Path.Combine(Path.GetTempPath(), "tallavo-mails-" + Guid.NewGuid().ToString("N"));
        private readonly Process serveur;
        private readonly ProgrammeTest programme = new ProgrammeTest();

        public MailTests()
        {
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "smtp", "serveur_smtp.py");
            this.serveur = Process.Start(new ProcessStartInfo("/usr/bin/python3", "\"" + script + "\" 2587 \"" + this.boite + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Assert.Equal("pret", this.serveur.StandardOutput.ReadLine());
            this.Reglages["ServeurSmtp"] = "127.0.0.1";
            this.Reglages["PortSmtp"] = 2587;
            // Le certificat du stand-in est auto-signé : le test l'accepte
            ServicePointManager.ServerCertificateValidationCallback = (s, certificat, chaine, erreurs) => true;
        }

        private ApplicationSettingsBase Reglages
        {
            get { return (ApplicationSettingsBase)typeof(MailManager).Assembly.GetType("TallaVo.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        public void Dispose()
        {
            this.Reglages.Reload();
            ServicePointManager.ServerCertificateValidationCallback = null;
            this.serveur.Kill();
            this.serveur.WaitForExit();
            this.programme.Dispose();
            if (Directory.Exists(this.boite))
            {
                Directory.Delete(this.boite, true);
            }
        }

        [Fact]
        public void Support_LeMailConstruitArriveAuServeur()
        {
            var support = this.programme.Locator.ContactSupportVM;
            this.programme.Connecter();
            support.FromMail = "jean@exemple.be";
            support.SubjectMail = "Question";
            support.ContentMail = "Bonjour";

            support.SendToSupport.Execute(null);

            string mail = this.AttendreMail();
            Assert.Contains("Subject: TallaVo - Support: Question", mail);
            Assert.Contains("From: jean@exemple.be .<br/><p>Bonjour</p>", mail);
            Assert.Contains("To: " + MailManager.ADR_MAIL_TALLAVO, mail);
            Assert.Empty(this.programme.MessageBox.Messages);
        }

        [Fact]
        public void SendMail_SansAdresseValide_MontreLErreurEtNEnvoieRien()
        {
            Assert.False(MailManager.SendMail("Sujet", "Corps", new List<string> { "pas-une-adresse" }));

            Assert.StartsWith(lang.ErrorNoValidMail, this.programme.MessageBox.Messages.Single());
            Thread.Sleep(500);
            Assert.False(Directory.Exists(this.boite) && Directory.GetFiles(this.boite, "*.eml").Any());
        }

        private string AttendreMail()
        {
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
