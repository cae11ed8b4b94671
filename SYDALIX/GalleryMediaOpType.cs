/*
 * Two gallery media modes: view-only or editable.
 */
namespace SYDALIX
{
    public enum GalleryMediaOpType
    {
        ViewOnly,
        Editable
    }
}
