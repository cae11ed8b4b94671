/*
 * Callback through which an image viewer hands back one updated media attachment.
 */
namespace AlteRix
{
    public interface IImageViewerDelegate
    {
        void UpdateMediaAttachment(AuditDetailAttachments mediaAttachment);
    }
}
