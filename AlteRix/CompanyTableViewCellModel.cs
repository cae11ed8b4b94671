/*
 * Reads a company row's title, subtitle, email and percentage from the first four entries of its
 * Fields list by position, using each entry's dictionary display name.
 */
namespace AlteRix
{
    public class CompanyTableViewCellModel
    {
        ExternalCompanies SelectedExternalCompanies;

        public CompanyTableViewCellModel(ExternalCompanies SelectedExternalCompanies)
        {
            this.SelectedExternalCompanies = SelectedExternalCompanies;
        }

        public string GetTitle()
        {
            // Positions 0 to 3 are fixed, so the list must hold at least four fields in that
            // order; a missing value or dictionary entry yields null.
            return SelectedExternalCompanies.Fields[0]?.Value?.ValueDict?.DisplayName;
        }

        public string GetSubTitle()
        {
            return SelectedExternalCompanies.Fields[1]?.Value?.ValueDict?.DisplayName;
        }

        public string GetEmail()
        {
            return SelectedExternalCompanies.Fields[2]?.Value?.ValueDict?.DisplayName;
        }

        public string GetPercentage()
        {
            return SelectedExternalCompanies.Fields[3]?.Value?.ValueDict?.DisplayName;
        }

    }
}
