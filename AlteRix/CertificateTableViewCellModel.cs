/*
 * Maps one CertificateOptions entry onto a certificate row: the name as title, the number as
 * subtitle, the file name, a size label and the status.
 */
namespace AlteRix
{
    public class CertificateTableViewCellModel
    {
        CertificateOptions SelectedCertifications;

        public CertificateTableViewCellModel(CertificateOptions SelectedCertifications)
        {
            this.SelectedCertifications = SelectedCertifications;
        }

        public string GetTitle()
        {
            return SelectedCertifications.CertificateName;
        }

        public string GetSubTitle()
        {
            return SelectedCertifications.CertificateNumber;
        }

        public string GetFileName()
        {
            return SelectedCertifications.CertificateFileName;
        }

        public string GetSize()
        {
            // Prefixes a present size with "Size ", e.g. "2 MB" becomes "Size 2 MB"; a null or
            // empty size gives an empty string.
            if (!string.IsNullOrEmpty(SelectedCertifications?.Size))
            {
                return "Size " + SelectedCertifications.Size;
            }
            return "";
        }

        public string GetStatus()
        {
            return SelectedCertifications.Status;
        }
    }
}
