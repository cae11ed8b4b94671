namespace AlteRix
{
    public enum ScreenType
    {
        Capture,
        AuditList,
        AuditDetail,
        AuditDetailDefaultGallery,
        EditAction,
        EditFinding,
        ActionDefaultGallery,
        FindingDefaultGallery,
        CreateAudit
    }
}
