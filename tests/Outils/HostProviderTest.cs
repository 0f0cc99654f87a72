using System;
using System.Collections.Generic;
using ITallaVo.Model;
using ITallaVo.Model.Managers;
using ITallaVo.Services.Interfaces;

namespace TallaVo.Tests.Outils
{
    /// <summary>
    /// IHostProvider de test : utilisateur et version choisis par le test.
    /// </summary>
    public class HostProviderTest : IHostProvider
    {
        public User Utilisateur { get; set; }

        public Version Version { get; set; } = new Version(1, 0, 0);

        public Version CurrentVersion() { return this.Version; }

        public User CurrentUser() { return this.Utilisateur; }

        public void ModifierSoldeCompteBancaire(CompteBancaire cpte)
        {
            Dictionary<string, CompteBancaire> comptes = AccountsManager.ReadAllAccounts();
            comptes[cpte.Name].SoldeActu = cpte.SoldeActu;
            AccountsManager.WriteAllAccounts(comptes);
        }
    }
}
