/*
 * Queues incidents locally in the Incident table and tracks their upload. Each row holds the
 * incident data, an IsUploaded flag and, after upload, an EntropyIncidentId. GetIncidents lists
 * pending rows in ID order, and UpdateIncident marks one uploaded and stores its remote id.
 * GetFailedIncidents joins with IncidentFile to list uploaded incidents that still have file rows,
 * and the DeleteIncident overloads remove uploaded rows. All methods share one static
 * SQLiteHelper, except InsertData, which inserts through its own connection and reads back the new
 * key.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace AlteRix
{
    [Table("Incident")]
    public class SubmitIncident
    {
        /// <summary>
        /// Autoincrement key. GetIdenetityIncident reads the last value issued from
        /// sqlite_sequence.
        /// </summary>
        [PrimaryKey, Column("ID"), AutoIncrement]
        public int ID { get; set; }
        [MaxLength(100), Column("UserName"), Collation("NOCASE")]
        public string UserName { get; set; }
        [MaxLength(100), Column("CustomerLicenseId")]
        public string CustomerLicenseId { get; set; }
        [MaxLength(8000)]
        public string IncidentData { get; set; }
        public bool IsUploaded { get; set; }
        [Column("CreatedOn")]
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// Set by UpdateIncident; it stays 0 until then.
        /// </summary>
        public int EntropyIncidentId { get; set; }
        /// <summary>
        /// Static, so every instance and every call shares one connection.
        /// </summary>
        private static readonly SQLiteHelper sQLiteHelper = new SQLiteHelper();


        /// <summary>
        /// Copies the fields so ID starts at 0, then inserts through a new connection opened with
        /// storeDateTimeAsTicks false. It returns the key sqlite-net writes back into the copy:
        /// after keys 1–4 have been issued, the result is 5. Returns 0 when the table check fails.
        /// </summary>
        public int InsertData(SubmitIncident incident)
        {
            int id = 0;
            SubmitIncident submitincident = new SubmitIncident()
            {
                UserName = incident.UserName,
                CustomerLicenseId = incident.CustomerLicenseId,
                IncidentData = incident.IncidentData,
                IsUploaded = incident.IsUploaded,
                CreatedOn = incident.CreatedOn,
                ModifiedOn = incident.ModifiedOn,
                EntropyIncidentId = incident.EntropyIncidentId
            };
            if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
            {
                SQLiteConnection conn = new SQLiteConnection(AppSettings.DbPath, false);
                conn.Insert(submitincident);
                id = submitincident.ID;
            }
            return id;
        }

        public SubmitIncident QueryData(string userName, string customerLicenseId)
        {
            SubmitIncident lcoationdata = new SubmitIncident();
            try
            {
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // Only three columns are read, so ID, IsUploaded and EntropyIncidentId keep
                    // defaults in the result. Returns the first matching row, or an empty object
                    // when there is none.
                    var query = "Select UserName, CustomerLicenseId,IncidentData  from Incident where UserName=? and CustomerLicenseId=?";
                    var submitincident = sQLiteHelper.QueryDatabase<SubmitIncident>(query, userName.ValidUserName(), customerLicenseId);
                    if (submitincident != null && submitincident.Count > 0)
                    {
                        lcoationdata = submitincident[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lcoationdata;
        }
        public List<SubmitIncident> GetIncidents()
        {
            List<SubmitIncident> lcoationdata = new List<SubmitIncident>();
            try
            {
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // Returns pending incidents in ascending key order. EntropyIncidentId and the
                    // dates are not selected.
                    var query = string.Format("select ID, UserName, CustomerLicenseId,IncidentData from Incident where IsUploaded=0 order by ID");
                    var submitincidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);
                    if (submitincidents != null && submitincidents.Count > 0)
                    {
                        lcoationdata = submitincidents;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lcoationdata;
        }
        public SubmitIncident GetTopIncident()
        {
            SubmitIncident lcoationdata = new SubmitIncident();
            try
            {
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // Takes the lowest ID regardless of upload state. An empty object with ID 0
                    // means no row was found or the query failed.
                    var query = string.Format("select ID, UserName, CustomerLicenseId,IncidentData from Incident order by ID");
                    var submitincidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);
                    if (submitincidents != null && submitincidents.Count > 0)
                    {
                        lcoationdata = submitincidents[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lcoationdata;
        }

        public SubmitIncident GetIncident(int id)
        {
            SubmitIncident lcoationdata = new SubmitIncident();
            try
            {
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // Returns the row only once it is uploaded. A pending or missing ID yields an
                    // empty object with ID 0.
                    var query = string.Format("select ID,EntropyIncidentId, UserName, CustomerLicenseId,IncidentData from Incident where IsUploaded=1 and ID={0}", id);
                    var submitincidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);
                    if (submitincidents != null && submitincidents.Count > 0)
                    {
                        lcoationdata = submitincidents[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lcoationdata;
        }


        public List<SubmitIncident> GetFailedIncidents()
        {
            List<SubmitIncident> lcoationdata = new List<SubmitIncident>();
            try
            {
                if (sQLiteHelper.TableExists<SubmitIncident>("Incident"))
                {
                    // The inner join keeps only uploaded incidents that have at least one
                    // IncidentFile row. distinct collapses an incident with several files into one
                    // entry, and IncidentData is not read.
                    var query = string.Format("select distinct inc.ID,inc.EntropyIncidentId, inc.UserName, inc.CustomerLicenseId from Incident inc inner join IncidentFile incf on inc.ID=incf.IncidentID " +
                        " where inc.IsUploaded=1 ");
                    var submitincidents = sQLiteHelper.QueryDatabase<SubmitIncident>(query);
                    if (submitincidents != null && submitincidents.Count > 0)
                    {
                        lcoationdata = submitincidents;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lcoationdata;
        }
        public bool DeleteData(string userName, string customerLicenseId)
        {
            try
            {
                // Removes every incident of the user and license, uploaded or not. Returns true
                // when any row was deleted.
                var query = "delete from Incident where UserName=? and CustomerLicenseId=?";
                return sQLiteHelper.DeleteDataByQuery<SubmitIncident>(query, userName.ValidUserName(), customerLicenseId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool UpdateIncident(int ID, int entropyIncidentId)
        {
            try
            {
                // {1} appears before {0} in the text: UpdateIncident(12, 3045) produces "set
                // IsUploaded=1,EntropyIncidentId=3045 where ID=12".
                var query = string.Format("update Incident set IsUploaded=1,EntropyIncidentId={1} where ID={0} ", ID, entropyIncidentId);
                return sQLiteHelper.UpdateDataByQuery<SubmitIncident>(query);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool DeleteIncident(int ID, int entropyIncidentId)
        {
            try
            {
                // Deletes only when the row is uploaded and both ids match, and returns false
                // otherwise.
                var query = string.Format("delete from Incident where IsUploaded=1 and EntropyIncidentId={1} and  ID={0} ", ID, entropyIncidentId);
                return sQLiteHelper.DeleteDataByQuery<SubmitIncident>(query);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool DeleteIncident(int ID)
        {
            try
            {
                // Deletes by local ID alone, and still only when the row is uploaded.
                var query = string.Format("delete from Incident where IsUploaded=1 and ID={0}", ID);
                return sQLiteHelper.DeleteDataByQuery<SubmitIncident>(query);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public int GetIdenetityIncident()
        {
            var ID = 0;
            try
            {
                // sqlite_sequence holds the largest key ever issued for Incident, aliased to ID so
                // it maps onto SubmitIncident. The value stays after that row is deleted. Before
                // the first insert no sequence row exists, so 0 is returned.
                var query = "select seq as ID from sqlite_sequence where name='Incident'";
                var incident = sQLiteHelper.QueryDatabase<SubmitIncident>(query);
                if (incident != null && incident.Count > 0)
                {
                    ID = incident[0].ID;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ID;
        }

    }
}
