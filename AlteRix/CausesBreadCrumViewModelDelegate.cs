/*
 * Callback returning the breadcrumb models chosen in a causes breadcrumb view model.
 */
using System.Collections.Generic;

namespace AlteRix
{
    public interface CausesBreadCrumViewModelDelegate
    {
        public void CausesBreadCrumViewModel(CausesBreadCrumViewModel causesBreadCrumViewModel, List<BreadCrumModel> selectedCauses);
    }
}
