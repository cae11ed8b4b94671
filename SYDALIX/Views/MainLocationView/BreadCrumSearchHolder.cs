/*
 * Binds one breadcrumb search result row: the matched name is coloured teal when the model is
 * selected and grey-black otherwise, and the full breadcrumb path is shown with its trailing part
 * greyed out by a foreground colour span. Only the constructor taking a click listener looks up
 * the two text views and the context, so SetCrumData relies on holders built that way.
 */
using System;
using AlteRix;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using Android.Graphics;
using Android.Content.Res;
using Android.Text;
using Android.Text.Style;
using Android.Content;
using AndroidX.Core.Content;

namespace SYDALIX.Views.MainLocationView
{
    public class BreadCrumSearchHolder : BaseViewHolder
    {
        TextView SearchedText, Level;
        Context context;
        public BreadCrumSearchHolder(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition)
        : base(view, item, completion, groupPosition, childPosition)
        {
        }

        public BreadCrumSearchHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            Level = itemView.FindViewById<TextView>(Resource.Id.breadcum_level);
            SearchedText = itemView.FindViewById<TextView>(Resource.Id.searchedText);
            context = itemView.Context;
        }

        public void SetCrumData(BreadCrumModel model, bool isEditable)
        {
            SearchedText.Text = model.Name;
            ColorStateList selectedTextColor = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(context, Resource.Color.teal)));
            ColorStateList unSelectedtextColor = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(context, Resource.Color.greyBlack)));

            SearchedText.SetTextColor(model.IsSelected ? selectedTextColor : unSelectedtextColor);

            string breadcrumbvalue = model.BreadCrumTitle;
            var index = 0;
            // Finds the second-to-last " > " separator and greys the text from two characters past
            // it. For "A > B > C" the last separator is at 5 and the one before it at 1, so the
            // span starts at 3 and covers " B > C". With a single separator, as in "A > B", the
            // backward search returns -1, index resets to 0 and the whole path is grey.
            var found = breadcrumbvalue.LastIndexOf(" > ");
            if (found != -1)
            {
                index = found;
                index = breadcrumbvalue.LastIndexOf(" > ", index - 1);
            }
            if (index == -1)
            {
                index = 0;
            }
            else
            {
                index += 2;
            }

            Android.Text.SpannableString ss2 = new Android.Text.SpannableString(breadcrumbvalue);
            ss2.SetSpan(new Android.Text.Style.ForegroundColorSpan(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.grey))), index, breadcrumbvalue.Length, 0);
            Level.SetText(ss2, TextView.BufferType.Spannable);
        }
    }

}
