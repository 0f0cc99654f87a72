/*
 * Sends HTML mail from ADR_MAIL_TALLAVO through the SMTP server and port read from application
 * settings, with SSL enabled and that address as the login name. SendBackgroundMail and SendMail
 * build the same message and keep only the recipients that pass IsValidAddressMail. They differ in
 * how they fail: the background version only returns false, while SendMail also writes an HTML
 * error report through HtmlBuilder and the file service and shows an error box. Both return true
 * as soon as SendAsync starts, so true means the send was started, not that it was delivered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using ITallaVo.Model;
using ServicesGeneraux.Model;
using ITallaVo.Services.Interfaces;
using ServicesGeneraux.Interfaces;

namespace TallaVo.Model.Workers
{
    /// <summary>
    /// Permet de gérer l'envoi de mails de bug par l'utilisateur ou un mail automatique pendant les mises à jours.
    /// </summary>
    public class MailManager
    {
        #region Attributs

        /// <summary>
        /// Serves as both the From address and the SMTP login name. Because it is a mutable static
        /// field, a change applies to every later send.
        /// </summary>
        public static string ADR_MAIL_TALLAVO = "contact@mail.example";

        #endregion

        #region Méthodes

        public static bool SendBackgroundMail(string subject, string body, List<string> contacts)
        {
            SmtpClient smtpClient = new SmtpClient(Properties.Settings.Default.ServeurSmtp, Properties.Settings.Default.PortSmtp);

            smtpClient.Credentials = new System.Net.NetworkCredential(ADR_MAIL_TALLAVO, "<SMTP_PASSWORD>");
            smtpClient.EnableSsl = true;

            MailMessage mailMessage = new MailMessage();
            mailMessage.From = new MailAddress(ADR_MAIL_TALLAVO);

            mailMessage.Subject = subject;
            mailMessage.Body = body;
            mailMessage.IsBodyHtml = true;

            // nbAdressesValides counts the accepted addresses. Invalid ones are dropped silently, and an empty or
            // all-invalid list returns false without sending. A null list throws in the foreach.
            int nbAdressesValides = 0;
            //on ajute des contacts à la liste d'envoi
            foreach(string mail in contacts)
            {
                if (IsValidAddressMail(mail))
                {
                    nbAdressesValides++;
                    mailMessage.To.Add(mail);
                }
            }

            if (nbAdressesValides > 0)
            {
                //on tente d'envoyer le mail
                try
                {
                    // SendAsync returns at once, and delivery errors are reported through the
                    // client's SendCompleted event rather than thrown here, so the catch sees only
                    // errors raised while starting the send. The second argument is the user token
                    // handed to that event.
                    smtpClient.SendAsync(mailMessage, true);
                    return true;
                }
                catch (Exception e)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }



        public static bool SendMail(string subject, string body, List<string> contacts)
        {
            SmtpClient smtpClient = new SmtpClient(Properties.Settings.Default.ServeurSmtp, Properties.Settings.Default.PortSmtp);

            smtpClient.Credentials = new System.Net.NetworkCredential(ADR_MAIL_TALLAVO, "<SMTP_PASSWORD>");
            smtpClient.EnableSsl = true;

            MailMessage mailMessage = new MailMessage();
            mailMessage.From = new MailAddress(ADR_MAIL_TALLAVO);

            mailMessage.Subject = subject;
            mailMessage.Body = body;
            mailMessage.IsBodyHtml = true;

            //on ajute des contacts à la liste d'envoi
            foreach (string mail in contacts)
            {
                if (IsValidAddressMail(mail))
                {
                    mailMessage.To.Add(mail);
                }
            }

            // Recipients are counted through mailMessage.To instead of a counter. When there are
            // none, the else branch shows an error box and returns false without sending.
            if (mailMessage.To.Count > 0)
            {
                //on tente d'envoyer le mail
                try
                {
                    smtpClient.SendAsync(mailMessage, true);
                    return true;
                }
                catch (Exception e)
                {
                    //on enregistre l'erreur dans un fichier
                    string source = HtmlBuilder.StartPageHtml("");

                    // The report is one HTML string: a centred, bold, underlined title, then a
                    // paragraph of recipients, subject and body, then a paragraph with the
                    // exception message and one with the creation time, joined by new-line tags.
                    string titre = HtmlBuilder.AddBaliseFont("Erreur lors de l'envoi d'un mail", 4, string.Empty, string.Empty);
                    //Mise en gras et souligné
                    titre = HtmlBuilder.AddBaliseUnderlined(titre);
                    titre = HtmlBuilder.AddBaliseBold(titre);
                    //centrage
                    titre = HtmlBuilder.AddBaliseCenter(titre);

                    string infos = "Données: ";
                    infos = HtmlBuilder.AddBaliseNewLine(infos);
                    string destinataires = string.Empty;
                    foreach(MailAddress to in mailMessage.To)
                    {
                        // Each address is followed by " - ", so two recipients x and y give "x - y
                        // - ", with a trailing separator.
                        destinataires += to.Address + " - ";
                    }
                    infos += "To: " + destinataires;
                    infos = HtmlBuilder.AddBaliseNewLine(infos);
                    infos += "Subject: " + mailMessage.Subject;
                    infos = HtmlBuilder.AddBaliseNewLine(infos);
                    // The body is inserted unchanged. Since the mail is HTML, its markup becomes
                    // part of the report page.
                    infos += "Content: " + mailMessage.Body;
                    infos = HtmlBuilder.AddBaliseNewLine(infos);

                    infos = HtmlBuilder.AddBaliseParagraph(infos);

                    string exceptionMessage = HtmlBuilder.AddBaliseParagraph(e.Message);
                    string date = HtmlBuilder.AddBaliseParagraph("Fichier créé le " + DateTime.Now);

                    string titreEtInfos = titre;
                    titreEtInfos = HtmlBuilder.AddBaliseNewLine(titreEtInfos);
                    titreEtInfos += infos;
                    titreEtInfos = HtmlBuilder.AddBaliseNewLine(titreEtInfos);
                    titreEtInfos += exceptionMessage;
                    titreEtInfos = HtmlBuilder.AddBaliseNewLine(titreEtInfos);
                    titreEtInfos += date;

                    source += titreEtInfos;

                    source = HtmlBuilder.EndPageHtml(source);

                    // The file name includes DateTime.Now in the current culture's default text
                    // form. The file goes to the current user's FolderOutput, which the error box
                    // below also shows.
                    ServiceProvider.GetService<IFileHandlerBasiqueService>().WriteFilePDF("RapportMailError_" + DateTime.Now, source, ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);

                    ServiceProvider.GetService<IMessageBoxService>().ShowError(Languages.lang.ErrorSendingMail + "\n" + Languages.lang.ErrorMailContactDev + "\n" + ServiceProvider.GetService<IHostProvider>().CurrentUser().FolderOutput);

                    return false;
                }
            }
            else
            {
                ServiceProvider.GetService<IMessageBoxService>().ShowError(Languages.lang.ErrorNoValidMail + "\n" + Languages.lang.ErrorMailNotSent);
                return false;
            }
        }

        /// <summary>
        /// Retourne vrai si l'adresse mail donnée est correcte quant à sa syntaxe
        /// </summary>
        /// <param name="mail"></param>
        /// <returns></returns>
        private static bool IsValidAddressMail(string mail)
        {
            bool returnValue = false;


            if (mail.IndexOf("@") > 0)
            {
                if (mail.IndexOf(".", mail.IndexOf("@") + 1) > (mail.IndexOf("@") + 1))
                {
                    if (!mail.Contains(" ") && mail.IndexOf(".") < mail.Count() - 1)
                    {
                        returnValue = true;
                    }
                }
            }
            

            return returnValue;
        }

        #endregion
    }
}
