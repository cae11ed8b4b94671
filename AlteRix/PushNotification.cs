/*
 * Stores device tokens in the PushNotification table, each with the owning user name and whether
 * notifications are on. The static methods share one SQLiteHelper across all calls. Reads fall
 * back to an empty string, false, or an empty object when no row matches. Most lookups pass the
 * user name through ValidUserName, while DeleteUser and IsTableExists pass it unchanged.
 */
using System;
using SQLite;

namespace AlteRix
{
    [Table("PushNotification")]
    public class PushNotification
    {

        /// <summary>
        /// The device token is the primary key, so inserting a token that is already stored breaks
        /// the key constraint and the insert throws.
        /// </summary>
        [PrimaryKey, Column("DeviceToken"), MaxLength(100)]
        public string DeviceToken { get; set; }

        /// <summary>
        /// NOCASE collation makes UserName comparisons ignore ASCII letter case.
        /// </summary>
        [MaxLength(100), Column("UserName"), Collation("NOCASE")]
        public string UserName { get; set; }
        public bool IsNotificationEnabled { get; set; }

        /// <summary>
        /// Static, so one connection serves every instance and every call.
        /// </summary>
        private static readonly SQLiteHelper sQLiteHelper = new SQLiteHelper();

        /// <summary>
        /// Inserts this object itself. An exception from a duplicate DeviceToken is not caught
        /// here.
        /// </summary>
        public void InsertIntoDatabase()
        {
            if (sQLiteHelper.TableExists<PushNotification>("PushNotification"))
            {
                sQLiteHelper.Insert<PushNotification>(this);
            }
        }

        /// <summary>
        /// Removes every row for the user. Any exception is swallowed, so callers get no signal of
        /// failure.
        /// </summary>
        public static void DeleteUser(string UserName)
        {
            try
            {
                string query = "Delete from PushNotification where UserName = ? ";
                sQLiteHelper.DeleteDataByQuery<PushNotification>(query, UserName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the first row returned for the user. Returns false when the table check fails or no
        /// row exists.
        /// </summary>
        public static bool IsPushNotificationEnabledInDB(string userName)
        {
            var isPushNotificationEnabled = false;



            if (sQLiteHelper.TableExists<PushNotification>("PushNotification"))
            {
                PushNotification pushNotification = new PushNotification();
                string query = "Select DeviceToken,IsNotificationEnabled from PushNotification  where UserName=?";
                var lstpushNotification = sQLiteHelper.QueryDatabase<PushNotification>(query, userName.ValidUserName());
                if (lstpushNotification != null && lstpushNotification.Count > 0)
                {
                    pushNotification = lstpushNotification[0];
                    isPushNotificationEnabled = pushNotification.IsNotificationEnabled;
                }
            }

            return isPushNotificationEnabled;
        }

        /// <summary>
        /// Sets a new token and flag on all of the user's rows, running the statement through
        /// QueryDatabase. The result is the first row that call yields, or a new empty
        /// PushNotification when it yields none or null.
        /// </summary>
        public static PushNotification UpdateTokenFromDB(string userName, string deviceToken,bool notificationStatus)
        {
            PushNotification pushNotification = new PushNotification();
            try
            {
                if (sQLiteHelper.TableExists<PushNotification>("PushNotification"))
                {
                    var query = "Update PushNotification set DeviceToken=?, IsNotificationEnabled=?  where UserName=?";
                    var lstpushNotification = sQLiteHelper.QueryDatabase<PushNotification>(query, deviceToken, notificationStatus, userName.ValidUserName());
                    if (lstpushNotification != null && lstpushNotification.Count > 0)
                    {
                        pushNotification = lstpushNotification[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pushNotification;
        }

        /// <summary>
        /// An empty string means no row was found for the user.
        /// </summary>
        public static string CheckDeviceTokenFromDB(string userName)
        {
            string deviceToken = "";
            if (sQLiteHelper.TableExists<PushNotification>("PushNotification"))
            {
                PushNotification pushNotification = new PushNotification();
                string query = "Select DeviceToken from PushNotification  where UserName=?";
                var lstpushNotification = sQLiteHelper.QueryDatabase<PushNotification>(query, userName.ValidUserName());
                if (lstpushNotification != null && lstpushNotification.Count > 0)
                {
                    pushNotification = lstpushNotification[0];
                    deviceToken = pushNotification.DeviceToken;

                }
            }

            return deviceToken;
        }

        /// <summary>
        /// Returns true only when at least one row holds this exact user name. The table check may
        /// create the table first.
        /// </summary>
        public static bool IsTableExists(string userName)
        {
            if (sQLiteHelper.TableExists<PushNotification>("PushNotification"))
            {
                var query = "Select DeviceToken from PushNotification  where UserName=?";
                var lstpushNotification = sQLiteHelper.QueryDatabase<PushNotification>(query, userName);
                if (lstpushNotification != null && lstpushNotification.Count > 0)
                {
                    return true;
                }

            }
            return false;
        }
    }

}
