/*
 * Callback through which a CategoriesBreadCrumViewModel hands its listener the list of selected
 * bread-crumb models.
 */
using System.Collections.Generic;
using AlteRix;

namespace SYDALIX
{
    public interface CategoriesBreadCrumViewModelDelegate
    {
        void CategoriesBreadCrumViewModel(CategoriesBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations);
    }
}
