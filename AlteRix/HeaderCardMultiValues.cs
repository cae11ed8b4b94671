/*
 * Stores a total value with its display name and colour style, plus a Realm list of
 * CardMultiValues entries; all four properties map to JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class HeaderCardMultiValues : RealmObject
    {
        [JsonProperty] public string totalDisplayName { get; set; }
        [JsonProperty] public int totalValue { get; set; }
        [JsonProperty] public string colorStyle { get; set; }
        [JsonProperty] public IList<CardMultiValues> values { get; }
    }
}
