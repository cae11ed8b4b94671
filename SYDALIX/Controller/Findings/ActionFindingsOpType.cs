/*
 * Two real modes, with aliases sharing their values: View, ReadOnly, Readonly and Non_Editable
 * equal ViewOnly (0), and Create equals Editable (1).
 */
namespace SYDALIX.Controller.Findings
{
    public enum ActionFindingsOpType
    {
        ViewOnly,
        Editable,
        View = ViewOnly, ReadOnly = ViewOnly, Readonly = ViewOnly, Non_Editable = ViewOnly, Create = Editable
    }
}
