/*
 * Shows the home menu grid as a single RecyclerView row. It finds the expandable grid inside the
 * row, fills it through a GridViewAdapter of menu items, and turns grid item clicks into
 * ListAdapterClickEventArgs carrying the tapped view and its grid position. The constructors
 * differ in whether audit and task counts reach the tiles' badges.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Incident;
using AlteRix.Models.Home;
using AlteRix;

namespace SYDALIX.Views.Home
{
    public class GridViewHolder : RecyclerView.ViewHolder
    {
        readonly ExpandableGridView gridView;
        private int auditCount;
        private int taskCount;

        public GridViewHolder(View itemView, List<HomePageMenuModel> homeListings, Action<ListAdapterClickEventArgs> clickListener) : base(itemView)
        {            
            gridView = itemView.FindViewById<ExpandableGridView>(Resource.Id.gridView);
            gridView.IsExpanded = true;

            // The count fields are still at their default of 0 in this constructor, so every tile
            // built from this adapter has its badge hidden.
            var invite = new GridViewAdapter<HomePageMenuModel, GridViewAdapterViewHolder>(gridView.Context, homeListings, Resource.Layout.design_home_layout_gridview, null, auditCount, taskCount, false);
            // Position here is the tile's index within the grid, not the RecyclerView row
            // position.
            gridView.ItemClick += (sender, args) => clickListener(new ListAdapterClickEventArgs { View = args.View, Position = args.Position });
            gridView.Adapter = invite;
        }
        /// <summary>
        /// Reports clicks on the whole row; AdapterPosition is read when the click happens, so it
        /// reflects the row's current place in the list.
        /// </summary>
        public GridViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
        public GridViewHolder(View itemView, List<HomePageMenuModel> homeListings, Action<ListAdapterClickEventArgs> clickListener, int auditCount, int taskCount) : base(itemView)
        {
            // The counts are stored before the adapter is built so that the tiles' badges receive
            // them.
            this.auditCount = auditCount;
            this.taskCount = taskCount;
            gridView = itemView.FindViewById<ExpandableGridView>(Resource.Id.gridView);
            gridView.IsExpanded = true;


            var homeViewAdapter = new GridViewAdapter<HomePageMenuModel, GridViewAdapterViewHolder>(gridView.Context, homeListings, Resource.Layout.design_home_layout_gridview, null, auditCount, taskCount, false);

            gridView.ItemClick += (sender, args) => clickListener(new ListAdapterClickEventArgs { View = args.View, Position = args.Position });
            gridView.Adapter = homeViewAdapter;
        }
    }


}
