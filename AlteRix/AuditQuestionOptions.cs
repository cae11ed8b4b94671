/*
 * Stores one selectable option of an audit question in Realm and maps its text, ids and default
 * flag to JSON.
 */
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditQuestionOptions: RealmObject
    {
        [JsonProperty]
        public string Text { get; set; }
        [JsonProperty]
        public int? NextQuestionInternalId { get; set; }
        [JsonProperty]
        public int? InternalId { get; set; }
        [JsonProperty]
        public bool IsDefault { get; set; }
    }
}
