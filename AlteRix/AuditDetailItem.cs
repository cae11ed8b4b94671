/*
 * Wraps a detail cell's view model as a single list row that reports the Associations item type.
 * The view model is held privately, and the collapse flag never changes the row count.
 */
using System;
namespace AlteRix
{
    public class AuditDetailItem : AuditBaseItem
    {
        public override AuditItemType Type
        {
            get => AuditItemType.Associations;
        }

        public override int RowCount
        {
            get => 1;
        }

        bool _IsCollapsed = false;
        public override bool IsCollapsed
        {
            get =>  _IsCollapsed;
            set => _IsCollapsed = value;
        }
        AuditDetailCellViewModel ViewModel;


        public AuditDetailItem(AuditDetailCellViewModel viewModel)
        {
            this.ViewModel = viewModel;
        }
    }
}
