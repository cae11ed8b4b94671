using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// Filter and sort the user applied to the unified audit list, kept under the tag of its <see cref="UnifiedAuditFilterResponse"/>
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedAuditSavedFilter : RealmObject
    {
        /// <summary>
        /// One saved filter per tag. The same Tag is used to look up the matching
        /// UnifiedAuditFilterResponse.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        /// <summary>
        /// Realm manages these get-only lists. They may only be changed inside a write, here
        /// RealmManager.Update.
        /// </summary>
        public IList<UnifiedAuditFilterListModel> Filter { get; }

        public IList<UnifiedAuditFilterListModel> Sort { get; }

        /// <summary>
        /// Header card chosen
        /// </summary>
        public string Card { get; set; }

        /// <summary>
        /// Applies a filter on a field of the list and keeps it
        /// </summary>
        public void SaveUnifiedAppliedFilter(string alias, string value, string value2, List<string> arrValue)
        {
            // If there is no response under this Tag, or SaveField returns null, nothing is kept.
            var filterList = RealmManager.GetObject<UnifiedAuditFilterResponse>(Tag);
            var field = filterList?.SaveField(alias, value, value2, arrValue);
            if (field == null)
            {
                return;
            }

            RealmManager.Update(() =>
            {
                // Every entry with the same alias is removed first, so each alias holds at most
                // one filter. ToList copies the matches, so removing them does not alter the
                // sequence being enumerated.
                foreach (var item in Filter.Where(x => x.Alias == field.Alias).ToList())
                {
                    Filter.Remove(item);
                }
                Filter.Add(field);
            });
        }

        /// <summary>
        /// Filters applied, as the list API takes them
        /// </summary>
        public List<FilterPostData> GetFilterField()
        {
            var filters = new List<FilterPostData>();
            foreach (var item in Filter)
            {
                var appliedFilter = item.Filter?.appliedFilter.FirstOrDefault();
                // Entries with no value, value2 or array values are skipped, so cleared filters
                // are not sent.
                if (appliedFilter == null || (string.IsNullOrEmpty(appliedFilter.value) && string.IsNullOrEmpty(appliedFilter.value2) && appliedFilter.arrValue.Count == 0))
                {
                    continue;
                }
                // An empty array value is sent as null rather than as an empty list.
                filters.Add(new FilterPostData()
                {
                    alias = item.Alias,
                    sorting = item.Sorting,
                    operation = appliedFilter.operation,
                    Value = appliedFilter.value,
                    Value2 = appliedFilter.value2,
                    ArrValue = appliedFilter.arrValue.Count > 0 ? appliedFilter.arrValue.ToList() : null
                });
            }
            return filters;
        }

        /// <summary>
        /// Sorts the list by a field in an order (Asc or Desc) and keeps it
        /// </summary>
        public void SaveUnifiedAudit(string alias, string orderType)
        {
            var filterList = RealmManager.GetObject<UnifiedAuditFilterResponse>(Tag);
            var field = filterList?.SortField(alias, orderType)?.FirstOrDefault(x => x.Alias == alias);
            // If the response has no field with this alias, a bare field carrying only the alias
            // and order is kept.
            RealmManager.Update(() => UpdateSortField(field ?? new UnifiedAuditFilterListModel() { Alias = alias, Sorting = orderType }));
        }

        /// <summary>
        /// Field the list is sorted by, as the list API takes it (column definitions)
        /// </summary>
        public List<SortPostData> GetUnifiedAudSortField()
        {
            return Sort.Select(x => new SortPostData() { Alias = x.Alias, Sorting = x.Sorting }).ToList();
        }

        /// <summary>
        /// Sorts the list by this field (called within a write)
        /// </summary>
        public void UpdateSortField(UnifiedAuditFilterListModel field)
        {
            // At most one sort field is kept. Callers must already be inside a write.
            Sort.Clear();
            Sort.Add(field);
        }
    }
}
