/*
 * Holds one forecast's account, length in months and name, all set by the constructor and left
 * open to change through plain get/set properties with no checks.
 */
using ITallaVo.Model;

namespace TallaVo.Model.Datas
{
    /// <summary>
    /// Financial forecast of an account over a number of months. Used as a dictionary key with
    /// reference equality.
    /// </summary>
    public class PrevisionFinanciere
    {
        #region attributs

        /// <summary>
        /// The account is kept by reference, since CompteBancaire is a class, so later changes to
        /// that account show through this forecast.
        /// </summary>
        CompteBancaire _compteConcerne;
        int _dureeMois;
        string _name;

        #endregion


        #region constructeur

        public PrevisionFinanciere(CompteBancaire compteConcerne, int dureeMois, string name)
        {
            CompteConcerne = compteConcerne;
            // No range check is made, so zero or a negative month count is stored as given.
            DureeMois = dureeMois;
            Name = name;
        }

        #endregion


        #region accesseurs

        public CompteBancaire CompteConcerne
        {
            get { return _compteConcerne; }
            set { _compteConcerne = value; }
        }

        public int DureeMois
        {
            get { return _dureeMois; }
            set { _dureeMois = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion

    }
}
