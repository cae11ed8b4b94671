/*
 * Groups an audit's detail sections into an audit list and an audit-configuration list, both held
 * in Realm as to-many relationships.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BodyListModel : RealmObject
    {
        [JsonProperty]
        public IList<DetailSectionModel> Audit { get; }

        [JsonProperty]
        public IList<DetailSectionModel> AuditConfiguration { get; }
    }
}
