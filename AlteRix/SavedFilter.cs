using System.Collections.Generic;
using System.Linq;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    /// <summary>
    /// Filter, sort and header card the user applied to a record list, kept under the tag of the list
    /// (the tag of its <see cref="FilterListResponse"/> or <see cref="UnifiedAuditFilterResponse"/>)
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SavedFilter : RealmObject
    {
        /// <summary>
        /// Card, Filter and Sort are not JSON properties under OptIn, so they live only in Realm.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        /// <summary>
        /// Header card chosen
        /// </summary>
        public string Card { get; set; }

        /// <summary>
        /// Fields with a filter applied
        /// </summary>
        public IList<FilterListModel> Filter { get; }

        /// <summary>
        /// Field the list is sorted by
        /// </summary>
        public IList<FilterListModel> Sort { get; }

        #region Filter

        /// <summary>
        /// Applies a filter on a field of the list and keeps it
        /// </summary>
        public void SaveAppliedFilter(string alias, string value, string value2 = null, List<string> arrValue = null)
        {
            var filterList = RealmManager.GetObject<FilterListResponse>(Tag);
            var field = filterList?.fields?.ToList().Find(x => x.alias == alias);
            // When the list or the field is not stored, nothing is saved.
            if (field == null)
            {
                return;
            }

            RealmManager.Update(() =>
            {
                // This runs inside the write because the field is a managed object and can only be
                // changed in a transaction.
                if (field.filter == null)
                {
                    field.filter = new FilterModel();
                }
                var appliedFilter = new AppliedFilterModel()
                {
                    operation = field.filter.operations.Count > 0 ? field.filter.operations[0].operation : null,
                    value = value,
                    value2 = value2
                };
                if (arrValue != null)
                {
                    foreach (var item in arrValue)
                    {
                        appliedFilter.arrValue.Add(item);
                    }
                }
                // A field holds one applied filter, and a new one replaces the previous one.
                field.filter.appliedFilter.Clear();
                field.filter.appliedFilter.Add(appliedFilter);
                // Filter links the same stored field object as the list's fields, so the applied
                // filter shows in both.
                UpdateFilterField(field);
            });
        }

        /// <summary>
        /// Applies a filter on a field of a unified audit list and keeps it
        /// </summary>
        public void SaveUnifiedAppliedFilter(string alias, string value, string value2, List<string> arrValue)
        {
            var filterList = RealmManager.GetObject<UnifiedAuditFilterResponse>(Tag);
            var unifiedField = filterList?.SaveField(alias, value, value2, arrValue);
            // A null result leaves the saved filters unchanged.
            if (unifiedField == null)
            {
                return;
            }

            RealmManager.Update(() =>
            {
                // Here a standalone copy is stored, so the unified list's own field is not linked.
                var field = new FilterListModel()
                {
                    alias = unifiedField.Alias,
                    displayName = unifiedField.DisplayName,
                    sorting = unifiedField.Sorting,
                    filter = new FilterModel() { type = unifiedField.Filter?.type }
                };
                // When the field has no Filter, no applied filters are copied.
                foreach (var item in unifiedField.Filter?.appliedFilter ?? new List<UnifiedAuditAppliedFilterModel>())
                {
                    var appliedFilter = new AppliedFilterModel() { operation = item.operation, value = item.value, value2 = item.value2 };
                    foreach (var arrItem in item.arrValue)
                    {
                        appliedFilter.arrValue.Add(arrItem);
                    }
                    field.filter.appliedFilter.Add(appliedFilter);
                }
                UpdateFilterField(field);
            });
        }

        /// <summary>
        /// Must run inside a write. It keeps one entry per alias, with the newest last. ToList lets
        /// entries be removed without enumerating the live list.
        /// </summary>
        void UpdateFilterField(FilterListModel field)
        {
            foreach (var item in Filter.Where(x => x.alias == field.alias).ToList())
            {
                Filter.Remove(item);
            }
            Filter.Add(field);
        }

        /// <summary>
        /// Removes the filters applied and the header card
        /// </summary>
        public void ClearFilters()
        {
            RealmManager.Update(() =>
            {
                // The applied filters are cleared on each object first, because the objects may
                // also be linked from the list's fields. Filter.Clear only removes the links.
                foreach (var item in Filter)
                {
                    item.filter?.appliedFilter.Clear();
                }
                Filter.Clear();
                Card = null;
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
                var appliedFilter = item.filter?.appliedFilter.FirstOrDefault();
                // Only the first applied filter per field is sent. A filter with no value, value2
                // or array values is skipped.
                if (appliedFilter == null || (string.IsNullOrEmpty(appliedFilter.value) && string.IsNullOrEmpty(appliedFilter.value2) && appliedFilter.arrValue.Count == 0))
                {
                    continue;
                }
                filters.Add(new FilterPostData()
                {
                    alias = item.alias,
                    sorting = item.sorting,
                    operation = appliedFilter.operation,
                    Value = appliedFilter.value,
                    Value2 = appliedFilter.value2,
                    ArrValue = appliedFilter.arrValue.Count > 0 ? appliedFilter.arrValue.ToList() : null
                });
            }
            return filters;
        }

        #endregion

        #region Sort

        /// <summary>
        /// Sorts the list by a field in an order (Asc or Desc) and keeps it
        /// </summary>
        public void SaveSortField(string alias, string orderType)
        {
            var filterList = RealmManager.GetObject<FilterListResponse>(Tag);
            var field = filterList?.fields?.ToList().Find(x => x.alias == alias);

            RealmManager.Update(() =>
            {
                if (filterList != null)
                {
                    // Every field is reset to "None" so that only the chosen field carries an
                    // order.
                    foreach (var item in filterList.fields)
                    {
                        item.sorting = "None";
                    }
                }
                if (field == null)
                {
                    // A field missing from the list is stored as a new entry with only its alias.
                    field = new FilterListModel() { alias = alias };
                }
                field.sorting = orderType;
                Sort.Clear();
                // Sort always holds a single field.
                Sort.Add(field);
            });
        }

        /// <summary>
        /// Sorts a unified audit list by a field in an order and keeps it
        /// </summary>
        public void SaveUnifiedAudit(string alias, string orderType)
        {
            var filterList = RealmManager.GetObject<UnifiedAuditFilterResponse>(Tag);
            // Only the display name is used here. It stays null when the alias is not found.
            var unifiedField = filterList?.SortField(alias, orderType)?.ToList().Find(x => x.Alias == alias);

            RealmManager.Update(() =>
            {
                Sort.Clear();
                Sort.Add(new FilterListModel() { alias = alias, sorting = orderType, displayName = unifiedField?.DisplayName });
            });
        }

        /// <summary>
        /// Sorts the task list by a field and keeps it
        /// </summary>
        public void UpdateTaskSortField(FilterListModel field)
        {
            RealmManager.Update(() =>
            {
                Sort.Clear();
                // If the field is unmanaged, adding it to the managed list stores it in Realm.
                Sort.Add(field);
            });
        }

        /// <summary>
        /// Field sorted by, for sorting offline
        /// </summary>
        public List<FilterPostData> GetSortingField()
        {
            // Only alias and order are taken. The result is empty when nothing is sorted.
            return Sort.Select(x => new FilterPostData() { alias = x.alias, sorting = x.sorting }).ToList();
        }

        /// <summary>
        /// Field sorted by, as the list API takes it (column definitions)
        /// </summary>
        public List<SortPostData> GetRecordSortingField()
        {
            return Sort.Select(x => new SortPostData() { Alias = x.alias, Sorting = x.sorting }).ToList();
        }

        /// <summary>
        /// Field a unified audit list is sorted by, as the list API takes it
        /// </summary>
        public List<SortPostData> GetUnifiedAudSortField()
        {
            // The output is the same as for record lists because both read the same Sort.
            return GetRecordSortingField();
        }

        #endregion
    }
}
