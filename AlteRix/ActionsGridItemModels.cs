/*
 * Realm-persisted record of a display name, identifier and URL; opt-in serialization limits JSON
 * to these three marked properties.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn), Preserve(AllMembers = true)]
    public class ActionsGridItemModels : RealmObject
    {
        [JsonProperty]
        public string DisplayName { get; set; }

        [JsonProperty]
        public string Identifier { get; set; }

        [JsonProperty]
        public string Url { get; set; }
    }
}
