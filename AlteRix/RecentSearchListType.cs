/*
 * Picks which list a recent search belongs to; AuditList (0) is the default.
 */
namespace AlteRix
{
    public enum RecentSearchListType
    {
        AuditList,
        AuditDetail,
        AuditQuestion,
        Task
    }
}
