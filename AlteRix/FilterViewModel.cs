/*
 * Backs a filter or sort picker. It takes a list of sections of FilterOption rows from the caller,
 * or builds one from the data type and operation type, sometimes from responses cached in Realm.
 * It keeps an editable selection in UpdatedFilterList and compares it with the list passed in at
 * construction. In Filter mode, taps add or remove rows from the selection, and SelectionState is
 * recomputed against the first section and reported through SelectDataTypeAction. In Sort mode the
 * selection holds one row, and order types ("Asc", "Desc", "None") are written onto the DataSource
 * rows; some overloads also save the choice into the UnifiedAuditSavedFilter record keyed by the
 * unified audit filter tag. ApplyFilterDelegate must be set before ApplySelectedFilterSortList is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Realms;
using RestSharp;
using Newtonsoft.Json;

namespace AlteRix
{
    public class FilterViewModel
    {
        /// <summary>
        /// Receives the live UpdatedFilterList instance, not a copy, so later changes made through
        /// this view model show up in the list the receiver holds.
        /// </summary>
        public delegate void OnApplyFilter(FilterOperationType operationType, List<FilterOption> filterKeywords);

        FilterDataType dataType;
        FilterOperationType OperationType;
        /// <summary>
        /// Starts as null. SelectedOption sets it to "Asc" or "Desc" and passes it on as the order
        /// value for the tapped sort row.
        /// </summary>
        public String sortType;
        /// <summary>
        /// Row of the last sort tap, starting at 0. SelectedOption compares the next tap with it to
        /// decide whether the order flips.
        /// </summary>
        public int SelectedIndex;
        public List<FiltersSectionList> DataSource { get; set; } = new List<FiltersSectionList>();
        /// <summary>
        /// Holds the same reference as the constructor's defaultValues. ApplySelectedFilterSortList
        /// compares it with UpdatedFilterList to decide whether anything changed.
        /// </summary>
        List<FilterOption> PreviouslySelectedFilters = new List<FilterOption>();
        /// <summary>
        /// The editable selection. SelectAllOptions, ClearAllSelections and
        /// RefreshUpdatedFilterList replace it with a new instance, so a list obtained earlier from
        /// GetSelectedFilters stops tracking it after those calls.
        /// </summary>
        List<FilterOption> UpdatedFilterList = new List<FilterOption>();
        public OnApplyFilter ApplyFilterDelegate { get; set; }
        public String SelectAllLabelText = DisplayStrings.Common.SelectAll.Localised();
        SelectDataType _SelectionState = SelectDataType.UnSelected;
        public Action<SelectDataType> SelectDataTypeAction;
        /// <summary>
        /// When true, every sort tap sets "Asc" and repeated taps on the same row never flip to
        /// "Desc".
        /// </summary>
        public bool IsRadioButtonViewEnabled;
        public bool isFromFilterTabViewController = false;


        /// <summary>
        /// The setter raises SelectDataTypeAction on every assignment, even when the value is
        /// unchanged, so listeners may receive repeated identical states.
        /// </summary>
        public SelectDataType SelectionState
        {
            get
            {
                return _SelectionState;
            }
            set
            {
                _SelectionState = value;
                SelectDataTypeAction?.Invoke(_SelectionState);
            }
        }

        /// <summary>
        /// defaultValues is required: the filter-tab branch swallows errors while matching it, but
        /// the other branch passes it straight to AddRange. A non-null dataSource is used as given,
        /// and nothing is built for it.
        /// </summary>
        public FilterViewModel(FilterDataType type, FilterOperationType opType, List<FilterOption> defaultValues, List<FiltersSectionList> dataSource = null, bool isFromFilterTab = false)
        {
            dataType = type;
            OperationType = opType;
            isFromFilterTabViewController = isFromFilterTab;
            if (dataSource == null)
            {
                ConstructDataSource(type, opType);
            }
            else
            {
                DataSource = dataSource;
            }

            // From the filter tab, only defaults that exist in the first section are taken into
            // the working selection, and SelectionState is set at once. Otherwise all defaults are
            // copied in as they are, and no state notification is raised.
            if (isFromFilterTabViewController)
            {
                try
                {
                    foreach (FilterOption defaultValue in defaultValues)
                    {
                        // Matches on Name and StatusString. Selection checks elsewhere in this
                        // class match on Name and StatusCode instead.
                        var filterItem = DataSource[0].Filters.Find(item => item.Name == defaultValue.Name && item.StatusString == defaultValue.StatusString);
                        if (filterItem != null)
                        {
                            // Adds the caller's default object, not the matching row, so the
                            // default's own OrderType and other fields are kept.
                            UpdatedFilterList.Add(defaultValue);
                        }
                    }
                }
                catch (Exception e)
                {

                }

                // Previous and working lists can now differ, because defaults missing from the
                // first section were dropped. ApplySelectedFilterSortList then reports a change
                // even if the user taps nothing.
                PreviouslySelectedFilters = defaultValues;
                UpdateSelectionState();
            }
            else
            {
                PreviouslySelectedFilters = defaultValues;
                UpdatedFilterList.AddRange(defaultValues);
            }
        }

        /// <summary>
        /// True whenever anything is selected, whether or not it differs from the previously
        /// selected filters.
        /// </summary>
        public bool IsApplyButtonEnabled()
        {
            var isApplyEnabled = UpdatedFilterList.Count > 0;
            return isApplyEnabled;
        }

        public string _DialogTile;
        public string DialogTile
        {
            get
            {
                return _DialogTile;
            }
            set
            {
                _DialogTile = value;
            }
        }
        /// <summary>
        /// A row is shown as selected when any working entry has the same Name and StatusCode. Its
        /// OrderType is then copied from the first working entry with that Name, which changes the
        /// shared DataSource row itself. For example, if the row reads "None" and the working entry
        /// reads "Desc", the row becomes "Desc".
        /// </summary>
        public FilterCellViewModel GetFilterCellModel(int section, int row)
        {
            var filter = DataSource[section].Filters[row];
            var isSelected = UpdatedFilterList.Any(x => x.Name == filter.Name && x.StatusCode == filter.StatusCode);
            if (isSelected)
            {
                filter.OrderType = UpdatedFilterList.Find(x => x.Name == filter.Name).OrderType;
            }
            FilterCellViewModel viewModel = new FilterCellViewModel(filter, OperationType, isSelected);
            return viewModel;
        }

        /// <summary>
        /// Updating the filter at given index to update the orderType of the option
        /// </summary>
        /// <param name="section"></param>
        /// <param name="row"></param>
        /// <param name="ot"></param>
        public void UpdateDataSource(int section, int row, string ot)
        {
            // Changes only the DataSource row. A working-list entry that is the same object
            // changes with it; a separate copy does not.
            DataSource[section].Filters[row].OrderType = ot;
        }

        /// <summary>
        /// Keeps the same list instance and replaces its contents, so references from
        /// GetSelectedFilters see the new items.
        /// </summary>
        public void SetUpdateFilterList(List<FilterOption> list)
        {
            UpdatedFilterList.Clear();
            UpdatedFilterList.AddRange(list);
        }
        public int GetSectionCount()
        {
            return DataSource.Count;
        }
        public List<FiltersSectionList> GetDataSource()
        {
            return DataSource;
        }
        /// <summary>
        /// Returns 0 when DataSource has no sections or the first section's Filters is null,
        /// because the lookup exception is caught.
        /// </summary>
        public int GetFirstSectionRowsCount()
        {
            int count;
            try
            {
                count = DataSource[0].Filters.Count;
            }
            catch
            {
                count = 0;
            }
            return count;
        }

        /// <summary>
        /// Unlike GetFirstSectionRowsCount, this has no guard: a missing section throws.
        /// </summary>
        public int GetRowsCount(int section)
        {
            return DataSource[section].Filters.Count;
        }

        public string GetSectiontitle(int section)
        {
            return DataSource[section].SectionTitle;
        }
        public FilterOperationType GetOperationType()
        {
            return OperationType;
        }

        /// <summary>
        /// Looks up the row by position in the first section only, then hands it to the persisting
        /// overload with the same sender.
        /// </summary>
        public void UpdateCheckedState(object sender, int pos, string StatusString)
        {
            var item = DataSource[0].Filters[pos];
            UpdateCheckedState(sender, item);

        }
        /// <summary>
        /// Saves an applied filter into the Realm record for the unified audit tag, and creates and
        /// adds that record first if none exists. A string sender is saved as the value with null
        /// where-values. A List&lt;string&gt; sender is saved as where-values with an empty value.
        /// Any other sender type, or an option without a Filter model, saves nothing. The working
        /// selection is never changed here.
        /// </summary>
        public void UpdateCheckedState(object sender, FilterOption filterOptions)
        {
            if (filterOptions != null)
            {
                UnifiedAuditFilterModel modelState = filterOptions.Filter;
                UnifiedAuditSavedFilter SaveFilters = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                if (modelState != null)
                {
                    //from filter
                    if (sender is string)
                    {
                        if (SaveFilters == null)
                        {
                            SaveFilters = new UnifiedAuditSavedFilter();
                            SaveFilters.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString());
                            RealmManager.Add(SaveFilters);
                        }
                        if (SaveFilters != null)
                        {
                            List<string> whereValues = null;
                            SaveFilters.SaveUnifiedAppliedFilter(filterOptions.StatusString, (string)sender, "", whereValues);
                        }
                    }
                    else if (sender is List<string>)
                    {
                        if (SaveFilters == null)
                        {
                            SaveFilters = new UnifiedAuditSavedFilter();
                            SaveFilters.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString());
                            RealmManager.Add(SaveFilters);
                        }
                        if (SaveFilters != null)
                        {
                            List<string> whereValues = (List<string>)sender;
                            SaveFilters.SaveUnifiedAppliedFilter(filterOptions.StatusString, "", "", whereValues);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filter mode only. It marks exactly the given row in the section as selected and clears
        /// the flag on every other row, which acts like a radio group. UpdatedFilterList is left as
        /// it is, so the state recomputation that follows still reflects the old selection count.
        /// </summary>
        public void UpdateCategoryState(int section, int row)
        {
            if (OperationType == FilterOperationType.Filter)
            {
                foreach (var pair in DataSource[section].Filters.Select((value, i) => new { i, value }))
                {
                    var item = pair.value;
                    int i2 = pair.i;
                    if (i2 == row)
                        item.IsSelected = true;
                    else
                        item.IsSelected = false;
                }
                UpdateSelectionState();
            }



        }
        /// <summary>
        /// Uses the operation type reported by the cell model for the row. In Filter mode it
        /// toggles the row in the working selection. In Sort mode it picks an order: with
        /// SelectedIndex 0 and sortType null, a first tap on row 0 gives "Asc", a second tap gives
        /// "Desc", and a tap on row 2 then gives "Asc" again. The sort branch writes only to the
        /// first section, whatever section was tapped, and does not change UpdatedFilterList. The
        /// completion callback runs in both branches.
        /// </summary>
        public void SelectedOption(int section, int row, Action completion)
        {
            FilterCellViewModel viewModel = GetFilterCellModel(section, row);
            if (viewModel.OperationType == FilterOperationType.Filter)
            {
                UpdateCheckedState(section, row);
                completion();
            }
            else
            {
                if (IsRadioButtonViewEnabled)
                {
                    sortType = "Asc";
                }
                else
                {
                    if (row == SelectedIndex)
                    {
                        sortType = (sortType == "Asc") ? "Desc" : "Asc";
                    }
                    else
                    {
                        sortType = "Asc";
                    }
                }
                SelectedIndex = row;

                UpdateSelecteSortingField(row, sortType);
                completion();
            }
        }

        /// <summary>
        /// In Filter mode it toggles by Name and StatusCode. The working list must hold at most one
        /// entry per pair, or Single throws InvalidOperationException. In Sort mode the selection
        /// is replaced by this single row; any other operation type changes nothing.
        /// </summary>
        public void UpdateCheckedState(int section, int row)
        {
            var filter = DataSource[section].Filters[row];
            if (OperationType == FilterOperationType.Filter)
            {
                if (UpdatedFilterList.Any(x => x.Name == filter.Name && x.StatusCode == filter.StatusCode))
                {
                    FilterOption obj = UpdatedFilterList.Single(x => x.Name == filter.Name && x.StatusCode == filter.StatusCode);
                    UpdatedFilterList.Remove(obj);
                }
                else
                {
                    UpdatedFilterList.Add(filter);
                }
                UpdateSelectionState();
            }
            else if (OperationType == FilterOperationType.Sort)
            {
                UpdatedFilterList.Clear();
                UpdatedFilterList.Add(filter);
            }
        }

        /// <summary>
        /// Same toggle and replace rules as the section and row overload, applied to a given option
        /// that need not come from DataSource.
        /// </summary>
        public void UpdateCheckedState(FilterOption filter)
        {
            if (OperationType == FilterOperationType.Filter)
            {
                if (UpdatedFilterList.Any(x => x.Name == filter.Name && x.StatusCode == filter.StatusCode))
                {
                    FilterOption obj = UpdatedFilterList.Single(x => x.Name == filter.Name && x.StatusCode == filter.StatusCode);
                    UpdatedFilterList.Remove(obj);
                }
                else
                {
                    UpdatedFilterList.Add(filter);
                }
                UpdateSelectionState();
            }
            else if (OperationType == FilterOperationType.Sort)
            {
                UpdatedFilterList.Clear();
                UpdatedFilterList.Add(filter);
            }
        }
        /// <summary>
        /// Sort mode only. It makes the row the sole selection, then saves its alias, display name
        /// and the given order into the saved Realm record through RealmManager.Update, creating
        /// the record first if none exists.
        /// </summary>
        public void UpdateCheckedState(int section, int row, String ordertype)
        {
            var filter = DataSource[section].Filters[row];

            if (OperationType == FilterOperationType.Sort)
            {
                UpdatedFilterList.Clear();
                UpdatedFilterList.Add(filter);




                UnifiedAuditSavedFilter SaveFilters = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                if (SaveFilters == null)
                {
                    SaveFilters = new UnifiedAuditSavedFilter();
                    SaveFilters.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString());
                    RealmManager.Add(SaveFilters);
                }
                if (SaveFilters != null)
                {
                    UnifiedAuditFilterListModel unifiedAuditFilterListModel = new UnifiedAuditFilterListModel();
                    unifiedAuditFilterListModel.Alias = filter.StatusString;
                    unifiedAuditFilterListModel.Sorting = ordertype;
                    unifiedAuditFilterListModel.DisplayName = filter.Name;
                    RealmManager.Update(() =>

                    {
                        SaveFilters.UpdateSortField(unifiedAuditFilterListModel);
                    });
                }
            }
        }

        /// <summary>
        /// This function updates other objects to have ordertype as None, Called during sorting for single selection on the Audit UI
        /// </summary>
        /// <param name="selectedPos"></param>
        public void UpdateDataSource(int selectedPos)
        {
            // First() throws if there are no sections. Each row in the first section other than
            // selectedPos is set to "None" through RealmManager.Update. Rows already at "None" are
            // skipped, which saves writes. OrderType must not be null on any row, or Equals
            // throws.
            var dataSource = DataSource.First().Filters;

            foreach (var fil in dataSource.Select((parent, i) => new { i, parent }))
            {
                if (fil.i != selectedPos)
                {
                    if (!fil.parent.OrderType.Equals("None"))
                    {
                        RealmManager.Update(() =>
                        {
                            fil.parent.OrderType = "None";
                        });
                    }

                }

            }

        }

        /// <summary>
        /// Compares the selection count with the first section's row count. With 3 rows: a count of
        /// 0 gives UnSelected, 2 gives PartiallySelected, and 3 gives Selected. A count above 3
        /// matches no branch and keeps the old state; this can happen with Tasks filters, which
        /// have two sections, or after RefreshUpdatedFilterList. The zero check comes before any
        /// DataSource access, so an empty selection still reports UnSelected even with no sections.
        /// </summary>
        private void UpdateSelectionState()
        {
            try
            {
                if (UpdatedFilterList.Count == 0)
                {
                    SelectionState = SelectDataType.UnSelected;
                }
                else if (UpdatedFilterList.Count < DataSource[0].Filters.Count)
                {
                    SelectionState = SelectDataType.PartiallySelected;
                }
                else if (UpdatedFilterList.Count == DataSource[0].Filters.Count)
                {
                    SelectionState = SelectDataType.Selected;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Copies the first section's rows into a new list and sets Selected without counting. With
        /// no sections, the exception is caught and both the selection and the state stay
        /// unchanged.
        /// </summary>
        public void SelectAllOptions()
        {
            try
            {
                UpdatedFilterList = new List<FilterOption>(DataSource[0].Filters);
                SelectionState = SelectDataType.Selected;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Assigns a new empty list rather than clearing the old one, so a list handed out earlier
        /// keeps its items.
        /// </summary>
        public void ClearAllSelections()
        {
            UpdatedFilterList = new List<FilterOption>();
            SelectionState = SelectDataType.UnSelected;
        }

        /// <summary>
        /// Each builder adds sections only for the operation types it handles. Data types not
        /// listed here, and unhandled operations, leave DataSource empty, and first-section lookups
        /// then fall into their guarded or throwing paths.
        /// </summary>
        void ConstructDataSource(FilterDataType type, FilterOperationType opType)
        {
            switch (type)
            {
                case FilterDataType.Tasks:
                    ConstructTasksDataSource(opType);
                    break;
                case FilterDataType.Audit:
                    ConstructAuditDataSource(opType);
                    break;
                case FilterDataType.AuditQuestion:
                    ConstructAuditQuestionDatasource(opType);
                    break;
                case FilterDataType.ActionCategories:
                    //Dummy set of values construct
                    ConstructActionCategoriesDatasource(opType);
                    break;
                case FilterDataType.ActionRecordTypes:
                    //Dummy set of values construct
                    ConstructActionRecordDatasource(opType);
                    break;
                case FilterDataType.Actions:
                    ConstructActionsDataSource(opType);
                    break;

                case FilterDataType.Findings:
                    ConstructFindingsDataSource(opType);
                    break;
                case FilterDataType.NORLANIAFindings:
                    ConstructNORLANIAFindingsDataSource(opType);
                    break;
                case FilterDataType.NORLANIAActions:
                    ConstructNORLANIAActionsDataSource(opType);
                    break;
                case FilterDataType.Category:
                    ConstructUnifiedCategoryDataSource(opType);
                    break;

                case FilterDataType.UnifiedAudit:
                    ConstructUnifiedDataSource(opType);
                    break;
                case FilterDataType.UnifiedQuestionFilter:
                    ConstructUnifiedAuditQuestionDatasource(opType);
                    break;
                case FilterDataType.UnifiedCategoryFilter:
                    ConstructUnifiedAuditCategoryDatasource(opType);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The Filter layout has two titled sections. Selection state counts only the first
        /// section, so choices in the second can push the count beyond it.
        /// </summary>
        void ConstructTasksDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Filter:
                    var taskTypeSection = new FiltersSectionList();
                    taskTypeSection.SectionTitle = DisplayStrings.Task.TaskType.Localised();
                    taskTypeSection.Filters = new List<FilterOption>()
                    {
                        new FilterOption (DisplayStrings.Task.Activity.Localised(), 0, "Activity", ""),
                        new FilterOption (DisplayStrings.Task.Information.Localised(), 0, "Information", "")
                    };
                    var systemSection = new FiltersSectionList();
                    systemSection.SectionTitle = DisplayStrings.Task.SupportedSystem.Localised();
                    systemSection.Filters = new List<FilterOption>()
                    {
                        new FilterOption(DisplayStrings.Task.Mobile.Localised(), 1, "RW", ""),
                        new FilterOption(DisplayStrings.Task.Web.Localised(), 1, "RO", ""),
                    };

                    DataSource.Add(taskTypeSection);
                    DataSource.Add(systemSection);

                    break;
                case FilterOperationType.Sort:
                    var sortSection = new FiltersSectionList();
                    sortSection.SectionTitle = "";
                    sortSection.Filters = new List<FilterOption>()
                    {
                        new FilterOption (DisplayStrings.Task.Newest.Localised(), -1, "","")
                    };
                    DataSource.Add(sortSection);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Filter uses three fixed statuses in one untitled section.
        /// </summary>
        void ConstructAuditDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Filter:
                    var filtersSection = new FiltersSectionList();
                    filtersSection.Filters = new List<FilterOption>()
                    {
                        new FilterOption(DisplayStrings.Audit.Scheduled.Localised(), 1, "",""),
                        new FilterOption(DisplayStrings.Audit.Draft.Localised(), 0, "",""),
                        new FilterOption(DisplayStrings.Audit.InProgress.Localised(), 2, "","")
                    };
                    DataSource.Add(filtersSection);
                    break;
                case FilterOperationType.Sort:
                    // Sort picks from the cached audit field list. Only the three listed aliases
                    // are taken, in the order of the array rather than the server's order, and
                    // missing or alwaysHidden fields are skipped. A null response still adds an
                    // empty section.
                    var responseModel = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));

                    var sortDisplayPossibility = new FiltersSectionList();
                    sortDisplayPossibility.Filters = new List<FilterOption>();

                    if (responseModel != null)
                    {
                        string[] sortingOptions = { "DueDate", "OrganisationalScopeLocations", "Title" };

                        sortDisplayPossibility.Filters = new List<FilterOption>();
                        foreach (string sortOption in sortingOptions)
                        {
                            var selectedOption = responseModel.fields.ToList().Find(x => x.alias == sortOption);
                            if (selectedOption != null)
                            {
                                if (selectedOption.alwaysHidden)
                                    continue;

                                sortDisplayPossibility.Filters.Add(new FilterOption(selectedOption.displayName, -1, selectedOption.alias, selectedOption.sorting));
                            }
                        }





                    }

                    DataSource.Add(sortDisplayPossibility);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sort only, with the same fixed aliases as audits but read from the findings cache. The
        /// null-conditional lookup means a missing response yields an empty section that is still
        /// added.
        /// </summary>
        void ConstructFindingsDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    var responseModel = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));

                    var sortDisplayPossibility = new FiltersSectionList();

                    string[] sortingOptions = { "DueDate", "OrganisationalScopeLocations", "Title" };

                    sortDisplayPossibility.Filters = new List<FilterOption>();
                    foreach (string sortOption in sortingOptions)
                    {
                        var selectedOption = responseModel?.fields.ToList().Find(x => x.alias == sortOption);
                        if (selectedOption != null)
                        {
                            if (selectedOption.alwaysHidden)
                                continue;

                            sortDisplayPossibility.Filters.Add(new FilterOption(selectedOption.displayName, -1, selectedOption.alias, selectedOption.sorting));
                        }
                    }
                    DataSource.Add(sortDisplayPossibility);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sort only, with a different alias set. When the cached response is missing, no section
        /// is added at all: GetFirstSectionRowsCount returns 0, and GetRowsCount(0) throws.
        /// </summary>
        void ConstructNORLANIAFindingsDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    var responseModel = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag));
                    if (responseModel != null)
                    {
                        var sortDisplayPossibility = new FiltersSectionList();
                        //"CapDueDate"
                        //"OrganisationalScopeLocations"
                        //"FindingNumber"
                        string[] sortingOptions = { "CapDueDate", "OrganisationalScopeLocations", "FindingNumber" };
                        sortDisplayPossibility.Filters = new List<FilterOption>();
                        foreach (string sortOption in sortingOptions)
                        {
                            var selectedOption = responseModel.fields.ToList().Find(x => x.alias == sortOption);
                            if (selectedOption != null)
                            {
                                if (selectedOption.alwaysHidden)
                                    continue;

                                sortDisplayPossibility.Filters.Add(new FilterOption(selectedOption.displayName, -1, selectedOption.alias, selectedOption.sorting));
                            }
                        }
                        DataSource.Add(sortDisplayPossibility);
                    }

                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Follows the same alias rules as the findings variant, but every option starts with order
        /// "None" instead of the cached sorting value.
        /// </summary>
        void ConstructNORLANIAActionsDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    var responseModel = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAActionsFilterTag));

                    if (responseModel != null)
                    {
                        var sortDisplayPossibility = new FiltersSectionList();
                        //"CapDueDate"
                        //"OrganisationalScopeLocations"
                        //"FindingNumber"
                        string[] sortingOptions = { "CapDueDate", "OrganisationalScopeLocations", "FindingNumber" };
                        sortDisplayPossibility.Filters = new List<FilterOption>();
                        foreach (string sortOption in sortingOptions)
                        {
                            var selectedOption = responseModel.fields.ToList().Find(x => x.alias == sortOption);
                            if (selectedOption != null)
                            {
                                if (selectedOption.alwaysHidden)
                                    continue;

                                sortDisplayPossibility.Filters.Add(new FilterOption(selectedOption.displayName, -1, selectedOption.alias, "None"));
                            }
                        }
                        DataSource.Add(sortDisplayPossibility);
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sort only, with three fixed status options built by the five-argument overload. The
        /// first is passed true and the other two false.
        /// </summary>
        void ConstructActionCategoriesDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    var statusesOptions = new FiltersSectionList();
                    statusesOptions.Filters = new List<FilterOption>()
            {
                new FilterOption (DisplayStrings.UnifiedAuditQuestion.AllCategory.Localised(),-1,"", true,""),//isSelected as per data
                new FilterOption (DisplayStrings.UnifiedAuditQuestion.NotCompleted.Localised(), -1,"", false,""),
                new FilterOption (DisplayStrings.UnifiedAuditQuestion.Completed.Localised(), -1,"", false,"")
            };
                    DataSource.Add(statusesOptions);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Filter only, and there is no default branch, so a Sort request adds nothing.
        /// </summary>
        void ConstructUnifiedCategoryDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Filter:
                    var statusesOptions = new FiltersSectionList();
                    statusesOptions.Filters = new List<FilterOption>()
                    {
                        new FilterOption (DisplayStrings.Audit.MobileAppAllQuestions.Localised(),100,"", true,""),//isSelected as per data
                        new FilterOption (DisplayStrings.Audit.MobileAppNotAnsQuestions.Localised(), 200,"", false,""),
                        new FilterOption (DisplayStrings.Audit.MobileAppAnsQuestions.Localised(), 300,"", false,"")
                    };
                    DataSource.Add(statusesOptions);
                    break;
            }
        }
        /// <summary>
        /// Clear empties the old instance before the new list is assigned, so a list obtained
        /// earlier from GetSelectedFilters ends up empty. The new selection holds every row of
        /// every section. For Tasks filters that is 2 + 2 = 4 entries, which exceeds the first
        /// section's 2.
        /// </summary>
        public void RefreshUpdatedFilterList()
        {
            UpdatedFilterList.Clear();
            UpdatedFilterList = new List<FilterOption>();
            foreach (var filter in DataSource)
            {
                if (filter.Filters.Count > 0)
                {
                    UpdatedFilterList.AddRange(filter.Filters);
                }

            }
        }
        void ConstructUnifiedDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    // Sort adds every field that allows sorting, in the cached response's order,
                    // each with its cached sorting value. A null response still adds an empty
                    // section.
                    var responseModel = RealmManager.GetObject<UnifiedAuditFilterResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                    var sortDisplayPossibility = new FiltersSectionList();
                    sortDisplayPossibility.Filters = new List<FilterOption>();
                    if (responseModel != null)
                    foreach (var metaData in responseModel.MetaDataList.Fields)
                    {
                        if (metaData.CanSortBy)
                        {
                            //To send on server in case of applying sort
                            sortDisplayPossibility.Filters.Add(new FilterOption(metaData.DisplayName, -1, metaData.Alias, metaData.Sorting));
                        }
                    }
                    DataSource.Add(sortDisplayPossibility);
                    break;
                case FilterOperationType.Filter:
                    // Filter adds every field that carries a Filter model and passes that model
                    // into the option. Fields without one are left out.
                    var filterResponseModel = RealmManager.GetObject<UnifiedAuditFilterResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                    var filterDisplayPossibility = new FiltersSectionList();
                    filterDisplayPossibility.Filters = new List<FilterOption>();
                    if (filterResponseModel != null)
                    foreach (var metaData in filterResponseModel.MetaDataList.Fields)
                    {
                        if (metaData.Filter != null)
                        {
                            filterDisplayPossibility.Filters.Add(new FilterOption(metaData.DisplayName, -1, metaData.Alias, metaData.Filter));
                        }
                    }
                    DataSource.Add(filterDisplayPossibility);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Follows the same alias rules as findings sorting, read from the actions cache.
        /// </summary>
        void ConstructActionsDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    var responseModel = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));

                    var sortDisplayPossibility = new FiltersSectionList();

                    string[] sortingOptions = { "DueDate", "OrganisationalScopeLocations", "Title" };

                    sortDisplayPossibility.Filters = new List<FilterOption>();
                    foreach (string sortOption in sortingOptions)
                    {
                        var selectedOption = responseModel?.fields.ToList().Find(x => x.alias == sortOption);
                        if (selectedOption != null)
                        {
                            if (selectedOption.alwaysHidden)
                                continue;

                            sortDisplayPossibility.Filters.Add(new FilterOption(selectedOption.displayName, -1, selectedOption.alias, selectedOption.sorting));
                        }
                    }
                    DataSource.Add(sortDisplayPossibility);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sort only, with three literal labels. Only the second is passed through Localised().
        /// </summary>
        void ConstructActionRecordDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    var statusesOptions = new FiltersSectionList();
                    statusesOptions.Filters = new List<FilterOption>()
            {
                new FilterOption ("Action",-1,"",""),
                new FilterOption ("Corrective Action".Localised(), -1,"",""),
                new FilterOption ("Option 3", -1,"","")
            };
                    DataSource.Add(statusesOptions);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sort only, with three fixed options built by the three-argument overload.
        /// </summary>
        void ConstructAuditQuestionDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    var statusesOptions = new FiltersSectionList();
                    statusesOptions.Filters = new List<FilterOption>()
            {
                new FilterOption (DisplayStrings.Audit.AllQuestions.Localised(),100,""),//isSelected as per data
                new FilterOption (DisplayStrings.Audit.AnsweredQuestions.Localised(), 200,""),
                new FilterOption (DisplayStrings.Audit.UnansweredQuestions.Localised(), 300,"")
            };
                    DataSource.Add(statusesOptions);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sort only. It uses the same labels as the action categories list but the three-argument
        /// overload with numeric codes instead of the selection flag.
        /// </summary>
        void ConstructUnifiedAuditQuestionDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    var statusesOptions = new FiltersSectionList();
                    statusesOptions.Filters = new List<FilterOption>()
            {
                new FilterOption (DisplayStrings.UnifiedAuditQuestion.AllCategory.Localised(),100,""),//isSelected as per data
                new FilterOption (DisplayStrings.UnifiedAuditQuestion.NotCompleted.Localised(), 200,""),
                new FilterOption (DisplayStrings.UnifiedAuditQuestion.Completed.Localised(), 300,"")
            };
                    DataSource.Add(statusesOptions);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sort only, with fixed labels taken from the unified audit category strings.
        /// </summary>
        void ConstructUnifiedAuditCategoryDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sort:
                    var statusesOptions = new FiltersSectionList();
                    statusesOptions.Filters = new List<FilterOption>()
                    {
                        new FilterOption (DisplayStrings.UnifiedAuditFilterCategory.AllQuestions.Localised(),100,""),//isSelected as per data
                        new FilterOption (DisplayStrings.UnifiedAuditFilterCategory.QuestionsNotAnswered.Localised(), 200,""),
                        new FilterOption (DisplayStrings.UnifiedAuditFilterCategory.QuestionsAnswered.Localised(), 300,"")
                    };
                    DataSource.Add(statusesOptions);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// SequenceEqual compares in order with the default equality comparer, so the same items in
        /// a different order count as a change. For example, [A, B] against [B, A] calls the
        /// delegate. Outside the filter tab, a session with no taps leaves the same elements in the
        /// same order, so no callback is made. The delegate is called without a null check.
        /// </summary>
        public void ApplySelectedFilterSortList()
        {
            if (!PreviouslySelectedFilters.SequenceEqual(UpdatedFilterList))
            {
                ApplyFilterDelegate(OperationType, UpdatedFilterList);
            }
        }

        /// <summary>
        /// Every first-section row is reset to "None" before the chosen row gets orderValue. If
        /// index is out of range, the exception is caught after the reset, so every row is left at
        /// "None".
        /// </summary>
        public void UpdateSelecteSortingField(int index, String orderValue)
        {
            try
            {
                foreach (FilterOption item in DataSource[0].Filters)
                {
                    item.OrderType = "None";
                }
                FilterOption obj = DataSource[0].Filters[index];
                obj.OrderType = orderValue;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns the live working list. It is changed by later toggles, but it is detached when a
        /// method assigns a new list.
        /// </summary>
        public List<FilterOption> GetSelectedFilters()
        {
            return UpdatedFilterList;
        }
    }
}
