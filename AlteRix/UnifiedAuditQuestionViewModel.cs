/*
 * Holds the filter state of an audit question list. FilterText starts as the localised
 * all-questions label and becomes the name of the first chosen option, and for sort operations the
 * chosen options are kept in SelectedSortKeywords.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace AlteRix
{
    public class UnifiedAuditQuestionViewModel
    {
        public string FilterText { get; private set; } = StringExtensionClass.Localised(DisplayStrings.Audit.AllQuestions);
        public List<FilterOption> SelectedSortKeywords { get; set; } = new List<FilterOption>();

        public UnifiedAuditQuestionViewModel()
        {
        }

        /// <summary>
        /// filterContentList must hold at least one item, since First throws on an empty list;
        /// completion runs after the update on the calling thread.
        /// </summary>
        public void GetFilterContents(List<FilterOption> filterContentList, FilterOperationType filterOption, Action completion)
        {
            FilterText = filterContentList.First().Name;
            switch (filterOption)
            {
                case FilterOperationType.Sort:
                    ChangeDisplayCellViewModel();
                    break;
                default:
                    break;
            }
            completion.Invoke();
        }

        /// <summary>
        /// Only the Sort operation is recorded, and the list reference is stored as given; other
        /// operation types are ignored.
        /// </summary>
        public void UpdateSelectedFilterList(FilterOperationType OperationType,List<FilterOption> selectedKeywords)
        {
            switch (OperationType)
            {
                case FilterOperationType.Sort:
                    {
                        SelectedSortKeywords = selectedKeywords;
                        break;
                    }
             }
        }

        private void ChangeDisplayCellViewModel()
        {
        }
    }
}
