/*
 * Records a domain for each customer license in the OnPremiseMSA table. Rows are added with
 * InsertOnPremiseMSA, read back as a list or by license, checked for an exact license-and-domain
 * match, and overwritten by UpdateOnPremise. Most methods let TableExists create the table first;
 * UpdateOnPremise runs its statement directly. Each instance opens its own connection through its
 * SQLiteHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace AlteRix
{
    [Table("OnPremiseMSA")]
    public class OnPremiseMSA
    {

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [MaxLength(50)]
        public string CustomerLicenseId { get; set; }
        [MaxLength(200)]
        public string OnPremiseMSADomain { get; set; }

        private readonly SQLiteHelper sQLiteHelper = new SQLiteHelper();
        /// <summary>
        /// Copies the two values into a new object so ID is auto-assigned. Returns the helper's row
        /// count, 1 on success, or 0 when the table check fails.
        /// </summary>
        public int InsertOnPremiseMSA(OnPremiseMSA onPremise)
        {
            int id = 0;
            OnPremiseMSA onpremise = new OnPremiseMSA()
            {
                CustomerLicenseId = onPremise.CustomerLicenseId,
                OnPremiseMSADomain = onPremise.OnPremiseMSADomain
            };
            if (sQLiteHelper.TableExists<OnPremiseMSA>("OnPremiseMSA"))
            {
                id = sQLiteHelper.Insert<OnPremiseMSA>(onpremise);
            }
            return id;
        }

        public List<OnPremiseMSA> GetOnPremise()
        {
            List<OnPremiseMSA> lstOnpremise = new List<OnPremiseMSA>();
            try
            {
                if (sQLiteHelper.TableExists<OnPremiseMSA>("OnPremiseMSA"))
                {
                    // Only the two data columns are read, so every returned row has ID 0. An empty
                    // list comes back when the table has no rows or the query fails.
                    var query = string.Format("Select CustomerLicenseId,OnPremiseMSADomain from OnPremiseMSA");
                    var OnPremiseMSA = sQLiteHelper.QueryDatabase<OnPremiseMSA>(query);
                    if (OnPremiseMSA != null && OnPremiseMSA.Count > 0)
                    {
                        lstOnpremise = OnPremiseMSA;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lstOnpremise;
        }
        /// <summary>
        /// Returns the first row for the license, or a new object with null fields when there is
        /// none.
        /// </summary>
        public OnPremiseMSA GetOnPremise(string customerLicenseId)
        {
            OnPremiseMSA onPremise = new OnPremiseMSA();
            try
            {
                if (sQLiteHelper.TableExists<OnPremiseMSA>("OnPremiseMSA"))
                {
                    var query = "Select CustomerLicenseId,OnPremiseMSADomain from OnPremiseMSA where CustomerLicenseId=?";
                    var OnPremiseMSA = sQLiteHelper.QueryDatabase<OnPremiseMSA>(query, customerLicenseId);
                    if (OnPremiseMSA != null && OnPremiseMSA.Count > 0)
                    {
                        onPremise = OnPremiseMSA[0];
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return onPremise;
        }
        public bool UpdateOnPremise(OnPremiseMSA onPremise)
        {
            try
            {
                // With no WHERE clause, this sets both columns on every row in the table. It
                // returns true when at least one row changed and false on an empty table.
                var query = "update OnPremiseMSA set CustomerLicenseId=?,OnPremiseMSADomain=?";
                return sQLiteHelper.UpdateDataByQuery<OnPremiseMSA>(query, onPremise.CustomerLicenseId, onPremise.OnPremiseMSADomain);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// count(*) is aliased to ID so the single result row maps onto OnPremiseMSA. The result is
        /// true when one or more rows match both the license and the domain exactly.
        /// </summary>
        public bool IsOnPremiseExist(OnPremiseMSA onPremise)
        {
            var success = false;
            try
            {
                if (sQLiteHelper.TableExists<OnPremiseMSA>("OnPremiseMSA"))
                {
                    var query = "Select count(*) ID from OnPremiseMSA where CustomerLicenseId=? and OnPremiseMSADomain=?";
                    var OnPremiseMSA = sQLiteHelper.QueryDatabase<OnPremiseMSA>(query, onPremise.CustomerLicenseId, onPremise.OnPremiseMSADomain);
                    if (OnPremiseMSA[0].ID > 0)
                    {
                        success = true;
                    }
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
