/*
 * Same contract: reload a single table item identified by item index, then section.
 */
namespace AlteRix
{
    public interface IAuditDetailViewModel
    {
        void ReloadTableView(int itemIndex, int section);
    }
}
