/*
 * Binds an AuditDetailAttachments item into a thumbnail cell. SetData first decides whether the
 * item is a video, then sets the edit, delete and play views. It shows a thumbnail from in-memory
 * bytes when there are any, and otherwise loads one through CustomDowunloader. The edit and delete
 * buttons report through ItemInteracted with a BottomItem value and the current adapter position,
 * while taps on the cell go through the base class and its click listener.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AlteRix;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;

namespace SYDALIX.Views.Incident
{
    /// <summary>
    /// A picture or video of a record: its thumbnail, with edit and delete buttons when the record may be changed.
    /// A tap on the picture selects it; the buttons are reported through ItemInteracted.
    /// </summary>
    public class PhotoViewHolder : BaseViewHolder
    {
        #region Variable declaration

        /// <summary>
        /// Set by the owner; while null, edit and delete taps do nothing.
        /// </summary>
        public Action<BottomItem, ListAdapterClickEventArgs> ItemInteracted;

        public readonly ImageView imageView;
        public readonly ImageView PlayIcon;
        public readonly ImageButton EditImage;
        public readonly ImageButton DeleteImage;

        #endregion

        public PhotoViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            imageView = itemView.FindViewById<ImageView>(Resource.Id.itemImage);
            PlayIcon = itemView.FindViewById<ImageView>(Resource.Id.imgEmpty);
            EditImage = itemView.FindViewById<ImageButton>(Resource.Id.editImage);
            DeleteImage = itemView.FindViewById<ImageButton>(Resource.Id.deleteImage);

            imageView.ContentDescription = "imgImage";
            EditImage.ContentDescription = "btnEdit";
            DeleteImage.ContentDescription = "btnDelete";

            EditImage.Click += EditImage_Click;
            DeleteImage.Click += DeleteImage_Click;
        }

        /// <summary>
        /// Shows the attachment.
        /// </summary>
        /// <param name="media">The picture or video.</param>
        /// <param name="canEdit">Whether the edit button shows (pictures only).</param>
        /// <param name="canDelete">Whether the delete button shows.</param>
        public void SetData(AuditDetailAttachments media, bool canEdit, bool canDelete)
        {
            var isVideo = IsVideo(media);
            // Edit stays hidden for videos even when canEdit is true.
            EditImage.Visibility = canEdit && !isVideo ? ViewStates.Visible : ViewStates.Gone;
            DeleteImage.Visibility = canDelete ? ViewStates.Visible : ViewStates.Gone;
            if (PlayIcon != null)
            {
                PlayIcon.Visibility = isVideo ? ViewStates.Visible : ViewStates.Gone;
            }
            // Cleared first so a recycled cell does not keep the previous item's picture while
            // loading, or when nothing can be found.
            imageView.SetImageBitmap(null);

            if (media == null)
            {
                return;
            }
            // ThumbnailData comes first. MediaData is used only for pictures, since a video's
            // bytes are not an image.
            var thumbnail = media.ThumbnailData ?? (isVideo ? null : media.MediaData);
            if (thumbnail != null && thumbnail.Length > 0)
            {
                // Bytes that cannot be decoded give a null bitmap and a blank image; no url is
                // tried in that case.
                imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(thumbnail, 0, thumbnail.Length));
                return;
            }
            // ThumbnailUrl comes first, then Url and FilePath for pictures only. A video without a
            // thumbnail shows just the play icon.
            var url = !string.IsNullOrEmpty(media.ThumbnailUrl) ? media.ThumbnailUrl : (isVideo ? null : media.Url ?? media.FilePath);
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            // If the holder is bound to another position before the download returns, the result
            // is dropped so that it does not land in the wrong row.
            var position = AdapterPosition;
            CustomDowunloader.LoadImages(url, data =>
            {
                if (data != null && data.Length > 0 && AdapterPosition == position)
                {
                    imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(data, 0, data.Length));
                }
            });
        }

        private static bool IsVideo(AuditDetailAttachments media)
        {
            if (media == null)
            {
                return false;
            }
            // Example: FileName "clip.MOV" with a null Type gives ".MOV", which matches ".mov"
            // ignoring case, so the item is a video. With no name at all the extension is empty
            // and only Type can decide.
            var name = media.FileName ?? media.Url ?? media.FilePath ?? string.Empty;
            var extension = Path.GetExtension(name);
            return (media.Type != null && media.Type.IndexOf("video", StringComparison.OrdinalIgnoreCase) >= 0)
                || extension.Equals(".mp4", StringComparison.OrdinalIgnoreCase)
                || extension.Equals(".mov", StringComparison.OrdinalIgnoreCase);
        }

        private void EditImage_Click(object sender, EventArgs e)
        {
            // The position is read at tap time, so it reflects any moves made since binding.
            ItemInteracted?.Invoke(BottomItem.EditImage, new ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
        }

        private void DeleteImage_Click(object sender, EventArgs e)
        {
            ItemInteracted?.Invoke(BottomItem.RemoveImage, new ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
        }
    }
}
