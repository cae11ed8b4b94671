/*
 * Callback that receives an edited image as a stream, together with its Intent and the CameraEdit
 * it came from.
 */
using System.IO;
using Android.Content;
using SYDALIX.Controller.BaseActivity;

namespace SYDALIX.Controller.Incident
{
    public interface EventImageActionListener
    {
        void Edited_img_to_save(Stream stream, Intent intent, CameraEdit cameraEdit);
    }
}
