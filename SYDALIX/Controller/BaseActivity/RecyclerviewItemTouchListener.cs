/*
 * Item-touch listener that, on every touch reaching the recycler, asks the given recycler's parent
 * not to intercept the gesture, so an enclosing scrolling view does not take over the swipe.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
namespace SYDALIX.Controller.BaseActivity
{
    // -------------------------- Recyclerview ItemTouch Listener --------------------------------//
    public class RecyclerviewItemTouchListener : Java.Lang.Object, AndroidX.RecyclerView.Widget.RecyclerView.IOnItemTouchListener
    {
        AndroidX.RecyclerView.Widget.RecyclerView verticalRecycler;
        public RecyclerviewItemTouchListener(AndroidX.RecyclerView.Widget.RecyclerView verticalRecycler)
        {
            this.verticalRecycler = verticalRecycler;
           
        }
        public bool OnInterceptTouchEvent(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, MotionEvent mEvent)
        {
            // Returning false leaves the touch with the RecyclerView itself; OnTouchEvent is
            // called only when this returns true, so it stays empty.
            verticalRecycler.Parent.RequestDisallowInterceptTouchEvent(true);

            return false;
        }

        public void OnRequestDisallowInterceptTouchEvent(bool disallow)
        {

        }

        public void OnTouchEvent(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, MotionEvent mEvent)
        {

        }





    }
}
