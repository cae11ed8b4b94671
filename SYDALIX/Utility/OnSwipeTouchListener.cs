/*
 * Turns fling gestures on a view into left and right swipe callbacks. The touch listener forwards
 * every event to a GestureDetector, and its GestureListener compares the start and end points of a
 * fling to call the matching action. Vertical flings are recognized, but their handlers do
 * nothing.
 */
using System;
using Android.Content;
using Android.Views;

namespace SYDALIX.Utility
{
    public class OnSwipeTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        public Action onSwipeRightAction;
        public Action onSwipeLeftAction;

        Android.Views.GestureDetector gestureDetector;

        public OnSwipeTouchListener(Context ctx, Action onSwipeRight, Action onSwipeLeft)
        {
            onSwipeRightAction = onSwipeRight;
            onSwipeLeftAction = onSwipeLeft;
            gestureDetector = new Android.Views.GestureDetector(ctx, new GestureListener(onSwipeRight, onSwipeLeft));
        }
        /// <summary>
        /// The detector's result becomes the listener's result, so whether the view keeps receiving
        /// the gesture depends on the detector.
        /// </summary>
        public bool OnTouch(View v, MotionEvent even)
        {
            return gestureDetector.OnTouchEvent(even);
        }
        public static void onSwipeTop()
        {
        }
        public static void onSwipeBottom()
        {
        }
    }

    class GestureListener : Android.Views.GestureDetector.SimpleOnGestureListener
    {
        public Action onSwipeRightAction;
        public Action onSwipeLeftAction;
        /// <summary>
        /// Minimum movement in pixels and minimum fling speed in pixels per second, both measured
        /// on the dominant axis.
        /// </summary>
        static int SWIPE_THRESHOLD = 100;
        static int SWIPE_VELOCITY_THRESHOLD = 100;

        public GestureListener(Action onSwipeRight, Action onSwipeLeft)
        {
            onSwipeRightAction = onSwipeRight;
            onSwipeLeftAction = onSwipeLeft;
        }
        public bool onDown(MotionEvent e)
        {
            return true;
        }
        /// <summary>
        /// Consuming the down event makes the detector report true for it, so the following move
        /// and up events still arrive and a fling can be detected.
        /// </summary>
        public override bool OnDown(MotionEvent e)
        {
            return onDown(e);
        }
        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return onFling(e1, e2, velocityX, velocityY);
        }
        public bool onFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            bool result = false;
            try
            {
                float diffY = e2.GetY() - e1.GetY();
                float diffX = e2.GetX() - e1.GetX();
                // The axis with the larger movement decides the direction. For example, diffX 150,
                // diffY 30 and velocityX 400 is horizontal and passes both thresholds, so
                // onSwipeRight is called; a movement of 80 pixels is ignored.
                if (System.Math.Abs(diffX) > System.Math.Abs(diffY))
                {
                    if (System.Math.Abs(diffX) > SWIPE_THRESHOLD && System.Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        if (diffX > 0)
                        {
                            onSwipeRight();
                        }
                        else
                        {
                            onSwipeLeft();
                        }
                        result = true;
                    }
                }
                else if (System.Math.Abs(diffY) > SWIPE_THRESHOLD && System.Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                {
                    if (diffY > 0)
                    {
                        onSwipeBottom();
                    }
                    else
                    {
                        onSwipeTop();
                    }
                    // Vertical flings report true even though onSwipeTop and onSwipeBottom take no
                    // action.
                    result = true;
                }
            }
            catch (Exception)
            {

            }
            // Any exception, including one thrown by a callback, is swallowed and the fling is
            // reported as not handled.
            return result;
        }
        private void onSwipeTop()
        {
        }
        private void onSwipeBottom()
        {
        }
        public void onSwipeRight()
        {

            this.onSwipeRightAction();
        }
        public void onSwipeLeft()
        {
            this.onSwipeLeftAction();
        }
    }
}
