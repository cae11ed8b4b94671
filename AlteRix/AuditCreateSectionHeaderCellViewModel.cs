/*
 * Holds header state for a section or subsection row. Title and name come from the section, every
 * header starts collapsed, and the info button is always hidden.
 */
using System;

namespace AlteRix
{
    public class AuditCreateSectionHeaderCellViewModel
    {
        public Boolean IsSubsection;
        public DetailSectionModel Section { get; private set; }

        public String Title => Section.DisplayName;

        public String Name => Section.Name;

        public Int32 SectionNumber;

        public Boolean IsCollapsed;
        public Boolean ShouldShowInfoButton => false;


        public AuditCreateSectionHeaderCellViewModel(DetailSectionModel section, bool isSubsection)
        {
            Section = section;
            IsSubsection = isSubsection;
            IsCollapsed = true;
        }
    }
}
