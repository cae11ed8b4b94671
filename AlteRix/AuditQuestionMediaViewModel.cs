/*
 * Supplies the media strip for a question. The list view model reports a row count and builds one
 * cell view model per attachment by index. On a tap it builds a view-only ImageViewerViewModel
 * over all attachments and raises NavigateToImageViewerController with the tapped index. Each cell
 * view model only exposes the fields of one attachment.
 */
using System.Collections.Generic;
namespace AlteRix
{
    public class AuditQuestionMediaViewModel
    {
        public delegate void GoToImageViewerController (ImageViewerViewModel imageViewerViewModel, int index);
        public GoToImageViewerController NavigateToImageViewerController;
        public readonly List<AuditDetailAttachments> MediaAttachments;
        public int RowCount { get { return GetRowCount(); } }

        public AuditQuestionMediaViewModel(List<AuditDetailAttachments> mediaAttachments)
        {
            MediaAttachments = mediaAttachments;
        }

        private int GetRowCount()
        {
            // A null list is reported as zero rows instead of throwing.
            if (MediaAttachments == null || MediaAttachments.Count == 0)
            {
                return 0;
            }
            return MediaAttachments.Count;
        }

        public AuditQuestionMediaCellViewModel GetCellViewModel(int index)
        {
            // The index must be within the list; a new cell view model is built on every call.
            var mediaVM = new AuditQuestionMediaCellViewModel(MediaAttachments[index]);
            return mediaVM;
        }

        public AuditDetailAttachments GetMediaViewModel(int index) {
            return MediaAttachments[index];
        }


        public void ItemTapped(int index)
        {
            // The viewer receives the whole list plus the tapped index;
            // NavigateToImageViewerController must be assigned before any tap.
            var imageVM = new ImageViewerViewModel(MediaAttachments, ImageAccessType.ViewOnly, ScreenType.AuditDetail,0,0,0,index );
            NavigateToImageViewerController(imageVM, index);
        }
    }

    public class AuditQuestionMediaCellViewModel
    {

        readonly AuditDetailAttachments MediaAttachments;
        public string Url { get => MediaAttachments.Url;  }
        public string ThumbnailURL { get => MediaAttachments.ThumbnailUrl; }
        public byte[] ThumbnailData { get=> MediaAttachments.ThumbnailData; }
        public byte[] MediaData { get => MediaAttachments.MediaData; }
        public string Title { get => MediaAttachments.Title; }

        public AuditQuestionMediaCellViewModel(AuditDetailAttachments media)
        {
            MediaAttachments = media;
        }
    }
}
