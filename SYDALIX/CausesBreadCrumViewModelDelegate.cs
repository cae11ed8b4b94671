/*
 * Callback through which a CausesBreadCrumViewModel hands its listener the selected cause
 * bread-crumb models.
 */
using System.Collections.Generic;
using AlteRix;

namespace SYDALIX
{
    public interface CausesBreadCrumViewModelDelegate
    {
        void CausesBreadCrumViewModel(CausesBreadCrumViewModel causesBreadCrumViewModel, List<BreadCrumModel> selectedCauses);
    }
}
