/*
 * Keeps a short per-screen history of search text in the RecentSearch table, grouped by the screen
 * names in RecentSearchScreen. InsertDataToSQLite removes an existing copy of the same text, trims
 * the first returned entry once a screen holds five, and then writes the new row. List reads a
 * screen's history back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace AlteRix
{
    /// <summary>
    /// These values are stored in RSScreenName to keep each screen's history apart.
    /// </summary>
    public static class RecentSearchScreen
    {
        public static string AuditList = "RSAuditList";
        public static string AuditDetail = "RSAuditDetail";
        public static string Task = "RSTask";
    }
    [Table("RecentSearch")]
    public class RecentSearch
    {
        [MaxLength(500)]
        public String Text { get; set; }

        [MaxLength(500), NotNull]
        public String RSScreenName { get; set; }

        private readonly SQLiteHelper sQLiteHelper = new SQLiteHelper();
        /// <summary>
        /// Example with screen entries [a,b,c,d,e]: inserting c deletes the old c, leaving four,
        /// then inserts c again. Inserting f finds five entries, deletes a (the first row
        /// returned), then inserts f. The insert and the completion callback run even when the
        /// table check fails.
        /// </summary>
        public void InsertDataToSQLite(Action completion)
        {
            List<RecentSearch> dataArray = new List<RecentSearch>();
            if (sQLiteHelper.TableExists<RecentSearch>("RecentSearch"))
            {
                string query = "SELECT * FROM RecentSearch WHERE RSScreenName=?";
                dataArray = sQLiteHelper.QueryDatabase<RecentSearch>(query, RSScreenName);
                List<RecentSearch> search = dataArray.Where(item => item.Text == Text).ToList();
                if (search != null && search.Count == 1)
                {
                    DeleteThisEntry();
                    dataArray.Remove(search[0]);
                }
                if (dataArray != null && dataArray.Count == 5)
                {
                    DeleteTop(dataArray);
                }
            }
            // The table maps no primary key, so there is no key conflict to replace and a new row
            // is added.
            sQLiteHelper.InsertOrReplace(this);
            completion?.Invoke();
        }

        /// <summary>
        /// Returns the screen's rows in the order SQLite returns them, or null when the query
        /// fails.
        /// </summary>
        public static List<RecentSearch> List(string screenName)
        {
            var sqllite = new SQLiteHelper();
            String query = "SELECT * FROM RecentSearch WHERE RSScreenName=?";

            try
            {
                var result = sqllite.QueryDatabase<RecentSearch>(query, screenName);
                return result;
            }
            catch
            {
                return null;
            }
        }

        private void DeleteThisEntry()
        {
            string query = "DELETE FROM RecentSearch where Text=? AND RSScreenName=?";
            sQLiteHelper.DeleteDataByQuery<RecentSearch>(query, Text, RSScreenName);
        }

        /// <summary>
        /// Deletes every row with the first entry's text and screen name, not just a single row.
        /// </summary>
        private void DeleteTop(List<RecentSearch> recentSearches)
        {
            var firstItem = recentSearches[0];
            string query = "DELETE FROM RecentSearch where Text=? AND RSScreenName=?";
            sQLiteHelper.DeleteDataByQuery<RecentSearch>(query, firstItem.Text, firstItem.RSScreenName);
        }
    }
}
