namespace AlteRix
{
    //To identify which module the Filter is applied and to set the inputParameter of Query
    public enum FilterDataType
    {
        Audit,
        Tasks,
        AuditQuestion,
        AuditTemplates,
        ActionCategories,
        FindingRecordType,
        FindingCategories,
        ActionRecordTypes,
        FindingsActionTypes,
        Findings,
        NORLANIAFindings,
        NORLANIAActions,
        Category,
        Actions,
        UnifiedAudit,
        UnifiedQuestionFilter,
        UnifiedCategoryFilter,
        Generic,
        ActionListRelatedToFinding,
        ActionRecordType,
        AlphaNumerical,
        AuditQuestions,
        Audits,
        BasicFilters,
        ChangeStatus,
        FindingRecordTypes,
        None,
        Question,
        SORTING,
        SettingsSchemas,
        SingleButton,
        SingleSelection,
        Status,
        Text,
        /// <summary>
        /// Add new members above the aliases: a member placed after an alias takes that alias's
        /// value plus one and collides with an existing member.
        /// </summary>
        UpdatesList,
        /// <summary>
        /// Each alias shares the value of the member it names, so switches and comparisons cannot
        /// tell them apart. For example, Sort is handled wherever Actions is.
        /// </summary>
        ActionForm = ActionRecordType,
        FindingForm = FindingRecordTypes,
        Sort = Actions,
        SortFindings = Findings,
        SortNORLANIAFindings = NORLANIAFindings,
        SelectActionFindings = ActionRecordType,
        SelectAudits = FindingRecordTypes,
        Action = ActionListRelatedToFinding,
        Filter = UnifiedAudit
    }
    //Identify whether the Screen is Sorting or Filter
    public enum FilterOperationType
    {
        Filter,
        Sort,
        AND,
        AndOr,
        Any,
        CONTAINS,
        EqualTo,
        In,
        List,
        Merge,
        MultipleSelection,
        Or,
        String,
        /// <summary>
        /// And, SingleSelect, StatusFilter and the other aliases equal Filter or Sort, so every
        /// check for Filter or Sort also matches them.
        /// </summary>
        FILTER = Filter,
        And = Filter,
        Filtering = Filter,
        SORT = Sort,
        Single = Sort,
        SingleSelect = Sort,
        Sorting = Sort,
        NewEntry = Sort,
        StatusFilter = Sort
    }

    //This is used for same module ...For Eg : one is used for AuditList another is used for AuditQuestionList.
    public enum TaskFilterStatusCode
    {
        TaskType,
        SupportSystem
    }
}
