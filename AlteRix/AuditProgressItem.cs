/*
 * Wraps a progress cell's view model as a single list row of type Progress. The row count stays 1
 * whatever its collapse flag.
 */
using System;

namespace AlteRix
{
    public class AuditProgressItem : AuditBaseItem
    {
        public override AuditItemType Type
        {
            get => AuditItemType.Progress;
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
        public AuditProgressCellViewModel ViewModel;

        public AuditProgressItem(AuditProgressCellViewModel viewModel)
        {
            this.ViewModel = viewModel;
        }

    }
}
