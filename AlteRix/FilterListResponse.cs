using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    /// <summary>
    /// Fields of a record list that can be filtered or sorted, as the server gives them
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FilterListResponse : RealmObject
    {
        [JsonProperty]
        public IList<FilterListModel> fields { get; }

        /// <summary>
        /// Database tag the list is stored and looked up under; one response is kept per tag.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }
    }
}
