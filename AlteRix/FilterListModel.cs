using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    /// <summary>
    /// Field of a record list that can be filtered or sorted
    /// </summary>
    public class FilterListModel : RealmObject
    {
        /// <summary>
        /// alias is the key the sort lists look up; alwaysHidden fields are left out of them.
        /// </summary>
        [JsonProperty]
        public string alias { get; set; }

        [JsonProperty]
        public string displayName { get; set; }

        [JsonProperty]
        public string sorting { get; set; }

        [JsonProperty]
        public bool alwaysHidden { get; set; }

        [JsonProperty]
        public FilterModel filter { get; set; }
    }
}
