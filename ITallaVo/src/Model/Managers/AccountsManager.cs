/*
 * Reads and writes the user's bank accounts through the XML file service. It adds the
 * CHOOSE_ACCOUNT prompt entry on reading and removes it again on writing, so screens can bind a
 * list whose first choice means no account.
 */
using System.Collections.Generic;
using System.Linq;
using ITallaVo.Services.Interfaces;

namespace ITallaVo.Model.Managers
{
    /// <summary>
    /// Comptes bancaires de l'utilisateur connecté, précédés du compte CHOOSE_ACCOUNT qui n'est
    /// jamais enregistré.
    /// </summary>
    public static class AccountsManager
    {
        #region constantes

        public static string CHOOSE_ACCOUNT = "Choisir un compte...";

        #endregion

        #region methodes

        public static Dictionary<string, CompteBancaire> ReadAllAccounts()
        {
            Dictionary<string, CompteBancaire> comptes = new Dictionary<string, CompteBancaire>();
            comptes.Add(CHOOSE_ACCOUNT, new CompteBancaire(CHOOSE_ACCOUNT, 0));
            // Dictionary.Add throws ArgumentException if the file already yields a key equal to
            // CHOOSE_ACCOUNT.
            foreach (KeyValuePair<string, CompteBancaire> compte in ServiceProvider.GetService<IFileXmlHandlerService>().ReadComptesBancaires())
            {
                comptes.Add(compte.Key, compte.Value);
            }
            return comptes;
        }

        public static void WriteAllAccounts(Dictionary<string, CompteBancaire> comptes)
        {
            // Filters on the dictionary key, not on the account's Name, so only the entry stored
            // under CHOOSE_ACCOUNT is left out.
            ServiceProvider.GetService<IFileXmlHandlerService>().WriteFileComptes(comptes.Where(c => c.Key != CHOOSE_ACCOUNT).Select(c => c.Value).ToList());
        }

        #endregion
    }
}
