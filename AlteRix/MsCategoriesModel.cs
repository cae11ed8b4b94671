/*
 * Category attached to an update: a numeric id and a name, filled from JSON and stored in Realm.
 */
using Newtonsoft.Json;
using Realms;
using SQLite;

namespace AlteRix
{
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class MsCategoriesModel:RealmObject
    {
        [JsonProperty] public int IdMSCategory { get; set; }
        [JsonProperty] public string Name { get; set; }
    }
}
