/*
 * A RecyclerView whose OnMeasure, while IsExpanded is true, replaces the parent's height limit
 * with a very large AT_MOST spec, so the list takes the full height of its items. Otherwise it
 * measures as given.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Java.Lang;

namespace SYDALIX.Views.Incident
{
    /// <summary>
    /// A list that, when expanded, takes the height of all its items (for lists inside scrolling cells).
    /// </summary>
    public class AutofitRecyclerView : RecyclerView
    {
        /// <summary>
        /// A change takes effect at the next measure pass; setting it does not itself request a
        /// layout.
        /// </summary>
        public bool IsExpanded { get; set; }

        public AutofitRecyclerView(Context context) : base(context)
        {
        }

        public AutofitRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AutofitRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected AutofitRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnMeasure(int widthSpec, int heightSpec)
        {
            if (IsExpanded)
            {
                // A measure spec keeps its mode in the top two bits. MaxValue >> 2 (2^29 − 1) is a
                // large size that still fits in the 30 bits left over.
                int expandSpec = MeasureSpec.MakeMeasureSpec(Integer.MaxValue >> 2, MeasureSpecMode.AtMost);
                base.OnMeasure(widthSpec, expandSpec);
            }
            else
            {
                base.OnMeasure(widthSpec, heightSpec);
            }
        }
    }
}
