using System.Collections.Generic;
namespace AlteRix
{
    public interface OrganisationScopeBreadCrumDelegate
    {
        void OrganisationScopeBreadCrumViewModel(OrganisationScopeBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations);
    }

}
