/*
 * Picks an overview screen; Actions, Findings and NORLANIAFindings alias other names, while Audits
 * (4) stays distinct from AuditOverview (3).
 */
namespace AlteRix
{
    public enum OverviewTypes
    {
        ActionOverview,
        NORLANIAFindingsOverview,
        FindingsOverview,
        AuditOverview,
        Audits,
        Actions = ActionOverview,
        Findings = FindingsOverview,
        NORLANIAFindings = NORLANIAFindingsOverview
    }
}
