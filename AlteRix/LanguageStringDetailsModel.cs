/*
 * Pairs a string Key with its Text and also inherits the ResponseModel fields.
 */
using System;

namespace AlteRix
{
    public class LanguageStringDetailsModel:ResponseModel
    {
        #region Property

        public String Key { get; set; }

        public String Text { get; set; }

        #endregion
    }
}
