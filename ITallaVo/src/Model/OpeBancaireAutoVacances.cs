using System;

namespace ITallaVo.Model
{
    /// <summary>
    /// Opération bancaire liée à un véhicule, faite pendant les vacances, avec le nom de l'utilisateur.
    /// </summary>
    public class OpeBancaireAutoVacances : OperationBancaireAuto
    {
        public OpeBancaireAutoVacances()
        {
        }

        public OpeBancaireAutoVacances(string categorie, string commentaire, DateTime dateOperation, string lieu, double montant,
            string nomCompteBancaire, string modeleVoiture, double kmCompteur, double litresAchetes, double soldeCompteBancaire, string nameUser)
            : base(categorie, commentaire, dateOperation, lieu, montant, nomCompteBancaire, modeleVoiture, kmCompteur, litresAchetes, soldeCompteBancaire)
        {
            NameUser = nameUser;
        }

        public string NameUser { get; set; }
    }
}
