/*
 * Maps the TouchId SQLite table: one row per licence id, the primary key, holding the user name,
 * the touch flag and when it was enabled.
 */
using System;
using SQLite;

namespace AlteRix
{
    [Table("TouchId")]
    public class TouchId
    {
        private static readonly SQLiteHelper sQLiteHelper = new SQLiteHelper();

        [MaxLength(100)]
        [Column("UserName")]
        [Collation("NOCASE")]
        public string UserName { get; set; }

        [MaxLength(100)]
        [PrimaryKey]
        [Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }

        public bool IsTouchEnabled { get; set; }

        public DateTime EnableDateTime { get; set; }

        /// <summary>
        /// Insert-or-replace on the licence-id key, so a second save for the same licence
        /// overwrites the first. Skipped when the table is missing.
        /// </summary>
        public void InsertIntoDatabase()
        {
            if (sQLiteHelper.TableExists<TouchId>("TouchId"))
            {
                sQLiteHelper.InsertOrReplace<TouchId>(this);
            }
        }

        /// <summary>
        /// Drops the whole table instead of deleting rows, so every user's setting is removed, not
        /// just one.
        /// </summary>
        public static void DeleteUser()
        {
            string query = "DROP TABLE IF EXISTS TouchId";
            sQLiteHelper.DeleteDataByQuery<TouchId>(query);
        }
    }
}
