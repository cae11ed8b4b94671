// Stand-in for Android (Mono.Android): Android.Widget adapter views (ListView, GridView, Spinner, ExpandableListView); item views are made and bound when laid out.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
        MultipleModal = 3
    }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        private DataSetObserver observer;
        protected bool layoutPosted;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// defStyleAttr is dropped here, and so is defStyleRes in the four-argument constructors
        /// below, so no default style is looked up. Android uses both to fill in attribute values
        /// that the layout leaves unset.
        /// </summary>
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The adapter, untyped.</summary>
        public abstract IAdapter RawAdapter { get; set; }

        public virtual int Count
        {
            get { return RawAdapter?.Count ?? 0; }
        }

        public virtual int SelectedItemPosition { get; protected set; } = InvalidPosition;

        public Java.Lang.Object SelectedItem
        {
            get { return SelectedItemPosition < 0 || RawAdapter == null || SelectedItemPosition >= RawAdapter.Count ? null : RawAdapter.GetItem(SelectedItemPosition); }
        }

        public View EmptyView { get; set; }

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            // Any position, negative ones included, goes straight to the adapter. Android returns
            // null for a negative position without asking the adapter.
            return RawAdapter?.GetItem(position);
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            bool handled = false;
            if (ItemClick != null)
            {
                ItemClick(this, new ItemClickEventArgs(this, view, position, id));
                handled = true;
            }
            return handled;
        }

        /// <summary>Taps item n as a user would (stand-in helper): lays out, then fires the item click, or the item
        /// view's own click when it has one (it takes the touch).</summary>
        public virtual bool TapItem(int position)
        {
            LayoutItems();
            if (RawAdapter == null || position < 0 || position >= RawAdapter.Count)
            {
                return false;
            }
            if (GetChildAt(position) is View item && item.HasOnClickListeners)
            {
                return item.Tap();
            }
            return PerformItemClick(GetChildAt(position), position, RawAdapter.GetItemId(position));
        }

        protected void FireItemSelected(int position)
        {
            if (position < 0 || RawAdapter == null || position >= RawAdapter.Count)
            {
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
                return;
            }
            var view = GetChildAt(position);
            long id = RawAdapter.GetItemId(position);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
        }

        protected void AttachAdapter(IAdapter oldAdapter, IAdapter newAdapter)
        {
            if (oldAdapter != null && observer != null)
            {
                oldAdapter.UnregisterDataSetObserver(observer);
            }
            if (observer == null)
            {
                observer = new ActionDataSetObserver(RequestItemsLayout);
            }
            newAdapter?.RegisterDataSetObserver(observer);
            RequestItemsLayout();
        }

        /// <summary>Schedules building the item views on the main queue (as a layout pass would).</summary>
        public void RequestItemsLayout()
        {
            if (layoutPosted)
            {
                return;
            }
            layoutPosted = true;
            Android.OS.MainThreadQueue.Post(() =>
            {
                if (layoutPosted)
                {
                    LayoutItems();
                }
            });
        }

        /// <summary>Builds the item views now from the adapter (stand-in helper).</summary>
        public virtual void LayoutItems()
        {
            layoutPosted = false;
            var adapter = RawAdapter;
            var old = new List<View>();
            for (int i = 0; i < ChildCount; i++)
            {
                old.Add(GetChildAt(i));
            }
            RemoveAllViews();
            if (adapter == null)
            {
                return;
            }
            int count = adapter.Count;
            // A view is built for every item, whereas Android builds only the rows that fit on
            // screen. For example, a list of 500 items gets 500 children here.
            for (int i = 0; i < count; i++)
            {
                // convert is null on both branches, so GetView never gets an old row to reuse.
                // Android passes back recycled views of the same item type.
                View convert = i < old.Count && adapter.GetItemViewType(i) >= 0 ? null : null;
                var view = adapter.GetView(i, convert, this);
                if (view != null)
                {
                    if (view.Parent is ViewGroup parent)
                    {
                        parent.RemoveView(view);
                    }
                    AddView(view);
                }
            }
            if (EmptyView != null)
            {
                // Only EmptyView is switched. Android also hides the list itself while the adapter
                // is empty and shows it again when items arrive. Android also does this as soon as
                // the empty view is set, not only on layout.
                EmptyView.Visibility = count == 0 ? ViewStates.Visible : ViewStates.Gone;
            }
            AfterItemsLayout();
        }

        protected virtual void AfterItemsLayout()
        {
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent)
            {
                Parent = parent;
            }

            public AdapterView Parent { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private T adapter;

        public virtual T Adapter
        {
            get { return adapter; }
            set
            {
                var old = adapter;
                adapter = value;
                AttachAdapter(old, value);
            }
        }

        public override IAdapter RawAdapter
        {
            get { return Adapter; }
            set { Adapter = (T)value; }
        }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        private IOnScrollListener scrollListener;

        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ChoiceMode ChoiceMode { get; set; }

        public void SetAdapter(IListAdapter adapter)
        {
            Adapter = adapter;
        }

        public void SetOnScrollListener(IOnScrollListener l)
        {
            scrollListener = l;
        }

        public event EventHandler<ScrollEventArgs> Scroll;

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        protected override void AfterItemsLayout()
        {
            int count = Count;
            // Every item is reported as visible, with first at 0 and both visible and total equal
            // to Count. Android reports only the rows actually on screen.
            scrollListener?.OnScroll(this, 0, count, count);
            Scroll?.Invoke(this, new ScrollEventArgs(this, 0, count, count));
        }

        public void SmoothScrollToPosition(int position)
        {
            ScrollToItem(position);
        }

        public void SmoothScrollToPositionFromTop(int position, int offset)
        {
            // offset is ignored here, and offset and duration are both ignored in the overload
            // below. The list jumps at once without animating, whereas Android scrolls there over
            // time.
            ScrollToItem(position);
        }

        public void SmoothScrollToPositionFromTop(int position, int offset, int duration)
        {
            ScrollToItem(position);
        }

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            ScrollToItem(position);
        }

        private void ScrollToItem(int position)
        {
            int count = Count;
            // Only the Idle state is reported, with no moving state before it, whereas Android
            // reports a scrolling state while rows move. The Scroll event is not raised here, only
            // the listener's OnScroll.
            scrollListener?.OnScrollStateChanged(this, ScrollState.Idle);
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
            // The first visible item is the target, with negatives clamped to 0, while the visible
            // count stays at Count. So first plus visible can exceed the total: position 7 of 10
            // reports 7, 10, 10. Android counts only the rows shown.
            scrollListener?.OnScroll(this, Math.Max(0, position), count, count);
        }

        public interface IOnScrollListener : IJavaObject, IDisposable
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);

            void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState);
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view;
                FirstVisibleItem = firstVisibleItem;
                VisibleItemCount = visibleItemCount;
                TotalItemCount = totalItemCount;
            }

            public AbsListView View { get; }

            public int FirstVisibleItem { get; }

            public int VisibleItemCount { get; }

            public int TotalItemCount { get; }
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
            {
                View = view;
                ScrollState = scrollState;
            }

            public AbsListView View { get; }

            public ScrollState ScrollState { get; }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public GridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public GridView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected GridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        private int lastFired = InvalidPosition;

        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ISpinnerAdapter Adapter
        {
            get { return base.Adapter; }
            set
            {
                base.Adapter = value;
                SelectedItemPosition = value != null && value.Count > 0 ? 0 : InvalidPosition;
            }
        }

        public virtual void SetSelection(int position)
        {
            SelectedItemPosition = position;
            RequestItemsLayout();
        }

        public virtual void SetSelection(int position, bool animate)
        {
            // animate is ignored, and the selection waits for the posted layout just like the
            // one-argument form. Android's two-argument form lays the spinner out straight away.
            SetSelection(position);
        }

        /// <summary>Spinners show the selected item; the item views are the drop-down rows.</summary>
        protected override void AfterItemsLayout()
        {
            int count = Count;
            if (SelectedItemPosition >= count)
            {
                SelectedItemPosition = count > 0 ? count - 1 : InvalidPosition;
            }
            if (SelectedItemPosition < 0 && count > 0)
            {
                SelectedItemPosition = 0;
            }
            if (SelectedItemPosition != lastFired)
            {
                lastFired = SelectedItemPosition;
                FireItemSelected(SelectedItemPosition);
            }
        }

        /// <summary>Picks item n as a user would in the drop-down (stand-in helper).</summary>
        public override bool TapItem(int position)
        {
            SetSelection(position);
            LayoutItems();
            return true;
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        /// <summary>
        /// mode is ignored, so a dialog spinner and a drop-down spinner act alike. Android uses
        /// mode to choose how the list of choices pops up.
        /// </summary>
        public Spinner(Context context, SpinnerMode mode) : base(context)
        {
        }

        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Prompt { get; set; }

        public GravityFlags Gravity { get; set; }
    }

    public enum SpinnerMode
    {
        Dialog = 0,
        Dropdown = 1
    }

    public class ExpandableListView : ListView
    {
        private IExpandableListAdapter expandableAdapter;
        private readonly HashSet<int> expanded = new HashSet<int>();
        private readonly List<Row> rows = new List<Row>();
        private DataSetObserver expandableObserver;
        private IOnGroupClickListener groupClickListener;

        public ExpandableListView(Context context) : base(context)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected ExpandableListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>One laid-out row: a group (Child = -1) or a child of a group (stand-in helper).</summary>
        public sealed class Row
        {
            public Row(int group, int child, View view)
            {
                Group = group;
                Child = child;
                View = view;
            }

            public int Group { get; }

            public int Child { get; }

            public View View { get; }
        }

        public IList<Row> Rows
        {
            get { return rows.AsReadOnly(); }
        }

        public IExpandableListAdapter ExpandableListAdapter
        {
            get { return expandableAdapter; }
        }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (expandableAdapter != null && expandableObserver != null)
            {
                expandableAdapter.UnregisterDataSetObserver(expandableObserver);
            }
            // The expandable adapter is kept apart from Adapter, which keeps whatever it held
            // before. On Android, Adapter then returns a list adapter that wraps this one and
            // flattens groups and children into rows.
            expandableAdapter = adapter;
            expanded.Clear();
            if (expandableObserver == null)
            {
                expandableObserver = new ActionDataSetObserver(RequestItemsLayout);
            }
            adapter?.RegisterDataSetObserver(expandableObserver);
            RequestItemsLayout();
        }

        /// <summary>The group last selected with SetSelectedGroup (-1 when none).</summary>
        public int SelectedGroup { get; private set; } = -1;

        public void SetSelectedGroup(int groupPosition)
        {
            // Only the number is kept: no row becomes selected and the list does not scroll.
            // Android moves the list's selection to that group's row.
            SelectedGroup = groupPosition;
        }

        public bool IsGroupExpanded(int groupPosition)
        {
            return expanded.Contains(groupPosition);
        }

        public bool ExpandGroup(int groupPosition)
        {
            return ExpandGroup(groupPosition, false);
        }

        public bool ExpandGroup(int groupPosition, bool animate)
        {
            if (!expanded.Add(groupPosition))
            {
                return false;
            }
            expandableAdapter?.OnGroupExpanded(groupPosition);
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
            RequestItemsLayout();
            return true;
        }

        public bool CollapseGroup(int groupPosition)
        {
            if (!expanded.Remove(groupPosition))
            {
                return false;
            }
            expandableAdapter?.OnGroupCollapsed(groupPosition);
            GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPosition));
            RequestItemsLayout();
            return true;
        }

        public void SetOnGroupClickListener(IOnGroupClickListener onGroupClickListener)
        {
            groupClickListener = onGroupClickListener;
        }

        public event EventHandler<GroupClickEventArgs> GroupClick;

        public event EventHandler<ChildClickEventArgs> ChildClick;

        public event EventHandler<GroupExpandEventArgs> GroupExpand;

        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        /// <summary>Taps a group row (stand-in helper): the listener may take it, else the group expands or collapses.</summary>
        public bool TapGroup(int groupPosition)
        {
            LayoutItems();
            var row = rows.Find(r => r.Group == groupPosition && r.Child < 0);
            long id = expandableAdapter?.GetGroupId(groupPosition) ?? 0;
            if (groupClickListener != null && groupClickListener.OnGroupClick(this, row?.View, groupPosition, id))
            {
                return true;
            }
            if (GroupClick != null)
            {
                var args = new GroupClickEventArgs(true, this, row?.View, groupPosition, id);
                GroupClick(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            if (IsGroupExpanded(groupPosition))
            {
                CollapseGroup(groupPosition);
            }
            else
            {
                ExpandGroup(groupPosition);
            }
            return true;
        }

        /// <summary>Taps a child row (stand-in helper).</summary>
        public bool TapChild(int groupPosition, int childPosition)
        {
            LayoutItems();
            var row = rows.Find(r => r.Group == groupPosition && r.Child == childPosition);
            long id = expandableAdapter?.GetChildId(groupPosition, childPosition) ?? 0;
            bool handled = false;
            if (ChildClick != null)
            {
                var args = new ChildClickEventArgs(true, this, row?.View, groupPosition, childPosition, id);
                ChildClick(this, args);
                handled = handled || args.Handled;
            }
            return handled;
        }

        public override bool TapItem(int position)
        {
            LayoutItems();
            if (position < 0 || position >= rows.Count)
            {
                return false;
            }
            var row = rows[position];
            if (row.View != null && row.View.HasOnClickListeners)
            {
                // As on Android, a row view with its own click listener takes the tap.
                return row.View.Tap();
            }
            return row.Child < 0 ? TapGroup(row.Group) : TapChild(row.Group, row.Child);
        }

        public override void LayoutItems()
        {
            if (expandableAdapter == null)
            {
                base.LayoutItems();
                return;
            }
            layoutPosted = false;
            rows.Clear();
            RemoveAllViews();
            int groups = expandableAdapter.GroupCount;
            for (int g = 0; g < groups; g++)
            {
                bool isExpanded = expanded.Contains(g);
                // The convertView argument is always null here too, so each layout builds fresh
                // group and child views. Android passes recycled ones instead.
                var groupView = expandableAdapter.GetGroupView(g, isExpanded, null, this);
                if (groupView != null)
                {
                    Detach(groupView);
                    AddView(groupView);
                    rows.Add(new Row(g, -1, groupView));
                }
                if (!isExpanded)
                {
                    continue;
                }
                int children = expandableAdapter.GetChildrenCount(g);
                for (int c = 0; c < children; c++)
                {
                    var childView = expandableAdapter.GetChildView(g, c, c == children - 1, null, this);
                    if (childView != null)
                    {
                        Detach(childView);
                        AddView(childView);
                        rows.Add(new Row(g, c, childView));
                    }
                }
            }
            AfterItemsLayout();
        }

        private static void Detach(View view)
        {
            if (view.Parent is ViewGroup parent)
            {
                parent.RemoveView(view);
            }
        }

        public override int Count
        {
            get { return expandableAdapter == null ? base.Count : rows.Count; }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        public interface IOnGroupClickListener : IJavaObject, IDisposable
        {
            bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id);
        }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                Handled = handled;
                Parent = parent;
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                Id = id;
            }

            public bool Handled { get; set; }

            public ExpandableListView Parent { get; }

            public View ClickedView { get; }

            public int GroupPosition { get; }

            public long Id { get; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Handled = handled;
                Parent = parent;
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
                Id = id;
            }

            public bool Handled { get; set; }

            public ExpandableListView Parent { get; }

            public View ClickedView { get; }

            public int GroupPosition { get; }

            public int ChildPosition { get; }

            public long Id { get; }
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition)
            {
                GroupPosition = groupPosition;
            }

            public int GroupPosition { get; }
        }

        public class GroupCollapseEventArgs : EventArgs
        {
            public GroupCollapseEventArgs(int groupPosition)
            {
                GroupPosition = groupPosition;
            }

            public int GroupPosition { get; }
        }
    }
}
