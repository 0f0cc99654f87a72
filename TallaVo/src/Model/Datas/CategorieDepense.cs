namespace TallaVo.Model.Datas
{
    /// <summary>
    /// Totals of one spending category for the statistics. Debits are held as negative amounts,
    /// and the display strings and colour code are set by the view model.
    /// </summary>
    public class CategorieDepense
    {
        #region attributs

        string _nomCategorie;
        double _totalCredit;
        double _totalDebit;
        string _totalCreditAffiche;
        string _totalDebitAffiche;
        string _totalGlobal;
        string _codeForegroundTotal;

        #endregion


        #region constructeurs

        public CategorieDepense(string nomCategorie)
        {
            NomCategorie = nomCategorie;
        }

        /// <summary>
        /// The first amount of the category: a negative amount is a debit, any other a credit.
        /// </summary>
        public CategorieDepense(string nomCategorie, double montant)
        {
            NomCategorie = nomCategorie;
            if (montant >= 0)
                TotalCredit = montant;
            else
                TotalDebit = montant;
        }

        #endregion


        #region accesseurs

        public string NomCategorie
        {
            get { return _nomCategorie; }
            set { _nomCategorie = value; }
        }

        public double TotalCredit
        {
            get { return _totalCredit; }
            set { _totalCredit = value; }
        }

        public double TotalDebit
        {
            get { return _totalDebit; }
            set { _totalDebit = value; }
        }

        public string TotalCreditAffiche
        {
            get { return _totalCreditAffiche; }
            set { _totalCreditAffiche = value; }
        }

        public string TotalDebitAffiche
        {
            get { return _totalDebitAffiche; }
            set { _totalDebitAffiche = value; }
        }

        public string TotalGlobal
        {
            get { return _totalGlobal; }
            set { _totalGlobal = value; }
        }

        public string CodeForegroundTotal
        {
            get { return _codeForegroundTotal; }
            set { _codeForegroundTotal = value; }
        }

        #endregion

    }
}
