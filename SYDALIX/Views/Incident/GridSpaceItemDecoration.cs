using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.Views.Incident
{
    /// <summary>
    /// Leaves the same space around every item of a list or grid.
    /// </summary>
    public class GridSpaceItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly int space;

        public GridSpaceItemDecoration(int space)
        {
            this.space = space;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            outRect.Left = space;
            outRect.Right = space;
            outRect.Bottom = space;
            // Only the first item gets top space. Each later item relies on the bottom space of
            // the one before, so gaps are not doubled. A view with no adapter position also gets
            // none.
            outRect.Top = parent.GetChildAdapterPosition(view) == 0 ? space : 0;
        }
    }
}
