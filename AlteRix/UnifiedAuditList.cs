/*
 * Two Realm objects keyed by Tag: one holds an audit list response with its result fields and
 * paging counters, the other holds downloaded audit rows. Opt-in serialization means only the
 * [JsonProperty] members map to JSON. Tag and Username are set only locally.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Realms;


namespace AlteRix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class UnifiedAuditListResponse : RealmObject
    {
        [JsonProperty]
        public UnifiedAuditList AuditList { get; set; }
        [JsonProperty]
        public string ResultType { get; set; }
        [JsonProperty]
        public string Message { get; set; }
        /// <summary>
        /// Get-only list managed by Realm; its entries are filled by adding to the existing list,
        /// not by assigning a new one.
        /// </summary>
        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }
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
        [PrimaryKey]
        public string Tag { get; set; }
        /// <summary>
        /// Has no [JsonProperty], so JSON mapping skips it and it is set only locally next to the
        /// response.
        /// </summary>
        public string Username { get; set; }
    }

	[JsonObject(MemberSerialization.OptIn)]
	public class UnifiedAuditListDownloaded : RealmObject
    {
        /// <summary>
        /// The downloaded audit rows, in a get-only list that is filled in place like Errors.
        /// </summary>
        [JsonProperty]
        public IList<UnifiedAuditListModel> rows { get; }
        [PrimaryKey]
        public string Tag { get; set; }
        public string Username { get; set; }
    }

}
