/*
 * Three checklist modes: list view, single selection and create.
 */
namespace SYDALIX.Controller.Audit
{
    public enum AuditCheckListType
    {
        ListViewType,
        SingleSelectionType,
        CreateType
    }
}
