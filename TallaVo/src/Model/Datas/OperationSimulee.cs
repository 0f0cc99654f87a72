/*
 * Plain data for one simulated operation. Each property is a thin wrapper over a private field,
 * with no change notification and no validation, so the amount, the period and the flags are kept
 * exactly as the caller sets them.
 */
using System;

namespace TallaVo.Model.Datas
{
    /// <summary>
    /// Operation of a simulation. Periode is the number of occurrences per year (1, 4 or 12).
    /// </summary>
    public class OperationSimulee
    {
        #region attributs

        string _description;
        double _montant;
        bool _isCredite;
        int _periode;
        bool _isUsed;
        DateTime _dateOperation;

        #endregion


        #region constructeurs

        /// <summary>
        /// The short constructor leaves IsCredite and IsUsed false and DateOperation at
        /// DateTime.MinValue, so such an operation is an unused debit with no date.
        /// </summary>
        public OperationSimulee(string description, double montant, int periode)
        {
            Description = description;
            Montant = montant;
            Periode = periode;
        }

        public OperationSimulee(string description, double montant, bool isCredite, int periode, bool isUsed, DateTime dateOperation)
        {
            Description = description;
            Montant = montant;
            IsCredite = isCredite;
            Periode = periode;
            IsUsed = isUsed;
            DateOperation = dateOperation;
        }

        #endregion


        #region accesseurs

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public double Montant
        {
            get { return _montant; }
            set { _montant = value; }
        }

        public bool IsCredite
        {
            get { return _isCredite; }
            set { _isCredite = value; }
        }

        /// <summary>
        /// Any int is accepted, including 0 or a negative value; the 1, 4 or 12 range is not
        /// enforced by this class.
        /// </summary>
        public int Periode
        {
            get { return _periode; }
            set { _periode = value; }
        }

        public bool IsUsed
        {
            get { return _isUsed; }
            set { _isUsed = value; }
        }

        public DateTime DateOperation
        {
            get { return _dateOperation; }
            set { _dateOperation = value; }
        }

        #endregion

    }
}
