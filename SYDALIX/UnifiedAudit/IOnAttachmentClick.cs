using AlteRix;

namespace SYDALIX.UnifiedAudit
{
    /// <summary>
    /// Told when the attach button of a question is tapped. The business profile gets the field as an object
    /// with its row; the summary gets the audit field with its row and category. A screen implements the form
    /// it needs: each form passes on to the other.
    /// </summary>
    public interface IOnAttachmentClick
    {
        /// <summary>
        /// Implementers must override at least one overload, since each default calls the other. A
        /// non-AuditDatafield object arrives as null, with category 0.
        /// </summary>
        void OnAttachmentClick(object auditDatafield, int adapterPosition)
        {
            OnAttachmentClick(auditDatafield as AuditDatafield, adapterPosition, 0);
        }

        void OnAttachmentClick(AuditDatafield auditDatafield, int adapterPosition, int catagoryPos)
        {
            OnAttachmentClick((object)auditDatafield, adapterPosition);
        }
    }
}
