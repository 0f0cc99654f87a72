using System;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model.Errors;
using ITallaVo.Model.Managers;
using ITallaVo.Services;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using Xunit;

namespace TallaVo.Tests.Bibliotheque
{
    public class ErreursEtCalculsTests
    {
        [Fact]
        public void FichierIllisible_ErreurEcriteMontreeEtEnvoyeeAuSupport()
        {
            using (ProgrammeTest env = new ProgrammeTest())
            {
                env.Connecter();
                TallaVoException envoyee = null;
                // The handler is registered before the bad read so that it captures the exception
                // that would otherwise be mailed to support.
                Messenger.Default.Register<TallaVoException>(this, MessengerManager.SEND_ERROR_MAIL, ex => envoyee = ex);
                // An unclosed element makes the accounts file unparsable, which forces the read
                // down its error path.
                File.WriteAllText(FilesManager.GetPathUserParametres() + FilesManager.FILECPTESBANCAIRES + FilesManager.XML_CODE, "<Comptes><Compte>");

                Assert.Empty(ViewModelLocator.ServiceFileXMLHandler.ReadComptesBancaires());

                Assert.Equal("Une erreur est survenue lors de la récupération des comptes bancaires.", Assert.Single(env.MessageBox.Messages));
                Assert.Equal("ICG-014", envoyee.CustomMessage);
                string erreurs = File.ReadAllText(FilesManager.GetPathUser() + FilesManager.FILEERREURS + ".txt");
                Assert.Contains("ICG-014\r\n" + envoyee.Message, erreurs);
            }
        }

        [Fact]
        public void CalculerExpressionBasique_ExpressionOuTexte()
        {
            CalculManager calcul = new CalculManager();

            // A comma is the decimal separator here. The last argument compares to 10 decimal
            // places.
            Assert.Equal(12.555, calcul.CalculerExpressionBasique("10+2,555"), 10);
            Assert.Equal(-4.5, calcul.CalculerExpressionBasique("-(1,5+3)*2/2"), 10);
            Assert.Throws<FormatException>(() => calcul.CalculerExpressionBasique("dix"));
            // An unbalanced parenthesis is rejected with the same exception as plain text.
            Assert.Throws<FormatException>(() => calcul.CalculerExpressionBasique("(2+3"));
        }
    }
}
