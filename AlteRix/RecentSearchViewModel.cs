/*
 * Keeps recent search texts separately for each screen. The list type given to the constructor
 * picks the screen name used to save and read RecentSearch records. Every read of RecentSearches
 * queries storage again, so RowCount and the index-based methods reflect current data. Taps are
 * reported back through Delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class RecentSearchViewModel
    {
        #region Properties
        private readonly RecentSearchListType SearchedFrom;
        public ISearchViewModelDelegate Delegate;

        private string RecentSearchScreenName
        {
            get
            {
                // An unlisted type gives a null screen name, which then scopes both saving and
                // reading.
                switch (SearchedFrom)
                {
                    case (RecentSearchListType.AuditDetail):
                        return RecentSearchScreen.AuditDetail;
                    case (RecentSearchListType.AuditList):
                        return RecentSearchScreen.AuditList;
                    case (RecentSearchListType.Task):
                        return RecentSearchScreen.Task;
                    default:
                        return null;
                }
            }
        }

        public List<RecentSearch> RecentSearches
        {
            get => RecentSearch.List(RecentSearchScreenName);
            // The setter ignores its value; the getter always calls RecentSearch.List.
            set { }
        }

        public int RowCount
        {
            get { return RecentSearches?.Count ?? 0; }
        }
        #endregion

        #region Methods
        public RecentSearchViewModel(RecentSearchListType type)
        {
            SearchedFrom = type;
        }

        public string TextForRecentSearch(int index)
        {
            // Uses the stored order; an index out of range throws ArgumentOutOfRangeException.
            var text = RecentSearches[index].Text;
            return text;
        }

        public void SaveToRecentSearch(string text)
        {
            // Null or empty text is never saved.
            if (string.IsNullOrEmpty(text))
                return;

            var recentSearch = new RecentSearch
            {
                RSScreenName = RecentSearchScreenName,
                Text = text
            };

            InsertIntoDatabase(recentSearch);
        }

        public void FilterOnRecentSearchTap(int index)
        {
            if (index > RecentSearches.Count)
                return;
            // Counts from the end: with 5 searches, index 0 reads element 4 and index 1 reads
            // element 3.
            var reverseIndex = RecentSearches.Count - index - 1;
            var text = RecentSearches[reverseIndex].Text;
            // Delegate must be set before taps are handled.
            Delegate.ShowResultForRecentSearchTap(text);
        }
        #endregion

        #region API Call

        private void InsertIntoDatabase(RecentSearch recentSearch)
        {
            // The callback runs after the insert, refreshing from storage.
            recentSearch.InsertDataToSQLite(UpdateRecentSearchLocalArray);
        }

        private void UpdateRecentSearchLocalArray()
        {
            var searches = RecentSearch.List(RecentSearchScreenName);
            searches?.Reverse();
            RecentSearches = searches;
        }
        #endregion
    }
}
