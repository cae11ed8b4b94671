/*
 * Three recycler display kinds: preview, grid and gallery.
 */
namespace SYDALIX.Controller.Gallery
{
    public enum RecyclerType
    {
        Preview,
        Grid,
        Gallery
    }
}
