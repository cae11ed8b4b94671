/*
 * Builds the filter and sort choices behind a tabbed picker and reports the user's final picks
 * back to whoever opened it. Each constructor records the operation and any earlier selection,
 * then calls a ConstructDataSource overload. That overload fills DataSource with sections, from
 * fixed localised options or from the stored home menu or finding details, and then wraps each
 * section in its own FilterViewModel. When the user finishes, ApplySelectedFilterSortList gathers
 * the selections from every FilterViewModel into UpdatedFilterList. It calls ApplyFilterDelegate
 * only if that list differs from the starting selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix;

namespace SYDALIX
{
    public class FilterTabViewModel
    {
        /// <summary>
        /// Receives the operation type and the full flattened list of selected options from every
        /// section.
        /// </summary>
        public delegate void OnApplyFilter(FilterOperationType operationType, List<FilterOption> filterKeywords);
        FilterDataType dataType;
        FilterOperationType OperationType;
        public string FindingId;
        public OnApplyFilter ApplyFilterDelegate { get; set; }
        public bool ShouldHideDoneButton;
        /// <summary>
        /// Sections of options, in the order the Construct methods add them; each section becomes
        /// one FilterViewModel.
        /// </summary>
        public List<FiltersSectionList> DataSource { get; set; } = new List<FiltersSectionList>();
        /// <summary>
        /// Holds one FilterViewModel per DataSource section, in the same order, built by
        /// CreateFilterViewModels.
        /// </summary>
        public List<FilterViewModel> filterModelArray { get; set; } = new List<FilterViewModel>();

        /// <summary>
        /// The selection in place when the picker opened; ApplySelectedFilterSortList compares
        /// against it to decide whether anything changed. When defaultValues are given, this holds
        /// the caller's own list instance rather than a copy.
        /// </summary>
        private readonly List<FilterOption> PreviouslySelectedFilters = new List<FilterOption>();
        /// <summary>
        /// Starts as a copy of the defaults and is rebuilt from the child view models by
        /// RefreshUpdatedFilterList.
        /// </summary>
        public List<FilterOption> UpdatedFilterList = new List<FilterOption>();
        public Action<bool> SingleSelectionAction;
        public string ElementKey;
        public String _DialogTile;
        public String DialogTile { get { return _DialogTile; }set { _DialogTile = value; } }  
        public FilterTabViewModel(FilterDataType type, FilterOperationType opType,  List<FilterOption> defaultValues = null, bool shouldHideDoneButton = false)
        {
            dataType = type;
            OperationType = opType;
            ShouldHideDoneButton = shouldHideDoneButton;
            if (defaultValues != null)
            {
                // The defaults are kept by reference here, while UpdatedFilterList gets its own
                // copy of the items, so the two lists can later be compared.
                PreviouslySelectedFilters = defaultValues;
                UpdatedFilterList.AddRange(defaultValues);
            }
            ConstructDataSource(type, opType);
        }

        /// <summary>
        /// Tasks related data source.
        /// </summary>
        /// <param name="findingsId">Findings identifier.</param>
        /// <param name="type">The type.</param>
        /// <param name="opType">Op types.</param>
        /// <param name="defaultValues">Default values.</param>
        /// <param name="shouldHideDoneButton">If set to <c>true</c> should hide done button.</param>
        public FilterTabViewModel(string findingsId,FilterDataType type, FilterOperationType opType, List<FilterOption> defaultValues = null, bool shouldHideDoneButton = false)
        {
            // FindingId has to be set before ConstructDataSource runs, because
            // ConstructActionListRelatedToFinding reads it to load the finding details; with the
            // first constructor it stays null.
            FindingId = findingsId;
            dataType = type;
            OperationType = opType;
            ShouldHideDoneButton = shouldHideDoneButton;
            if (defaultValues != null)
            {
                PreviouslySelectedFilters = defaultValues;
                UpdatedFilterList.AddRange(defaultValues);
            }
            ConstructDataSource(type, opType);
        }

        /// <summary>
        /// Schemas related data source.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="opType">Op types.</param>
        /// <param name="defaultValues">Default values.</param>
        /// <param name="shouldHideDoneButton">If set to <c>true</c> should hide done button.</param>
        public FilterTabViewModel(string type, FilterOperationType opType, List<FilterOption> defaultValues = null, bool shouldHideDoneButton = false)
        {
            // The string goes into ElementKey and dataType keeps its default, so this path builds
            // options from menu elements instead of a FilterDataType.
            ElementKey = type;
            OperationType = opType;
            ShouldHideDoneButton = shouldHideDoneButton;
            if (defaultValues != null)
            {
                PreviouslySelectedFilters = defaultValues;
                UpdatedFilterList.AddRange(defaultValues);
            }
            ConstructDataSource(type, opType);
        }

        /// <summary>
        /// Dispatches to the builder for the data type and then wraps the resulting sections. A
        /// type with no case here, or an operation the builder has no case for, leaves DataSource
        /// empty, so no FilterViewModels are created.
        /// </summary>
        private void ConstructDataSource(FilterDataType type, FilterOperationType opType)
        {
            switch (type)
            {
                case FilterDataType.Tasks:
                    ConstructTasksDataSource(opType);
                    break;
                case FilterDataType.Audits:
                    ConstructAuditDataSource(opType);
                    break;
                case FilterDataType.AuditQuestions:
                    ConstructAuditQuestionDatasource(opType);
                    break;
                case FilterDataType.AuditTemplates:
                    ConstructAuditTemplatesDatasource(opType);
                    break;
                case FilterDataType.ActionCategories:
                    ConstructActionCategoriesDatasource(opType);
                    break;
                case FilterDataType.FindingRecordTypes:
                    ConstructFindingRecordTypeDatasource(opType);
                    break;
                case FilterDataType.FindingCategories:
                    ConstructFindingCategoriesDatasource(opType);
                    break;
                case FilterDataType.ActionRecordType:
                    ConstructActionRecordDatasource(opType);
                    break;
                case FilterDataType.ActionListRelatedToFinding:
                    ConstructActionListRelatedToFinding(opType);
                    break;
            }
            CreateFilterViewModels(type, opType);
        }

        private void ConstructDataSource(string ElementKey, FilterOperationType opType)
        {
            // Only sorting builds a section; for any other operation DataSource stays empty and
            // CreateFilterViewModels adds nothing.
            if (opType == FilterOperationType.Sorting)
            {
                FiltersSectionList fsl = new FiltersSectionList();
                // Loads the stored home menu model using the database tag for the home menu;
                // homeModel may be null, which the null-conditional chain below tolerates.
                HomeMenuModel homeModel = RealmManager.GetObject<HomeMenuModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
                List<FilterOption> Filters = new List<FilterOption>();
                // The all-actions key gets two fixed options instead of a menu lookup, each
                // carrying its own element key as the option key.
                if(ElementKey== "Mobile:AllActions")
                {
                    Filters.Add(new FilterOption("Actions", ItemsType: -1, "Mobile:AllActions"));
                    Filters.Add(new FilterOption("View NORLANIA CAPs", ItemsType: -1, "Mobile:AllActions:ViewBAPCAPS"));
                }
                else
                {
                    // Walks the menu from the top-level "Items" element down to the child whose
                    // key matches ElementKey; each missing step yields null.
                    var menuElement = homeModel?.MenuModel?.Elements?.ToList().Find(item => item.ElementKey == "Items")?.Elements?.ToList().Find(item => item.ElementKey == ElementKey);
                    // The unbraced foreach is the body of this if, so a missing element leaves
                    // Filters empty while the empty section is still added.
                    if (menuElement != null)
                    foreach (var item in menuElement.Elements)
                    {
                        Filters.Add(new FilterOption(item.DisplayName, ItemsType: -1, item.ElementKey));
                    }
                }
                fsl.Filters = Filters;
                DataSource.Add(fsl);
            }
            CreateFilterViewModels(ElementKey, opType);
        }

        private void ConstructTasksDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Filtering:
                    // Two filtering sections are added here: one for task type with ItemsType 0,
                    // and one for supported system with ItemsType 1. The third argument of each
                    // option is its key.
                    FiltersSectionList taskFilterTypes = new FiltersSectionList { SectionTitle = DisplayStrings.Task.TaskType.Localised() };
                    taskFilterTypes.Filters = new List<FilterOption>
                 {
                     new FilterOption(DisplayStrings.Task.Activity.Localised(), ItemsType:0, "Activity"),
                     new FilterOption(DisplayStrings.Task.Information.Localised(), ItemsType:0, "Information")
                 };
                    FiltersSectionList tasksSupportedSystemFilterTypes = new FiltersSectionList { SectionTitle = DisplayStrings.Task.SupportedSystem.Localised() };
                    tasksSupportedSystemFilterTypes.Filters = new List<FilterOption>
                 {
                      new FilterOption(DisplayStrings.Task.Mobile.Localised(), ItemsType:1, "RW"),
                      new FilterOption(DisplayStrings.Task.Web.Localised(), ItemsType:1, "RO")
                  };
                    DataSource.Add(taskFilterTypes);
                    DataSource.Add(tasksSupportedSystemFilterTypes);
                    break;
                case FilterOperationType.Sorting:
                    // Sorting options use ItemsType -1 and empty keys, so they are told apart only
                    // by their localised display text.
                    FiltersSectionList taskSortTypes = new FiltersSectionList { SectionTitle = "" };
                    taskSortTypes.Filters = new List<FilterOption>
                 {
                      new FilterOption(DisplayStrings.Task.Newest.Localised(), ItemsType:-1, ""),
                      new FilterOption(DisplayStrings.Task.Oldest.Localised(), ItemsType:-1,"")
                 };
                    DataSource.Add(taskSortTypes);
                    break;
            }
        }



        private void ConstructAuditDataSource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Filtering:
                    // All three status options share one section, but each has a distinct
                    // ItemsType (Scheduled 1, Draft 0, In Progress 2), which is not their list
                    // order.
                    FiltersSectionList AuditFilterTypes = new FiltersSectionList { SectionTitle = "Status" };
                    AuditFilterTypes.Filters = new List<FilterOption>
                    {
                        new FilterOption(DisplayStrings.Audit.Scheduled.Localised(), ItemsType:1,""),
                        new FilterOption(DisplayStrings.Audit.Draft.Localised(), ItemsType:0, ""),
                        new FilterOption(DisplayStrings.Audit.InProgress.Localised(), ItemsType:2,"")
                    };
                    DataSource.Add(AuditFilterTypes);
                    break;
                case FilterOperationType.Sorting:
                    FiltersSectionList AuditSortTypes = new FiltersSectionList();
                    AuditSortTypes.Filters = new List<FilterOption>
                    {
                        new FilterOption(AuditSortString.DueDateAscending, ItemsType:-1,""),
                        new FilterOption(AuditSortString.DueDateDecending, ItemsType:-1, ""),
                        new FilterOption(AuditSortString.TitleAscending, ItemsType:-1,""),
                        new FilterOption(AuditSortString.TitleDecending, ItemsType:-1,"")
                    };
                    DataSource.Add(AuditSortTypes);
                    break;
            }
        }

        /// <summary>
        /// Only sorting is handled; a filtering request for audit questions produces no sections.
        /// </summary>
        private void ConstructAuditQuestionDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sorting:
                    FiltersSectionList Question = new FiltersSectionList();
                    Question.Filters = new List<FilterOption>
                    {
                        new FilterOption(DisplayStrings.Audit.AllQuestions.Localised(), ItemsType:-1,""),
                        new FilterOption(DisplayStrings.Audit.AnsweredQuestions.Localised(), ItemsType:-1,""),
                        new FilterOption(DisplayStrings.Audit.UnansweredQuestions.Localised(), ItemsType:-1,"")
                    };
                    DataSource.Add(Question);
                    break;
            }
        }

        private void ConstructAuditTemplatesDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sorting:
                    FiltersSectionList AuditTemplate = new FiltersSectionList();
                    // Options come from the sub-types of the auditing menu element, using each
                    // sub-type's name and key. The section is added even when the menu or element
                    // is missing, in which case its option list is empty.
                    HomeMenuModel homeModel = RealmManager.GetObject<HomeMenuModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
                    List<FilterOption> Filters = new List<FilterOption>();
                    var menuElement = homeModel?.MenuModel?.Elements?.ToList().Find(item => item.ElementKey == "Items")?.Elements?.ToList().Find(item => item.ElementKey == "Mobile:Auditing");
                    if (menuElement != null)
                    foreach (var item in menuElement.SubTypes)
                    {
                        Filters.Add(new FilterOption(item.SubTypeName, ItemsType: -1, item.SubTypeKey, ""));
                    }
                    AuditTemplate.Filters = Filters;
                    DataSource.Add(AuditTemplate);
                    break;
            }
        }

        private void ConstructActionCategoriesDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sorting:
                    FiltersSectionList ActionCategories = new FiltersSectionList();
                    ActionCategories.Filters = new List<FilterOption>
                    {
                        new FilterOption(FilterTypes.Actions, ItemsType:-1,""),
                        new FilterOption(FilterTypes.BSICAPs, ItemsType:-1,"")
                    };
                    DataSource.Add(ActionCategories);
                    break;
            }
        }

        private void ConstructActionRecordDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sorting:
                    FiltersSectionList ActionRecord = new FiltersSectionList();
                    HomeMenuModel homeModel = RealmManager.GetObject<HomeMenuModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
                    // Unlike the audit-template builder, no section is added at all when the home
                    // menu model is missing.
                    if (homeModel != null)
                    {
                        List<FilterOption> Filters = new List<FilterOption>();
                        var menuElement = homeModel.MenuModel?.Elements?.ToList().Find(item => item.ElementKey == "Items")?.Elements?.ToList().Find(item => item.ElementKey == "Mobile:AllActions");
                        if (menuElement != null)
                        foreach (var item in menuElement.SubTypes)
                        {
                            Filters.Add(new FilterOption(item.SubTypeName, ItemsType: -1, item.SubTypeKey, ""));
                        }
                        ActionRecord.Filters = Filters;
                        DataSource.Add(ActionRecord);
                    }
                    break;
            }
        }

        private void ConstructActionListRelatedToFinding(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sorting:
                    FiltersSectionList Actions = new FiltersSectionList();
                    // Loads the stored finding details using the database tag derived from
                    // FindingId.
                    FindingsDetailResponse _findingsDetailResponse = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(FindingId));
                    if (_findingsDetailResponse != null)
                    {
                        List<FilterOption> Filters = new List<FilterOption>();
                        List<ActionsGridItemModels> actionsGridItems1 = GetCurrentTransitions(_findingsDetailResponse);
                        // The section is added only when at least one transition is found, so an
                        // empty or null result leaves DataSource without a section.
                        if (actionsGridItems1 != null && actionsGridItems1.Count > 0)
                        {
                            foreach (var item in actionsGridItems1)
                            {
                                // Each transition's Url is used as the option key, and its
                                // DisplayName as the label.
                                Filters.Add(new FilterOption(item.DisplayName, ItemsType: -1, item.Url, ""));
                            }
                            Actions.Filters = Filters;
                            DataSource.Add(Actions);
                        }

                    }
                    break;
            }
        }

        /// <summary>
        /// Finds the action items for the finding's classification. It scans every field in every
        /// body section for the "Classification" field and maps its displayed value to an inner
        /// level through the field's category list. It then looks up the configuration for that
        /// level, falling back to level "Low" whenever nothing has been found yet.
        /// </summary>
        private List<ActionsGridItemModels> GetCurrentTransitions(FindingsDetailResponse findingsDetailResponse)
        {
            string fieldType = "Classification";
            List<ActionsGridItemModels> actionsGridItems = null;
            foreach (var section in findingsDetailResponse.Entity.Body)
            {

                foreach (var field in section.Fields)
                {
                    if (field.Name == fieldType)
                    {

                        // The field has to have a dictionary value with a display name before it
                        // can be matched; otherwise the next field is checked.
                        if (field?.Value?.ValueDict != null)
                        {
                            string valuetoCompare = field?.Value?.ValueDict?.DisplayName;
                            if (valuetoCompare == null)
                            {
                                continue;
                            }
                            try
                            {
                                // If no category's Value equals the displayed name, Find returns
                                // null and reading InnerValue throws. The catch below then skips
                                // this field.
                                string selectedLevel = field.Options.MSCategoryList.ToList().Find(x => x.Value == valuetoCompare).InnerValue;
                                actionsGridItems = GetCurrentConfiguration(findingsDetailResponse, fieldType, selectedLevel)?.ActionsGridItems?.ToList();
                                // This break leaves only the inner field loop; the outer loop goes
                                // on to later body sections and can still replace the result if
                                // another Classification field matches.
                                break;
                            }
                            catch
                            {
                                // The continue also skips the "Low" fallback below for this field.
                                continue;
                            }
                        }

                    }
                    // Runs after each field while nothing is found yet. Example: body fields
                    // [Title, Classification=unmatched] call the "Low" lookup at Title; since a
                    // non-null result stops later fallbacks, an earlier non-null "Low" result can
                    // stand.
                    if (actionsGridItems == null)
                    {
                        actionsGridItems = GetCurrentConfiguration(findingsDetailResponse, fieldType, "Low")?.ActionsGridItems?.ToList();
                    }
                }

            }
            return actionsGridItems;
        }

        /// <summary>
        /// Picks the configuration item for a classification level, trying the exact level first,
        /// then "All", then "Low". For example, with items classified [All, Low] and level "High",
        /// it returns the "All" item. If fieldType is anything but "Classification", it returns
        /// null even when items exist.
        /// </summary>
        private ConfigurationItemsModel GetCurrentConfiguration(FindingsDetailResponse findingsDetailResponse, string fieldType = null, string selectedLevel = null)
        {
            ConfigurationModel configurationModel = null;

            configurationModel = findingsDetailResponse.Entity.Configuration;

            if (configurationModel != null && configurationModel.Items.Count > 0)
            {
                ConfigurationItemsModel configurationItemsModel = null;
                if (fieldType == "Classification")
                {
                    configurationItemsModel = configurationModel.Items?.ToList().Find(x => x.Classification == selectedLevel);
                    if (configurationItemsModel == null)
                        configurationItemsModel = configurationModel.Items?.ToList().Find(x => x.Classification == "All");
                    if (configurationItemsModel == null)
                        configurationItemsModel = configurationModel.Items?.ToList().Find(x => x.Classification == "Low");
                }
                return configurationItemsModel;
            }

            return null;
        }

        private void ConstructFindingRecordTypeDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sorting:
                    FiltersSectionList FindingRecord = new FiltersSectionList();
                    HomeMenuModel homeModel = RealmManager.GetObject<HomeMenuModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
                    if (homeModel != null)
                    {
                        List<FilterOption> Filters = new List<FilterOption>();
                        // This path goes three levels deep: from "Items" to the all-findings
                        // element, then to that element's own child with the same key, and it uses
                        // that child's sub-types.
                        var menuElement = homeModel.MenuModel?.Elements?.ToList().Find(item => item.ElementKey == "Items")?.Elements?.ToList().Find(item => item.ElementKey ==
                            "Mobile:AllFindings")?.Elements?.ToList().Find(item => item.ElementKey == "Mobile:AllFindings");
                        if (menuElement != null)
                        foreach (var item in menuElement.SubTypes)
                        {
                            Filters.Add(new FilterOption(item.SubTypeName, ItemsType: -1, item.SubTypeKey, ""));
                        }
                        FindingRecord.Filters = Filters;
                        DataSource.Add(FindingRecord);
                    }
                    break;
            }
        }

        private void ConstructFindingCategoriesDatasource(FilterOperationType opType)
        {
            switch (opType)
            {
                case FilterOperationType.Sorting:
                    FiltersSectionList FindingCategories = new FiltersSectionList();
                    HomeMenuModel homeModel = RealmManager.GetObject<HomeMenuModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
                    List<FilterOption> Filters = new List<FilterOption>();
                    // It stops one level higher than the record-type lookup and uses the
                    // all-findings element's child elements, not its sub-types, as the options.
                    var menuElement = homeModel?.MenuModel?.Elements?.ToList().Find(item => item.ElementKey == "Items")?.Elements?.ToList().Find(item => item.ElementKey == "Mobile:AllFindings");
                    if (menuElement != null)
                    foreach (var item in menuElement.Elements)
                    {
                        Filters.Add(new FilterOption(item.DisplayName, ItemsType: -1, item.ElementKey, ""));
                    }
                    FindingCategories.Filters = Filters;
                    DataSource.Add(FindingCategories);
                    break;
            }
        }

        /// <summary>
        /// Each section gets its own FilterViewModel, so selection is tracked per section. Every
        /// one receives the same PreviouslySelectedFilters list as its starting selection.
        /// </summary>
        private void CreateFilterViewModels(FilterDataType type, FilterOperationType opType)
        {
            foreach (FiltersSectionList sectionItemsList in DataSource)
            {
                var FilList = PreviouslySelectedFilters;
                var filterModel = new FilterViewModel(type, opType, FilList, new List<FiltersSectionList> { sectionItemsList },true);
                filterModelArray.Add(filterModel);
            }
        }

        private void CreateFilterViewModels(string type, FilterOperationType opType)
        {
            foreach (FiltersSectionList sectionItemsList in DataSource)
            {
                var FilList = PreviouslySelectedFilters;
                // The string path always creates view models with the SettingsSchemas type,
                // whatever key was passed.
                var filterModel = new FilterViewModel(FilterDataType.SettingsSchemas, opType, FilList, new List<FiltersSectionList> { sectionItemsList }, true);
                filterModelArray.Add(filterModel);
            }
        }

        /// <summary>
        /// Rebuilds UpdatedFilterList by concatenating each view model's selections in
        /// filterModelArray order. Clear empties the old instance before it is replaced, so any
        /// outside reference to the previous list sees it emptied.
        /// </summary>
        public void RefreshUpdatedFilterList()
        {
            UpdatedFilterList.Clear();
            UpdatedFilterList = new List<FilterOption>();
            foreach (FilterViewModel filterModel in filterModelArray)
            {
                if (filterModel.GetSelectedFilters().Count > 0)
                {
                    UpdatedFilterList.AddRange(filterModel.GetSelectedFilters());
                }
            }
        }

        public void ApplySelectedFilterSortList()
        {
            RefreshUpdatedFilterList();
            // SequenceEqual is order-sensitive and uses FilterOption's equality. With a previous
            // list [A] and an updated list [A], the delegate is not called; [A,B] against [B,A]
            // counts as a change and calls it.
            if (!PreviouslySelectedFilters.SequenceEqual(UpdatedFilterList))
            {
                // ApplyFilterDelegate has to be assigned before this point, since the call is made
                // directly.
                ApplyFilterDelegate(OperationType, UpdatedFilterList);
            }
        }

        public void ClearAllSelections()
        {
            foreach (FilterViewModel filterModel in filterModelArray)
            {
                // Clearing resets only the child view models; UpdatedFilterList keeps its old
                // contents until RefreshUpdatedFilterList runs. An apply after clearing sends an
                // empty list whenever the starting selection was non-empty.
                filterModel.ClearAllSelections();
            }
        }

        /// <summary>
        /// Gets the type of the operation.
        /// </summary>
        /// <returns>The operation type.</returns>
        public FilterOperationType GetOperationType()
        {
            // Returns the operation passed to the constructor, which is the same value that
            // ApplySelectedFilterSortList passes to the delegate.
            return OperationType;
        }
    }
}
