/*
 * Persists a detail form in Realm as header and body section lists, both serialized to JSON by
 * opt-in.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class DetailFormModel : RealmObject
    {
        [JsonProperty]
        public IList<DetailSectionModel> Header { get; }

        [JsonProperty]
        public IList<DetailSectionModel> Body { get; }
    }
}
