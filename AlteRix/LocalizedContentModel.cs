/*
 * Holds one culture's title, body and image references for an update; only the [JsonProperty]
 * members are read from JSON, and instances are stored as Realm objects inside UpdatesModel's
 * list.
 */
using Newtonsoft.Json;
using Realms;
using SQLite;
namespace AlteRix
{
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
	public class LocalizedContentModel : RealmObject
    {
        [JsonProperty] public string Title { get; set; }
        [JsonProperty] public string Body { get; set; }

        [JsonProperty] public string CultureCode { get; set; }

        [JsonProperty] public string Thumbnail { get; set; }
        [JsonProperty] public string MediumImage { get; set; }
        [JsonProperty] public string FullImage { get; set; }
    }
}
