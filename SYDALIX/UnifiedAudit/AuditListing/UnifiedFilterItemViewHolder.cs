/*
 * Binds one filter row of an audit listing: a title with a sort-direction icon, plus either a
 * text-filter area or a nested list of options chosen by the filter's type. The one-argument
 * SetData draws the title and sort state, and the two-argument SetData shows the filter body.
 * SetActivity must come before the flat-list case, because that branch builds its layout manager
 * from the stored activity.
 */
using AndroidX.RecyclerView.Widget;

using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views;

using AlteRix;

using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Views;
using Android.Widget;

namespace SYDALIX.UnifiedAudit.AuditListing
{
	public class UnifiedFilterItemViewHolder : BaseViewHolder
	{
		/// <summary>
		/// Child views are looked up once in the constructor and reused each time the holder is
		/// bound again.
		/// </summary>
		TextView title;
		ImageView sort_icon;
		LinearLayout sort_layout;
		LinearLayout filter_string_layout;
		LinearLayout filter_flatlist_layout;
		RecyclerView flatlist_recyclerview;
		Activity activity;
		ListAdapter<FlatListOptionsModel, Views.Audit.FilterItemViewHolder> adapter;

		public UnifiedFilterItemViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
		{
			title = (TextView)itemView.FindViewById(Resource.Id.title);
			sort_icon = (ImageView)itemView.FindViewById(Resource.Id.sort_icon);
			sort_layout = (LinearLayout)itemView.FindViewById(Resource.Id.sort_layout);
			filter_string_layout = (LinearLayout)itemView.FindViewById(Resource.Id.filter_string_layout);
			filter_flatlist_layout = (LinearLayout)itemView.FindViewById(Resource.Id.filter_flatlist_layout);
			flatlist_recyclerview = (RecyclerView)itemView.FindViewById(Resource.Id.flatlist_recyclerview);
			// AdapterPosition is read when the click happens, not when the holder is built, so the
			// reported position follows rebinding.
			itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
		}

		public void SetActivity(Activity activity)
		{
			this.activity = activity;
		}

		public void SetData(FilterCellViewModel filterCellViewModel, FilterOption filterOption)
		{
			// Only the layout matching the type is set visible; neither branch sets the other
			// layout's visibility.
			if (filterOption.Filter.type == FilterTypes.FilterTypeString)
			{
				filter_string_layout.Visibility = ViewStates.Visible;
			}
			else if (filterOption.Filter.type == FilterTypes.FilterTypeFlatList)
			{
				filter_flatlist_layout.Visibility = ViewStates.Visible;

				flatlist_recyclerview.HasFixedSize = true;
				RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(activity);
				flatlist_recyclerview.SetLayoutManager(layoutManager);

				// Each call makes a new adapter from a list copy of the options, so the nested
				// list shows the options as they were at bind time.
				List<FlatListOptionsModel> list = filterOption.Filter.flatListOptions.ToList();
				adapter = new ListAdapter<FlatListOptionsModel, Views.Audit.FilterItemViewHolder>(list, (item, holder) =>
				{
					// Every option row gets the same cell view model with true, whatever option it
					// shows.
					holder.SetData(filterCellViewModel, true);
				}, Resource.Layout.raw_filter_flatlist_filter_options, SelectedItem, false);
				flatlist_recyclerview.SetAdapter(adapter);
			}
		}

		private void SelectedItem(object sender, ListAdapterClickEventArgs args)
		{

		}

		internal void SetData(FilterCellViewModel filterCellViewModel)
		{
			title.Text = filterCellViewModel.Title;
			title.SetTextColor(!filterCellViewModel.filterOptions.OrderType.Equals("None") ? Helper.GetColor(ItemView.Context, Resource.Color.primarycolor) : Helper.GetColor(ItemView.Context, Resource.Color.filtertitle));

			// For a Title of "Date" and an OrderType of "Asc", the description is "imgDateAsc".
			sort_icon.ContentDescription = "img" + filterCellViewModel.Title + filterCellViewModel.filterOptions.OrderType;

			if (filterCellViewModel.filterOptions.OrderType.Equals("Asc"))
			{
				sort_icon.ContentDescription = "img" + filterCellViewModel.Title + filterCellViewModel.filterOptions.OrderType;
				sort_icon.SetImageResource(Resource.Drawable.asciconblue);
			}
			else if (filterCellViewModel.filterOptions.OrderType.Equals("Desc"))
			{
				sort_icon.ContentDescription = "img" + filterCellViewModel.Title + filterCellViewModel.filterOptions.OrderType;
				sort_icon.SetImageResource(Resource.Drawable.desciconblue);
			}

			// Only "None" hides the icon; any OrderType other than "Asc" or "Desc" leaves it
			// visible with its earlier image.
			if (filterCellViewModel.filterOptions.OrderType.Equals("None"))
			{
				sort_icon.Visibility = ViewStates.Gone;
			}
			else
			{
				sort_icon.Visibility = ViewStates.Visible;
			}

			sort_layout.Visibility = ViewStates.Visible;
		}
	}
}
