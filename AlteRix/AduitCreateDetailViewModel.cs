/*
 * Wraps a create-details string for display in an audit list. AuditCreateDetailItem is a
 * single-row entry of the CreateDetails kind that holds an AuditCreateDetailViewModel. The view
 * model returns the string it was built with, unchanged.
 */
using System;

namespace AlteRix
{
    public class AuditCreateDetailItem : AuditBaseItem
    {
        public override AuditItemType Type { get { return AuditItemType.CreateDetails; } }

        private bool _IsCollapsed;
        /// <summary>
        /// The row count stays at one whether or not the item is collapsed; IsCollapsed only stores
        /// the flag.
        /// </summary>
        public override int RowCount
        {
            get
            {
                return 1;
            }
        }
        public override bool IsCollapsed
        {
            get
            {
                return _IsCollapsed;
            }

            set
            {
                _IsCollapsed = value;
            }
        }

        public AuditCreateDetailViewModel ViewModel;

        public AuditCreateDetailItem(AuditCreateDetailViewModel viewModel)
        {
            this.ViewModel = viewModel;
        }


    }

    public class AuditCreateDetailViewModel
    {
        public AuditCreateDetailViewModel(String createDetails)
        {
            CreateDetails = createDetails;
        }

        public String GetDisplayString() => CreateDetails;

        public String RecordId;




        string CreateDetails;
    }
}
