/*
 * Realm-stored name and value pair; because of opt-in serialization, Json.NET reads and writes
 * only these two properties.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CompanyFields : RealmObject
    {
        [Preserve]
        [JsonProperty]
        public string Name { get; set; }

        [Preserve]
        [JsonProperty]
        public string Value { get; set; }

        [Preserve]
        public CompanyFields()
        {

        }
    }
}
