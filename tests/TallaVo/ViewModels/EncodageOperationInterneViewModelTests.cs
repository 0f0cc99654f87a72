/*
 * Tests an internal transfer between two accounts of the connected user. A transfer to the same
 * account is refused. A valid transfer moves the amount, writes one debit and one credit
 * operation, and saves a named template when asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using TallaVo.Languages;
using TallaVo.Tests.Outils;
using TallaVo.ViewModel;
using TallaVo.ViewModel.Encodages;
using Xunit;

namespace TallaVo.Tests.TallaVo.ViewModels
{
    public class EncodageOperationInterneViewModelTests
    {
        [Fact]
        public void VirementDeplaceLeMontantEcritDeuxOperationsEtLeTemplate_MemeCompteRefuse()
        {
            using (ProgrammeTest env = new ProgrammeTest())
            {
                // The view model is created before the accounts are broadcast, so it is already
                // there to receive MAJ_COMPTES.
                EncodageOperationInterneViewModel vm = SimpleIoc.Default.GetInstance<EncodageOperationInterneViewModel>();
                env.Connecter();
                AccountsManager.WriteAllAccounts(new Dictionary<string, CompteBancaire>
                {
                    { "Courant", new CompteBancaire("Courant", 500) },
                    { "Epargne", new CompteBancaire("Epargne", 100) }
                });
                Messenger.Default.Send(AccountsManager.ReadAllAccounts(), MessengerManager.MAJ_COMPTES);

                // Debit and credit are both Courant, so the only message shown must contain
                // lang.SameAccounts.
                vm.SelectedDebitAccountKey = "Courant";
                vm.SelectedCreditAccountKey = "Courant";
                vm.Montant = "200";
                vm.Valider.Execute(null);
                Assert.Contains(lang.SameAccounts, env.MessageBox.Messages.Single());

                vm.SelectedCreditAccountKey = "Epargne";
                vm.IsNewTemplateOperation = true;
                // The template name is asked through AskInfosToUser, and MessageBoxTest answers
                // with this text.
                env.MessageBox.ReponseTexte = "Vers l'épargne";
                vm.Valider.Execute(null);

                Dictionary<string, CompteBancaire> comptes = AccountsManager.ReadAllAccounts();
                // 500 - 200 = 300 on Courant and 100 + 200 = 300 on Epargne. Today's operations
                // are the debit and then the credit, each carrying its account's balance after the
                // transfer, 300. The template keeps the debit account, the credit account and the
                // amount.
                Assert.Equal(new[] { 300.0, 300.0 }, new[] { comptes["Courant"].SoldeActu, comptes["Epargne"].SoldeActu });
                Assert.Equal(new[] { "Courant False 200 300", "Epargne True 200 300" },
                    ViewModelLocator.ServiceFileXMLHandler.ReadOperationsBancaires(DateTime.Today, DateTime.Today)
                        .Select(o => o.NomCompteBancaire + " " + o.IsCredite + " " + o.Montant + " " + o.SoldeCompteBancaire));
                OperationBancaireInterne template = ViewModelLocator.ServiceFileXMLHandler.ReadTemplatesOperationsBancairesInternes()["Vers l'épargne"];
                Assert.Equal("Courant Epargne 200", template.NomCompteBancaire + " " + template.NomCompteCredite + " " + template.Montant);
                Assert.Equal("300 €", vm.SoldeCreditAccount);
            }
        }
    }
}
