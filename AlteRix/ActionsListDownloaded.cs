/*
 * Realm object holding downloaded action rows keyed by Tag; only rows is read from JSON, while Tag
 * and Username are set locally.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class ActionsListDownloaded : RealmObject
    {
        [JsonProperty]
        public IList<ActionsListModel> rows { get; }
        [PrimaryKey] public string Tag { get; set; }
        public string Username { get; set; }
    }
}
