/*
 * Callback returning the breadcrumb models chosen in a categories breadcrumb view model.
 */
using System.Collections.Generic;
namespace AlteRix {
    public interface CategoriesBreadCrumViewModelDelegate {
        void CategoriesBreadCrumViewModel(CategoriesBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations);
    }
}
