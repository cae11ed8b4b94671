/*
 * Stores a downloaded list of findings rows in Realm, keyed by Tag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class FindingsListDownloaded : RealmObject
    {
        [JsonProperty]
        public IList<FindingsListModel> rows { get; }
        /// <summary>
        /// Tag and Username are not marked for JSON, so they stay unset unless assigned in code.
        /// </summary>
        [PrimaryKey] public string Tag { get; set; }
        public string Username { get; set; }
    }
}
