/*
 * Callback handing back the breadcrumb models selected in an organisation-scope breadcrumb view
 * model.
 */
using System.Collections.Generic;
using SYDALIX;
namespace AlteRix
{
    public interface OrganisationScopeBreadCrumDelegate
    {
        void OrganisationScopeBreadCrumViewModel(OrganisationScopeBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations);
    }

}
