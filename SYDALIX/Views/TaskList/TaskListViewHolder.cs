/*
 * Two list holders for the task screen. TaskFilterViewHolder shows one filter section with a
 * nested list of options whose cells come from FilterViewModel by section and option index.
 * Tapping an option updates the checked state in the view model and redraws the nested list.
 * TaskListViewHolder shows a task row whose title and record texts come from TaskListViewModel by
 * position, and dims them when the task is not readable.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System;
using Android.Widget;
using AlteRix;
using AndroidX.ViewPager.Widget;
using SYDALIX.Views.Incident;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Audit;

namespace SYDALIX.Views.TaskList
{
    
    public class TaskFilterViewHolder : RecyclerView.ViewHolder
    {
        readonly TextView SectionTitle;
        FilterViewModel filterViewModel;
        readonly AutofitRecyclerView ExpandableRecycler;
        /// <summary>
        /// Created on the first SetData and reused for later binds of this holder.
        /// </summary>
        ListAdapter<FilterOption, FilterItemViewHolder> SectionalAdapter;

		public TaskFilterViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
		{
			SectionTitle = itemView.FindViewById<TextView>(Resource.Id.filterTitleText);
			ExpandableRecycler = itemView.FindViewById<AutofitRecyclerView>(Resource.Id.filterOptionsRecyclerview);
            ExpandableRecycler.IsExpanded = true;

			itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });        
		}


		public void SetData(FilterViewModel viewModel, FiltersSectionList sectionList, bool canSelectMultiple)
		{
			this.filterViewModel = viewModel;
			SectionTitle.Text = sectionList.SectionTitle;

			// The first bind builds the layout manager and the adapter over sectionList.Filters;
			// later binds only refresh the existing adapter, whose cells re-read their data from
			// the view model.
			if (SectionalAdapter == null)
			{
				var layoutManager = new LinearLayoutManager(ExpandableRecycler.Context);
				ExpandableRecycler.SetLayoutManager(layoutManager);

                // Each option cell is filled from the view model using the section's position
                // (this holder's AdapterPosition) and the option's position (the inner holder's
                // AdapterPosition).
                SectionalAdapter = new ListAdapter<FilterOption, FilterItemViewHolder>(
					sectionList.Filters, (item, holder) => holder.SetData(viewModel.GetFilterCellModel(AdapterPosition, holder.AdapterPosition), canSelectMultiple), Resource.Layout.audit_filter_list_item, SelectedFilter, false);
				ExpandableRecycler.SetAdapter(SectionalAdapter);
			}
			else
			{
				SectionalAdapter.NotifyDataSetChanged();
			}
		}
        void SelectedFilter(FilterOption option, ListAdapterClickEventArgs args)
		{
            // args.Position is the tapped option's index within this section; the whole nested
            // list is refreshed so every option redraws its checked state.
            filterViewModel.UpdateCheckedState(AdapterPosition, args.Position);
            SectionalAdapter.NotifyDataSetChanged();
        }
    }

	public class TaskListViewHolder : RecyclerView.ViewHolder
	{
		public TextView TaskTitle { get; set; }
		public TextView RecordTitle { get; set; }
		public TextView RecordSubType { get; set; }

        public TaskListViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
		{
            TaskTitle = itemView.FindViewById<TextView>(Resource.Id.TaskTitle);
            RecordTitle = itemView.FindViewById<TextView>(Resource.Id.recordTitle);
            RecordSubType = itemView.FindViewById<TextView>(Resource.Id.recordSubType);
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }

        public void SetTask(TaskListViewModel ViewModel)
        {
            // Both view-model lookups use this holder's AdapterPosition rather than an index
            // passed in.
            var isTaskReadable = ViewModel.IsTaskReadable(AdapterPosition);
            var task = ViewModel.TaskListCellViewModel(AdapterPosition);

            TaskTitle.Text = task.TaskTitle;
            RecordTitle.Text = task.RecordTitle;
            RecordSubType.Text = task.RecordSubType;

            // Readable tasks are drawn fully opaque; all three texts of any other task are drawn
            // at 0.4 alpha, that is 40 percent.
            var alphaUpdate = isTaskReadable ? 1.0f : 0.4f;
            TaskTitle.Alpha = alphaUpdate;
            RecordTitle.Alpha = alphaUpdate;
            RecordSubType.Alpha = alphaUpdate;
        }
    }
}
