/*
 * Realm object for one audit answer read from JSON, with a not-applicable flag and remarks.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// Answer to a question of an audit
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditAnswer : RealmObject
    {
        /// <summary>
        /// The value's JSON is read and written only through AuditDatafieldConverter, not default
        /// serialization.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(AuditDatafieldConverter))]
        public AuditDatafieldValues Value { get; set; }
        [JsonProperty]
        public bool NotApplicable { get; set; }
        [JsonProperty]
        public string Remarks { get; set; }
    }
}
