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
        Generic
    }
    //Identify whether the Screen is Sorting or Filter
    public enum FilterOperationType
    {
        Filter,
        Sort
    }

    //This is used for same module ...For Eg : one is used for AuditList another is used for AuditQuestionList.
    public enum TaskFilterStatusCode
    {
        TaskType,
        SupportSystem
    }
}
