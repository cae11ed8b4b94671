/*
 * Provides a culture-aware, case-insensitive test of whether one string contains another.
 */
using System;
using System.Globalization;

namespace AlteRix
{
    public class SharedUtility
    {

        public SharedUtility()
        {
        }

        /// <summary>
        /// Returns false when either input is null or empty. Otherwise "Pump Room" with "room"
        /// gives true. The culture comes from DefaultLanguage, or "en-GB" when none is set.
        /// </summary>
        public static bool CompareStrings(string str1, string str2)
        {
            if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
            {
                return false;
            }
            else
            {
                var defaultCultureInfo = SharedAppManager.Instance.DefaultLanguage ?? "en-GB";
                var cultureInfo = new CultureInfo(defaultCultureInfo);
                return (cultureInfo.CompareInfo.IndexOf(str1, str2, CompareOptions.IgnoreCase) >= 0);
            }
        }
    }
}
