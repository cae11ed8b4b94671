/*
 * Presents an outsourced-services field for its cell: the label, flags and options, the
 * description and button caption of the first grid action, and the selected certificates and
 * external companies, each of which can be wrapped in a row model by index. The lists are copied
 * into new List instances on each call.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class OutServiceTableViewCellModel
    {
        AuditDatafield Datafield;
        public OutServiceTableViewCellModel(AuditDatafield dataField)
        {
            this.Datafield = dataField;
        }

        public AuditDatafield GetAuditDatafield()
        {
            return Datafield;
        }

        public string GetTitle()
        {
            return Datafield.FieldLabel;
        }

        public bool IsMandatory()
        {
            return Datafield.IsMandatory;
        }

        public bool IsReadOly()
        {
            return Datafield.ReadOnly;
        }

        public List<AuditOptions> GetOptions()
        {
            return Datafield.Options?.ToList();
        }

        public string GetOutServiceTitle()
        {
            // Reads only the first grid action, so GridActions must hold at least one entry.
            return Datafield.GridActions[0]?.DisplayDescription;
        }

        public string GetOutServiceButtonTitle()
        {
            return Datafield.GridActions[0]?.DisplayName;
        }

        public List<CertificateOptions> GetSelectedCerificates()
        {
            return Datafield.SelectedCertifications.ToList();
        }

        public List<ExternalCompanies> GetExternalCompanies()
        {
            return Datafield.SelectedExternalCompanies.ToList();
        }

        public CertificateTableViewCellModel GetCertificationCellViewModel(int index)
        {
            // Returns a certificate row model only when index is below the count; an empty or null
            // list gives null.
            return Datafield.SelectedCertifications?.Count > 0 && index < Datafield.SelectedCertifications?.Count ? new CertificateTableViewCellModel(Datafield.SelectedCertifications[index]) : null;
        }

        public CompanyTableViewCellModel GetCompaniesCellViewModel(int index)
        {
            // Applies the same count check as for certificates, over the selected external
            // companies.
            return Datafield.SelectedExternalCompanies?.Count > 0 && index < Datafield.SelectedExternalCompanies?.Count ? new CompanyTableViewCellModel(Datafield.SelectedExternalCompanies[index]) : null;
        }

    }
}
