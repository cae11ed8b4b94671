// Stand-in for Android (Mono.Android): Android.Widget layouts (LinearLayout, RelativeLayout, FrameLayout, ScrollView...) and simple widgets (ImageView, ProgressBar...).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignBaseline = 4,
        AlignLeft = 5,
        AlignTop = 6,
        AlignRight = 7,
        AlignBottom = 8,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
        StartOf = 16,
        EndOf = 17,
        AlignStart = 18,
        AlignEnd = 19,
        AlignParentStart = 20,
        AlignParentEnd = 21,
        True = -1
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The style arguments are ignored here, as in each constructor in this file that takes
        /// them, whereas Android applies the given default style.
        /// </summary>
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Only orientation is read from the attributes; Android also reads gravity, weightSum
            // and other LinearLayout attributes.
            if (attrs?.GetAttributeValue(AttributeSet.AndroidNamespace, "orientation") == "vertical")
            {
                Orientation = Orientation.Vertical;
            }
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; }

        public float WeightSum { get; set; }

        public GravityFlags Gravity { get; set; }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return Orientation == Orientation.Horizontal
                ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams p) : base(p)
            {
            }

            public LayoutParams(MarginLayoutParams source) : base(source)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if (attrs != null)
                {
                    Weight = attrs.GetAttributeIntValue(AttributeSet.AndroidNamespace, "layout_weight", 0);
                }
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public GravityFlags Gravity { get; set; }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        public new class LayoutParams : MarginLayoutParams
        {
            private readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int w, int h) : base(w, h)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(MarginLayoutParams source) : base(source)
            {
            }

            /// <summary>
            /// Rule attributes such as layout_below are not parsed here, so inflated children get
            /// no rules; Android reads them from the attribute set.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
            }

            public bool AlignWithParent { get; set; }

            public void AddRule(LayoutRules verb)
            {
                rules[verb] = -1;
            }

            public void AddRule(LayoutRules verb, int subject)
            {
                rules[verb] = subject;
            }
        }
    }

    public class RadioGroup : LinearLayout
    {
        private IOnCheckedChangeListener listener;

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Orientation stays Horizontal unless the attributes say vertical, whereas Android's
        /// RadioGroup defaults to vertical in this constructor too.
        /// </summary>
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l)
        {
            listener = l;
        }

        public void Check(int id)
        {
            if (FindViewById(id) is RadioButton button)
            {
                button.Checked = true;
            }
        }

        internal void OnChildChecked(RadioButton button)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton other && other != button)
                {
                    other.Checked = false;
                }
            }
            CheckedRadioButtonId = button.Id;
            listener?.OnCheckedChanged(this, button.Id);
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }

        public interface IOnCheckedChangeListener : IJavaObject, IDisposable
        {
            void OnCheckedChanged(RadioGroup group, int checkedId);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Jumps to the position at once; Android animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y)
        {
            ScrollTo(x, y);
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Jumps at once, as ScrollView does here; Android animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y)
        {
            ScrollTo(x, y);
        }
    }

    public class Space : View
    {
        public Space(Context context) : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs != null)
            {
                int src = attrs.GetAttributeResourceValue(AttributeSet.AndroidNamespace, "src", 0);
                if (src == 0)
                {
                    // Plain Android ImageView does not read app:srcCompat; this stub does.
                    src = attrs.GetAttributeResourceValue(AttributeSet.AppNamespace, "srcCompat", 0);
                }
                if (src != 0)
                {
                    ImageResource = src;
                    Drawable = new Android.Graphics.Drawables.ResourceDrawable(src);
                }
            }
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The resource id last set, 0 when the image came from elsewhere (stand-in helper).</summary>
        public int ImageResource { get; private set; }

        /// <summary>The bitmap last set (stand-in helper).</summary>
        public Bitmap ImageBitmap { get; private set; }

        /// <summary>The URI last set (stand-in helper).</summary>
        public Android.Net.Uri ImageUri { get; private set; }

        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        public virtual void SetImageResource(int resId)
        {
            ImageResource = resId;
            ImageBitmap = null;
            ImageUri = null;
            Drawable = resId == 0 ? null : new Android.Graphics.Drawables.ResourceDrawable(resId);
        }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            ImageResource = 0;
            ImageUri = null;
            ImageBitmap = bm;
            Drawable = bm == null ? null : new Android.Graphics.Drawables.BitmapDrawable(bm);
        }

        public virtual void SetImageURI(Android.Net.Uri uri)
        {
            ImageResource = 0;
            ImageUri = uri;
            string path = Android.Content.ContentResolver.FilePathOf(uri);
            ImageBitmap = path == null ? null : BitmapFactory.DecodeFile(path);
            Drawable = ImageBitmap == null ? null : new Android.Graphics.Drawables.BitmapDrawable(ImageBitmap);
        }

        /// <summary>
        /// Empty body: the scale type is dropped, whereas Android uses it to scale the drawable.
        /// </summary>
        public void SetScaleType(ScaleType scaleType)
        {
        }

        /// <summary>
        /// Empty body: Android uses this to cap the view's width when it adjusts its bounds.
        /// </summary>
        public void SetMaxWidth(int maxWidth)
        {
        }

        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType Center = new ScaleType("CENTER");
            public static readonly ScaleType CenterCrop = new ScaleType("CENTER_CROP");
            public static readonly ScaleType CenterInside = new ScaleType("CENTER_INSIDE");
            public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");
            public static readonly ScaleType FitXy = new ScaleType("FIT_XY");
            public static readonly ScaleType Matrix = new ScaleType("MATRIX");

            private readonly string name;

            private ScaleType(string name)
            {
                this.name = name;
            }

            public override string ToString()
            {
                return name;
            }
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
            Focusable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class ProgressBar : View
    {
        private int progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs != null)
            {
                Max = attrs.GetAttributeIntValue(AttributeSet.AndroidNamespace, "max", 100);
                progress = attrs.GetAttributeIntValue(AttributeSet.AndroidNamespace, "progress", 0);
                Indeterminate = attrs.GetAttributeBooleanValue(AttributeSet.AndroidNamespace, "indeterminate", false);
            }
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int Progress
        {
            get { return progress; }
            set
            {
                // Indeterminate is not checked, whereas Android ignores progress changes while the
                // bar is indeterminate; and lowering Max later leaves progress above it, whereas
                // Android clamps progress when max is set.
                int clamped = Math.Max(Min, Math.Min(Max, value));
                if (clamped != progress)
                {
                    progress = clamped;
                    OnProgressSet(clamped);
                }
            }
        }

        internal virtual void OnProgressSet(int value)
        {
        }

        public int Max { get; set; } = 100;

        public int Min { get; set; }

        public bool Indeterminate { get; set; }

        /// <summary>
        /// The animate flag is ignored and the value is set at once.
        /// </summary>
        public void SetProgress(int value, bool animate)
        {
            Progress = value;
        }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context)
        {
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        internal override void OnProgressSet(int value)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, false));
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
            var today = DateTime.Today;
            UpdateDate(today.Year, today.Month - 1, today.Day);
        }

        public DatePicker(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public int Year { get; private set; }

        /// <summary>Zero-based month, as Android gives it.</summary>
        public int Month { get; private set; }

        public int DayOfMonth { get; private set; }

        /// <summary>
        /// MinDate and MaxDate are only stored; UpdateDate does not clamp the date to them as
        /// Android does.
        /// </summary>
        public long MinDate { get; set; }

        public long MaxDate { get; set; }

        public DateTime DateTime
        {
            get { return new DateTime(Year, Month + 1, DayOfMonth); }
            set { UpdateDate(value.Year, value.Month - 1, value.Day); }
        }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }

        /// <summary>
        /// The listener is ignored, so no callback fires on date changes, unlike Android, which
        /// keeps and calls it.
        /// </summary>
        public void Init(int year, int monthOfYear, int dayOfMonth, object onDateChangedListener)
        {
            UpdateDate(year, monthOfYear, dayOfMonth);
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Both start at 0 here; Android's TimePicker starts at the current time.
        /// </summary>
        public int Hour { get; set; }

        public int Minute { get; set; }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>A toast; Show records it in <see cref="Shown"/> (newest last) for the Device.</summary>
    public class Toast : Java.Lang.Object
    {
        private static readonly List<Toast> ShownList = new List<Toast>();

        public Toast(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Text { get; private set; }

        public ToastLength Duration { get; set; }

        public View View { get; set; }

        public GravityFlags Gravity { get; private set; }

        /// <summary>Virtual time (ms) of Show.</summary>
        public long ShownAt { get; private set; }

        public static IList<Toast> Shown
        {
            get
            {
                lock (ShownList)
                {
                    return new List<Toast>(ShownList);
                }
            }
        }

        /// <summary>The toast on screen now: the last one shown, while its time (2 s short, 3.5 s long, virtual clock) runs.</summary>
        public static Toast Current
        {
            get
            {
                lock (ShownList)
                {
                    if (ShownList.Count == 0)
                    {
                        return null;
                    }
                    var last = ShownList[ShownList.Count - 1];
                    long span = last.Duration == ToastLength.Long ? 3500 : 2000;
                    return Android.OS.MainThreadQueue.Now - last.ShownAt < span ? last : null;
                }
            }
        }

        public static Toast MakeText(Context context, string text, [GeneratedEnum] ToastLength duration)
        {
            return new Toast(context) { Text = text, Duration = duration };
        }

        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, [GeneratedEnum] ToastLength duration)
        {
            return MakeText(context, text?.ToString(), duration);
        }

        public static Toast MakeText(Context context, int resId, [GeneratedEnum] ToastLength duration)
        {
            return MakeText(context, context.GetString(resId), duration);
        }

        public void SetText(string s)
        {
            Text = s;
        }

        public void SetText(int resId)
        {
            Text = Context.GetString(resId);
        }

        /// <summary>
        /// Nothing is drawn, unlike Android; Show stamps the virtual time and moves the toast to
        /// the end of the shared list, dropping the oldest entry once more than 200 are held.
        /// </summary>
        public virtual void Show()
        {
            ShownAt = Android.OS.MainThreadQueue.Now;
            lock (ShownList)
            {
                ShownList.Remove(this);
                ShownList.Add(this);
                if (ShownList.Count > 200)
                {
                    ShownList.RemoveAt(0);
                }
            }
        }

        public virtual void Cancel()
        {
            lock (ShownList)
            {
                ShownList.Remove(this);
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
