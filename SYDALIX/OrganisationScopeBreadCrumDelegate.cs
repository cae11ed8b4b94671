/*
 * Callback through which an OrganisationScopeBreadCrumViewModel hands its listener the selected
 * bread-crumb models.
 */
using System.Collections.Generic;
using AlteRix;

namespace SYDALIX
{
    public interface OrganisationScopeBreadCrumDelegate
    {
        void OrganisationScopeBreadCrumViewModel(OrganisationScopeBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations);

    }
}
