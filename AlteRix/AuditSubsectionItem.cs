/*
 * A subsection header row in a section's flattened list. It always takes one row and builds a
 * header view model marked as a subsection.
 */
using System;

namespace AlteRix
{
    public class AuditSubsectionItem : AuditBaseItem
    {
        public long SubsectionID
        {
            get;
            private set;
        }

        public override AuditItemType Type
        {
            get => AuditItemType.Subsection;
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
        public AuditSectionHeaderCellViewModel ViewModel;
        public AuditSubsectionItem(AuditElement section)
        {
            this.ViewModel = new AuditSectionHeaderCellViewModel(section, true);

            // The ID is the clock's tick count at creation, not anything taken from the section.
            // Question rows copy it into SubsectionId to point back here.
            SubsectionID = DateTime.Now.Ticks;
        }
    }
}
