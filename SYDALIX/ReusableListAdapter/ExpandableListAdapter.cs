/*
 * Drives a read-only expandable list of audit details: each collection item is a group, section
 * groups list their own display items as children, and subsection groups get children built by the
 * detail view model. Child lists are cached per group position, and SearchChild swaps in a new
 * collection and clears the cache together because cached keys refer to positions in the old
 * collection. Question and subsection cells are built by holders that receive the completion
 * callback plus positions, and the public tap callbacks are assigned again on every bind. While
 * SearchText is set, every group is expanded as its header is drawn.
 */
namespace SYDALIX.ReusableListAdapter
{
    using Android.Content;
    using Android.Widget;
    using AlteRix;
    using SYDALIX.Views.Audit;
    using System.Collections.Generic;
    using System;
    using Android.Runtime;
    using Android.Views;
    using Android.Graphics;
    using Android.Text.Style;
    using Android.Text;

    public class ExpandableListAdapter : BaseExpandableListAdapter
    {
        LayoutInflater inflater;

        /// <summary>
        /// When non-null, GetGroupView expands each group as it is drawn so search results are
        /// visible.
        /// </summary>
        public string SearchText;


        private readonly Context _context;

        /// <summary>
        /// Top-level groups; replaced by SearchChild, which also empties childItems.
        /// </summary>
        private List<AuditBaseItem> _collections;

        private readonly ExpandableListView _listView;

        private readonly Action<int, int, int> _completion;

        public Action<AuditElement> InfoTapped;

        /// <summary>
        /// Optional in the constructor, yet GetChildren calls it to build subsection children, so
        /// it has to be supplied whenever the collection holds subsections.
        /// </summary>
        private readonly AuditDetailViewModel _ViewModel;

        /// <summary>
        /// Child lists keyed by group position, filled lazily by GetChildren.
        /// </summary>
        public Dictionary<int, List<AuditBaseItem>> childItems;

        public Action<int, int, int> SubItemTapped;

        public Action<BottomItem, int, int, int> BottomItemSelected;
        public ExpandableListAdapter(ExpandableListView listView, Context context, List<AuditBaseItem> collections, Action<int, int, int> completion, AuditDetailViewModel ViewModel = null)
        {
            _context = context;
            _listView = listView;
            _ViewModel = ViewModel;
            _completion = completion;
            _collections = collections;
            childItems = new Dictionary<int, List<AuditBaseItem>>();
            inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>();
        }

        public override int GroupCount => _collections.Count;

        public override int ChildTypeCount => 2;





        public override bool HasStableIds => false;

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return groupPosition;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return groupPosition;
        }



        /// <summary>
        /// Returns the cached list for a group, or fills it: sections use their
        /// SectionDisplayDatasource list and subsections ask the view model's SubSections for one.
        /// Any other item type with no entry makes the final lookup throw KeyNotFoundException.
        /// </summary>
        public List<AuditBaseItem> GetChildren(int groupPosition)
        {
            if (childItems.Count > 0 && childItems.ContainsKey(groupPosition))
            {
                return childItems[groupPosition];
            }

            var item = _collections[groupPosition];
            switch (item.Type)
            {
                case AuditItemType.AuditSection:
                    if (!childItems.ContainsKey(groupPosition))
                    {
                        childItems[groupPosition] = (item as AuditSectionItem).SectionDisplayDatasource;
                    }
                    break;
                case AuditItemType.AuditSubsection:
                    if (!childItems.ContainsKey(groupPosition))
                    {
                        var auditsubsectionitem = item as AuditSubsectionItem;
                        childItems[groupPosition] = _ViewModel.SubSections(auditsubsectionitem.ViewModel, auditsubsectionitem);
                    }
                    break;
            }
            return childItems[groupPosition];
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return GetChildren(groupPosition).Count;
        }

        /// <summary>
        /// Builds one child cell from the group's cached children, choosing the layout by the child
        /// item's type.
        /// </summary>
        private View InstantiateHolder(int groupPosition, int childPosition, View view, ViewGroup parent)
        {
            var datasource = GetChildren(groupPosition)[childPosition];
            switch (datasource.Type)
            {
                case AuditItemType.AuditQuestion:

                    AuditQuestionViewHolder holder = null;
                    var cell = datasource as AuditQuestionItem;

                    // A question cell reuses convertView when its Tag holds an
                    // AuditQuestionViewHolder; otherwise a new question_card_layout view and
                    // holder are made.
                    if (view != null)
                    {
                        if (view.Tag is AuditQuestionViewHolder)
                        {
                            holder = view.Tag as AuditQuestionViewHolder;
                        }
                        else { view = null; }
                    }

                    if (view == null)
                    {
                        holder = null;
                        view = inflater.Inflate(Resource.Layout.question_card_layout, parent, false);

                    }

                    if (holder == null)
                    {
                        holder = (Activator.CreateInstance(typeof(AuditQuestionViewHolder), view, cell.GetQuestionsCellViewModel(), _completion, groupPosition, childPosition) as AuditQuestionViewHolder);
                    }
                    // Callbacks and question data are set on every bind so reused holders pick up
                    // the current positions and handlers.
                    holder.SubItemSelected = this.SubItemTapped;
                    holder.BottomItemSelected = this.BottomItemSelected;

                    holder.SetQuestion(cell.GetQuestionsCellViewModel(), groupPosition, childPosition);
                    view.Tag = holder;
                    break;
                case AuditItemType.AuditSubsection:
                    AuditExpandableQuestion subSection = null;
                    // Both branches inflate expandable_parent_layout, so a subsection cell never
                    // reuses convertView and always gets a new AuditExpandableQuestion.
                    if (view != null)
                    {
                        subSection = null;
                        view = inflater.Inflate(Resource.Layout.expandable_parent_layout, parent, false);

                    }
                    if (view == null)
                    {
                        subSection = null;
                        view = inflater.Inflate(Resource.Layout.expandable_parent_layout, parent, false);

                    }
                    if (subSection == null)
                    {
                        subSection = (Activator.CreateInstance(typeof(AuditExpandableQuestion), view, (datasource as AuditSubsectionItem).ViewModel, groupPosition, _completion, childPosition, _ViewModel) as AuditExpandableQuestion);
                    }

                    subSection.SubItemTapped = this.SubItemTapped;
                    subSection.InfoTapped = this.InfoTapped;
                    subSection.BottomItemSelected = this.BottomItemSelected;

                    subSection.SetSubSections((datasource as AuditSubsectionItem).ViewModel, groupPosition, _completion, childPosition, _ViewModel);
                    view.Tag = subSection;
                    break;
            }
            // For any other child type the incoming convertView is returned untouched, which may
            // be null.
            return view;
        }

        /// <summary>
        /// Builds a group header from the section or subsection view model; other item types leave
        /// datafield null.
        /// </summary>
        private View InstantiateGroupHolder(int groupPosition, View view, ViewGroup parent)
        {
            var datasource = _collections[groupPosition];
            AuditSectionHeaderCellViewModel datafield = null;
            switch (datasource.Type)
            {
                case AuditItemType.AuditSection:
                    datafield = (datasource as AuditSectionItem).ViewModel;
                    break;
                case AuditItemType.AuditSubsection:
                    datafield = (datasource as AuditSubsectionItem).ViewModel;
                    break;
            }
            AuditQuestionHeaderHolder holder = null;
            // A recycled view keeps its header holder; if its Tag holds something else, a new
            // holder is created over that recycled view instead of a fresh inflate.
            if (view != null)
            {
                holder = view.Tag as AuditQuestionHeaderHolder;
            }
            if (view == null)
            {
                holder = null;
                view = inflater.Inflate(Resource.Layout.header_toolbar_layout, parent, false);

            }
            if (holder == null)
            {
                holder = (Activator.CreateInstance(typeof(AuditQuestionHeaderHolder), view, datafield, groupPosition) as AuditQuestionHeaderHolder);
            }
            // Header data and tap callbacks are applied again on every bind.
            holder.SetHeader(datafield, groupPosition);
            holder.SectionTapped = SectionTapped;
            holder.InfoTapped = InfoTapped;

            view.Tag = holder;
            return view;
        }

        private void infoTapped(AuditElement obj)
        {
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {

            return InstantiateHolder(groupPosition, childPosition, convertView, parent);
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return groupPosition;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // Expanding inside the view callback means a group collapsed during a search is
            // expanded again the next time its header is drawn.
            if (SearchText != null)
            {
                _listView.ExpandGroup(groupPosition);
            }
            return InstantiateGroupHolder(groupPosition, convertView, parent);
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// Clears the cache before swapping collections because its keys are group positions of the
        /// old list, then redraws.
        /// </summary>
        public void SearchChild(List<AuditBaseItem> collections)
        {
            childItems.Clear();
            _collections = collections;
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Toggles the tapped group between expanded and collapsed regardless of SearchText.
        /// </summary>
        private void SectionTapped(AuditSectionHeaderCellViewModel viewModel, int groupPosition)
        {
            if (_listView.IsGroupExpanded(groupPosition))
            {
                _listView.CollapseGroup(groupPosition);
            }
            else
            {
                _listView.ExpandGroup(groupPosition);
            }
        }

    }
}
