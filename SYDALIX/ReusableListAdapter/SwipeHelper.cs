/*
 * ItemTouchHelper callback that allows left and right swipes but no dragging, and reports each
 * swipe as a BottomItem value with the row's adapter position through ItemSwiped.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.ReusableListAdapter
{
    public class SwipeHelper : ItemTouchHelper.SimpleCallback
    {
        public Action<BottomItem, int> ItemSwiped;
        public SwipeHelper(Android.Content.Context context)   : base(0, (int)(ItemTouchHelper.Left | ItemTouchHelper.Right)) {

        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // Directions other than left or right are ignored; ItemSwiped is invoked without a
            // null check, so it has to be assigned before a swipe happens.
            switch (direction)
            {
                case (int)ItemTouchHelper.Left:
                    ItemSwiped.Invoke(BottomItem.SwipedLeft, viewHolder.AdapterPosition);
                    break;
                case (int)ItemTouchHelper.Right:
                    ItemSwiped.Invoke(BottomItem.SwipedRight, viewHolder.AdapterPosition);
                    break;
            }
        }
    }

}
