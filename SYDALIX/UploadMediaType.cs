/*
 * Where an uploaded item comes from: a gallery asset, a camera image or a camera video.
 */
namespace SYDALIX
{
    public enum UploadMediaType
    {
        GalleryAsset,
        CameraImage,
        CameraVideo
    }
}
