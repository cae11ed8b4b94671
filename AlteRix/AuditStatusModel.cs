/*
 * Realm-stored audit status with an id, a name and a numeric code; all three properties are
 * JSON-mapped under OptIn serialization.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditStatusModel : RealmObject
    {
        [JsonProperty]
        public int Id { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public int StatusCode { get; set; }
    }
}
