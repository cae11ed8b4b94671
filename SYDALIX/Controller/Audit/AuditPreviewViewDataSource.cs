/*
 * Gives access to an AuditDetailViewModel and a way to ask for it to be refreshed.
 */
using AlteRix;

namespace SYDALIX.Controller.Audit
{
    public interface AuditPreviewViewDataSource
    {
        AuditDetailViewModel GetAuditDetailViewModel();
        void RefreshAuditDetailViewModel();
    }
}
