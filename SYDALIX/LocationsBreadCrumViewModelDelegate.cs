/*
 * Callback through which a LocationsBreadCrumViewModel hands its listener the selected location
 * bread-crumb models.
 */
using System.Collections.Generic;
using AlteRix;

namespace SYDALIX
{
    public interface LocationsBreadCrumViewModelDelegate
    {

        void LocationsBreadCrumViewModel(LocationsBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations);

    }
}
