/*
 * Stores file attachments for incidents in the local IncidentFile table and tracks which of them
 * have been uploaded. Every method goes through the instance's SQLiteHelper, and most first call
 * TableExists, which creates the table when it is missing so later statements find it. A file row
 * moves from pending (IsUploaded 0) to uploaded through UpdateIncidentFile. DeleteIncidentFile
 * then clears an incident's uploaded rows, but only once none of that incident's files are still
 * pending. Delete and update errors are rethrown, while a failed query comes back from the helper
 * as null and ends in an empty or zero result.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace AlteRix
{
    [Table("IncidentFile")]
    public class IncidentFile
    {
        /// <summary>
        /// Auto-incremented key. sqlite-net writes the assigned value into the object passed to
        /// Insert.
        /// </summary>
        [PrimaryKey, Column("ID"),AutoIncrement]
        public int ID { get; set; }
        /// <summary>
        /// Holds the ID of the owning row in the Incident table; SubmitIncident.GetFailedIncidents
        /// joins on it.
        /// </summary>
        public int IncidentID { get; set; }
        public byte[] Stream { get; set; }
        [MaxLength(100)]
        public string Name { get; set; }
        [MaxLength(100)]
        public string Mime { get; set; }

        [MaxLength(100)]
        public string Extension { get; set; }

        /// <summary>
        /// Pending files hold 0; UpdateIncidentFile sets it to 1.
        /// </summary>
        public bool IsUploaded { get; set; }

        [Column("CreatedOn")]
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// A public field rather than a property, so sqlite-net's property-based mapping gives it
        /// no column.
        /// </summary>
        public string id;

        /// <summary>
        /// Every IncidentFile constructs its own SQLiteHelper here, and so opens its own
        /// connection. That includes the objects sqlite-net creates for query rows.
        /// </summary>
        private readonly SQLiteHelper sQLiteHelper = new SQLiteHelper();

        /// <summary>
        /// Copies the caller's values into a fresh object, so ID starts at 0 and the autoincrement
        /// assigns it. The helper returns sqlite-net's inserted-row count, not the key: 1 on
        /// success, and 0 when the table check fails. The new key lands in the copy's ID, not in
        /// the caller's object.
        /// </summary>
        public int InsertData(IncidentFile incidentFile)
        {
            int id = 0;
            IncidentFile incidentfile = new IncidentFile()
            {
                IncidentID = incidentFile.IncidentID,
                Stream = incidentFile.Stream,
                Name = incidentFile.Name,
                Mime = incidentFile.Mime,
                Extension = incidentFile.Extension,
                IsUploaded = incidentFile.IsUploaded,
                CreatedOn = incidentFile.CreatedOn,
                ModifiedOn = incidentFile.ModifiedOn
            };
            if (sQLiteHelper.TableExists<IncidentFile>("IncidentFile"))
            {
                id = sQLiteHelper.Insert<IncidentFile>(incidentfile);

            }
            return id;
        }

        public List<IncidentFile> QueryData(int IncidentID)
        {
            List<IncidentFile> incidentFiles = new List<IncidentFile>();
            try
            {
                if (sQLiteHelper.TableExists<IncidentFile>("IncidentFile"))
                {
                    // Only ID, Stream, Name, Mime and Extension are read, so IncidentID,
                    // IsUploaded and the dates keep their defaults in the results. The id is
                    // quoted, and the integer affinity of IncidentID compares '5' as 5.
                    var query = string.Format("Select ID, Stream,Name,Mime,Extension from IncidentFile where IncidentID='{0}' ", IncidentID);
                    var incidentFile = sQLiteHelper.QueryDatabase<IncidentFile>(query);
                    // A null result from a failed query, or an empty one, leaves the empty list to
                    // be returned.
                    if (incidentFile != null && incidentFile.Count > 0)
                    {
                        incidentFiles = incidentFile;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return incidentFiles;
        }

        /// <summary>
        /// Deletes every file row of the incident, uploaded or not, with the id bound as a
        /// parameter. Returns true when at least one row was removed.
        /// </summary>
        public bool DeleteData(string incidentID)
        {
            try
            {
                var query = "delete from IncidentFile where IncidentID=? ";
                return sQLiteHelper.DeleteDataByQuery<IncidentFile>(query, incidentID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Marks one file, selected by its own ID, as uploaded. Returns false when no row has that
        /// ID.
        /// </summary>
        public bool UpdateIncidentFile(int ID)
        {
            try
            {
                var query = string.Format("update IncidentFile set IsUploaded=1 where ID='{0}' ", ID);
                return sQLiteHelper.UpdateDataByQuery<IncidentFile>(query);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The parameter is an incident ID. Uploaded rows are removed only if the incident has no
        /// pending file. For incident 7 with two files both at 1, both rows go and true is
        /// returned; if one is still 0, nothing is deleted and false is returned. A failed check
        /// query yields null and also skips the delete.
        /// </summary>
        public bool DeleteIncidentFile(int ID)
        {
            var success = false;
            try
            {

                var query1 = string.Format("select * from IncidentFile where IncidentID={0} and IsUploaded=0", ID);
                var query = sQLiteHelper.QueryDatabase<IncidentFile>(query1);
                if (query != null && query.Count == 0)
                {
                    var query2 = string.Format("delete from IncidentFile where IsUploaded=1 and  IncidentID={0} ", ID);
                    success = sQLiteHelper.DeleteDataByQuery<IncidentFile>(query2);
                }
                return success;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the same columns as QueryData, limited to files still pending upload. Returns an
        /// empty list when there are none.
        /// </summary>
        public List<IncidentFile> GetPendingIncidentFiles(int id)
        {
            List<IncidentFile> incidentFiles = new List<IncidentFile>();
            try
            {

                if (sQLiteHelper.TableExists<IncidentFile>("IncidentFile"))
                {
                    var query = string.Format("Select ID, Stream,Name,Mime,Extension from IncidentFile where IncidentID='{0}' and IsUploaded=0 ", id);
                    var incidentFile = sQLiteHelper.QueryDatabase<IncidentFile>(query);
                    if (incidentFile != null && incidentFile.Count > 0)
                    {
                        incidentFiles = incidentFile;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return incidentFiles;
        }

        /// <summary>
        /// Maps a file's ID to its IncidentID. Returns 0 when the row is missing or the query
        /// fails.
        /// </summary>
        public int GetIncidentId(int IncidentFileID)
        {
            int IncidentId = 0;
            try
            {
                if (sQLiteHelper.TableExists<IncidentFile>("IncidentFile"))
                {
                    var query = string.Format("Select IncidentID from IncidentFile where ID='{0}' ", IncidentFileID);
                    var incidentFile = sQLiteHelper.QueryDatabase<IncidentFile>(query);
                    if (incidentFile != null && incidentFile.Count > 0)
                    {
                        IncidentId = incidentFile[0].IncidentID;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return IncidentId;
        }
    }
}
