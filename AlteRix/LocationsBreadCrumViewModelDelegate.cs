/*
 * Callback handing back the breadcrumb models selected in a locations breadcrumb view model.
 */
using System.Collections.Generic;
using SYDALIX;

namespace AlteRix
{
    public interface LocationsBreadCrumViewModelDelegate
    {
        void LocationsBreadCrumViewModel(LocationsBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations);
    }
}
