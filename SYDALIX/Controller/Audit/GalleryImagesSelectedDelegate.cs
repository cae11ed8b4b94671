/*
 * Parameterless callback signature, named for gallery image selection.
 */
namespace SYDALIX.Controller.Audit
{
    public delegate void GalleryImagesSelectedDelegate();
}
