/*
 * Maps one page of an audit list response, with paging counts and errors, to a Realm object keyed
 * by Tag. DeleteAuditFromList searches the current user's stored pages for an audit id and removes
 * matching rows from the first page that holds it.
 */
using System.Collections.Generic;
using System.Linq;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditPageListResponse : RealmObject
    {

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        [JsonProperty]
        public IList<AuditPageListModel> rows { get; }

        [JsonProperty]
        public int RecordCount { get; set; }

        [JsonProperty]
        public int rowCount { get; set; }

        [JsonProperty]
        public int pageSize { get; set; }

        [JsonProperty]
        public int pageCount { get; set; }

        [JsonProperty]
        public int currentPage { get; set; }

        [JsonProperty]
        public int startRow { get; set; }

        [JsonProperty]
        public int endRow { get; set; }

        /// <summary>
        /// Tag and Username lack JsonProperty, so OptIn serialization neither reads nor writes
        /// them.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }
        public string Username { get; set; }

        public static void DeleteAuditFromList(string auditId)
        {
            // Only pages whose Username equals SharedAppManager.Instance.UserName are searched.
            List<AuditPageListResponse> listOfAudits = RealmManager.GetList<AuditPageListResponse>().Where(
                x => x.Username == SharedAppManager.Instance.UserName).ToList<AuditPageListResponse>();

            if (listOfAudits.Count > 0)
            {
                // Takes the first page whose rows contain the id; later pages holding the same id
                // are left untouched.
                AuditPageListResponse auditlistmodel = listOfAudits.Find(x => x.rows.ToList().Find(y => y.Id == auditId) != null);
                if (auditlistmodel != null)
                {
                    foreach (AuditPageListModel audit in auditlistmodel.rows)
                    {
                        if (audit.Id == auditId)
                        {
                            // The removal goes through RealmManager.Update.
                            RealmManager.Update(() => { auditlistmodel.rows.Remove(audit); });
                        }
                    }
                }
            }
        }
    }
}
