/*
 * Realm-stored result carrying an audit's last-updated value with result type, message and errors,
 * mapped to JSON the same opt-in way.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedLastUpdatedModel : RealmObject
    {
        [JsonProperty][Realms.Preserve] public string AuditLastUpdated { get; set; }
        [JsonProperty][Realms.Preserve] public string ResultType { get; set; }
        [JsonProperty][Realms.Preserve] public string Message { get; set; }
        [JsonProperty][Realms.Preserve] public IList<ErrorsModel> Errors { get; }
    }
}
