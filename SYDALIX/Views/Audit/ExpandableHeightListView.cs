/*
 * List view that, when IsExpanded is set, measures itself tall enough to show all of its rows and
 * fixes that height, so it can sit inside another scrolling container. Otherwise it measures like
 * a normal expandable list.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace SYDALIX.Views.Audit
{
    class ExpandableHeightListView : ExpandableListView
    {
        public bool IsExpanded = false;
        public ExpandableHeightListView(Context context) : base(context)
        {
        }

        public ExpandableHeightListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ExpandableHeightListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ExpandableHeightListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ExpandableHeightListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }    
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (IsExpanded)
            {
                // AtMost with a very large size lets every row be measured. The size is
                // Integer.MaxValue shifted right by 7, which stays clear of the two mode bits of a
                // MeasureSpec.
                int expandSpec = MeasureSpec.MakeMeasureSpec(Integer.MaxValue >> 7, MeasureSpecMode.AtMost);
                base.OnMeasure(widthMeasureSpec, expandSpec);
                // Writes the measured height into the layout params; these must already exist, as
                // they do once the view has a parent.
                LayoutParameters.Height = MeasuredHeight;
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }
    }
}
