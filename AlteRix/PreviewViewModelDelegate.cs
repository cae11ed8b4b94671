/*
 * Create and save run asynchronously and report through completion callbacks: create passes only
 * an error list, while save passes a bool first and then the error list.
 */
using System.Collections.Generic;

namespace AlteRix {
    ///This is used to get response from the 
    public interface PreviewViewModelDelegate {

        void CreateRecordAsync(PreviewViewModel previewViewModel, System.Action<List<ErrorsModel>> completion);

        void SaveRecordAsync(PreviewViewModel previewViewModel, System.Action<bool, List<ErrorsModel>> completion);

        void ReloadParentView();

        void UpdateMobileUpdateDateTime(PreviewViewModel previewViewModel);
    }
}
