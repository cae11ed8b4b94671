/*
 * Generic RecyclerView adapter that inflates one layout for every row, builds a V holder by
 * reflection and leaves filling each holder to a binder delegate supplied by the caller. Row
 * clicks from holders come back through OnClick, which drops clicks arriving within
 * CLICK_TIME_INTERVAL ms of the last accepted one before passing the item and event to the
 * selection callback. The list can be changed in place through Add, remove and removeAll, or
 * replaced through filter and replaceAll.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Views;
using System.Collections.Generic;
using System;

namespace SYDALIX.ReusableListAdapter
{
    public class ListAdapter<T, V> : RecyclerView.Adapter where V : RecyclerView.ViewHolder
    {
        private readonly Action<T, ListAdapterClickEventArgs> ItemClick;
        private readonly Action<ListAdapterClickEventArgs> ItemSelected;
        public List<T> _list;
        public Android.Widget.Filter Filter { get; private set; }

        public int selectedPosition;
        private readonly bool _canMultiSelect;
        private readonly Action<T, V> _binder;
        private readonly int _viewLayoutId;

        public long CLICK_TIME_INTERVAL = 300;
        /// <summary>
        /// Set at construction, so a click within the interval after the adapter is created is
        /// dropped too.
        /// </summary>
        private long mLastClickTime = DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;

        /// <summary>
        /// Keeps only the list; binder, layout id and click callback stay unset with this
        /// constructor.
        /// </summary>
        public ListAdapter(List<T> data, object p1, object p)
        {
            _list = data;
        }


        public ListAdapter(List<T> list, Action<T, V> binder, int viewLayoutId, Action<T, ListAdapterClickEventArgs> selectedCallback = null, bool canMultiSelect = false)
        {
            _list = list;
            _binder = binder;
            _viewLayoutId = viewLayoutId;
            ItemClick = selectedCallback;
            ItemSelected = OnClick;
            _canMultiSelect = canMultiSelect;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);



            var view = inflater.Inflate(_viewLayoutId, parent, false);
            // V needs a public constructor taking the view, the click delegate and an int; the
            // view type, which equals the row position here, is passed as that int.
            return (Activator.CreateInstance(typeof(V), view, ItemSelected, viewType) as V);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            try
            {
                var item = _list[position];
                var genericholder = viewHolder as V;
                // Any exception from the binder is caught here and does not reach the
                // RecyclerView.
                _binder(item, genericholder);
            }
            catch (Exception e)
            {
                var loggg = e.Message;

            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }


        /// <summary>
        /// Gets the view type.
        /// </summary>
        /// <returns>The view type.</returns>
        /// <param name="position">Position.</param>
        public override int GetItemViewType(int position)
        {
            // Each position is its own view type, so rows are only recycled into holders created
            // for the same position.
            return position;
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public override int ItemCount
        {
            get
            {
                if (_list == null) return 0;
                return _list.Count;
            }
        }

        /// <summary>
        /// Selects the item.
        /// </summary>
        public void selectItem()
        {

            NotifyDataSetChanged();

        }




        /// <summary>
        /// With the 300 ms default: an accepted click at 1000 ms, a click at 1200 is dropped (200
        /// &lt; 300) without moving the mark, and one at 1350 is accepted (350). The item is looked
        /// up by position, and an out-of-range position or a callback failure is ignored.
        /// </summary>
        void OnClick(ListAdapterClickEventArgs args)
        {
            long cur = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if ((cur - mLastClickTime) < CLICK_TIME_INTERVAL)
            {
                return;
            }
            mLastClickTime = cur;
            try
            {
                var item = _list[args.Position];
                ItemClick?.Invoke(item, args);
            }
            catch (Exception)
            {
            }
        }

        void OnLongClick(ListAdapterClickEventArgs args)
        {

        }

        public void Add(T item)
        {

            _list.Add(item);
            NotifyItemInserted(_list.Count - 1);
        }


        /// <summary>
        /// The parameter shadows the field, so this loops over the argument and appends each item
        /// to the adapter's own list, raising one insert notification per item.
        /// </summary>
        public void AddAll(List<T> _list)
        {

            foreach (var item in _list)
            {
                Add(item);
            }

        }



        public void remove(int pos)
        {

            _list.RemoveAt(pos);
            NotifyItemRemoved(pos);



        }

        public void removeAll()
        {

            _list.Clear();
            base.NotifyDataSetChanged();
        }

        public void replaceAll(List<T> _list)
        {
            // Swaps the list reference without a change notification; the RecyclerView shows the
            // new rows only after a later notify call.
            this._list = _list;
            
        }

        public void filter(List<T> newList)
        {
            // Copies newList into a fresh list, so later edits to the caller's list do not reach
            // the adapter.
            this._list = new List<T>();

            this._list.AddRange(newList);
            this.NotifyDataSetChanged();

        }
    }
}
