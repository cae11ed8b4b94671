// Stand-in for Android (Mono.Android): Android.Widget adapters (BaseAdapter, ArrayAdapter, BaseExpandableListAdapter) and filters.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter : IJavaObject, IDisposable
    {
        int Count { get; }

        bool HasStableIds { get; }

        bool IsEmpty { get; }

        int ViewTypeCount { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        int GetItemViewType(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();

        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public interface IFilterable : IJavaObject, IDisposable
    {
        Filter Filter { get; }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public virtual bool HasStableIds
        {
            get { return false; }
        }

        public virtual bool IsEmpty
        {
            get { return Count == 0; }
        }

        public virtual int ViewTypeCount
        {
            get { return 1; }
        }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public virtual int GetItemViewType(int position)
        {
            return 0;
        }

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        public virtual bool AreAllItemsEnabled()
        {
            return true;
        }

        public virtual bool IsEnabled(int position)
        {
            return true;
        }

        /// <summary>
        /// Duplicates are kept and null is accepted here, whereas Android's DataSetObservable
        /// throws for a null or already-registered observer.
        /// </summary>
        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            lock (observers)
            {
                observers.Add(observer);
            }
        }

        /// <summary>
        /// An observer that was never registered is silently ignored here; Android throws
        /// IllegalStateException for it.
        /// </summary>
        public virtual void UnregisterDataSetObserver(DataSetObserver observer)
        {
            lock (observers)
            {
                observers.Remove(observer);
            }
        }

        /// <summary>
        /// Observers run in registration order over a snapshot copy, whereas Android's
        /// DataSetObservable walks its observers in reverse order.
        /// </summary>
        public virtual void NotifyDataSetChanged()
        {
            DataSetObserver[] copy;
            lock (observers)
            {
                copy = observers.ToArray();
            }
            foreach (var o in copy)
            {
                o.OnChanged();
            }
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter()
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            return Java.Lang.Object.FromObject(this[position]);
        }
    }

    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        private readonly List<object> items = new List<object>();
        private readonly int resource;
        private readonly int fieldId;
        private int dropDownResource;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId)
        {
            Context = context;
            this.resource = resource;
            dropDownResource = resource;
            fieldId = textViewResourceId;
        }

        public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects) : this(context, resource, textViewResourceId)
        {
            if (objects != null)
            {
                foreach (var o in objects)
                {
                    items.Add(o);
                }
            }
        }

        public ArrayAdapter(Context context, int resource, Java.Lang.Object[] objects) : this(context, resource, 0, (IList)objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, Java.Lang.Object[] objects) : this(context, resource, textViewResourceId, (IList)objects)
        {
        }

        public Context Context { get; }

        public bool NotifyOnChange { get; set; } = true;

        protected IList<object> Items
        {
            get { return items; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return Java.Lang.Object.FromObject(items[position]);
        }

        /// <summary>The stored item (stand-in helper).</summary>
        public object GetRawItem(int position)
        {
            return items[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public int GetPosition(Java.Lang.Object item)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (Equals(items[i], item) || Equals(Java.Lang.Object.FromObject(items[i]), item))
                {
                    return i;
                }
            }
            return -1;
        }

        public void Add(Java.Lang.Object @object)
        {
            AddRaw(@object);
        }

        protected void AddRaw(object o)
        {
            items.Add(o);
            Changed();
        }

        public void AddAll(ICollection collection)
        {
            foreach (var o in collection)
            {
                items.Add(o);
            }
            Changed();
        }

        public void Insert(Java.Lang.Object @object, int index)
        {
            items.Insert(index, @object);
            Changed();
        }

        public void Remove(Java.Lang.Object @object)
        {
            int index = GetPosition(@object);
            if (index >= 0)
            {
                items.RemoveAt(index);
            }
            Changed();
        }

        protected void RemoveRaw(object o)
        {
            items.Remove(o);
            Changed();
        }

        protected void InsertRaw(object o, int index)
        {
            items.Insert(index, o);
            Changed();
        }

        public void Clear()
        {
            items.Clear();
            Changed();
        }

        public void Sort(IComparer<object> comparer)
        {
            items.Sort(comparer);
            Changed();
        }

        private void Changed()
        {
            if (NotifyOnChange)
            {
                NotifyDataSetChanged();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return CreateView(position, convertView, parent, resource);
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return CreateView(position, convertView, parent, dropDownResource);
        }

        private View CreateView(int position, View convertView, ViewGroup parent, int layout)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(layout, parent, false);
            // With no field id, a layout that is not itself a TextView falls back to a child with
            // id Text1 here, and a TextView that cannot be found leaves the view untouched;
            // Android's ArrayAdapter throws in both cases.
            TextView text = fieldId == 0 ? view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1) : view.FindViewById<TextView>(fieldId);
            if (text != null)
            {
                var item = items[position];
                if (item is Java.Lang.ICharSequence cs)
                {
                    text.TextFormatted = cs;
                }
                else
                {
                    text.Text = item?.ToString();
                }
            }
            return view;
        }

        public virtual Filter Filter
        {
            // Each read builds a new filter that snapshots the items as they are now, so after one
            // filter has run a second starts from the already-filtered list; Android's
            // ArrayAdapter reuses one filter that keeps the full original list from its first run.
            get { return new ArrayFilter(this); }
        }

        private sealed class ArrayFilter : Filter
        {
            private readonly ArrayAdapter adapter;
            private readonly List<object> original;

            public ArrayFilter(ArrayAdapter adapter)
            {
                this.adapter = adapter;
                original = new List<object>(adapter.items);
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                string prefix = constraint?.ToString()?.ToLowerInvariant() ?? string.Empty;
                // Matches any item whose lowercased text contains the prefix anywhere, so "an"
                // matches "Banana"; Android's ArrayFilter matches only text, or a space-separated
                // word of it, that starts with the prefix.
                var matches = original.FindAll(o => prefix.Length == 0 || (o?.ToString()?.ToLowerInvariant().Contains(prefix) ?? false));
                return new FilterResults { Values = new Java.Lang.JavaObjectWrapper(matches), Count = matches.Count };
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                adapter.items.Clear();
                adapter.items.AddRange((List<object>)((Java.Lang.JavaObjectWrapper)results.Values).Value);
                // Always reports a change, whereas Android reports invalidation instead when no
                // item matched.
                adapter.NotifyDataSetChanged();
            }
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId)
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, 0, ToList(objects))
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, 0, ToList(objects))
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, ToList(objects))
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, ToList(objects))
        {
        }

        private static IList ToList(IEnumerable<T> objects)
        {
            var list = new ArrayList();
            if (objects != null)
            {
                foreach (var o in objects)
                {
                    list.Add(o);
                }
            }
            return list;
        }

        public new T GetItem(int position)
        {
            return (T)GetRawItem(position);
        }

        public void Add(T @object)
        {
            AddRaw(@object);
        }

        public void AddAll(ICollection<T> collection)
        {
            base.AddAll(new List<T>(collection));
        }

        public void Insert(T @object, int index)
        {
            InsertRaw(@object, index);
        }

        public void Remove(T @object)
        {
            RemoveRaw(@object);
        }

        public int GetPosition(T item)
        {
            return Items.IndexOf(item);
        }
    }

    public interface IExpandableListAdapter : IJavaObject, IDisposable
    {
        int GroupCount { get; }

        bool HasStableIds { get; }

        bool IsEmpty { get; }

        bool AreAllItemsEnabled();

        Java.Lang.Object GetChild(int groupPosition, int childPosition);

        long GetChildId(int groupPosition, int childPosition);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        int GetChildrenCount(int groupPosition);

        long GetCombinedChildId(long groupId, long childId);

        long GetCombinedGroupId(long groupId);

        Java.Lang.Object GetGroup(int groupPosition);

        long GetGroupId(int groupPosition);

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        bool IsChildSelectable(int groupPosition, int childPosition);

        void OnGroupCollapsed(int groupPosition);

        void OnGroupExpanded(int groupPosition);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        protected BaseExpandableListAdapter()
        {
        }

        protected BaseExpandableListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int GroupCount { get; }

        public abstract bool HasStableIds { get; }

        public virtual bool IsEmpty
        {
            get { return GroupCount == 0; }
        }

        public virtual bool AreAllItemsEnabled()
        {
            return true;
        }

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract int GetChildrenCount(int groupPosition);

        public virtual long GetCombinedChildId(long groupId, long childId)
        {
            return unchecked((long)0x8000000000000000L | ((groupId & 0x7FFFFFFF) << 32) | (childId & 0xFFFFFFFF));
        }

        public virtual long GetCombinedGroupId(long groupId)
        {
            return (groupId & 0x7FFFFFFF) << 32;
        }

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public virtual int ChildTypeCount
        {
            get { return 1; }
        }

        public virtual void OnGroupCollapsed(int groupPosition)
        {
        }

        public virtual void OnGroupExpanded(int groupPosition)
        {
        }

        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            lock (observers)
            {
                observers.Add(observer);
            }
        }

        public virtual void UnregisterDataSetObserver(DataSetObserver observer)
        {
            lock (observers)
            {
                observers.Remove(observer);
            }
        }

        public virtual void NotifyDataSetChanged()
        {
            DataSetObserver[] copy;
            lock (observers)
            {
                copy = observers.ToArray();
            }
            foreach (var o in copy)
            {
                o.OnChanged();
            }
        }
    }

    public abstract class Filter : Java.Lang.Object
    {
        protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);

        protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

        public void InvokeFilter(Java.Lang.ICharSequence constraint)
        {
            InvokeFilter(constraint, null);
        }

        public void InvokeFilter(string constraint)
        {
            InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint), null);
        }

        /// <summary>
        /// Filtering runs synchronously on the calling thread and only publishing is posted to the
        /// main-thread queue; Android's Filter runs PerformFiltering on a worker thread.
        /// </summary>
        public void InvokeFilter(Java.Lang.ICharSequence constraint, IFilterListener listener)
        {
            var results = PerformFiltering(constraint) ?? new FilterResults();
            Android.OS.MainThreadQueue.Post(() =>
            {
                PublishResults(constraint, results);
                listener?.OnFilterComplete(results.Count);
            });
        }

        public class FilterResults : Java.Lang.Object
        {
            public int Count { get; set; }

            public Java.Lang.Object Values { get; set; }
        }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }
    }

    /// <summary>A data-set observer from delegates (stand-in helper).</summary>
    public sealed class ActionDataSetObserver : DataSetObserver
    {
        private readonly Action changed;

        public ActionDataSetObserver(Action changed)
        {
            this.changed = changed;
        }

        public override void OnChanged()
        {
            changed?.Invoke();
        }
    }
}
