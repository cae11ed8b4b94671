/*
 * Realm-cached audit-list reply whose JSON fields are read opt-in, so only JsonProperty members
 * are mapped.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class AuditListResponse : RealmObject
    {
        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        [JsonProperty]
        public IList<AuditListModel> AuditList { get; }

        [JsonProperty]
        public int RecordCount { get; set; }

        /// <summary>
        /// Absent from JSON, so the caller must set it; as the primary key, it allows one stored
        /// reply per Tag.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string Tag { get; set; }
    }
}
