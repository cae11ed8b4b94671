/*
 * Maps the UserDefaultLocation SQLite table and provides its own insert, lookup, delete and
 * existence check, all keyed on user name and licence id. Each query builds SQL text with the user
 * name passed through StringExtensionClass.ValidUserName and the licence id through
 * EscapeSqlValue. The queries run on a SQLiteHelper created for each instance.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace AlteRix
{
    [Table("UserDefaultLocation")]
    public class UserDefaultLocation
    {
        private SQLiteHelper sQLiteHelper = new SQLiteHelper();

        [PrimaryKey]
        [Column("ID")]
        [AutoIncrement]
        public int ID { get; set; }

        [MaxLength(100)]
        [Column("UserName")]
        [Collation("NOCASE")]
        public string UserName { get; set; }

        [MaxLength(100)]
        [Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }

        [MaxLength(100)]
        public string Name { get; set; }

        public int LocId { get; set; }

        public int ParentId { get; set; }

        public string Type { get; set; }

        [Column("CreatedDateTime")]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Copies every column except ID into a new object, so the caller's ID is never written.
        /// Nothing is written when the table is missing.
        /// </summary>
        public void InsertData(UserDefaultLocation user)
        {
            UserDefaultLocation location = new UserDefaultLocation
            {
                UserName = user.UserName,
                CustomerLicenseId = user.CustomerLicenseId,
                Name = user.Name,
                LocId = user.LocId,
                ParentId = user.ParentId,
                Type = user.Type,
                DateTime = user.DateTime
            };
            if (sQLiteHelper.TableExists<UserDefaultLocation>("UserDefaultLocation"))
            {
                sQLiteHelper.InsertOrReplace<UserDefaultLocation>(location);
            }
        }

        /// <summary>
        /// Returns the first matching row. When the table is missing or nothing matches, it returns
        /// a new empty object (ID 0, null strings), so the result is never null. The select leaves
        /// out ID and CreatedDateTime, so those keep their default values in the result. Errors are
        /// rethrown.
        /// </summary>
        public UserDefaultLocation QueryData(string userName, string customerLicenseId)
        {
            UserDefaultLocation location = new UserDefaultLocation();
            try
            {
                if (sQLiteHelper.TableExists<UserDefaultLocation>("UserDefaultLocation"))
                {
                    string query = string.Format("Select Name,LocId,ParentId,Type,UserName,CustomerLicenseId from UserDefaultLocation where UserName='{0}' and CustomerLicenseId='{1}'",
                        StringExtensionClass.ValidUserName(userName), EscapeSqlValue(customerLicenseId));
                    List<UserDefaultLocation> locations = sQLiteHelper.QueryDatabase<UserDefaultLocation>(query);
                    if (locations != null && locations.Count > 0)
                    {
                        location = locations[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return location;
        }

        /// <summary>
        /// Deletes every row for the pair and returns the helper's result. Unlike the other methods
        /// here, it does not first check that the table exists.
        /// </summary>
        public bool DeleteData(string userName, string customerLicenseId)
        {
            try
            {
                string query = string.Format("delete from UserDefaultLocation where UserName='{0}' and CustomerLicenseId='{1}'",
                    StringExtensionClass.ValidUserName(userName), EscapeSqlValue(customerLicenseId));
                return sQLiteHelper.DeleteDataByQuery<UserDefaultLocation>(query);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The count is aliased as ID so it maps onto the ID property of the single result row.
        /// Returns true when the count is above zero, and false when it is zero or the table is
        /// missing.
        /// </summary>
        public bool UserDefaultLocationExists(string userName, string customerLicenseId)
        {
            try
            {
                if (sQLiteHelper.TableExists<UserDefaultLocation>("UserDefaultLocation"))
                {
                    string query = string.Format("select count(*) as ID from UserDefaultLocation where UserName='{0}' and CustomerLicenseId='{1}'",
                        StringExtensionClass.ValidUserName(userName), EscapeSqlValue(customerLicenseId));
                    List<UserDefaultLocation> result = sQLiteHelper.QueryDatabase<UserDefaultLocation>(query);
                    if (result != null && result[0].ID > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQL literal; null passes through
        /// as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
