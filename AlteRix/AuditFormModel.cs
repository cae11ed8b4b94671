/*
 * Maps an audit form's header sections and its body list from JSON into a Realm object.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditFormModel : RealmObject
    {
        [JsonProperty]
        public IList<DetailSectionModel> Header { get; }

        [JsonProperty]
        public BodyListModel BodyList { get; set; }
    }
}
