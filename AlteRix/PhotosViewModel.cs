/*
 * Holds a list of media attachments for a photo list, giving a row count that treats null as empty
 * and a cell view model for each row.
 */
using System.Collections.Generic;

namespace AlteRix {
    public class PhotosViewModel {
        #region Variables
        public readonly List<AuditDetailAttachments> MediaAttachments;
        #endregion
        #region Public methods

        public PhotosViewModel(List<AuditDetailAttachments> attachments) {
            MediaAttachments = attachments;
        }

        public int GetMediaRowCount() {
            return MediaAttachments != null ? MediaAttachments.Count : 0;
        }

        public IList<AuditDetailAttachments> GetMediaList() {
            return MediaAttachments;
        }

        public AuditQuestionMediaCellViewModel GetCellViewModel(int index) {
            // No null or bounds check here, so callers should stay below GetMediaRowCount.
            AuditQuestionMediaCellViewModel viewModel = new AuditQuestionMediaCellViewModel(MediaAttachments[index]);
            return viewModel;
        }
        #endregion
    }
}
