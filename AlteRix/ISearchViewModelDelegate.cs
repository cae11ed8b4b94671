/*
 * Callback asking the implementer to show results for a tapped recent search text.
 */
namespace AlteRix
{
    public interface ISearchViewModelDelegate
    {
        void ShowResultForRecentSearchTap(string text);
    }
}
