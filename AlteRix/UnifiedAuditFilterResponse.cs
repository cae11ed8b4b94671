/*
 * Stores, in Realm under the key Tag, the filter metadata for unified audit fields, and changes
 * the filter and sort state of those fields. SaveUnifiedAppliedFilter loads the stored copy by
 * Tag. On that copy, SaveField replaces the named field's applied filter with one new entry.
 * UpdateFilterField then swaps that field into the UnifiedAuditSavedFilter record that has the
 * same Tag. SortField moves a sort order from one field to another. Every change to stored data
 * goes through RealmManager.Update.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Realms;

using System.Linq;
using System;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedAuditFilterResponse : RealmObject
    {
        [JsonProperty]
        public UnifiedAuditMetaDataList MetaDataList { get; set; }
        [PrimaryKey]
        public string Tag { get; set; }

        public UnifiedAuditFilterListModel SaveField(string alias, string value, string value2, List<string> arrValue)
        {
            try
			{
                // Takes the first field whose Alias matches; if none matches, the method returns
                // null and nothing is written.
                var field = MetaDataList.Fields.ToList().Find(item => item.Alias == alias);

                if (field != null)
                {
                    // The operation is the first one the field offers, or null when its operations
                    // list is empty.
                    UnifiedAuditAppliedFilterModel appliedFilter = new UnifiedAuditAppliedFilterModel()
                    {
                        operation = field.Filter.operations.Count > 0 ? field.Filter.operations[0].operation : null,
                        value = value,
                        value2 = value2
                    };

                    if (arrValue != null)
                    {
                        // Clears the list before copying, so the filter holds only the values
                        // passed in; a null arrValue leaves it as built.
                        appliedFilter.arrValue.Clear();
                        foreach (var item in arrValue)
                        {
                            appliedFilter.arrValue.Add(item);
                        }
                    }

                    // Clearing first and then adding means the field keeps only its latest applied
                    // filter, never a history.
                    if (field.Filter != null && field.Filter.appliedFilter != null && field.Filter.appliedFilter.Count > 0)
                    {
                        RealmManager.Update(() => field.Filter.appliedFilter.Clear());
                    }

                    RealmManager.Update(() => field.Filter.appliedFilter.Add(appliedFilter));

                    return field;
                }
                return null;
            }
			catch (Exception ex)
            {
                throw ex;
            }
        }

        public IList<UnifiedAuditFilterListModel> SortField(string alias, string orderType)
        {
            // Only the first field already holding orderType is reset. For example, with A on
            // "Asc" and B on "None", SortField("B", "Asc") leaves A on "None" and B on "Asc".
            var order = MetaDataList.Fields.ToList().Find(item => item.Sorting == orderType);
            if (order != null)
            {
                RealmManager.Update(() => order.Sorting = "None");
            }

            var sortField = MetaDataList.Fields.ToList().Find(item => item.Alias == alias);
            if (sortField != null)
            {
                RealmManager.Update(() => sortField.Sorting = orderType);
            }
            return MetaDataList.Fields;
        }

        public void SaveUnifiedAppliedFilter(string alias, string value, string value2, List<string> arrValue)
        {
            // Runs SaveField on the stored instance for this Tag rather than on this object, so
            // the writes reach that record.
            var facility = RealmManager.GetObject<UnifiedAuditFilterResponse>(Tag);

            UnifiedAuditFilterListModel field = facility.SaveField(alias, value, value2, arrValue);

            this.UpdateFilterField(field);
        }

        public void UpdateFilterField(UnifiedAuditFilterListModel field)
        {
            var savedFilter = RealmManager.GetObject<UnifiedAuditSavedFilter>(Tag);
            // Loops over a ToList snapshot, so removing entries does not change the collection
            // being looped over.
            foreach (var item in savedFilter.Filter.ToList())
            {
                if (item.Alias == field.Alias)
                {
                    RealmManager.Update(() => savedFilter.Filter.Remove(item));
                }
            }
            // Adds the updated field after any entries with the same Alias have been removed, so
            // the saved filter keeps one entry per alias.
            RealmManager.Update(() => savedFilter.Filter.Add(field));
        }
    }
}
