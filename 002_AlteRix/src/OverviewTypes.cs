namespace AlteRix
{
    public enum OverviewTypes
    {
        ActionOverview,
        NORLANIAFindingsOverview,
        FindingsOverview,
        Actions,
        AuditOverview,
        Audits,
        Findings,
        NORLANIAFindings
    }
}
