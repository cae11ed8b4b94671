/*
 * Realm object for a state entry read from JSON, holding its string key, numeric id, title,
 * display name, a float progress percentage and a super status.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class StateModel : RealmObject
    {
        [JsonProperty]
        public string StateKey { get; set; }

        [JsonProperty]
        public int StateId { get; set; }

        [JsonProperty]
        public string StateTitle { get; set; }

        [JsonProperty]
        public string DisplayName { get; set; }

        [JsonProperty]
        public float ProgressPercentage { get; set; }

        [JsonProperty]
        public string SuperStatus { get; set; }
    }
}
