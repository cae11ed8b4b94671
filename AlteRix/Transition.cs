/*
 * Realm-persisted transition holding a destination state, display name and URL; only these
 * JsonProperty-marked members go to and from JSON.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn), Preserve(AllMembers = true)]
    public class Transition : RealmObject
    {
        [JsonProperty]
        public string DestinationState { get; set; }

        [JsonProperty]
        public string DisplayName { get; set; }

        [JsonProperty]
        public string Url { get; set; }
    }
}
