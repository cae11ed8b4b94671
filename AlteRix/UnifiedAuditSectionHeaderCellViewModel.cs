/*
 * Header view model for a section in the Category-based layout, exposing its display title, a
 * subsection flag, a number, and a collapse flag that starts true.
 */
namespace AlteRix
{
    public class UnifiedAuditSectionHeaderCellViewModel
    {
        public Category UnifiedSection { get; private set; }

        public string Title
        {
            get => UnifiedSection.DisplayTitle;
        }

        public bool IsSubsection;
        public bool IsCollapsed;
        public int SectionNumber;

        public UnifiedAuditSectionHeaderCellViewModel(Category section, bool isSubsection)
        {
            UnifiedSection = section;
            IsSubsection = isSubsection;
            IsCollapsed = true;
        }
    }
}
