using System.Collections.Generic;
namespace AlteRix
{
    //This is used to get the response to the parent ViewController for LocalData and to hide LoadingIndicator
    public interface FindingsActionChooseModel
    {
        /// <summary>
        /// Every callback gets the sending ActionShortFormPopViewModel first, so one listener can
        /// tell several pop-ups apart.
        /// </summary>
        void ShowAlert(ActionShortFormPopViewModel viewModel, string title, string erroMessage);
        void SaveActionShortForm(ActionShortFormPopViewModel viewModel, bool showDetailScreen);
        void DownloadedActionShortForm(ActionShortFormPopViewModel viewModel, List<ErrorsModel> errorList);
        void ShowLoadingIndicator(ActionShortFormPopViewModel viewModel);
        /// <summary>
        /// Hiding is a separate callback, and nothing here ties it to ShowLoadingIndicator.
        /// </summary>
        void HideLoadingIndicator(ActionShortFormPopViewModel viewModel);
        void ShowErrorResponse(ActionShortFormPopViewModel viewModel, List<ErrorsModel> errorList);
        void OpenLocalData(ActionShortFormPopViewModel viewModel);
    }
}
