/*
 * Contract through which a bread-crumb view controller lets others read its selected, searched,
 * full and collection model lists and asks it to dismiss its modal view.
 */
using System.Collections.Generic;
using AlteRix;

namespace SYDALIX
{
    public interface BreadCrumViewControllerDataSource
    {
        void DismissingModalViewController(bool animated);

        List<BreadCrumModel> GetSelectedBreadCrumModels();

        List<BreadCrumModel> GetBreadCrumsearchTableViewModels();

        List<BreadCrumModel> GetAllBreadCrumModels();

        List<BreadCrumModel> GetBreadCrumCollectionModels();
    }
}
