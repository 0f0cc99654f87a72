/*
 * Extends OperationBancaire with a NameUser field, which the full constructor fills together with
 * the inherited values.
 */
using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Opération bancaire faite pendant les vacances, avec le nom de l'utilisateur.
    /// </summary>
    public class OpeBancaireVacances : OperationBancaire
    {
        /// <summary>
        /// Leaves every property at its default, and the caller sets them afterwards.
        /// </summary>
        public OpeBancaireVacances()
        {
        }

        /// <summary>
        /// Sets the inherited properties one by one. PdfLinked is not among the parameters and
        /// stays null.
        /// </summary>
        public OpeBancaireVacances(string nomCompteBancaire, bool isCredite, double montant, string categorie, string lieu,
            string commentaire, DateTime dateOperation, double soldeCompteBancaire, string nameUser)
        {
            NomCompteBancaire = nomCompteBancaire;
            IsCredite = isCredite;
            Montant = montant;
            Categorie = categorie;
            Lieu = lieu;
            Commentaire = commentaire;
            DateOperation = dateOperation;
            SoldeCompteBancaire = soldeCompteBancaire;
            NameUser = nameUser;
        }

        public string NameUser { get; set; }
    }
}
