/*
 * Returns an element's guidance for index 0 and its notes for any other index, or empty when there
 * is no element.
 */
namespace AlteRix
{
    public class InfoPageViewModel
    {
        private readonly AuditElement Item;
        public InfoPageViewModel(AuditElement element)
        {
            Item = element;
        }

        public string GetDescription(int index)
        {
            return (Item != null ? (index == 0 ? Item.Guidance : Item.Notes) : "");
        }
    }
}
