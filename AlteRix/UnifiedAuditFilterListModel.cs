/*
 * Realm-stored models of the unified audit list's fields, read from server JSON, where opt-in
 * serialization reads only members marked JsonProperty. The saved filters keep these fields as the
 * list's applied filters and sort.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedAuditMetaDataList : RealmObject
    {
        [JsonProperty]
        public IList<UnifiedAuditFilterListModel> Fields { get; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedAuditFilterListModel : RealmObject
    {
        [JsonProperty]
        public string Alias { get; set; }
        [JsonProperty]
        public string DisplayName { get; set; }
        [JsonProperty]
        public string Sorting { get; set; }
        [JsonProperty]
        public bool CanSortBy { get; set; }
        /// <summary>
        /// May be null; SavedFilter.SaveUnifiedAppliedFilter copies only its type and applied
        /// filters.
        /// </summary>
        [JsonProperty]
        public UnifiedAuditFilterModel Filter { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedAuditFilterModel : RealmObject
    {
        [JsonProperty]
        public string type { get; set; }
        [JsonProperty]
        public IList<UnifiedAuditOperationsModel> operations { get; }
        [JsonProperty]
        public IList<FlatListOptionsModel> flatListOptions { get; }
        /// <summary>
        /// GetFilterField sends only the first entry, and skips it when it has no value, second
        /// value or array values.
        /// </summary>
        [JsonProperty]
        public IList<UnifiedAuditAppliedFilterModel> appliedFilter { get; }
    }
}
