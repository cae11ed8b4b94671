/*
 * Shows HTML info content from a PageChildViewModel in one text view. NewInstance stores the view
 * model, and OnCreateView inflates the layout, HTML-decodes the content and renders it as styled
 * text.
 */
using System.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using AlteRix;
using SYDALIX.Views.Fragments;
using AndroidX.Fragment.App;
using Android.Text;

namespace SYDALIX.Controller.InfoActivity
{
     public class InfoFragment : BaseFragment
    {
        PageChildViewModel ViewModel;
        TextView InfoText;
        public static InfoFragment NewInstance(PageChildViewModel viewModel)
        {
            return new InfoFragment(){ViewModel =viewModel };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(SYDALIX.Resource.Layout.InfoFragment, container, false);
            InfoText = view.FindViewById<TextView>(SYDALIX.Resource.Id.InfoDetailDescription);
            // Entities are decoded first and the result is then parsed as HTML, so stored text
            // "&lt;b&gt;Hi&lt;/b&gt;" becomes "<b>Hi</b>" and renders bold. Null content leaves
            // the text view as inflated.
            string DecodedString = WebUtility.HtmlDecode(ViewModel.GetInfoContent());
            if (DecodedString != null)
            {
                HtmlCompat.FromHtml(DecodedString, HtmlCompat.FromHtmlModeCompact);
                InfoText.SetText(HtmlCompat.FromHtml(DecodedString, HtmlCompat.FromHtmlModeLegacy),TextView.BufferType.Normal);
            }
            return view;
        }
    }
}
