using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Opération bancaire liée à un véhicule (carburant, entretien, autres).
    /// </summary>
    public class OperationBancaireAuto : OperationBancaire
    {
        #region constructeurs

        public OperationBancaireAuto()
        {
        }

        public OperationBancaireAuto(string categorie, string commentaire, DateTime dateOperation, string lieu, double montant,
            string nomCompteBancaire, string modeleVoiture, double kmCompteur, double litresAchetes, double soldeCompteBancaire)
        {
            Categorie = categorie;
            Commentaire = commentaire;
            DateOperation = dateOperation;
            Lieu = lieu;
            Montant = montant;
            NomCompteBancaire = nomCompteBancaire;
            ModeleVoiture = modeleVoiture;
            KmCompteur = kmCompteur;
            LitresAchetes = litresAchetes;
            SoldeCompteBancaire = soldeCompteBancaire;
        }

        #endregion


        #region accesseurs

        public string ModeleVoiture { get; set; }
        public double LitresAchetes { get; set; }
        public double KmCompteur { get; set; }

        #endregion


        #region methodes

        /// <summary>
        /// Le détail que montrent les écrans ("Plus d'infos") : une ligne par donnée, le montant tel
        /// que l'écran l'affiche (un débit y est déjà rendu négatif).
        /// </summary>
        public override string ToString()
        {
            return "Date: " + DateOperation.ToShortDateString()
                + "\nCatégorie: " + Categorie
                + "\nMontant: " + Montant + " €"
                + "\nCompte: " + NomCompteBancaire
                + "\nVéhicule: " + ModeleVoiture
                + "\nKm au compteur: " + KmCompteur
                + "\nLitres achetés: " + LitresAchetes
                + "\nLieu: " + Lieu;
        }

        #endregion
    }
}
