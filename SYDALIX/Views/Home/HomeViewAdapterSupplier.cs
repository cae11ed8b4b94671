/*
 * Supplies the home screen's RecyclerView with at most one row: a grid built from the children of
 * the first menu element. GetItemViewType returns the position, so the single row at position 0
 * gets view type 0. That is the only type OnCreateViewHolder builds; any other type yields null.
 * Grid clicks reach the owner through SelectedItem, which calls the selectedItem callback with tag
 * 2, while SelectedMedia uses tag 0. OnBindViewHolder does nothing, so all content is fixed when
 * the holder is created. The two holder classes below draw carousel cards and an empty-or-loading
 * card.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using AlteRix;
using AlteRix.Models.Home;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYDALIX.Views.Home
{
    class HomeViewAdapterSupplier : RecyclerView.Adapter
    {
        private ViewGroup parent;
        Context context;
        private readonly Action<int, ListAdapterClickEventArgs> selectedItem;
        private readonly AlteRix.Models.Home.HomeModel _homeModel;
        private int auditCount;
        private int taskCount;
        /// <summary>
        /// Sets only the context. ItemCount and OnCreateViewHolder read _homeModel, so they need
        /// the other constructor.
        /// </summary>
        public HomeViewAdapterSupplier(Context context)
        {
            this.context = context;
        }
        /// <summary>
        /// Does not set context. The counts are passed on unchanged to the grid holder.
        /// </summary>
        public HomeViewAdapterSupplier(HomeModel homeModel, int auditCount, int taskCount, Action<int, ListAdapterClickEventArgs> selectedItem)
        {
            _homeModel = homeModel;
            this.auditCount = auditCount;
            this.taskCount = taskCount;
            this.selectedItem = selectedItem;
        }
        /// <summary>
        /// Given to GridViewHolder as its click callback. The leading 2 tells the owner that the
        /// click came from the grid.
        /// </summary>
        internal void SelectedItem(ListAdapterClickEventArgs args)
        {
            selectedItem.Invoke(2, args);
        }

        internal void SelectedImageCarousal(ListAdapterClickEventArgs args)
        {
        }
        internal void SelectedMedia(ListAdapterClickEventArgs args)
        {
            selectedItem.Invoke(0, args);
        }

        /// <summary>
        /// Every position is its own view type. Since ItemCount is at most 1, only type 0 reaches
        /// OnCreateViewHolder.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position;
        }
        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            this.parent = parent;
            RecyclerView.ViewHolder vh = null;
            // Converted to a list so that viewType can index it. Type 0 picks the first menu
            // element.
            List<HomePageMenuModel> homeElements = _homeModel.MenuModel.Elements.ToList();
            if (viewType == 0)
            {
                // The grid receives that element's children, both counts, and SelectedItem as its
                // click callback.
                vh = new GridViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.new_home_page_cell, parent, false), homeElements[viewType].Elements.ToList(), SelectedItem, auditCount, taskCount);
                return vh;
            }
            else
            {
                // For any viewType other than 0, vh is still null here.
                return vh;
            }
        }

        /// <summary>
        /// The try block is empty, so nothing is bound per position.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
            }
            catch (Exception ex)
            {
                string exmsg = ex.Message;
            }
        }

        public override int ItemCount
        {
            get
            {
                // MenuModel.Elements must hold at least one entry. For example, five children
                // under the first element give a count of 1 and one grid row, and no children give
                // 0 rows.
                return _homeModel.MenuModel.Elements[0].Elements.Count > 0 ? 1 : 0;
            }
        }
    }

    /// <summary>
    /// Placeholder card for a carousel. In the loading state it shows rel2, and otherwise it shows
    /// rel1 with a localised no-updates message and an icon.
    /// </summary>
    public class NoDataCarousalViewHolder : RecyclerView.ViewHolder
    {
        public readonly RecyclerView adRecyclerView;
        public LinearLayoutManager layoutManager;
        public Action<ListAdapterClickEventArgs> clickListener;
        TextView noteTitleTV;
        ImageView no_data_image;
        RelativeLayout rel1;
        RelativeLayout rel2;
        public NoDataCarousalViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, bool isLoading = false)
                    : base(itemView)
        {
            noteTitleTV = itemView.FindViewById<TextView>(Resource.Id.noteTitleTV);
            noteTitleTV.Text = DisplayStrings.HomeUpdates.NoUpdatesAvailable.Localised();
            no_data_image = itemView.FindViewById<ImageView>(Resource.Id.no_data_image);
            rel1 = itemView.FindViewById<RelativeLayout>(Resource.Id.rel1);
            rel2 = itemView.FindViewById<RelativeLayout>(Resource.Id.rel2);
            // Only one of the two layouts is visible at a time: rel2 while loading, rel1 when
            // there is simply nothing to show.
            if (isLoading)
            {
                rel1.Visibility = ViewStates.Gone;
                rel2.Visibility = ViewStates.Visible;
            }
            else
            {
                rel1.Visibility = ViewStates.Visible;
                rel2.Visibility = ViewStates.Gone;
                try
                {
                    no_data_image.SetImageResource(Resource.Drawable.ic_news);
                }
                catch (System.Exception)
                {
                    // Rethrows, so a failure to set the icon propagates out of the constructor.
                    throw;
                }
            }
        }

        /// <summary>
        /// Wires click and long click only and looks up no views, so the view fields stay null.
        /// AdapterPosition is read at click time, so it reflects the holder's current position.
        /// </summary>
        public NoDataCarousalViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }

    /// <summary>
    /// One carousel card sized relative to the screen width. SetImage switches the card between an
    /// image with a caption and a text-only fallback, depending on the flag the downloader's
    /// callback returns.
    /// </summary>
    public class CarousalImageViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout LLView;
        public ImageView adImageView;
        public TextView adCarousalTextView;
        public TextView TitleTextView;
        public TextView ContentTextView;
        public CarousalImageViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position)
        : base(itemView)
        {

            // The screen's pixel width is read from the window manager's default display.
            DisplayMetrics metrics = new DisplayMetrics();
            var manager = itemView.Context.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();

            manager.DefaultDisplay.GetMetrics(metrics);

            // For example, a 1080 px wide screen gives 1080 / 1.6 = 675, minus 24 = 651 px. The
            // int cast drops any fraction.
            int width = (int)((metrics.WidthPixels / 1.6) - 24);
            // Expects itemView to already carry LayoutParameters, as it does when inflated with a
            // parent.
            itemView.LayoutParameters.Width = width;


            LLView = itemView.FindViewById<LinearLayout>(Resource.Id.LLView);
            adImageView = itemView.FindViewById<ImageView>(Resource.Id.adImageView);
            adCarousalTextView = itemView.FindViewById<TextView>(Resource.Id.adCarousalTextView);
            TitleTextView = itemView.FindViewById<TextView>(Resource.Id.TitleTextView);
            ContentTextView = itemView.FindViewById<TextView>(Resource.Id.ContentTextView);

            // The position argument is not used for clicks. AdapterPosition is read when the click
            // happens.
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }

        /// <summary>
        /// A read item is dimmed to half opacity, and an unread one is shown fully opaque.
        /// </summary>
        public void SetOpesity(bool IsRead)
        {
            if (IsRead)
            {
                adImageView.Alpha = 0.5f;
            }
            else
            {
                adImageView.Alpha = 1.0f;
            }
        }
        public void SetImage(UpdatesModel carousalItem)
        {
            try
            {
                // The callback's flag chooses the layout. True shows the image and its caption and
                // hides the texts. False hides the image and shows the title with the detail text.
                CustomDowunloader.LoadImagePicaso(TitleTextView.Context, carousalItem.Thumbnail, adImageView, delegate (bool data) {
                    if (data)
                    {
                        TitleTextView.Visibility = ViewStates.Gone;
                        ContentTextView.Visibility = ViewStates.Gone;
                        adImageView.Visibility = ViewStates.Visible;
                        adCarousalTextView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        TitleTextView.Visibility = ViewStates.Visible;
                        ContentTextView.Visibility = ViewStates.Visible;
                        adImageView.Visibility = ViewStates.Gone;
                        adCarousalTextView.Visibility = ViewStates.Gone;
                        TitleTextView.Text = carousalItem.ImageText;
                        // The compact-mode parse only tests for a non-null result. The text is
                        // then set from a legacy-mode parse, and if that throws, the raw detail
                        // string is shown instead.
                        if (AndroidX.Core.Text.HtmlCompat.FromHtml(carousalItem.ImageDetailText, AndroidX.Core.Text.HtmlCompat.FromHtmlModeCompact) != null)
                        {
                            try
                            {
                                ContentTextView.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(carousalItem.ImageDetailText, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Normal);
                            }
                            catch (Exception)
                            {
                                ContentTextView.Text = carousalItem.ImageDetailText;
                            }
                        }
                        else
                        {
                            ContentTextView.Text = carousalItem.ImageDetailText;
                        }
                    }
                });
            }
            catch (Exception)
            {
            }
           
        }
        
        

        /// <summary>
        /// Sets the caption that is shown over or beside the image in image mode.
        /// </summary>
        public void SetText(string text)
        {
            adCarousalTextView.Text = text;
        }
        /// <summary>
        /// Wires click and long click only. SetImage, SetText and SetOpesity need the other
        /// constructor, because this one leaves their view fields null.
        /// </summary>
        public CarousalImageViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }
}
