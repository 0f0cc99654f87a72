using System;
using ITallaVo.Model;

namespace TallaVo.Model.Datas
{
    /// <summary>
    /// Display copy of an account. The balance string is computed once in the constructor; the
    /// colour code is set by the view model.
    /// </summary>
    public class CompteBancaireAffiche: CompteBancaire
    {
        #region attributs

        string _soldeAffiche;
        string _codeForeground;

        #endregion


        #region constructeurs

        public CompteBancaireAffiche(string name, double soldeActu)
            : base(name, soldeActu)
        {
            SoldeAffiche = Math.Round(SoldeActu, 2) + " €";
        }

        public CompteBancaireAffiche(string name, double soldeActu, string numeroCompte, bool isPlacement)
            : base(name, soldeActu)
        {
            NumeroCompte = numeroCompte;
            IsPlacement = isPlacement;
            SoldeAffiche = Math.Round(SoldeActu, 2) + " €";
        }

        #endregion


        #region accesseurs

        public string SoldeAffiche
        {
            get { return _soldeAffiche; }
            set { _soldeAffiche = value; }
        }

        public string CodeForeground
        {
            get { return _codeForeground; }
            set { _codeForeground = value; }
        }

        #endregion

    }
}
