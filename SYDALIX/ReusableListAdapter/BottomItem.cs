/*
 * Kinds of event a reusable list item can report, ranging from speech-to-text, dropdowns and
 * popups to swipes, removals and references to media, findings, attachments or reloads. Values
 * follow declaration order from 0.
 */
namespace SYDALIX.ReusableListAdapter
{
    public enum BottomItem
    {
        STT,
        DropDown,
        MorePopup,
        EditImage,
        SwipedLeft,
        RemoveItem,
        SwipedRight,
        RemoveImage,
        SelectedItem,
        InfoReference,
        MediaReference,
        ActionReference,
        SystemReference,
        ItemTextChanged,
        FindingsReference,
        RemoveChecklistItem,
        ReloadItemReference,
        ReloadPageReference,
        AttachmentReference,
        ImageViewerReference,
        STTremarks,
        STTanswer
     }
}
