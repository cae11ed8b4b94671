/*
 * Persists downloaded audit row lists in Realm; only the two lists are JSON-mapped.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditListDownloaded : RealmObject
    {

        [JsonProperty]
        public IList<AuditPageListModel> rows { get; }

        [JsonProperty]
        public IList<UnifiedAuditListModel> Rows { get; }

        /// <summary>
        /// Unique Realm key; neither it nor Username is JSON-mapped.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }
        public string Username { get; set; }
    }
}
