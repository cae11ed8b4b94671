/*
 * Realm-stored item type with an id, a name and a checked flag; each property is JSON-mapped under
 * OptIn serialization.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseItemTypes : RealmObject
    {

        [JsonProperty]
        public int Id { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public bool IsChecked { get; set; }
    }
}
