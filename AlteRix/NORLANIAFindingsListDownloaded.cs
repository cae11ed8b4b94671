/*
 * Stores a downloaded NORLANIA findings list in Realm. Only rows maps to JSON, while Tag, the
 * primary key, and Username are set in code.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class NORLANIAFindingsListDownloaded : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public IList<NORLANIAFindingListModel> rows { get; }

        [Preserve]
        [PrimaryKey]
        public string Tag { get; set; }
        [Preserve]
        public string Username { get; set; }
    }
}
