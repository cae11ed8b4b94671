/*
 * Record that Realm persists and that is mapped from JSON. Opt-in serialization limits JSON
 * reading and writing to the four members marked with JsonProperty, and Preserve keeps every
 * member through linking.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class BasedAtModel : RealmObject
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "statusCode")]
        public int StatusCode { get; set; }
    }

}
