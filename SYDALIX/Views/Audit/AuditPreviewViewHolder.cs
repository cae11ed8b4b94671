/*
 * Draws rows in the audit preview list. The constructor reports a tap on the row with its current
 * adapter position. SetData picks the styling by cell type: for answered cells it bolds the
 * closing count and colours part of it, and for action cells it emphasises the last word and picks
 * an icon by preview type.
 */
using System;
using System.Linq;

using Android;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using Java.Lang;

using AndroidX.RecyclerView.Widget;

using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;

using AlteRix;

using Xamarin.Essentials;

using Console = System.Console;
using Exception = System.Exception;

namespace SYDALIX.Views.Audit
{
	public class AuditPreviewViewHolder : RecyclerView.ViewHolder
	{
		public readonly ImageView Icon;
		public readonly TextView Title;

		public AuditPreviewViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base (itemView)
		{
			Icon = itemView.FindViewById<ImageView>(Resource.Id.imgIcon);
			Title = itemView.FindViewById<TextView>(Resource.Id.tvTitle);

			itemView.Click += (sender, e) =>
            {
                clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            };
		}

		/// <summary>
		/// Other item types only make the icon visible and keep the previous text and image.
		/// </summary>
		public void SetData(object item, AuditPreviewViewModel ViewModel)
		{
			Icon.Visibility = ViewStates.Visible;
			if(item is AuditPreviewAnsweredCellViewModel)
			{
                var cell = item as AuditPreviewAnsweredCellViewModel;
				SpannableString spannableString = new SpannableString(cell.Text);
				// Split() with no arguments splits on whitespace, so this is the text's final
				// word. Searching for its last occurrence gives where it starts.
				var textToStyle = cell.Text.Split().Last();
				var startIndex = cell.Text.LastIndexOf(textToStyle);
				var length = cell.Text.Length;
				// Bolds from the start of the final word to the end of the text. For example, for
				// "Answered 3/10" that is indices 9 to 13, "3/10".
				spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), startIndex, length, SpanTypes.InclusiveExclusive);

				int lastIndexOf = cell.Text.LastIndexOf("/");
				// Colours green only the part before the last slash. With "Answered 3/10",
				// startIndex is 9 and the slash is at 10, so only "3" is green.
				spannableString.SetSpan(new ForegroundColorSpan(Helper.GetColor(ItemView.Context, Resource.Color.greenColor)), startIndex, lastIndexOf, SpanTypes.InclusiveExclusive);

				Title.SetText(spannableString, TextView.BufferType.Spannable);
				Icon.SetImageResource(Resource.Drawable.checkmark_small);
		
			}
			else if(item is AuditPreviewActionsCellViewModel)
			{
				// Stays 0 for any preview type the switch does not list.
				var imageRes = 0;
                var cell = item as AuditPreviewActionsCellViewModel;
                SpannableString spannableString = new SpannableString(cell.Text);
				var textToStyle = cell.Text.Split().Last();
				var startIndex = cell.Text.LastIndexOf(textToStyle);
				var length = cell.Text.Length;
				spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), startIndex, length, SpanTypes.InclusiveExclusive);
				// Unlike answered cells, the whole final word is both bold and green.
				spannableString.SetSpan(new ForegroundColorSpan(Helper.GetColor(ItemView.Context, Resource.Color.greenColor)), startIndex, cell.Text.Length, SpanTypes.InclusiveExclusive);
				Title.SetText(spannableString, TextView.BufferType.Spannable);
				switch (cell.PreviewType)
				{
					case AuditPreviewCell.LOCATION:
						imageRes = Resource.Drawable.map_marker;
						break;
					case AuditPreviewCell.PHOTO:
						imageRes = Resource.Drawable.camera;
						break;
					case AuditPreviewCell.SIGNATURE:
						imageRes = Resource.Drawable.tap_here;
						break;

				}

				Icon.SetImageResource(imageRes);
			}


		}

        public AuditPreviewViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {

        }
    }
}
