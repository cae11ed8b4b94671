/*
 * Saves location data as a JSON string per user name and customer license in the LocationData
 * table. It reads back the first matching row and deletes rows by the same pair. Each method first
 * lets TableExists create the table if needed, and each instance owns its own SQLiteHelper
 * connection.
 */
using System;
using SQLite;

namespace AlteRix
{
    [Table("LocationData")]
    public class LocationData
    {
        [PrimaryKey, Column("ID"), AutoIncrement]
        public int ID { get; set; }
        [MaxLength(100), Column("UserName"), Collation("NOCASE")]
        public string UserName { get; set; }
        [MaxLength(100), Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }
        [MaxLength(8000)]
        public string LocationJsonData { get; set; }
        [Column("CreatedDateTime")]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Created per instance, so the objects sqlite-net builds for query rows each open a
        /// connection too.
        /// </summary>
        private SQLiteHelper sQLiteHelper = new SQLiteHelper();

        /// <summary>
        /// Copies the fields into a new object so the autoincrement key is assigned fresh. Returns
        /// the helper's inserted-row count, 1 on success, or 0 when the table check fails.
        /// </summary>
        public int InsertData(LocationData location)
        {
            int id = 0;
            LocationData locationdata = new LocationData()
            {
                UserName = location.UserName,
                CustomerLicenseId = location.CustomerLicenseId,
                LocationJsonData = location.LocationJsonData,
                DateTime = location.DateTime
            };
            if (sQLiteHelper.TableExists<LocationData>("LocationData"))
            {
                id = sQLiteHelper.Insert<LocationData>(locationdata);

            }
            return id;
        }

        public LocationData QueryData(string userName, string customerLicenseId)
        {
            LocationData lcoationdata = new LocationData();
            try
            {
                if (sQLiteHelper.TableExists<LocationData>("LocationData"))
                {
                    // ID and DateTime are not selected, so the returned object has ID 0 and a
                    // default DateTime. With several rows for the pair, only the first one
                    // returned is used. With none, an empty LocationData comes back rather than
                    // null.
                    var query = "Select UserName,CustomerLicenseId,LocationJsonData  from LocationData where UserName=? and CustomerLicenseId=?";
                    var locationdata = sQLiteHelper.QueryDatabase<LocationData>(query, userName.ValidUserName(), customerLicenseId);
                    if (locationdata != null && locationdata.Count > 0)
                    {
                        lcoationdata = locationdata[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lcoationdata;
        }
        /// <summary>
        /// Returns false when the table check fails or no row matched.
        /// </summary>
        public bool DeleteData(string userName,string customerLicenseId)
        {
            bool success = false;
            try
            {
                if (sQLiteHelper.TableExists<LocationData>("LocationData"))
                {
                    var query = "delete from LocationData where UserName=? and CustomerLicenseId=?";
                    success = sQLiteHelper.DeleteDataByQuery<LocationData>(query, userName.ValidUserName(),customerLicenseId);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return success;
        }
    }
}
