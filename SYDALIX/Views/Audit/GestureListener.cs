/*
 * Returns true for presses and double taps, so a GestureDetector keeps tracking the gesture past
 * the initial down event.
 */
using Android.Views;
using Android.Content;

namespace SYDALIX.Views.Audit
{
    public class GestureListener : Android.Views.GestureDetector.SimpleOnGestureListener
    {
        public override bool OnDown(MotionEvent e)
        {
            return true;
        }

        public override bool OnDoubleTap(MotionEvent e)
        {
            return true;
        }
    }
}
