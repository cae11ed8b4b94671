/*
 * Maps the UserLoggedInDetails SQLite table of saved logins and holds the queries the login view
 * models run on it. A record instance is filled and then inserted. The lookups build SQL with the
 * user name passed through StringExtensionClass.ValidUserName and every other value through
 * EscapeSqlValue. User names compare case-insensitively, and both list queries return the newest
 * rows first by CreatedDateTime.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace AlteRix
{
    [Table("UserLoggedInDetails")]
    public class UserLoggedInDetails
    {
        private SQLiteHelper sQLiteHelper = new SQLiteHelper();

        [PrimaryKey]
        [Column("ID")]
        [AutoIncrement]
        public int? ID { get; set; }

        [MaxLength(100)]
        [Column("UserName")]
        [Collation("NOCASE")]
        public string UserName { get; set; }

        [MaxLength(100)]
        [Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }

        [MaxLength(100)]
        public string Password { get; set; }

        public bool IsRemembered { get; set; }

        public string CurrentProfileId { get; set; }

        public DateTime CreatedDateTime { get; set; }

        [MaxLength(100)]
        public string EntropyInstanceName { get; set; }

        /// <summary>
        /// Uses a plain Insert rather than InsertOrReplace, and does nothing when the table is
        /// missing.
        /// </summary>
        public void InsertLoggedInUser()
        {
            if (sQLiteHelper.TableExists<UserLoggedInDetails>("UserLoggedInDetails"))
            {
                sQLiteHelper.Insert<UserLoggedInDetails>(this);
            }
        }

        /// <summary>
        /// Returns the first row for the pair. When the table is missing or nothing matches, it
        /// returns a new empty record with a null ID. Query errors are rethrown.
        /// </summary>
        public UserLoggedInDetails GetLoggedInUser(string userName, string customerLicenseId)
        {
            UserLoggedInDetails user = new UserLoggedInDetails();
            try
            {
                if (sQLiteHelper.TableExists<UserLoggedInDetails>("UserLoggedInDetails"))
                {
                    string query = string.Format("Select * from UserLoggedInDetails where UserName='{0}' and CustomerLicenseId='{1}'",
                        StringExtensionClass.ValidUserName(userName), EscapeSqlValue(customerLicenseId));
                    List<UserLoggedInDetails> users = sQLiteHelper.QueryDatabase<UserLoggedInDetails>(query);
                    if (users != null && users.Count > 0)
                    {
                        user = users[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return user;
        }

        /// <summary>
        /// Sets CurrentProfileId on every row for the pair, with the escaped profile id placed as
        /// format argument {2}. Returns the first row the helper gives back, or a new empty record.
        /// </summary>
        public UserLoggedInDetails UpadateProfileId(string userName, string customerLicenseId, string profileId)
        {
            UserLoggedInDetails user = new UserLoggedInDetails();
            try
            {
                if (sQLiteHelper.TableExists<UserLoggedInDetails>("UserLoggedInDetails"))
                {
                    string query = string.Format("Update UserLoggedInDetails set CurrentProfileId='{2}'  where UserName='{0}' and CustomerLicenseId='{1}'",
                        StringExtensionClass.ValidUserName(userName), EscapeSqlValue(customerLicenseId), EscapeSqlValue(profileId));
                    List<UserLoggedInDetails> users = sQLiteHelper.QueryDatabase<UserLoggedInDetails>(query);
                    if (users != null && users.Count > 0)
                    {
                        user = users[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return user;
        }

        /// <summary>
        /// Returns only rows with IsRemembered=1, newest first. Returns an empty list, not null,
        /// when there are none or the table is missing. Errors are rethrown.
        /// </summary>
        public List<UserLoggedInDetails> GetRememberedUsers()
        {
            List<UserLoggedInDetails> rememberedUsers = new List<UserLoggedInDetails>();
            try
            {
                if (sQLiteHelper.TableExists<UserLoggedInDetails>("UserLoggedInDetails"))
                {
                    string query = "Select * from UserLoggedInDetails where IsRemembered=1 order by CreatedDateTime desc";
                    List<UserLoggedInDetails> users = sQLiteHelper.QueryDatabase<UserLoggedInDetails>(query);
                    if (users != null && users.Count > 0)
                    {
                        rememberedUsers = users;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rememberedUsers;
        }

        /// <summary>
        /// Returns all rows newest first, so index 0 is the most recently saved user. Unlike
        /// GetRememberedUsers, any exception is swallowed and gives an empty list.
        /// </summary>
        public List<UserLoggedInDetails> GetLoggedInUsers()
        {
            List<UserLoggedInDetails> loggedInUsers = new List<UserLoggedInDetails>();
            try
            {
                if (sQLiteHelper.TableExists<UserLoggedInDetails>("UserLoggedInDetails"))
                {
                    string query = "Select * from UserLoggedInDetails order by CreatedDateTime desc";
                    List<UserLoggedInDetails> users = sQLiteHelper.QueryDatabase<UserLoggedInDetails>(query);
                    if (users != null && users.Count > 0)
                    {
                        loggedInUsers = users;
                    }
                }
            }
            catch (Exception)
            {
            }
            return loggedInUsers;
        }

        /// <summary>
        /// Deletes every row for the pair and returns the helper's bool result. Errors are
        /// rethrown.
        /// </summary>
        public bool DeleteLoggedInUser(string userName, string customerLicenseId)
        {
            try
            {
                string query = string.Format("delete from UserLoggedInDetails where UserName='{0}' and CustomerLicenseId='{1}'",
                    StringExtensionClass.ValidUserName(userName), EscapeSqlValue(customerLicenseId));
                return sQLiteHelper.DeleteDataByQuery<UserLoggedInDetails>(query);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The count is aliased as ID so it lands in the ID property of the first result row.
        /// Returns true when that count is above zero.
        /// </summary>
        public bool IsUserLoggedIn(string userName, string customerLicenseId)
        {
            try
            {
                string query = string.Format("select count(*) as ID from UserLoggedInDetails where UserName='{0}' and CustomerLicenseId='{1}'",
                    StringExtensionClass.ValidUserName(userName), EscapeSqlValue(customerLicenseId));
                List<UserLoggedInDetails> result = sQLiteHelper.QueryDatabase<UserLoggedInDetails>(query);
                if (result != null && result[0].ID > 0)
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

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQL literal; for example, it's
        /// becomes it''s. Null stays null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
