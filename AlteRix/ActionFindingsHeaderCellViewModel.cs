/*
 * Holds a header label and the currently selected header as settable strings, both filled by the
 * constructor.
 */
namespace AlteRix
{
    public class ActionFindingsHeaderCellViewModel
    {
        public string HeaderLabel { get; set; }

        public string SelectedHeader { get; set; }

        public ActionFindingsHeaderCellViewModel(string headerLabel, string selectedHeader) 
        {
            HeaderLabel = headerLabel;
            SelectedHeader = selectedHeader;
        }
    }
}
