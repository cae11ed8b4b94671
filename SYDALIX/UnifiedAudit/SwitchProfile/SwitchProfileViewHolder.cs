/*
 * Shows one profile in a switch-profile list. SetData sets the title and subtitle, then styles the
 * row from three flags: whether the profile is the default, whether it is the current one, and
 * whether it has open items. Row taps go to the adapter's click listener with AdapterPosition read
 * at tap time, so the reported index follows the row after items move.
 */
using System;
using AlteRix;
using Android.Widget;
using Android.Views;
using static SYDALIX.Utility.Helper;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.UnifiedAudit.SwitchProfile
{
    public class SwitchProfileViewHolder : RecyclerView.ViewHolder
    {
        public TextView title, place, defaultLable,hasOtion;
        RelativeLayout mainLayout;
        public SwitchProfileViewHolder(View itemView, Action<SYDALIX.ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {

            title = (TextView)itemView.FindViewById(Resource.Id.tv_title);
            place = (TextView)itemView.FindViewById(Resource.Id.tv_description);
            defaultLable = (TextView)itemView.FindViewById(Resource.Id.TvDefaultLabel);
            hasOtion = (TextView)itemView.FindViewById(Resource.Id.redColorTextView);
            mainLayout = (RelativeLayout)itemView.FindViewById(Resource.Id.mainLayout);

            // Your adapter's OnItemClick(which is now the clickListener)  will be called
            // if you attach this event handler.
            itemView.Click += (sender, e) => {
                clickListener(new SYDALIX.ReusableListAdapter.ListAdapterClickEventArgs
                { View = itemView, Position = base.AdapterPosition });
            };
        }



        public void SetData(ProfilesList profiles)
        {
            this.defaultLable.Text = DisplayStrings.SwithProfile.Default.Localised();
            this.title.Text = profiles.Title;
            this.place.Text = profiles.SubTitle;

            // The default badge is shown only for the default profile.
            if (profiles.IsDefault)
            {
                this.defaultLable.Visibility = ViewStates.Visible;
            }
            else
            {
                this.defaultLable.Visibility = ViewStates.Gone;

            }

            // The badge uses the selected style only when the profile is both default and current.
            // The style is still set for non-default rows, where the badge stays hidden.
            if (profiles.IsDefault && profiles.IsCurrentProfile)
            {
                this.defaultLable.SetBackgroundResource(Resource.Drawable.bgSelectedvalues);
                this.defaultLable.SetTextColor(GetColor(ItemView.Context, Resource.Color.app_red));
            }
            else
            {
                this.defaultLable.SetBackgroundResource(Resource.Drawable.bgNotSelectedDefaultlabel);
                this.defaultLable.SetTextColor(GetColor(ItemView.Context, Resource.Color.DefaultRed));
            }


            // The current profile's row gets an app_red background with DefaultRed text. Other
            // rows get a DefaultRed background with black and greyish text. Both branches set
            // every property, so a recycled row never keeps the previous profile's colours.
            if (profiles.IsCurrentProfile)
            {
                this.mainLayout.SetBackgroundResource(Resource.Color.app_red);
                this.title.SetTextColor(GetColor(ItemView.Context, Resource.Color.DefaultRed));
                this.place.SetTextColor(GetColor(ItemView.Context, Resource.Color.DefaultRed));

            }
            else
            {
                this.mainLayout.SetBackgroundResource(Resource.Color.DefaultRed);
                this.title.SetTextColor(GetColor(ItemView.Context, Resource.Color.Black));
                this.place.SetTextColor(GetColor(ItemView.Context, Resource.Color.Greyish));
            }

            // The indicator view is visible only while the profile has open items.
            if (profiles.HasOpenItems)
            {
                this.hasOtion.Visibility = ViewStates.Visible;
            }
            else
            {
                this.hasOtion.Visibility = ViewStates.Gone;

            }
        }
    }
}
