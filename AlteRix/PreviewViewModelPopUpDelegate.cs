/*
 * Asks the implementer to show an action-choice view with its model and selection source.
 */
namespace AlteRix {
    public interface PreviewViewModelPopUpDelegate {
        void ShowActionView(ChooseActionViewModel model, IChooseActionSource chooseActionSource, bool showDetailScreen);
    }
}
