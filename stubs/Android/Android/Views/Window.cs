// Stand-in for Android (Mono.Android): Android.Views.Window, the window manager, display, touch and key events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Builds a decor view holding a content FrameLayout with the content id, so SetContentView and
    /// FindViewById work on a plain view tree; flags and the soft input mode are only stored.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        private readonly DecorViewGroup decor;
        private readonly FrameLayout contentParent;

        public Window(Context context)
        {
            Context = context;
            decor = new DecorViewGroup(context, this);
            contentParent = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(contentParent);
            Attributes = new WindowManagerLayoutParams();
        }

        public Context Context { get; }

        public View DecorView
        {
            get { return decor; }
        }

        public View CurrentFocus { get; internal set; }

        /// <summary>Whether the window was taken off the screen (a dismissed dialog's); stand-in helper.</summary>
        internal bool Removed { get; set; }

        public WindowManagerLayoutParams Attributes { get; set; }

        public SoftInput SoftInputMode { get; private set; }

        public WindowManagerFlags Flags { get; private set; }

        public void SetContentView(int layoutResID)
        {
            contentParent.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, contentParent, true);
        }

        public void SetContentView(View view)
        {
            contentParent.RemoveAllViews();
            if (view != null)
            {
                // Android throws when the view already has a parent, but this stub first takes it
                // from that parent.
                if (view.Parent is ViewGroup parent)
                {
                    parent.RemoveView(view);
                }
                contentParent.AddView(view);
            }
        }

        public void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            SetContentView(view);
        }

        public View FindViewById(int id)
        {
            return decor.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return decor.FindViewById(id) as T;
        }

        public void SetSoftInputMode(SoftInput mode)
        {
            // The mode is kept in this property only and Attributes.SoftInputMode is left
            // unchanged, unlike Android, where the mode lives in the attributes.
            SoftInputMode = mode;
        }

        /// <summary>
        /// Empty body. Android sets the drawable as the window background, while here it is
        /// dropped.
        /// </summary>
        public void SetBackgroundDrawable(Drawable drawable)
        {
        }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            // These flags are kept apart from Attributes.Flags, which these calls update in
            // Android.
            Flags = (Flags & ~mask) | (flags & mask);
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }

        public interface ICallback : IJavaObject, IDisposable
        {
        }

        /// <summary>The root view of a window; views under it count as attached.</summary>
        public sealed class DecorViewGroup : FrameLayout
        {
            public DecorViewGroup(Context context, Window window) : base(context)
            {
                Window = window;
            }

            public Window Window { get; }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public WindowManagerFlags Flags { get; set; }

        public GravityFlags Gravity { get; set; }

        public SoftInput SoftInputMode { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public float Alpha { get; set; } = 1f;
    }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    public sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManagerImpl Instance = new WindowManagerImpl();

        public Display DefaultDisplay { get; } = new Display();

        /// <summary>
        /// Empty body. Android shows the view as a new window, while here nothing is added, removed
        /// or updated.
        /// </summary>
        public void AddView(View view, ViewGroup.LayoutParams @params)
        {
        }

        public void RemoveView(View view)
        {
        }

        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params)
        {
        }
    }

    public class Display : Java.Lang.Object
    {
        public int Width
        {
            get { return DisplayMetrics.Default.WidthPixels; }
        }

        public int Height
        {
            get { return DisplayMetrics.Default.HeightPixels; }
        }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics?.SetTo(DisplayMetrics.Default);
        }

        public void GetSize(Point outSize)
        {
            if (outSize != null)
            {
                outSize.X = Width;
                outSize.Y = Height;
            }
        }
    }

    public sealed class MotionEvent : InputEvent
    {
        private MotionEvent()
        {
        }

        public MotionEventActions Action { get; private set; }

        public MotionEventActions ActionMasked
        {
            get { return Action & MotionEventActions.Mask; }
        }

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        public float RawX { get; private set; }

        public float RawY { get; private set; }

        public float GetX()
        {
            return RawX;
        }

        public float GetY()
        {
            return RawY;
        }

        /// <summary>
        /// The pointer index is ignored and the one stored point comes back. GetX also equals RawX
        /// here, where Android gives a view-relative value and a screen value.
        /// </summary>
        public float GetX(int pointerIndex)
        {
            return RawX;
        }

        public float GetY(int pointerIndex)
        {
            return RawY;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, [GeneratedEnum] MotionEventActions action, float x, float y, [GeneratedEnum] MetaKeyStates metaState)
        {
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, RawX = x, RawY = y };
        }

        public static MotionEvent Obtain(long downTime, long eventTime, int action, float x, float y, int metaState)
        {
            return Obtain(downTime, eventTime, (MotionEventActions)action, x, y, (MetaKeyStates)metaState);
        }
    }

    public abstract class InputEvent : Java.Lang.Object
    {
    }

    public class KeyEvent : InputEvent
    {
        public interface ICallback : IJavaObject, IDisposable
        {
            bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e);

            bool OnKeyLongPress([GeneratedEnum] Keycode keyCode, KeyEvent e);

            bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int count, KeyEvent e);

            bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e);
        }
    }

    public class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener listener;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
        }

        public GestureDetector(IOnGestureListener listener)
        {
            this.listener = listener;
        }

        public GestureDetector(Context context, IOnGestureListener listener, Android.OS.Handler handler)
        {
            this.listener = listener;
        }

        public bool OnTouchEvent(MotionEvent ev)
        {
            if (ev == null || listener == null)
            {
                return false;
            }
            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    return listener.OnDown(ev);
                case MotionEventActions.Up:
                    // Android confirms a single tap only after the double-tap timeout passes with
                    // no second tap, but here OnSingleTapConfirmed runs on every up; scroll,
                    // fling, long press and the handler are never used.
                    bool handled = listener.OnSingleTapUp(ev);
                    if (listener is IOnDoubleTapListener doubleTap)
                    {
                        handled = doubleTap.OnSingleTapConfirmed(ev) || handled;
                    }
                    return handled;
                default:
                    return false;
            }
        }

        public interface IOnGestureListener : IJavaObject, IDisposable
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

            void OnLongPress(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

            void OnShowPress(MotionEvent e);

            bool OnSingleTapUp(MotionEvent e);
        }

        public interface IOnDoubleTapListener : IJavaObject, IDisposable
        {
            bool OnDoubleTap(MotionEvent e);

            bool OnDoubleTapEvent(MotionEvent e);

            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e)
            {
                return false;
            }

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                return false;
            }

            public virtual void OnLongPress(MotionEvent e)
            {
            }

            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                return false;
            }

            public virtual void OnShowPress(MotionEvent e)
            {
            }

            public virtual bool OnSingleTapUp(MotionEvent e)
            {
                return false;
            }

            public virtual bool OnDoubleTap(MotionEvent e)
            {
                return false;
            }

            public virtual bool OnDoubleTapEvent(MotionEvent e)
            {
                return false;
            }

            public virtual bool OnSingleTapConfirmed(MotionEvent e)
            {
                return false;
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    [Flags]
    public enum ImeAction
    {
        ImeNull = 0,
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        ImeMaskAction = 255,
        ImeFlagNoExtractUi = 268435456,
        ImeFlagNoFullscreen = 33554432
    }

    /// <summary>Keeps whether the soft keyboard is shown (stand-in helper property <see cref="KeyboardShown"/>).</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        public static bool KeyboardShown { get; set; }

        /// <summary>
        /// The window token and flags are ignored, and the result is whether KeyboardShown was set
        /// before the call.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, [GeneratedEnum] HideSoftInputFlags flags)
        {
            bool was = KeyboardShown;
            KeyboardShown = false;
            return was;
        }
    }
}
