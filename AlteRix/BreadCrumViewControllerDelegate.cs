/*
 * Defines the callbacks a breadcrumb screen raises to its owner: cancel and done taps, searches by
 * text, a parent lookup, and requests for table or collection models for a selected node.
 */
namespace AlteRix {
    public interface BreadCrumViewControllerDelegate {
        void BreadCrumViewOnTapCancelButton(BreadCrumViewControllerDataSource breadCrumViewController);
        void BreadCrumViewOnTapDoneButton(BreadCrumViewControllerDataSource breadCrumViewController);
        void GetBreadCrumModels(BreadCrumViewControllerDataSource breadCrumViewController, string searchText);
        /// <summary>
        /// Only this member returns a value; the other Get calls return nothing, so they cannot
        /// hand results back directly.
        /// </summary>
        BreadCrumModel GetParentBreadCrumModel(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel breadCrum);
        void GetBreadCrumTableViewModels(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel);
        void GetBreadCrumCollectionViewModels(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel);
    }
}
