/*
 * Supplies the pages of the updates ViewPager. Each page is inflated on demand and shows one
 * UpdatesModel's caption, its full image, its first localized HTML body in a WebView, and an
 * action button. The button reads Read More when the call-to-action value is an http or https URL
 * and Acknowledge otherwise, and tapping it passes that page's update to the itemSelected
 * callback. The page view itself serves as the pager's key object, which is how IsViewFromObject
 * and DestroyItem match pages.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using SYDALIX.Utility;
using AlteRix;
using Plugin.Connectivity;

namespace SYDALIX.Views.Home
{
    class UpdatesPagerAdapter : PagerAdapter
    {
        private LayoutInflater layoutInflater;
        private Context context;
        private IList<UpdatesModel> updates;

        Action<UpdatesModel> _itemSelected;

        /// <summary>
        /// Holds the button of the most recently instantiated page, so EnableButton affects only
        /// that page.
        /// </summary>
        Button Button;
        public UpdatesPagerAdapter(Context context, int position, IList<UpdatesModel> updates, Action<UpdatesModel> itemSelected)
        {
            this.context = context;
            // The list is kept by reference, so Count reflects later changes made to it.
            this.updates = updates;
            this._itemSelected = itemSelected;
        }

        public override int Count => updates.Count;

        public override bool IsViewFromObject(View view, Java.Lang.Object objects)
        {
            // Pages match by identity because InstantiateItem returns the view itself as the key.
            return view == objects;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            View view;

            // The page is inflated without a parent and attached to the pager at index 0 further
            // down.
            view = layoutInflater.Inflate(Resource.Layout.design_updates_pager_item, null);

            TextView caption = ((TextView)view.FindViewById(Resource.Id.tvCustomToastMsg));
            caption.Text = updates[position].ImageText;

            ImageView image = ((ImageView)view.FindViewById(Resource.Id.ivCustomToastIcon));

            WebView webView = (WebView)view.FindViewById(Resource.Id.upd_webView);
            Button = view.FindViewById<Button>(Resource.Id.btn_goto_upd);

            image.Visibility = ViewStates.Visible;

            // Image load failures are ignored, and the page still shows with an empty image view.
            try
            {
                CustomDowunloader.LoadImage(context, updates[position].FullImage, image);

            }
            catch (Exception) { }
            if (updates.Count > 0)
            {
                // Only the first localized entry is shown; an update with no entries leaves the
                // WebView blank.
                if (updates[position].LocalizedContent.Count > 0)
                {
                    webView.LoadDataWithBaseURL(null, updates[position].LocalizedContent[0].Body, "text/html", "utf-8", null);
                }
            }


            webView.SetScrollContainer(true);
            if (IsReadMore(updates[position].CTAButton))
            {
                Button.Text = DisplayStrings.Common.ReadMore.Localised();
            }
            else
            {
                Button.Text = DisplayStrings.Common.Acknowledge.Localised();
            }
            // The handler captures position, so a tap reports whatever update sits at that index
            // of the list at tap time.
            Button.Click += (sender, e) => _itemSelected(updates[position]);
            Button.Visibility = ViewStates.Visible;
            ((ViewPager)container).AddView(view, 0);

            return view;
        }

        /// <summary>
        /// Enables or disables the current page's button to match connectivity, then asks the pager
        /// to refresh its pages.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected)
            {
                EnableButton(false);
                NotifyDataSetChanged();
            }
            else
            {
                EnableButton(true);
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Detaches the view that InstantiateItem returned for this position.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object view)
        {
            (container.JavaCast<ViewPager>()).RemoveView(view as View);
        }

        bool IsReadMore(string CTAButton)
        {
            var url = CTAButton;
            return !string.IsNullOrEmpty(url) && (url.StartsWith("https://") || url.StartsWith("http://"));
        }

        public void EnableButton(bool isEnabled)
        {
            Button.Enabled = isEnabled;
            // The background drawable changes together with the enabled state, so a disabled
            // button also looks disabled.
            Button.SetBackgroundResource(isEnabled ? Resource.Drawable.button_background : Resource.Drawable.button_disabled_background);
        }
    }
}
