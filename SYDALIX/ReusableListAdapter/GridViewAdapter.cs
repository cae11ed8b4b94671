/*
 * Feeds a GridView from _list, inflating a fresh cell and building a new V holder on every GetView
 * call, then storing the holder in the view's Tag. V is created by reflection, so it needs a
 * constructor taking (View, T, Action<ListAdapterClickEventArgs>, int, int, int, bool) in that
 * order, or Activator.CreateInstance throws. Holders report taps through OnClick, which maps the
 * position in the args back to a list item before calling the click listener.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace SYDALIX.ReusableListAdapter
{
    /// <summary>
    /// Fills a GridView from a list: each cell is inflated from the layout and given to a new holder V,
    /// made as V(view, item, click listener, position, audit count, task count, can multi-select).
    /// A tap on a cell goes to the click listener with the item.
    /// </summary>
    public class GridViewAdapter<T, V> : BaseAdapter where V : Java.Lang.Object
    {
        #region Variable declaration

        private readonly Context _context;
        private readonly int _viewLayoutId;
        private readonly Action<T, ListAdapterClickEventArgs> ItemClick;
        private readonly int _auditCount;
        private readonly int _taskCount;
        private readonly bool _canMultiSelect;
        /// <summary>
        /// Public and read on every call, so replacing it changes what Count, GetView and OnClick
        /// see; null gives a count of 0.
        /// </summary>
        public List<T> _list;

        #endregion

        /// <summary>
        /// Passes 0 for both the audit and task counts.
        /// </summary>
        public GridViewAdapter(Context context, List<T> list, int viewLayoutId, Action<T, ListAdapterClickEventArgs> clickListener, bool canMultiSelect = false)
            : this(context, list, viewLayoutId, clickListener, 0, 0, canMultiSelect)
        {
        }

        public GridViewAdapter(Context context, List<T> list, int viewLayoutId, Action<T, ListAdapterClickEventArgs> clickListener, int auditCount, int taskCount, bool canMultiSelect = false)
        {
            _context = context;
            _list = list;
            _viewLayoutId = viewLayoutId;
            ItemClick = clickListener;
            _auditCount = auditCount;
            _taskCount = taskCount;
            _canMultiSelect = canMultiSelect;
        }

        public override int Count
        {
            get { return _list == null ? 0 : _list.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = LayoutInflater.From(_context).Inflate(_viewLayoutId, parent, false);
            // The position handed to the holder is the value expected back in args.Position when
            // the cell is tapped.
            var holder = Activator.CreateInstance(typeof(V), view, _list[position], (Action<ListAdapterClickEventArgs>)OnClick, position, _auditCount, _taskCount, _canMultiSelect) as V;
            view.Tag = holder;
            return view;
        }

        void OnClick(ListAdapterClickEventArgs args)
        {
            // Positions outside 0 to Count-1 are dropped; for example, a stale position 5 after
            // the list shrinks to 3 items calls nothing.
            if (_list != null && args.Position >= 0 && args.Position < _list.Count)
            {
                ItemClick?.Invoke(_list[args.Position], args);
            }
        }
    }
}
