/*
 * Two checklist modes; unlike the enum of the same name in SYDALIX.Controller.Audit, it has no
 * CreateType.
 */
namespace SYDALIX.Views.Fragments
{
    public enum AuditCheckListType
    {
        ListViewType,
        SingleSelectionType
    }
}
