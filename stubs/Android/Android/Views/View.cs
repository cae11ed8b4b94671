// Stand-in for Android (Mono.Android): Android.Views.View, keeping its state, firing its listeners and events; no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public interface IViewParent : IJavaObject, IDisposable
    {
        IViewParent Parent { get; }

        void RequestLayout();

        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public interface IViewManager : IJavaObject, IDisposable
    {
        void AddView(View view, ViewGroup.LayoutParams @params);

        void RemoveView(View view);

        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
    }

    public partial class View : Java.Lang.Object, KeyEvent.ICallback, Android.Graphics.Drawables.Drawable.ICallback
    {
        public const int NoId = -1;
        private static int nextGeneratedId = 1;

        private IOnClickListener clickListener;
        private IOnLongClickListener longClickListener;
        private IOnTouchListener touchListener;
        private IOnFocusChangeListener focusChangeListener;
        private IOnScrollChangeListener scrollChangeListener;
        private ViewStates visibility = ViewStates.Visible;
        private bool enabled = true;
        private bool clickable;
        private bool focusable;
        private bool hasFocus;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            ApplyAttributes(attrs);
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Reads the attributes every view takes (id, visibility, enabled, tag, contentDescription...).</summary>
        protected virtual void ApplyAttributes(IAttributeSet attrs)
        {
            if (attrs == null)
            {
                return;
            }
            int id = attrs.GetIdResourceValue(0);
            if (id != 0)
            {
                Id = id;
            }
            string v = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "visibility");
            if (v != null)
            {
                visibility = v == "gone" ? ViewStates.Gone : v == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            string e = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "enabled");
            if (e != null)
            {
                enabled = e != "false";
            }
            string c = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "clickable");
            if (c != null)
            {
                clickable = c == "true";
            }
            string f = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "focusable");
            if (f != null)
            {
                focusable = f == "true";
            }
            string d = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "contentDescription");
            if (d != null)
            {
                ContentDescription = AttributeSet.ResolveText(d);
            }
            string t = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "tag");
            if (t != null)
            {
                Tag = new Java.Lang.String(t);
            }
            if (attrs is AttributeSet set)
            {
                Attributes = set;
            }
        }

        /// <summary>The attributes this view was inflated with (stand-in helper), or null.</summary>
        public AttributeSet Attributes { get; private set; }

        public Context Context { get; private set; }

        public virtual int Id { get; set; } = NoId;

        public IViewParent Parent { get; internal set; }

        public View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                {
                    view = parent;
                }
                return view;
            }
        }

        public virtual ViewStates Visibility
        {
            get { return visibility; }
            set
            {
                if (visibility != value)
                {
                    visibility = value;
                    if (value != ViewStates.Visible)
                    {
                        // As on Android, a view that goes away takes the focus of what it holds with it.
                        var focused = FindWindow()?.CurrentFocus;
                        // Unlike Android, HasFocus here is only this view's own flag; Android's
                        // hasFocus is also true when a descendant holds the focus.
                        for (View v = focused; v != null; v = v.Parent as View)
                        {
                            if (v == this)
                            {
                                focused.ClearFocus();
                                break;
                            }
                        }
                    }
                    OnVisibilityChanged(this, value);
                }
            }
        }

        /// <summary>Visible here and in every parent (Android's isShown).</summary>
        public bool IsShown
        {
            get
            {
                View view = this;
                while (view != null)
                {
                    if (view.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }
                    view = view.Parent as View;
                }
                return true;
            }
        }

        public virtual bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public virtual bool Clickable
        {
            get { return clickable; }
            set { clickable = value; }
        }

        public virtual bool LongClickable { get; set; }

        /// <summary>Whether a touch stops at this view: it is clickable or has a touch listener (stand-in helper).</summary>
        internal bool TakesTouch
        {
            get { return Clickable || touchListener != null; }
        }

        public virtual bool Focusable
        {
            get { return focusable; }
            set { focusable = value; }
        }

        public virtual bool FocusableInTouchMode { get; set; }

        public bool IsFocused
        {
            get { return hasFocus; }
        }

        public virtual bool HasFocus
        {
            get { return hasFocus; }
        }

        public bool Selected { get; set; }

        public virtual float Alpha { get; set; } = 1f;

        public Java.Lang.Object Tag { get; set; }

        public string ContentDescription { get; set; }

        public Java.Lang.ICharSequence ContentDescriptionFormatted
        {
            get { return ContentDescription == null ? null : new Java.Lang.String(ContentDescription); }
            set { ContentDescription = value?.ToString(); }
        }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background { get; set; }

        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }

        /// <summary>The resource id last given to SetBackgroundResource (stand-in helper).</summary>
        public int BackgroundResource { get; private set; }

        public Color? BackgroundColor { get; private set; }

        /// <summary>
        /// Width and Height are settable here and apart from Left and Right until Layout sets them;
        /// in Android they are read-only and always right minus left and bottom minus top.
        /// </summary>
        public virtual int Width { get; set; }

        public virtual int Height { get; set; }

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int MinimumHeight { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        /// <summary>
        /// Returns Left alone; Android's getX and getY add the translation to left and top.
        /// </summary>
        public float GetX()
        {
            return Left;
        }

        public float GetY()
        {
            return Top;
        }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int ScrollX { get; set; }

        public int ScrollY { get; set; }

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public ScrollbarStyles ScrollBarStyle { get; set; }

        public virtual OverScrollMode OverScrollMode { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public LayoutDirection LayoutDirection { get; set; }

        public ImportantForAccessibility ImportantForAccessibility { get; set; }

        public bool NestedScrollingEnabled { get; set; }

        public bool KeepScreenOn { get; set; }

        public bool IsAttachedToWindow
        {
            get { return RootView is Window.DecorViewGroup; }
        }

        /// <summary>
        /// Every view, attached or not, gets one shared static Binder here; Android gives null for
        /// a view not in a window.
        /// </summary>
        public IBinder WindowToken
        {
            get { return WindowTokenInstance; }
        }

        private static readonly IBinder WindowTokenInstance = new Binder();

        public Android.Content.Res.Resources Resources
        {
            get { return Context?.Resources ?? Android.Content.Res.Resources.System; }
        }

        /// <summary>
        /// A new Handler on each read; Android returns the window's handler, or null when the view
        /// is not attached.
        /// </summary>
        public Handler Handler
        {
            get { return new Handler(); }
        }

        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

        public virtual bool HasOnClickListeners
        {
            get { return clickListener != null; }
        }

        public static int GenerateViewId()
        {
            return 0x00F00000 + System.Threading.Interlocked.Increment(ref nextGeneratedId);
        }

        // Finding views.

        public View FindViewById(int id)
        {
            if (id == NoId)
            {
                return null;
            }
            return FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            var view = FindViewById(id);
            if (view == null || view is T)
            {
                return view as T;
            }
            // A layout that holds the id on two views of different kinds: the one of the kind asked for.
            return Descendants(this).FirstOrDefault(v => v.Id == id && v is T) as T;
        }

        private static IEnumerable<View> Descendants(View view)
        {
            yield return view;
            if (view is ViewGroup group)
            {
                foreach (var child in group.Children.ToList())
                {
                    foreach (var v in Descendants(child))
                    {
                        yield return v;
                    }
                }
            }
        }

        protected internal virtual View FindViewTraversal(int id)
        {
            return id == Id ? this : null;
        }

        protected internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            return tag != null && tag.Equals(Tag) ? this : null;
        }

        public static View Inflate(Context context, int resource, ViewGroup root)
        {
            return LayoutInflater.From(context).Inflate(resource, root);
        }

        // Listeners and events.

        public virtual void SetOnClickListener(IOnClickListener l)
        {
            if (!Clickable && l != null)
            {
                clickable = true;
            }
            clickListener = l;
        }

        public void SetOnLongClickListener(IOnLongClickListener l)
        {
            if (l != null)
            {
                LongClickable = true;
            }
            longClickListener = l;
        }

        public void SetOnTouchListener(IOnTouchListener l)
        {
            touchListener = l;
        }

        public void SetOnFocusChangeListener(IOnFocusChangeListener l)
        {
            focusChangeListener = l;
        }

        public void SetOnScrollChangeListener(IOnScrollChangeListener l)
        {
            scrollChangeListener = l;
        }

        public event EventHandler Click
        {
            add
            {
                var implementor = clickListener as ClickListener;
                if (implementor == null || !implementor.IsEventImplementor)
                {
                    implementor = new ClickListener(null) { IsEventImplementor = true };
                    SetOnClickListener(implementor);
                }
                implementor.Handlers += value;
            }
            remove
            {
                if (clickListener is ClickListener implementor && implementor.IsEventImplementor)
                {
                    implementor.Handlers -= value;
                }
            }
        }

        public event EventHandler<LongClickEventArgs> LongClick
        {
            add
            {
                var implementor = longClickListener as LongClickImplementor;
                if (implementor == null)
                {
                    implementor = new LongClickImplementor(this);
                    SetOnLongClickListener(implementor);
                }
                implementor.Handlers += value;
            }
            remove
            {
                if (longClickListener is LongClickImplementor implementor)
                {
                    implementor.Handlers -= value;
                }
            }
        }

        public event EventHandler<TouchEventArgs> Touch
        {
            add
            {
                var implementor = touchListener as TouchImplementor;
                if (implementor == null)
                {
                    implementor = new TouchImplementor(this);
                    SetOnTouchListener(implementor);
                }
                implementor.Handlers += value;
            }
            remove
            {
                if (touchListener is TouchImplementor implementor)
                {
                    implementor.Handlers -= value;
                }
            }
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange
        {
            add
            {
                var implementor = focusChangeListener as FocusChangeImplementor;
                if (implementor == null)
                {
                    implementor = new FocusChangeImplementor(this);
                    SetOnFocusChangeListener(implementor);
                }
                implementor.Handlers += value;
            }
            remove
            {
                if (focusChangeListener is FocusChangeImplementor implementor)
                {
                    implementor.Handlers -= value;
                }
            }
        }

        public event EventHandler<ScrollChangeEventArgs> ScrollChange
        {
            add
            {
                var implementor = scrollChangeListener as ScrollChangeImplementor;
                if (implementor == null)
                {
                    implementor = new ScrollChangeImplementor(this);
                    SetOnScrollChangeListener(implementor);
                }
                implementor.Handlers += value;
            }
            remove
            {
                if (scrollChangeListener is ScrollChangeImplementor implementor)
                {
                    implementor.Handlers -= value;
                }
            }
        }

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;

        public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;

        /// <summary>Android's performClick: calls the click listener (Click handlers). True when there was one.</summary>
        public virtual bool PerformClick()
        {
            var listener = clickListener;
            if (listener == null)
            {
                return false;
            }
            listener.OnClick(this);
            return true;
        }

        /// <summary>A user's tap (stand-in helper): only on a shown, enabled view; touch listeners first, then the click.</summary>
        public virtual bool Tap()
        {
            if (!IsShown || !Enabled)
            {
                return false;
            }
            var root = RootView;
            if (root?.Context is Android.App.Activity activity)
            {
                activity.OnUserInteraction();
            }
            var down = MotionEvent.Obtain(0, 0, MotionEventActions.Down, 0, 0, 0);
            var up = MotionEvent.Obtain(0, 0, MotionEventActions.Up, 0, 0, 0);
            if (touchListener != null)
            {
                bool consumed = touchListener.OnTouch(this, down);
                consumed = touchListener.OnTouch(this, up) || consumed;
                if (consumed)
                {
                    return true;
                }
            }
            OnTouchEvent(down);
            if (FocusableInTouchMode && !hasFocus)
            {
                RequestFocus();
            }
            return PerformClick();
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual bool OnKeyLongPress([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        /// <summary>
        /// Unlike Android, RequestFocus here ignores Focusable and FocusableInTouchMode, so any
        /// shown, enabled view takes focus; Android gives false for a view that cannot be focused.
        /// </summary>
        public virtual bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e)
        {
            return false;
        }

        // Focus.

        public bool RequestFocus()
        {
            if (!IsShown || !Enabled)
            {
                return false;
            }
            var window = FindWindow();
            var old = window?.CurrentFocus;
            if (old == this)
            {
                return true;
            }
            old?.SetFocused(false);
            SetFocused(true);
            if (window != null)
            {
                window.CurrentFocus = this;
            }
            return true;
        }

        /// <summary>
        /// The direction is ignored here.
        /// </summary>
        public bool RequestFocus(FocusSearchDirection direction)
        {
            return RequestFocus();
        }

        public virtual void ClearFocus()
        {
            if (!hasFocus)
            {
                return;
            }
            SetFocused(false);
            var window = FindWindow();
            if (window != null && window.CurrentFocus == this)
            {
                window.CurrentFocus = null;
            }
        }

        /// <summary>
        /// OnFocusChanged always gets Forward and a null rectangle here, whatever the request was.
        /// </summary>
        private void SetFocused(bool focused)
        {
            if (hasFocus == focused)
            {
                return;
            }
            hasFocus = focused;
            OnFocusChanged(focused, FocusSearchDirection.Forward, null);
            focusChangeListener?.OnFocusChange(this, focused);
        }

        protected virtual void OnFocusChanged(bool gainFocus, [GeneratedEnum] FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
        }

        internal Window FindWindow()
        {
            return (RootView as Window.DecorViewGroup)?.Window;
        }

        /// <summary>
        /// Auto counts as focusable here; in Android an Auto view is focusable only when it is
        /// clickable or otherwise interactive.
        /// </summary>
        public void SetFocusable(ViewFocusability focusable)
        {
            Focusable = focusable != ViewFocusability.NotFocusable;
        }

        public void SetFocusable(bool focusable)
        {
            Focusable = focusable;
        }

        // Appearance (kept, not drawn).

        public virtual void SetBackgroundResource(int resid)
        {
            BackgroundResource = resid;
            Background = resid == 0 ? null : new ResourceDrawable(resid);
        }

        public virtual void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            Background = new ColorDrawable(color);
        }

        public void SetBackgroundDrawable(Drawable background)
        {
            Background = background;
        }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetMinimumHeight(int minHeight)
        {
            MinimumHeight = minHeight;
        }

        /// <summary>
        /// Does nothing in this stub; Android records the flag.
        /// </summary>
        public void SetScrollContainer(bool isScrollContainer)
        {
        }

        public virtual void RequestLayout()
        {
            Parent?.RequestLayout();
        }

        public void ScrollTo(int x, int y)
        {
            int oldX = ScrollX;
            int oldY = ScrollY;
            ScrollX = x;
            ScrollY = y;
            if (oldX != x || oldY != y)
            {
                OnScrollChanged(x, y, oldX, oldY);
            }
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            scrollChangeListener?.OnScrollChange(this, l, t, oldl, oldt);
        }

        /// <summary>
        /// Writes only this view's own Left and Top; Android adds the offsets of all parents and of
        /// the window to give screen coordinates.
        /// </summary>
        public void GetLocationOnScreen(int[] outLocation)
        {
            if (outLocation != null && outLocation.Length >= 2)
            {
                outLocation[0] = Left;
                outLocation[1] = Top;
            }
        }

        // Measuring (no real layout: sizes stay as set).

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        /// <summary>
        /// Unlike Android's default, the width is the spec's size whatever its mode, and the height
        /// is MinimumHeight with the height spec ignored; Android takes the suggested minimum size
        /// against both specs.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MinimumHeight);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            int oldL = Left, oldT = Top, oldR = Right, oldB = Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            Width = r - l;
            Height = b - t;
            // Changed is always true here; Android passes whether the bounds moved or resized.
            OnLayout(true, l, t, r, b);
            LayoutChange?.Invoke(this, new LayoutChangeEventArgs(l, t, r, b, oldL, oldT, oldR, oldB));
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        protected virtual void OnFinishInflate()
        {
        }

        protected virtual void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
        {
        }

        internal void NotifyFinishInflate()
        {
            OnFinishInflate();
        }

        internal virtual void DispatchAttached()
        {
            OnAttachedToWindow();
            ViewAttachedToWindow?.Invoke(this, new ViewAttachedToWindowEventArgs(this));
        }

        internal virtual void DispatchDetached()
        {
            OnDetachedFromWindow();
            ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs(this));
        }

        // Posting.

        public bool Post(Action action)
        {
            MainThreadQueue.Post(action);
            return true;
        }

        public bool Post(Java.Lang.IRunnable action)
        {
            MainThreadQueue.Post(action.Run, action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            MainThreadQueue.PostDelayed(action, delayMillis);
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis)
        {
            MainThreadQueue.PostDelayed(action.Run, delayMillis, action);
            return true;
        }

        /// <summary>
        /// These drawable callbacks do nothing here; Android invalidates and schedules or removes
        /// the runnable.
        /// </summary>
        public void InvalidateDrawable(Drawable drawable)
        {
        }

        public void ScheduleDrawable(Drawable who, Java.Lang.IRunnable what, long when)
        {
        }

        public void UnscheduleDrawable(Drawable who, Java.Lang.IRunnable what)
        {
        }

        public override string ToString()
        {
            string name = Id == NoId ? null : Android.Content.Res.ResourceTable.NameOf("Id", Id);
            return GetType().Name + (name == null ? string.Empty : "{" + name + "}");
        }

        // Listener interfaces (Xamarin's nested I-prefixed names).

        public interface IOnClickListener : IJavaObject, IDisposable
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener : IJavaObject, IDisposable
        {
            bool OnLongClick(View v);
        }

        public interface IOnTouchListener : IJavaObject, IDisposable
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnFocusChangeListener : IJavaObject, IDisposable
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public interface IOnScrollChangeListener : IJavaObject, IDisposable
        {
            void OnScrollChange(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
        }

        public interface IOnCreateContextMenuListener : IJavaObject, IDisposable
        {
            void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
        }

        /// <summary>A click listener from a delegate (stand-in helper; also the implementor behind the Click event).</summary>
        public sealed class ClickListener : Java.Lang.Object, IOnClickListener
        {
            private readonly Action<View> action;

            public ClickListener(Action<View> action)
            {
                this.action = action;
            }

            internal bool IsEventImplementor { get; set; }

            internal EventHandler Handlers { get; set; }

            public void OnClick(View v)
            {
                action?.Invoke(v);
                Handlers?.Invoke(v, EventArgs.Empty);
            }
        }

        private sealed class LongClickImplementor : Java.Lang.Object, IOnLongClickListener
        {
            private readonly View sender;

            public LongClickImplementor(View sender)
            {
                this.sender = sender;
            }

            public EventHandler<LongClickEventArgs> Handlers { get; set; }

            public bool OnLongClick(View v)
            {
                var h = Handlers;
                if (h == null)
                {
                    return false;
                }
                var args = new LongClickEventArgs(true);
                h(sender, args);
                return args.Handled;
            }
        }

        private sealed class TouchImplementor : Java.Lang.Object, IOnTouchListener
        {
            private readonly View sender;

            public TouchImplementor(View sender)
            {
                this.sender = sender;
            }

            public EventHandler<TouchEventArgs> Handlers { get; set; }

            public bool OnTouch(View v, MotionEvent e)
            {
                var h = Handlers;
                if (h == null)
                {
                    return false;
                }
                var args = new TouchEventArgs(true, e);
                h(sender, args);
                return args.Handled;
            }
        }

        private sealed class FocusChangeImplementor : Java.Lang.Object, IOnFocusChangeListener
        {
            private readonly View sender;

            public FocusChangeImplementor(View sender)
            {
                this.sender = sender;
            }

            public EventHandler<FocusChangeEventArgs> Handlers { get; set; }

            public void OnFocusChange(View v, bool hasFocus)
            {
                Handlers?.Invoke(sender, new FocusChangeEventArgs(hasFocus));
            }
        }

        private sealed class ScrollChangeImplementor : Java.Lang.Object, IOnScrollChangeListener
        {
            private readonly View sender;

            public ScrollChangeImplementor(View sender)
            {
                this.sender = sender;
            }

            public EventHandler<ScrollChangeEventArgs> Handlers { get; set; }

            public void OnScrollChange(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                Handlers?.Invoke(sender, new ScrollChangeEventArgs(scrollX, scrollY, oldScrollX, oldScrollY));
            }
        }

        // Event args (Xamarin's nested names).

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }

            public int ScrollX { get; }

            public int ScrollY { get; }

            public int OldScrollX { get; }

            public int OldScrollY { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
                OldLeft = oldLeft;
                OldTop = oldTop;
                OldRight = oldRight;
                OldBottom = oldBottom;
            }

            public int Left { get; }

            public int Top { get; }

            public int Right { get; }

            public int Bottom { get; }

            public int OldLeft { get; }

            public int OldTop { get; }

            public int OldRight { get; }

            public int OldBottom { get; }
        }

        public class ViewAttachedToWindowEventArgs : EventArgs
        {
            public ViewAttachedToWindowEventArgs(View attachedView)
            {
                AttachedView = attachedView;
            }

            public View AttachedView { get; }
        }

        public class ViewDetachedFromWindowEventArgs : EventArgs
        {
            public ViewDetachedFromWindowEventArgs(View detachedView)
            {
                DetachedView = detachedView;
            }

            public View DetachedView { get; }
        }

        public static class MeasureSpec
        {
            private const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, [GeneratedEnum] MeasureSpecMode mode)
            {
                return (size & ~ModeMask) | ((int)mode & ModeMask);
            }

            public static int GetSize(int measureSpec)
            {
                return measureSpec & ~ModeMask;
            }
        }
    }

    public enum FocusSearchDirection
    {
        Backward = 1,
        Forward = 2,
        Left = 17,
        Up = 33,
        Right = 66,
        Down = 130
    }

    /// <summary>
    /// No listeners or methods here, unlike Android's ViewTreeObserver.
    /// </summary>
    public class ViewTreeObserver : Java.Lang.Object
    {
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
    }
}
