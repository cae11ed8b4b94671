/*
 * A Java runnable that, when run, smoothly scrolls the given RecyclerView back to its first item.
 */
using System;
using Android.OS;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.Controller.Audit
{
    public class Runnable : Java.Lang.Object, Java.Lang.IRunnable
    {
        private RecyclerView listRecycler;
        public Runnable(RecyclerView listRecycler)
        {
            this.listRecycler = listRecycler;
        }
        public void Run()
        {

            listRecycler.SmoothScrollToPosition(0);

        }
    }
}
