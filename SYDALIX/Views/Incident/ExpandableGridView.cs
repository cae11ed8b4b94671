/*
 * A GridView that, while IsExpanded is true, measures against a very large AT_MOST height so that
 * all rows fit. It then writes that measured height into its own layout parameters. Otherwise it
 * measures as given.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace SYDALIX.Views.Incident
{
    /// <summary>
    /// A grid that, when expanded, takes the height of all its items (for grids inside scrolling cells).
    /// </summary>
    public class ExpandableGridView : GridView
    {
        public bool IsExpanded { get; set; }

        public ExpandableGridView(Context context) : base(context)
        {
        }

        public ExpandableGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ExpandableGridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ExpandableGridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (IsExpanded)
            {
                // Shifting MaxValue right by two keeps the size below the two mode bits of a
                // measure spec.
                int expandSpec = MeasureSpec.MakeMeasureSpec(Integer.MaxValue >> 2, MeasureSpecMode.AtMost);
                base.OnMeasure(widthMeasureSpec, expandSpec);
                // Copying the height into the layout parameters makes the parent lay out the grid
                // at full height. LayoutParameters must already be set, which it is once the grid
                // sits in a parent.
                LayoutParameters.Height = MeasuredHeight;
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }
    }
}
