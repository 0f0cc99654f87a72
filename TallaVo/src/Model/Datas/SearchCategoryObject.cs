/*
 * Carries the criteria of a category search as independent settable properties: a From/To date
 * range, a Category string, the IsVacances and IsOtherPeriods flags and a UserLinked string.
 */
using System;

namespace TallaVo.Model.Datas
{
    public class SearchCategoryObject
    {
        #region Attributs

        /// <summary>
        /// No defaults or checks are applied, so unset dates stay at DateTime.MinValue, unset
        /// strings stay null, and From may be later than To.
        /// </summary>
        DateTime _from;
        DateTime _to;
        string _category;
        bool _isVacances;
        bool _isOtherPeriods;
        string _userLinked;

        #endregion



        #region Accesseurs

        public DateTime From
        {
            get { return _from;  }
            set { _from = value; }
        }

        public DateTime To
        {
            get { return _to; }
            set { _to = value; }
        }

        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public bool IsVacances
        {
            get { return _isVacances; }
            set { _isVacances = value; }
        }

        public bool IsOtherPeriods
        {
            get { return _isOtherPeriods; }
            set { _isOtherPeriods = value; }
        }

        public string UserLinked
        {
            get { return _userLinked; }
            set { _userLinked = value; }
        }

        #endregion
    }
}
