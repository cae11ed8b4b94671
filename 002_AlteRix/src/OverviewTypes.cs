namespace AlteRix
{
    public enum OverviewTypes
    {
        ActionOverview,
        NORLANIAFindingsOverview,
        FindingsOverview
    }
}
