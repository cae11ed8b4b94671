/*
 * Hides the soft keyboard on each scroll callback of the RecyclerView this listener is attached
 * to, so an open keyboard is dismissed as the list moves.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace SYDALIX
{
    class RecyclerviewScroll : OnScrollListener
    {
        public override void OnScrolled(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            onHideKeyBoard(recyclerView);
        }

        private void onHideKeyBoard(AndroidX.RecyclerView.Widget.RecyclerView recyclerView)
        {
            try
            {
                InputMethodManager imm = (InputMethodManager)recyclerView.Context.GetSystemService(Context.InputMethodService);
                // NotAlways hides the keyboard unless it was opened explicitly.
                imm.HideSoftInputFromWindow(recyclerView.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception e)
            {
                // Failures are written to the console so scrolling continues.
                Console.Write(e);
            }
        }
    }
}
