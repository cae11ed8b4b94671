/*
 * Stores an audit result, its audit model and its errors in Realm, one object per Tag; opt-in JSON
 * limits serialization to JsonProperty members.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedAuditConductResponse : RealmObject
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
        public string AuditLastUpdated { get; set; }

        [JsonProperty]
        [Preserve]
        public string Message { get; set; }

        [JsonProperty]
        [Preserve]
        public IList<ErrorsModel> Errors { get; }

        /// <summary>
        /// Tag and Username lack JsonProperty, so they are kept only in Realm and never pass
        /// through JSON.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string Tag { get; set; }

        [Preserve]
        public string Username { get; set; }

        #endregion
    }
}
