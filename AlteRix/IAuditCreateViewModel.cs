/*
 * Asks the implementer to reload one table item, given item index then section.
 */
namespace AlteRix
{
    public interface IAuditCreateViewModel
    {
        void ReloadTableView(int itemIndex, int section);
    }
}
