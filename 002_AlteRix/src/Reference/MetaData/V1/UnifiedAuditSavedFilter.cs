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
        [PrimaryKey]
        public string Tag { get; set; }

        public IList<UnifiedAuditFilterListModel> Filter { get; }

        public IList<UnifiedAuditFilterListModel> Sort { get; }

        /// <summary>
        /// Applies a filter on a field of the list and keeps it
        /// </summary>
        public void SaveUnifiedAppliedFilter(string alias, string value, string value2, List<string> arrValue)
        {
            var filterList = RealmManager.GetObject<UnifiedAuditFilterResponse>(Tag);
            var field = filterList?.SaveField(alias, value, value2, arrValue);
            if (field == null)
            {
                return;
            }

            RealmManager.Update(() =>
            {
                foreach (var item in Filter.Where(x => x.Alias == field.Alias).ToList())
                {
                    Filter.Remove(item);
                }
                Filter.Add(field);
            });
        }

        /// <summary>
        /// Sorts the list by this field (called within a write)
        /// </summary>
        public void UpdateSortField(UnifiedAuditFilterListModel field)
        {
            Sort.Clear();
            Sort.Add(field);
        }
    }
}
