/*
 * Drives an expandable list for building an audit: each top-level item becomes a group, detail
 * items render as a two-color single line of text, and section items render as a header whose
 * children come from the section's own display list. Child lists are cached per group position in
 * childItems, and SearchChild empties that cache so they are read again. Cells are built by holder
 * classes that receive the completion callback plus group and child positions, and the public
 * callbacks are copied onto holders when they are created. One pinned header view is inflated in
 * the constructor and refreshed through ConfigurePinnedHeader; tapping a header toggles its group
 * unless SearchText is set, and a long press expands or collapses every group.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AlteRix;
using AndroidX.Core.Content;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Text.Style;

namespace SYDALIX.ReusableListAdapter
{
    public class ExpandableGenericListAdapter : BaseExpandableListAdapter, ExpandableListView.IOnGroupClickListener
    {
        LayoutInflater inflater;

        /// <summary>
        /// A non-null value marks search mode, in which SectionTapped leaves groups as they are
        /// instead of toggling them.
        /// </summary>
        public string SearchText;


        private readonly Context _context;

        private readonly PinnedHeaderExpandableList _listView;

        private readonly Action<int, int> _completion;

        public AuditCreateViewModel _ViewModel;

 

        /// <summary>
        /// Top-level items, one per group; group positions index straight into this list, which is
        /// held by reference.
        /// </summary>
        private readonly List<AuditBaseItem> _collections;

        /// <summary>
        /// Cache of child lists keyed by group position; for sections the stored list is the same
        /// object as SectionDisplayDatasource, so edits to that list show up without caching again.
        /// </summary>
        public Dictionary<int, List<AuditBaseItem>> childItems;
        /// <summary>
        /// Direction of the next long-press toggle in ExpandAll: false means the next call expands
        /// every group.
        /// </summary>
        private bool expandAll = false;

        /// <summary>
        /// Copied onto each AddRecyclerItemLayout as it is created, so a value assigned later
        /// reaches only cells built after that.
        /// </summary>
        public Action<bool> checkedChange;

        /// <summary>
        /// Given as ItemSelected to the recycler, checklist and answer holders when they are
        /// created.
        /// </summary>
        public Action<BottomItem, int, int, object> internalItemChanged;

        public Action<BottomItem, int, int, object> referenceRemoved;

        /// <summary>
        /// Raised through FileClick with the url a recycler cell reports; it is invoked without a
        /// null check, so it has to be assigned before file cells can be clicked.
        /// </summary>
        public Action<string> FileClicked;

        public ExpandableGenericListAdapter(PinnedHeaderExpandableList listView, Context context, AuditCreateViewModel ViewModel, List<AuditBaseItem> collections, Action<int, int> completion)
        {

            _context = context;
            _listView = listView;
            _completion = completion;
            _collections = collections;
            _ViewModel = ViewModel;
            childItems = new Dictionary<int, List<AuditBaseItem>>();
            inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>();
            // The pinned header is inflated once against the list and tagged with a header holder
            // built with no section and positions 0, 0; ConfigurePinnedHeader later expects to
            // find that holder in the view's Tag.
            var pinnedHeader = inflater.Inflate(Resource.Layout.header_toolbar_layout, _listView, false);
            _listView.SetPinnedHeaderView(pinnedHeader);
            var viewHolder = Activator.CreateInstance(typeof(AuditCreateHeaderHolder), pinnedHeader, null,_completion,0,0) as AuditCreateHeaderHolder;
            pinnedHeader.Tag = viewHolder;
            _listView.SetOnGroupClickListener(this);

        }

        public override int GroupCount => _collections.Count;

       

        /// <summary>
        /// Ids are plain positions, as GetGroupId and GetChildId show, so they do not follow items
        /// when the data changes.
        /// </summary>
        public override bool HasStableIds => false;

        /// <summary>
        /// Returns the group position boxed as a Java object for every child; cells read their data
        /// through GetChildren instead.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return groupPosition;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return groupPosition;
        }


        /// <summary>
        /// Returns the cached list for a group when present; otherwise a section item's display
        /// list is cached and returned. For any other item type with no cache entry the final
        /// dictionary lookup throws KeyNotFoundException, which GetChildrenCount avoids for detail
        /// items by answering 0 first.
        /// </summary>
        public List<AuditBaseItem> GetChildren(int groupPosition)
        {
            if (childItems.ContainsKey(groupPosition))
            {
                return childItems[groupPosition];
            }

            var item = _collections[groupPosition];

            if (item.Type == AuditItemType.AuditCreateSection)
            {
                if (!childItems.ContainsKey(groupPosition))
                {
                    childItems[groupPosition] = (item as AuditCreateSectionItem).SectionDisplayDatasource;
                }
            }
            return childItems[groupPosition];
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Detail items never have children; checking them first keeps GetChildren from being
            // asked for a group it cannot fill.
            if (_collections[groupPosition] is AuditCreateDetailItem)
                return 0;
            else
                return GetChildren(groupPosition).Count;
        }

        /// <summary>
        /// Builds the cell for one child. The group's section decides first (review, then
        /// list-style sections), and only for other sections does the child's own field choose
        /// between checklist, answer editor and an empty cell.
        /// </summary>
        private View InstantiateHolder(int groupPosition, int childPosition, View view, ViewGroup parent)
        {
            var datasource = _collections[groupPosition] as AuditCreateSectionItem;
            var datafield = GetChildren(groupPosition)[childPosition] as AuditDataFieldItem;
            // Review sections show a fixed localized no-data cell for every child.
            if (datasource.IsReviewSection())
            {
                view = inflater.Inflate(Resource.Layout.empty_file_msg_cell, parent, false);
                view.FindViewById<ImageView>(Resource.Id.noDataIcon).SetImageResource(Resource.Drawable.no_data);
                view.FindViewById<TextView>(Resource.Id.noDataTxtView).Text = DisplayStrings.Common.NoData.Localised();
                return view;
            }
            // Reference, photo, associated action and corrective action history sections each
            // render through an AddRecyclerItemLayout that receives the whole section.
            if (datasource.IsReferenceSection() || datasource.IsPhotoSection() || datasource.IsAssociatedActionSection() || datasource.IsCorrectiveActionPlanHistory())

            {

                AddRecyclerItemLayout holder = null;

                // convertView is dropped at this point, so this branch always inflates a new
                // add_recyclerview_layout view and creates a new holder.
                view = null;

                if (view != null)
                {
                    if (view.Tag is AddRecyclerItemLayout)
                    {
                        holder = view.Tag as AddRecyclerItemLayout;
                    }
                    else { view = null; }
                }

                if (view == null)
                {
                    holder = null;
                    view = inflater.Inflate(Resource.Layout.add_recyclerview_layout, parent, false);

                }

                if (holder == null)
                {
                    holder = (Activator.CreateInstance(typeof(AddRecyclerItemLayout), view, datasource, _completion, groupPosition, childPosition) as AddRecyclerItemLayout);
                    holder.CheckedChange = checkedChange;
                    // Switch availability, toggle state and callbacks are read from the view model
                    // and this adapter's fields at the moment the holder is created.
                    holder.EnableSwitch = _ViewModel.IsReciprocalEnabled();
                    holder.disableToggleButton = _ViewModel.IsEnabledToggleButton();
                    holder.ItemSelected = internalItemChanged;
                    holder.ReferenceRemoved = referenceRemoved;
                    holder.FileClick = FileClick;
                }
                holder.ViewModel = _ViewModel;
                holder.SetData(datasource, groupPosition, childPosition, _ViewModel.IsCreateForm());
                view.Tag = holder;
                return view;
            }

            // A checklist field reuses convertView when its Tag already holds an
            // AddChecklistLayout; otherwise a fresh view and holder are made, and SetData rebinds
            // the positions in both cases.
            if (datafield.Field.Name==DatafieldName.Checklist)
            {
                AddChecklistLayout holder = null;

                if (view != null)
                {
                    if (view.Tag is AddChecklistLayout)
                    {
                        holder = view.Tag as AddChecklistLayout;
                    }
                    else { view = null; }
                }

                if (view == null)
                {
                    holder = null;
                    view = inflater.Inflate(Resource.Layout.add_checklist_layout, parent, false);

                }

                if (holder == null)
                {
                    holder = (Activator.CreateInstance(typeof(AddChecklistLayout), view, datasource, _completion, groupPosition, childPosition) as AddChecklistLayout);
                    holder.ItemSelected = internalItemChanged;
                }

                holder.SetData(datasource, groupPosition, childPosition);
                view.Tag = holder;
                return view;
            }
            else if(datafield.Field.DisplayName!=null)
            {

                // Any other field with a display name gets an answer editor bound to the cell view
                // model found at its group and child index path.
                AuditAnswerLayout holder = null;

                if (view != null)
                {
                    if (view.Tag is AuditAnswerLayout)
                    {
                        holder = view.Tag as AuditAnswerLayout;
                    }
                    else { view = null; }
                }

                // As in the list-style branch, the view is cleared here, so each call inflates
                // edittext_layout and builds a new AuditAnswerLayout.
                view = null;

                if (view == null)
                {
                    holder = null;
                    view = inflater.Inflate(Resource.Layout.edittext_layout, parent, false);

                }
                if (holder == null)
                {
                    holder = (Activator.CreateInstance(typeof(AuditAnswerLayout), view, datasource, _completion, groupPosition, childPosition) as AuditAnswerLayout);
                    holder.ItemSelected = internalItemChanged;
                    // Pick-list answers report through the completion callback when the finger
                    // lifts; the handler captures group and child positions, which match the cell
                    // because a new holder is built on each bind.
                    if((datasource.SectionDisplayDatasource[childPosition] as AuditDataFieldItem).Field.FieldType == "DataFieldPickList")
                    {
                        holder.Answer.Touch += (s, e) =>
                        {
                            if (e.Event.Action == MotionEventActions.Up)
                                _completion?.Invoke(groupPosition, childPosition);
                        };
                    }
                }
                holder.AuditCreateViewModel = _ViewModel;
                holder.SetData(datasource, _ViewModel.GetCellViewModel(new CIndexPath(groupPosition, childPosition)), groupPosition, childPosition);
                view.Tag = holder;
                return view;
            }
            else
            {
                // Fields with no display name get the empty cell without its icon or text being
                // set.
                view = inflater.Inflate(Resource.Layout.empty_file_msg_cell, parent, false);
                return view;
            }
        }

        private void FileClick(string url)
        {
            FileClicked.Invoke(url);
        }

        /// <summary>
        /// Builds a group header. Detail items become a plain text row; section items get a
        /// header_toolbar_layout with an AuditCreateHeaderHolder showing the section plus an item
        /// count taken from the view model.
        /// </summary>
        private View InstantiateGroupHolder(int groupPosition, View view, ViewGroup parent)
        {
            var datasource = _collections[groupPosition];

            // Writes the group position into the section's view model so its header knows its own
            // index.
            if (datasource.Type == AuditItemType.AuditCreateSection)
            {
                (datasource as AuditCreateSectionItem).ViewModel.SectionNumber = groupPosition;

            }
            if (datasource is AuditCreateDetailItem)
            {
                view = null;
                // Detail rows use the platform's single-text layout, whose root view is a
                // TextView.
                view = inflater.Inflate(Android.Resource.Layout.SimpleListItem1, parent, false);
                var v = view as TextView;

                var text = (datasource as AuditCreateDetailItem).ViewModel.GetDisplayString();
                // Plain text is set before the try block, so it still shows if the colored version
                // below fails.
                v.Text = text;
                try
                {
                    var recordId =  (datasource as AuditCreateDetailItem).ViewModel.RecordId;
                    var lenght = text.Length;
                    var suffixlenght = recordId.Length;
                    // The last recordId.Length characters get the second color and the rest the
                    // first; for example text "Audit ABC123" (12 chars) with record id "ABC123"
                    // (6) colors 0 to 6 and 6 to 12. This relies on the display string ending with
                    // the record id, and an exception such as a null id is swallowed, leaving the
                    // plain text.
                    v.SetText(setSpannableString(text, 0,   lenght - suffixlenght,
                        new Color(ContextCompat.GetColor(_context, Resource.Color.AgendaItemBackground)),
                        lenght- suffixlenght,  lenght,
                        new Color(ContextCompat.GetColor(_context, Resource.Color.diaryDateColor))), TextView.BufferType.Spannable);


                    // Text is set to 12sp; a failure to load the font is ignored so the size and
                    // colors still apply.
                    v.SetTextSize(ComplexUnitType.Sp, 12);
                    try
                    {
                        v.Typeface = Helper.SetNotoSansRegular();
                    }
                    catch (Exception)
                    {
                    }

                }
                catch (Exception)
                {
                }
                return view;
            }

            AuditCreateHeaderHolder holder = null;

            // The header view is always inflated anew here, so a new holder with longPress wired
            // to ExpandAll is created on each call.
            view = null;

            if (view != null)
            {
                holder = view.Tag as AuditCreateHeaderHolder;
            }

            if (view == null)
            {
                holder = null;
                view = inflater.Inflate(Resource.Layout.header_toolbar_layout, parent, false);
            }
            if (holder == null)
            {

            holder = (Activator.CreateInstance(typeof(AuditCreateHeaderHolder), view, datasource as AuditCreateSectionItem,_completion,groupPosition,0) as AuditCreateHeaderHolder);
                holder.longPress = ExpandAll;
            }
            var section = datasource as AuditCreateSectionItem;

            // The count is the number of related records for list-style sections and 0 otherwise;
            // ConfigurePinnedHeader picks the same counts so the pinned copy matches the in-list
            // header.
            if (section.IsPhotoSection())
            { 
                holder.CreateAuditSectionHeader(section, groupPosition, _ViewModel.mediaAttachments.Count);
            }
            else if (section.IsReferenceSection())
            {
                holder.CreateAuditSectionHeader(section, groupPosition, (int)_ViewModel.AuditReferences.Count);
            }
            else if (section.IsAssociatedActionSection())
            {
                holder.CreateAuditSectionHeader(section, groupPosition, _ViewModel.RecordActions.Count);
            }
            else if(section.IsCorrectiveActionPlanHistory())
            {
                holder.CreateAuditSectionHeader(section, groupPosition, (int)_ViewModel.DetailResponse.correctiveActionPlanHistory.Count);
            }
            else
            {
                holder.CreateAuditSectionHeader(section, groupPosition, 0);
            }
            // Assigned on every bind so taps always toggle through this adapter's SectionTapped.
            holder.SectionTapped = SectionTapped;
            view.Tag = holder;
            return view;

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

        /// <summary>
        /// After the base call the expanded group becomes the selection, then the attached child
        /// view at index groupPosition, if one exists, is asked to be shown fully through a
        /// rectangle covering its width and height.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            base.OnGroupExpanded(groupPosition);
            _listView.SetSelectedGroup(groupPosition);

            if (_listView.GetChildAt(groupPosition) != null)
            {
               
                _listView.RequestChildRectangleOnScreen(_listView.GetChildAt(groupPosition), new Rect(0, 0, _listView.GetChildAt(groupPosition).Right, _listView.GetChildAt(groupPosition).Height), false);
            }
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            return InstantiateGroupHolder(groupPosition, convertView, parent);
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }


        /// <summary>
        /// Drops every cached child list and redraws, so GetChildren reads the section lists again
        /// on the next layout.
        /// </summary>
        public void SearchChild()
        {
            childItems.Clear();
            this.NotifyDataSetChanged();
        }

        /// <summary>
        /// Walks all groups in one direction chosen by expandAll, then flips the flag; with three
        /// groups the first long press expands groups 0 to 2 and the second collapses them.
        /// </summary>
        void ExpandAll(bool didExpand)
        {
            for (int i = 0; i < GroupCount; i++)
            {
                if (expandAll == false)
                {
                    _listView.ExpandGroup(i);
                }
                else
                {
                    _listView.CollapseGroup(i);
                }
            }

            expandAll = !expandAll;
        }

        
        /// <summary>
        /// Toggles the tapped group and hides the soft keyboard, but only when SearchText is null;
        /// during a search taps leave groups unchanged.
        /// </summary>
        private void SectionTapped(AuditCreateSectionHeaderCellViewModel viewModel, int groupPosition)
        {
            if (SearchText == null)

            {

                if (_listView.IsGroupExpanded(groupPosition))
                {
                    _listView.CollapseGroup(groupPosition);
                    HideKeyBoard();
                }

                else
                {
                    _listView.ExpandGroup(groupPosition);
                    HideKeyBoard();
                }

            }
        }





        /// <summary>
        /// Applies two foreground color spans over [start1, end1) and [start2, end2) of the same
        /// text; span ends are exclusive.
        /// </summary>
        private SpannableString setSpannableString(string text, int start1, int end1, Color color1, int start2, int end2, Color color2)
        {
            SpannableString ss = new Android.Text.SpannableString(text);
            ss.SetSpan(new ForegroundColorSpan(color1), start1, end1, default(SpanTypes));
            ss.SetSpan(new ForegroundColorSpan(color2), start2, end2, default(SpanTypes));
            return ss;
        }


        void HideKeyBoard()
        {

            try
            {
                InputMethodManager Imm = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);
                // NotAlways hides the keyboard unless it was shown forcibly; any exception here is
                // ignored.
                Imm.HideSoftInputFromWindow(_listView.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refreshes the single pinned header for the group at position. Non-section groups hide
        /// it; sections rebuild it with the same count rules as InstantiateGroupHolder and get tap
        /// and long press wired, which the constructor's holder lacks. It is visible only when
        /// alpha is exactly 255 and hidden otherwise, so there is no partial fade.
        /// </summary>
        public void ConfigurePinnedHeader(View v, int position, int alpha)
        {
            var datasource = _collections[position];
            var section = datasource as AuditCreateSectionItem;

            var viewholder = v.Tag as AuditCreateHeaderHolder;
            if (section == null)
            {
                viewholder.ItemView.Visibility = ViewStates.Gone;
                return;
            }
            int count = section.IsPhotoSection() ? _ViewModel.mediaAttachments.Count
                : section.IsReferenceSection() ? (int)_ViewModel.AuditReferences.Count
                : section.IsAssociatedActionSection() ? _ViewModel.RecordActions.Count
                : section.IsCorrectiveActionPlanHistory() ? (int)_ViewModel.DetailResponse.correctiveActionPlanHistory.Count
                : 0;
            
            viewholder.CreateAuditSectionHeader(section, position, count);
            viewholder.SectionTapped = SectionTapped;
            viewholder.longPress = ExpandAll;
            if (alpha == 255)
            {
                viewholder.ItemView.Visibility = ViewStates.Visible;
            }
            else { viewholder.ItemView.Visibility = ViewStates.Gone; }
         }

        /// <summary>
        /// Returning false leaves the click unhandled, so ExpandableListView performs its default
        /// expand or collapse for the group.
        /// </summary>
        public bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id)
        {
            return false;
        }
    }

}
