/*
 * Builds the home updates row. The title comes from the first menu item, or a localised default
 * when there are no menu items. The inner RecyclerView gets a horizontal LinearLayoutManager and a
 * ListAdapter over the updates, whose bind callback fills each CarousalImageViewHolder with the
 * picture, text and read state. Taps reach SelectedUpdate, which puts the update into the event
 * args before passing them to the outer click listener.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AlteRix;
using AlteRix.Models.Home;
using SYDALIX.ReusableListAdapter;

namespace SYDALIX.Views.Home
{
    /// <summary>
    /// The updates row of the home page: a horizontal list of the latest updates, each with its picture or,
    /// without one, its title and text; read updates are dimmed. A tap goes to the click listener with the
    /// update's position.
    /// </summary>
    public class CarousalViewHolder : RecyclerView.ViewHolder
    {
        #region Variable declaration

        public readonly TextView Title;
        public readonly RecyclerView carousalRecyclerView;
        public readonly ListAdapter<UpdatesModel, CarousalImageViewHolder> carousalAdapter;
        public HomeUpdatesResponse homeUpdatesResponse;
        readonly Action<ListAdapterClickEventArgs> clickListener;

        #endregion

        public CarousalViewHolder(View itemView, List<HomePageMenuModel> menuItems, Action<ListAdapterClickEventArgs> clickListener, HomeUpdatesResponse homeUpdatesResponse, List<UpdatesModel> updates) : base(itemView)
        {
            this.clickListener = clickListener;
            this.homeUpdatesResponse = homeUpdatesResponse;

            Title = itemView.FindViewById<TextView>(Resource.Id.carousalTitle);
            carousalRecyclerView = itemView.FindViewById<RecyclerView>(Resource.Id.rv_carousal);

            // Example: null or empty menuItems give DisplayStrings.Home.HomeUpdatesTitle;
            // otherwise the first item's DisplayName is used.
            Title.Text = menuItems != null && menuItems.Count > 0 ? menuItems[0].DisplayName : DisplayStrings.Home.HomeUpdatesTitle.Localised();
            carousalRecyclerView.SetLayoutManager(new LinearLayoutManager(carousalRecyclerView.Context, LinearLayoutManager.Horizontal, false));

            // Null updates become an empty list, so the row shows no items instead of failing.
            carousalAdapter = new ListAdapter<UpdatesModel, CarousalImageViewHolder>(updates ?? new List<UpdatesModel>(), (update, holder) =>
            {
                holder.SetImage(update);
                holder.SetText(update.ImageText);
                // IsRead decides the dimming, so a read update appears faded.
                holder.SetOpesity(update.IsRead);
            }, Resource.Layout.design_home_carousal_item, SelectedUpdate);
            carousalRecyclerView.SetAdapter(carousalAdapter);
        }

        void SelectedUpdate(UpdatesModel update, ListAdapterClickEventArgs args)
        {
            // Sender is overwritten with the tapped update, so the listener receives the model and
            // its position.
            args.Sender = update;
            clickListener?.Invoke(args);
        }
    }
}
