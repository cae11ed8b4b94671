/*
 * Adapts one AuditDetailAttachments record into the title, file name and size text that an
 * attachment row shows; the subtitle and status are always empty strings here.
 */
namespace AlteRix
{
    public class AttachmentTableViewCellModel
    {
        AuditDetailAttachments SelectedCertifications;

        public AttachmentTableViewCellModel(AuditDetailAttachments SelectedCertifications)
        {
            this.SelectedCertifications = SelectedCertifications;
        }

        public string GetTitle()
        {
            return SelectedCertifications.Title;
        }

        public string GetSubTitle()
        {
            return "";
        }

        public string GetFileName()
        {
            return SelectedCertifications.FileName;
        }

        public string GetSize()
        {
            // Prefers FileSize and falls back to Size only when FileSize is null, so an empty
            // FileSize string still wins.
            return SelectedCertifications.FileSize ?? SelectedCertifications.Size;
        }

        public string GetStatus()
        {
            return "";
        }
    }
}
