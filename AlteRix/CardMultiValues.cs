/*
 * A named integer value with a colour style, stored in Realm; all three properties map to JSON.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class CardMultiValues : RealmObject
    {
        [JsonProperty] public string colorStyle { get; set; }
        [JsonProperty] public string name { get; set; }
        [JsonProperty] public int value { get; set; }
    }
}
