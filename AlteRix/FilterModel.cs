using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    /// <summary>
    /// Filter of a field of a record list: its type, the operations it offers, the options of a flat list and the filter applied
    /// </summary>
    public class FilterModel : RealmObject
    {
        [JsonProperty]
        public string type { get; set; }

        /// <summary>
        /// Realm-managed lists have no setter: items are added to the existing list in place, never
        /// by reassignment.
        /// </summary>
        [JsonProperty]
        public IList<OperationsModel> operations { get; }

        [JsonProperty]
        public IList<FlatListOptionsModel> flatListOptions { get; }

        [JsonProperty]
        public IList<AppliedFilterModel> appliedFilter { get; }
    }
}
