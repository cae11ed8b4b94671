/*
 * Callback that receives one audit detail attachment for a file.
 */
using AlteRix;

namespace SYDALIX.UnifiedAudit
{
    interface IOnAttachmentedFile
    {
        void OnAttachmentedFile(AuditDetailAttachments attachmentFileData);
    }
}
