/*
 * Stores the same shape as the conduct response minus AuditLastUpdated, one Realm object per Tag,
 * with JSON limited to JsonProperty members.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedAuditCreateResponse : RealmObject
    {
        #region Members

        [JsonProperty]
        [Preserve]
        public UnifiedAuditModel AuditModel { get; set; }

        [JsonProperty]
        [Preserve]
        public string ResultType { get; set; }

        [JsonProperty]
        [Preserve]
        public string Message { get; set; }

        [JsonProperty]
        [Preserve]
        public IList<ErrorsModel> Errors { get; }

        /// <summary>
        /// Tag is skipped by opt-in JSON, so it must be set locally; Username, unlike in the
        /// conduct response, is serialized.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string Tag { get; set; }

        [JsonProperty]
        [Preserve]
        public string Username { get; set; }

    }

    #endregion
}
