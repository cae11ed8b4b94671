/*
 * Holds the view holders for the home screen's media strip and image carousel. MediaViewHolder is
 * one row containing a horizontal RecyclerView of media tiles; each tile is bound into a
 * MediaItemViewHolder through a ListAdapter, and tile clicks flow back through SelectedItem to the
 * row's click listener. ImageViewHolder sizes a carousel card from the screen width and loads its
 * image and caption only while the device reports a connection. Clicks carry the holder's
 * AdapterPosition, read at click time.
 */
using System;
using System.Collections.Generic;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix.Models.Home;
using FFImageLoading;
using Plugin.Connectivity;

namespace SYDALIX.Views.Home
{
    public class MediaItemViewHolder : RecyclerView.ViewHolder
    {

        public readonly Android.Widget.TextView title;
        public readonly Android.Widget.ImageView icon;

        /// <summary>
        /// Only a tap on the icon raises the click, not a tap anywhere on the tile.
        /// </summary>
        public MediaItemViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            title = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.tvTitleTap);
            icon = itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.imgTap);
            icon.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
        /// <summary>
        /// This form looks up no child views, so title and icon stay null; clicks and long clicks
        /// cover the whole item.
        /// </summary>
        public MediaItemViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }

    public class ImageViewHolder : RecyclerView.ViewHolder
    {
        public ImageView adImageView;
        public TextView adCarousalTextView;

        public ImageViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            var displayMetrics = new DisplayMetrics();
            itemView.Context.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);
            // On a 1080 px screen the card is 1080 / 1.6 = 675 px minus 24, giving 651 px, so
            // about 1.6 cards fit across the screen.
            var itemViewWidth = (int)((float)displayMetrics.WidthPixels/1.6) - 24;
            itemView.LayoutParameters.Width = itemViewWidth;
            adImageView = itemView.FindViewById<ImageView>(Resource.Id.adImageView);
            adCarousalTextView = itemView.FindViewById<TextView>(Resource.Id.adCarousalTextView);

            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
        /// <summary>
        /// FFImageLoading fetches the URL into the image view; when offline, the current image is
        /// left unchanged.
        /// </summary>
        public void SetImage(string url)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                ImageService.Instance.LoadUrl(url).Into(adImageView);
            }
        }
        /// <summary>
        /// When offline, the caption keeps its previous text.
        /// </summary>
        public void SetText(String text)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                adCarousalTextView.Text = text;
            }
        }
        /// <summary>
        /// This form looks up no child views, so adImageView and adCarousalTextView stay null.
        /// </summary>
        public ImageViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }

    public class MediaViewHolder : RecyclerView.ViewHolder
    {
        public List<HomePageMenuModel> mediaList;
        public readonly RecyclerView mediaRecyclerView;
        public LinearLayoutManager layoutManager;
        public Action<ListAdapterClickEventArgs> clickListener;
        public readonly ListAdapter<HomePageMenuModel, MediaItemViewHolder> mediaAdapter;

        /// <summary>
        /// Stamps the raising adapter as Sender before forwarding, so the listener can tell where
        /// the event came from.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs args)
        {
            args.Sender = sender;
            clickListener(args);
        }

        /// <summary>
        /// Indexed by IconId minus 1: "1" selects the first drawable and "3" the last. Other values
        /// index outside the array.
        /// </summary>
        int[] imageIds = new int[] { Resource.Drawable.incidents, Resource.Drawable.ic_auditing ,Resource.Drawable.ic_supplier_audit };
        public MediaViewHolder(View itemView, List<HomePageMenuModel> mediaItem, Action<ListAdapterClickEventArgs> clickListener) : base(itemView)
        {
            mediaList = mediaItem;
            this.clickListener = clickListener;

            mediaRecyclerView = itemView.FindViewById<RecyclerView>(Resource.Id.rv_tap);

            if(layoutManager == null)
            {
                // A horizontal, non-reversed layout, so the tiles scroll sideways.
                layoutManager = new LinearLayoutManager(mediaRecyclerView.Context, LinearLayoutManager.Horizontal, false);
                mediaRecyclerView.SetLayoutManager(layoutManager);
            }

            // With more than one item, each tile is half the screen width minus 24 px (1080 px
            // gives 516 px). With one item, or with none, the single-tile branch is used.
            if (mediaItem.Count > 1)
            {
                var displayMetrics = new DisplayMetrics();
                itemView.Context.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);
                var devicewidth = displayMetrics.WidthPixels / 2 - 24;

                mediaAdapter = new ListAdapter<HomePageMenuModel, MediaItemViewHolder>(mediaItem, (item, holder) =>
                {
                    var index = Java.Lang.Integer.ParseInt(item.IconId);
                    holder.icon.SetImageResource(imageIds[index-1]);
                    // Only the multi-item branch sets the icon's ContentDescription, formed as
                    // "img" plus the element key.
                    holder.icon.ContentDescription = "img" + item.ElementKey;
                    holder.title.Text = item.DisplayName;
                    holder.ItemView.LayoutParameters.Width = devicewidth;
                }, Resource.Layout.design_home_media_item, SelectedItem);
                mediaRecyclerView.SetAdapter(mediaAdapter);
            }
            else
            {
                mediaAdapter = new ListAdapter<HomePageMenuModel, MediaItemViewHolder>(mediaItem, (item, holder) =>
                {
                    var index = Java.Lang.Integer.ParseInt(item.IconId);
                    holder.icon.SetImageResource(imageIds[index-1]);
                    holder.title.Text = item.DisplayName;
                    // A lone tile stretches to fill the strip.
                    holder.ItemView.LayoutParameters.Width = RecyclerView.LayoutParams.MatchParent;
                }, Resource.Layout.design_home_media_item, SelectedItem);
                mediaRecyclerView.SetAdapter(mediaAdapter);
            }
        }

        /// <summary>
        /// This form builds no inner list, so mediaRecyclerView and mediaAdapter stay null; clicks
        /// and long clicks cover the whole row.
        /// </summary>
        public MediaViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }


}
