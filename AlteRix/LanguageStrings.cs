/*
 * Keeps localized text as key/text rows per user name and customer license in the LocalizedStrings
 * table. All methods share the process-wide SQLiteHelper from getObject and filter by the same
 * pair, passing the user name through ValidUserName first. QueryData flattens the matching rows
 * into a key-to-text dictionary. The other methods return the raw rows, delete them, or count
 * them.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    [Table("LocalizedStrings")]
    public class LanguageStrings
    {

        /// <summary>
        /// IsLanguageStringsExist also reads its count(*) result into this property through the ID
        /// alias.
        /// </summary>
        [PrimaryKey, Column("ID"), AutoIncrement]
        public int? ID { get; set; }
        /// <summary>
        /// NOCASE collation makes UserName comparisons ignore ASCII letter case.
        /// </summary>
        [MaxLength(100), Column("UserName"), Collation("NOCASE")]
        public string UserName { get; set; }
        [MaxLength(100), Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }
        [MaxLength(200)]
        public string Key { get; set; }
        [MaxLength(500)]
        public string Text { get; set; }
        [Column("CreatedDateTime")]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// The shared instance, so every LanguageStrings object uses one connection instead of
        /// opening its own.
        /// </summary>
        private SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;


        public Dictionary<String, String> QueryData(String userName, String customerLicenseId)
        {
            Dictionary<String, String> languageStrings = new Dictionary<string, string>();
            try
            {
                var query = "Select * from LocalizedStrings where UserName=? and CustomerLicenseId=?";
                var lstLanguageStrings = sQLiteHelper.QueryDatabase<LanguageStrings>(query, userName.ValidUserName(), customerLicenseId);
                if (lstLanguageStrings != null)
                {
                    foreach (var languageStringKey in lstLanguageStrings)
                    {
                        // Dictionary.Add throws on a Key repeated for the same user and license.
                        // The catch rethrows it, so one duplicate key fails the whole call.
                        languageStrings.Add(languageStringKey.Key, languageStringKey.Text);
                    }

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return languageStrings;
        }

        /// <summary>
        /// Returns the matching rows as stored. A failed query gives an empty list.
        /// </summary>
        public List<LanguageStrings> GetLanguageStrings(string userName = null, string customerLicenseId = null)
        {
            List<LanguageStrings> languageStrings = new List<LanguageStrings>();
            try
            {
                var query = "Select * from LocalizedStrings where UserName=? and CustomerLicenseId=?";
                var lstLanguageStrings = sQLiteHelper.QueryDatabase<LanguageStrings>(query, userName.ValidUserName(), customerLicenseId);
                if (lstLanguageStrings != null)
                {
                    languageStrings = lstLanguageStrings;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return languageStrings;
        }
        /// <summary>
        /// Returns true when at least one row was removed.
        /// </summary>
        public bool DeleteLanguageStrings(string userName,string customerLicenseId)
        {
            try
            {
                var query = "delete from LocalizedStrings where UserName=? and CustomerLicenseId=?";
                return sQLiteHelper.DeleteDataByQuery<LanguageStrings>(query, userName.ValidUserName(),customerLicenseId);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        public bool IsLanguageStringsExist(string userName, string customerLicenseId)
        {
            try
            {

                // count(*) is aliased to ID so sqlite-net can map the single result row onto
                // LanguageStrings. The count always yields one row, holding 0 when nothing
                // matches. A null result from a failed query gives false.
                string query = "select count(*) as ID from LocalizedStrings where UserName=? and CustomerLicenseId=?";
                var query1 = sQLiteHelper.QueryDatabase<LanguageStrings>(query, userName.ValidUserName(), customerLicenseId);
                if (query1 != null && query1[0].ID > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
