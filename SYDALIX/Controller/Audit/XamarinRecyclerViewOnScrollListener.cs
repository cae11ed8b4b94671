/*
 * Raises LoadMoreEvent when a RecyclerView scrolls close to its end, giving page-by-page loading.
 * On each scroll it compares the adapter's item count with the count recorded when the last load
 * finished. A loading flag blocks repeat requests until the list grows.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.Controller.Audit
{
    public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
    {
        public delegate void LoadMoreEventHandler(object sender, EventArgs e);
        public event LoadMoreEventHandler LoadMoreEvent;

        private LinearLayoutManager LayoutManager;

        public int previousTotal = 0;
        /// <summary>
        /// Starting true with previousTotal 0 means the first scroll over any items clears the
        /// flag.
        /// </summary>
        bool loading = true;
        int visibleThreshold = 2;
        int firstVisibleItem, visibleItemCount, totalItemCount;

        // Load first page of N items.
        public int current_page = 1;

        public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager)
        {
            LayoutManager = layoutManager;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            visibleItemCount = recyclerView.ChildCount;
            totalItemCount = recyclerView.GetAdapter().ItemCount;
            firstVisibleItem = LayoutManager.FindFirstVisibleItemPosition();

            // While loading, the flag clears only once the item count grows. For example, with
            // previousTotal 20 and a new count of 40, the load ends and 40 is recorded.
            if (loading)
            {
                if (totalItemCount > previousTotal)
                {
                    loading = false;
                    previousTotal = totalItemCount;
                }
            }
            // With 40 items, 6 visible and the first visible item at 32, the test 34 <= 34 fires
            // the next page. Loading then stays true until more items arrive.
            if (!loading && (totalItemCount - visibleItemCount)
                    <= (firstVisibleItem + visibleThreshold))
            {
                // Load next page of N items
                current_page++;

                // Append the response
                LoadMoreEvent(this, null);

                loading = true;
            }

        }
    }
}
