using System.Collections.Generic;

namespace AlteRix
{
    public interface LocationsBreadCrumViewModelDelegate
    {
        void LocationsBreadCrumViewModel(LocationsBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations);
    }
}
