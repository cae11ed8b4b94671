using System.Threading.Tasks;
using System.Collections.Generic;

namespace AlteRix {
    ///This File is use as Interface for sharing FindingsViewModel responses from MAUIViewModel UIViewModel
    public interface FindingsSaveInterface {
        void ShowFindingsDetailScreen(string internalID);
        void ShowResponseError(object obj, List<ErrorsModel> errorsModels);
        void SaveFindingsDetail(string findingsID);
        /// <summary>
        /// This returns a Task so callers can await the reference update before the screen
        /// continues.
        /// </summary>
        Task UpdateReferences(string findingsID);
        void ShowLoadingIndicator();
        PreviewViewModel GetPreviewViewModel(string actionID);
    }
}
