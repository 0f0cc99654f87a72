/*
 * Wraps an OperationBancaire in a display copy: the constructor copies the source's fields,
 * formats the amount and the account balance as text rounded to two decimals with a euro sign, and
 * picks a colour code for each, one for zero or positive values and another for negative ones. The
 * four added properties are plain get/set fields, so the text and colours are not recomputed if
 * Montant or SoldeCompteBancaire change after construction.
 */
using System;
using ITallaVo.Model;

namespace TallaVo.Model.Datas
{
    public class OperationBancaireAffichee: OperationBancaire
    {
        #region attributs

        string _montantAffiche;
        string _codeForegroundMontant;
        string _soldeAffiche;
        string _codeForegroundSolde;

        #endregion


        #region constructeur

        public OperationBancaireAffichee(OperationBancaire ope)
        {
            Categorie = ope.Categorie;
            Commentaire = ope.Commentaire;
            DateOperation = ope.DateOperation;
            IsCredite = ope.IsCredite;
            Lieu = ope.Lieu;
            Montant = ope.Montant;
            NomCompteBancaire = ope.NomCompteBancaire;
            PdfLinked = ope.PdfLinked;
            SoldeCompteBancaire = ope.SoldeCompteBancaire;

            // The value is rounded and then concatenated, so a Montant of -12.3456 gives "-12.35
            // €", with the current culture's decimal separator.
            MontantAffiche = Math.Round(Montant, 2) + " €";
            SoldeAffiche = Math.Round(SoldeCompteBancaire, 2) + " €";

            if (Montant >= 0)
                CodeForegroundMontant = "#FF000000";
            else
                CodeForegroundMontant = "#FFB80404";

            if (SoldeCompteBancaire >= 0)
                CodeForegroundSolde = "#FF000000";
            else
                CodeForegroundSolde = "#FFB80404";
        }

        #endregion


        #region accesseurs

        public string MontantAffiche
        {
            get { return _montantAffiche; }
            set { _montantAffiche = value; }
        }

        public string CodeForegroundMontant
        {
            get { return _codeForegroundMontant; }
            set { _codeForegroundMontant = value; }
        }

        public string SoldeAffiche
        {
            get { return _soldeAffiche; }
            set { _soldeAffiche = value; }
        }

        public string CodeForegroundSolde
        {
            get { return _codeForegroundSolde; }
            set { _codeForegroundSolde = value; }
        }

        #endregion

    }
}
