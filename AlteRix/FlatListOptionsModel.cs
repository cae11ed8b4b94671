/*
 * Realm-persisted key/value option with a selected flag, mapped from JSON.
 */
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    public class FlatListOptionsModel : RealmObject
    {
        [JsonProperty]
        public string key { get; set; }

        [JsonProperty]
        public string value { get; set; }

        [JsonProperty]
        public bool selected { get; set; }
    }
}
