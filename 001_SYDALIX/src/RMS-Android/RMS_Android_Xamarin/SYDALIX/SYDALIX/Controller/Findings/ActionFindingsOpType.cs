namespace SYDALIX.Controller.Findings
{
    public enum ActionFindingsOpType
    {
        ViewOnly,
        Editable
    }
}
