/*
 * Holds one info text for a page, with a tag that stays -1 until assigned.
 */
namespace AlteRix
{
    public class PageChildViewModel
    {
        public int tag = -1;
        string ContentString;
        public PageChildViewModel(string infoContent)
        {
            ContentString = infoContent;
        }

        public string GetInfoContent()
        {
            return ContentString;
        }
    }
}
