/*
 * Wraps an attachment cell's view model as one row in the audit item list. It always occupies a
 * single row, whether or not it is marked collapsed.
 */
using System;

namespace AlteRix
{
    public class AuditAttachmentItem : AuditBaseItem
    {
        public override AuditItemType Type
        {
            get => AuditItemType.Attachment;
        }

        public override int RowCount
        {
            get => 1;
        }

        bool _IsCollapsed = false;
        public override bool IsCollapsed
        {
            get => _IsCollapsed;
            set => _IsCollapsed = value;
        }
        public AuditAttachmentCellViewModel ViewModel;


        public AuditAttachmentItem(AuditAttachmentCellViewModel viewModel)
        {
            this.ViewModel = viewModel;
        }

    }
}
