// Stand-in for the SearchableSpinner control (SearchableSpinner.Droid.Controls.SpinnerSearch): a spinner whose list can be
// searched; here it is the platform Spinner with the search text kept.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace SearchableSpinner.Droid.Controls
{
    /// <summary>
    /// A searchable spinner.
    /// </summary>
    public class SpinnerSearch : Spinner
    {
        public SpinnerSearch(Context context)
            : base(context)
        {
        }

        public SpinnerSearch(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public SpinnerSearch(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public string SearchText { get; set; }

        public string Title { get; set; }
    }
}
