/*
 * Fills one gallery grid cell and reports clicks on it. The constructor finds the image, video
 * badge and checkbox views in the inflated cell, hooks the cell's Click event and then calls
 * LoadImage. LoadImage chooses the image source from the data's type. An attachment URL goes to
 * FFImageLoading. An ImageData uses its in-memory bitmap first, then a file path that exists on
 * the device, then a remote URL. LoadImage also rebuilds eventArgs, which View_Click hands to the
 * listener after it optionally toggles the checkbox.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using FFImageLoading;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AlteRix;
using Object = Java.Lang.Object;

namespace SYDALIX.Views.Gallery
{
    class GridItemImageView : Object
    {
        /// <summary>
        /// When true, each click toggles whether the checkbox is shown.
        /// </summary>
        bool _canMultiSelect;
        CheckBox ImageChecked;
        ImageView ImageView, VideoIcon;

        private ListAdapterClickEventArgs eventArgs;

        private Action<ListAdapterClickEventArgs> Listener;

        public GridItemImageView(View view, object imageData, Action<ListAdapterClickEventArgs> clickListener, int position, int auditCount, int taskCount, bool canMultiSelect = false)
        {
            Listener = clickListener;
            _canMultiSelect = canMultiSelect;
            ImageView = view.FindViewById<ImageView>(Resource.Id.itemImageview);
            ImageView.SetBackgroundResource(Resource.Drawable.context_image_holder);
            VideoIcon = view.FindViewById<ImageView>(Resource.Id.videoIcon);
            ImageChecked = view.FindViewById<CheckBox>(Resource.Id.imageChecked);
            view.Click += View_Click;
            LoadImage(imageData, view, position);
        }

        /// <summary>
        /// The result is set before the await, so the await completes at once and returns a
        /// MemoryStream over the given bytes. The token is not consulted.
        /// </summary>
        private async Task<Stream> GetStreamFromImageByte(CancellationToken ct, byte[] imageInBytes)
        {
            var tcs = new TaskCompletionSource<Stream>();
            tcs.TrySetResult(new MemoryStream(imageInBytes));
            var xx = await tcs.Task;
            return xx;
        }

        public void LoadImage(object data, View view, int position)
        {
            // Replaced on every call, so a click always reports the view and position from the
            // latest LoadImage.
            eventArgs = new ListAdapterClickEventArgs
            {
                View = view,
                Position = position
            };

            // The badge is reset first, so attachment cells always keep it hidden.
            VideoIcon.Visibility = ViewStates.Gone;
            if (data is AuditDetailAttachments) {
                var mData = data as AuditDetailAttachments;
                // A null or empty URL leaves the image unset, and only the placeholder background
                // from the constructor shows.
                if (mData.Url!=null && mData.Url.Length > 0) {
                    ImageService.Instance.LoadUrl(mData.Url).Into(ImageView);
                }
            } 
            else 
            {
                var imgData = data as ImageData;
                if (imgData.MediaBitmap != null)
                {
                    ImageView.SetImageBitmap(imgData.MediaBitmap);
                }
                else if (imgData.Url != null && imgData.Url.Length > 0)
                {
                    // A path is treated as local only if a file exists there. Any other non-empty
                    // URL is handed to ImageService.
                    if (isLocalFile(imgData.Url))
                    {
                        try
                        {
                            // A failure while decoding is swallowed, and the cell keeps its
                            // placeholder.
                            ImageView.SetImageBitmap(BitmapFactory.DecodeFile(imgData.Url));
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    else
                    {
                        ImageService.Instance.LoadUrl(imgData.Url).Into(ImageView);
                    }
                }

                // The badge shows only when Name is exactly "Video", compared case-sensitively.
                VideoIcon.Visibility = imgData.Name.Equals("Video") ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public bool isLocalFile(string path)
        {
            Java.IO.File file = new Java.IO.File(path);
            return file.Exists();
        }

        void View_Click(object sender, EventArgs e)
        {
            if (_canMultiSelect)
            {
                // Gone becomes Visible and any other state becomes Gone, so an Invisible checkbox
                // turns Gone.
                ImageChecked.Visibility = ImageChecked.Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;
            }
            // The listener runs on every click, whether or not multi-select is on.
            Listener.Invoke(eventArgs);
        }
    }
}
