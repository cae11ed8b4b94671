// Stand-in for the AndroidX RecyclerView binding (AndroidX.RecyclerView.Widget): RecyclerView with its Adapter, ViewHolder,
// LayoutManager (LinearLayoutManager, GridLayoutManager), ItemDecoration, ItemAnimator, OnScrollListener and ItemTouchHelper.
// The list really makes its items: a layout (posted to the main-thread queue when the adapter is set or notified, as Android's
// layout pass) creates a holder per item with OnCreateViewHolder, binds it with OnBindViewHolder and keeps the item views as
// the RecyclerView's children, in adapter order (RecyclerView.ViewHolders / ItemViews / GetItemView for the Device).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>
    /// A list of item views made by an adapter.
    /// </summary>
    [Register("androidx/recyclerview/widget/RecyclerView", DoNotGenerateAcw = true)]
    public class RecyclerView : ViewGroup
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int NoPosition = -1;
        public const long NoId = -1;
        public const int ScrollStateIdle = 0;
        public const int ScrollStateSettling = 2;

        private readonly List<ViewHolder> holders = new List<ViewHolder>();
        private readonly HashSet<ViewHolder> removedHolders = new HashSet<ViewHolder>();
        private readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        private readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        private readonly List<IOnItemTouchListener> itemTouchListeners = new List<IOnItemTouchListener>();
        private readonly HashSet<int> changedPositions = new HashSet<int>();
        private Adapter adapter;
        private LayoutManager layoutManager;
        private ItemAnimator itemAnimator = new DefaultItemAnimator();
        private bool fullLayoutNeeded;
        private bool layoutPosted;
        private bool layingOut;
        private int scrollPosition;

        public RecyclerView(Context context)
            : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool HasFixedSize { get; set; }

        public int ScrollState { get; private set; }

        public int ItemDecorationCount
        {
            get
            {
                return decorations.Count;
            }
        }

        // Stand-in helpers for the Device and the tests.

        /// <summary>
        /// The bound holders, in adapter order (after the last layout).
        /// </summary>
        public IList<ViewHolder> ViewHolders
        {
            get
            {
                return holders.ToArray();
            }
        }

        /// <summary>
        /// The item views, in adapter order (after the last layout).
        /// </summary>
        public IList<View> ItemViews
        {
            get
            {
                return holders.Select(h => h.ItemView).ToArray();
            }
        }

        /// <summary>
        /// The item view at an adapter position, or null.
        /// </summary>
        public View GetItemView(int position)
        {
            return position >= 0 && position < holders.Count ? holders[position].ItemView : null;
        }

        // Adapter and layout manager.

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter == adapter)
            {
                RequestItemsLayout(true);
                return;
            }
            var old = this.adapter;
            if (old != null)
            {
                old.Detach(this);
                old.OnDetachedFromRecyclerView(this);
            }
            foreach (var holder in holders)
            {
                holder.Unbind();
            }
            holders.Clear();
            RemoveAllViews();
            this.adapter = adapter;
            scrollPosition = 0;
            if (adapter != null)
            {
                adapter.Attach(this);
                adapter.OnAttachedToRecyclerView(this);
            }
            RequestItemsLayout(true);
        }

        public Adapter GetAdapter()
        {
            return adapter;
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            if (layoutManager == layout)
            {
                return;
            }
            if (layoutManager != null)
            {
                layoutManager.RecyclerView = null;
            }
            layoutManager = layout;
            if (layout != null)
            {
                if (layout.RecyclerView != null && layout.RecyclerView != this)
                {
                    throw new Java.Lang.IllegalArgumentException("LayoutManager " + layout + " is already attached to a RecyclerView");
                }
                layout.RecyclerView = this;
            }
            RequestItemsLayout(true);
        }

        public LayoutManager GetLayoutManager()
        {
            return layoutManager;
        }

        /// <summary>
        /// Ignores the size and keeps nothing, unlike AndroidX, which sets how many off-screen item
        /// views it caches before they go to the recycled pool.
        /// </summary>
        public void SetItemViewCacheSize(int size)
        {
        }

        public ItemAnimator GetItemAnimator()
        {
            return itemAnimator;
        }

        // Decorations and listeners.

        public void AddItemDecoration(ItemDecoration decor)
        {
            decorations.Add(decor);
        }

        public void AddItemDecoration(ItemDecoration decor, int index)
        {
            if (index < 0 || index > decorations.Count)
            {
                decorations.Add(decor);
            }
            else
            {
                decorations.Insert(index, decor);
            }
        }

        public void RemoveItemDecoration(ItemDecoration decor)
        {
            decorations.Remove(decor);
        }

        public void AddOnScrollListener(OnScrollListener listener)
        {
            scrollListeners.Add(listener);
        }

        public void AddOnItemTouchListener(IOnItemTouchListener listener)
        {
            // The listener is stored but never given touch events or asked to intercept. AndroidX
            // offers each touch on the list to these listeners before the list handles it.
            itemTouchListeners.Add(listener);
        }

        // Scrolling. Every item is laid out; the scroll position is the first visible item.

        public void ScrollToPosition(int position)
        {
            if (layoutManager != null)
            {
                layoutManager.ScrollToPosition(position);
            }
            else
            {
                // With no layout manager, this stub still moves the scroll position and tells the
                // scroll listeners. AndroidX logs an error and does nothing.
                ScrollToItem(position, false);
            }
        }

        public void SmoothScrollToPosition(int position)
        {
            if (layoutManager != null)
            {
                // Passes a null State. AndroidX hands the layout manager its own State object
                // here.
                layoutManager.SmoothScrollToPosition(this, null, position);
            }
            else
            {
                // This stub scrolls even without a layout manager, as ScrollToPosition does above.
                // AndroidX logs an error and returns.
                ScrollToItem(position, true);
            }
        }

        internal int ScrollPositionInternal
        {
            get
            {
                int count = adapter?.ItemCount ?? 0;
                return count == 0 ? NoPosition : Math.Min(scrollPosition, count - 1);
            }
        }

        internal void ScrollToItem(int position, bool smooth)
        {
            int count = adapter?.ItemCount ?? 0;
            if (count == 0)
            {
                return;
            }
            int target = Math.Max(0, Math.Min(count - 1, position));
            int delta = target - scrollPosition;
            scrollPosition = target;
            // A smooth scroll here ends at once: SETTLING and then IDLE are sent in the same call.
            // In AndroidX the state stays SETTLING over several frames until the animation ends.
            if (smooth)
            {
                DispatchScrollState(ScrollStateSettling);
            }
            // dy is the change in item position, not pixels as in AndroidX. For example, at
            // position 2, scrolling to 5 in a 10-item list sends OnScrolled(0, 3). Scrolling to
            // the current position sends dy 0.
            DispatchScrolled(0, delta);
            if (smooth)
            {
                DispatchScrollState(ScrollStateIdle);
            }
        }

        private void DispatchScrolled(int dx, int dy)
        {
            OnScrolled(dx, dy);
            foreach (var listener in scrollListeners.ToArray())
            {
                listener.OnScrolled(this, dx, dy);
            }
        }

        private void DispatchScrollState(int state)
        {
            if (ScrollState == state)
            {
                return;
            }
            ScrollState = state;
            OnScrollStateChanged(state);
            foreach (var listener in scrollListeners.ToArray())
            {
                listener.OnScrollStateChanged(this, state);
            }
        }

        public virtual void OnScrolled(int dx, int dy)
        {
        }

        public virtual void OnScrollStateChanged(int state)
        {
        }

        // Finding holders.

        public ViewHolder FindViewHolderForAdapterPosition(int position)
        {
            // Each item has a bound holder after a layout, so any in-range position gives one,
            // including items that would be off screen. AndroidX returns null for positions it has
            // not laid out.
            return position >= 0 && position < holders.Count ? holders[position] : null;
        }

        public ViewHolder GetChildViewHolder(View child)
        {
            return holders.FirstOrDefault(h => h.ItemView == child);
        }

        public int GetChildAdapterPosition(View child)
        {
            var holder = GetChildViewHolder(child);
            return holder == null ? NoPosition : holder.AdapterPosition;
        }

        // Layout.

        internal void RequestItemsLayout(bool full)
        {
            if (layingOut)
            {
                // A notification while the items are being bound (Android throws here): the layout in progress binds them all.
                return;
            }
            if (full)
            {
                fullLayoutNeeded = true;
            }
            if (layoutPosted)
            {
                return;
            }
            layoutPosted = true;
            MainThreadQueue.Post(() =>
            {
                layoutPosted = false;
                DoLayout();
            });
        }

        internal void RequestItemChanged(int position)
        {
            if (layingOut)
            {
                return;
            }
            changedPositions.Add(position);
            RequestItemsLayout(false);
        }

        private void DoLayout()
        {
            // A dismissed dialog's list is not laid out again: its window is gone.
            if (layingOut || (RootView as Window.DecorViewGroup)?.Window.Removed == true)
            {
                return;
            }
            layingOut = true;
            try
            {
                for (int pass = 0; pass < 10 && (fullLayoutNeeded || changedPositions.Count > 0); pass++)
                {
                    bool full = fullLayoutNeeded;
                    var changed = changedPositions.ToArray();
                    fullLayoutNeeded = false;
                    changedPositions.Clear();
                    Reconcile(full, changed);
                }
            }
            finally
            {
                layingOut = false;
            }
        }

        private void Reconcile(bool full, int[] changed)
        {
            if (adapter == null)
            {
                foreach (var holder in holders)
                {
                    holder.Unbind();
                }
                holders.Clear();
                RemoveAllViews();
                return;
            }
            int count = adapter.ItemCount;
            if (!full && count == holders.Count && removedHolders.Count == 0)
            {
                foreach (int position in changed)
                {
                    if (position < 0 || position >= count)
                    {
                        continue;
                    }
                    int type = adapter.GetItemViewType(position);
                    var holder = holders[position];
                    if (holder.ItemViewType != type)
                    {
                        var fresh = adapter.CreateViewHolder(this, type);
                        holders[position] = fresh;
                        holder.Unbind();
                        int index = IndexOfChild(holder.ItemView);
                        if (index >= 0)
                        {
                            RemoveViewAt(index);
                        }
                        DetachFromParent(fresh.ItemView);
                        AddView(fresh.ItemView, Math.Min(position, ChildCount));
                        holder = fresh;
                    }
                    adapter.BindViewHolder(this, holder, position);
                }
                return;
            }
            var old = new List<ViewHolder>(holders);
            var fresh2 = new List<ViewHolder>(count);
            for (int position = 0; position < count; position++)
            {
                int type = adapter.GetItemViewType(position);
                ViewHolder holder = null;
                if (position < old.Count && old[position] != null && old[position].ItemViewType == type && !removedHolders.Contains(old[position]))
                {
                    holder = old[position];
                    old[position] = null;
                }
                else
                {
                    holder = adapter.CreateViewHolder(this, type);
                }
                fresh2.Add(holder);
            }
            foreach (var unused in old)
            {
                if (unused != null)
                {
                    unused.Unbind();
                    adapter.OnViewRecycled(unused);
                }
            }
            holders.Clear();
            holders.AddRange(fresh2);
            removedHolders.Clear();
            RemoveAllViews();
            for (int position = 0; position < count; position++)
            {
                var holder = holders[position];
                holder.Bind(this, position);
                DetachFromParent(holder.ItemView);
                AddView(holder.ItemView);
            }
            for (int position = 0; position < count && position < holders.Count; position++)
            {
                var holder = holders[position];
                if (holder.Owner == this)
                {
                    adapter.BindViewHolder(this, holder, position);
                }
            }
        }

        private static void DetachFromParent(View view)
        {
            var parent = view?.Parent as ViewGroup;
            if (parent != null)
            {
                parent.RemoveView(view);
            }
        }

        /// <summary>
        /// Removes an item view until the next layout (LayoutManager.RemoveViewAt).
        /// </summary>
        internal void RemoveItemViewAt(int index)
        {
            var child = GetChildAt(index);
            if (child != null)
            {
                RemoveViewAt(index);
                // A removed view is not reused: the next layout creates its holder anew.
                removedHolders.Add(holders.Find(h => h.ItemView == child));
            }
        }

        // Nested types.

        /// <summary>
        /// Makes and binds the item views of a RecyclerView.
        /// </summary>
        [Register("androidx/recyclerview/widget/RecyclerView$Adapter", DoNotGenerateAcw = true)]
        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<RecyclerView> recyclerViews = new List<RecyclerView>();
            private readonly List<AdapterDataObserver> observers = new List<AdapterDataObserver>();

            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            /// <summary>
            /// The setter is private and nothing in the Adapter sets it, so it stays false. ItemId
            /// is then never filled from GetItemId. AndroidX lets the app turn stable ids on with
            /// setHasStableIds.
            /// </summary>
            public bool HasStableIds { get; private set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
            {
                OnBindViewHolder(holder, position);
            }

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public virtual long GetItemId(int position)
            {
                return NoId;
            }

            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView)
            {
            }

            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView)
            {
            }

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                if (holder == null)
                {
                    throw new Java.Lang.NullPointerException("OnCreateViewHolder returned null for view type " + viewType);
                }
                if (holder.ItemView.Parent != null)
                {
                    throw new Java.Lang.IllegalStateException("ViewHolder views must not be attached when created. Ensure that you are not passing 'true' to the attachToRoot parameter of LayoutInflater.inflate(..., boolean attachToRoot)");
                }
                holder.ItemViewType = viewType;
                return holder;
            }

            public void BindViewHolder(ViewHolder holder, int position)
            {
                BindViewHolder(holder.Owner, holder, position);
            }

            internal void BindViewHolder(RecyclerView owner, ViewHolder holder, int position)
            {
                holder.Bind(owner, position);
                if (HasStableIds)
                {
                    holder.ItemId = GetItemId(position);
                }
                // The payload list is always empty: a payload given to NotifyItemChanged or
                // NotifyItemRangeChanged is dropped. AndroidX passes the collected payloads, so a
                // partial-bind path in the app never runs here.
                OnBindViewHolder(holder, position, new List<Java.Lang.Object>());
            }

            internal void Attach(RecyclerView recyclerView)
            {
                if (!recyclerViews.Contains(recyclerView))
                {
                    recyclerViews.Add(recyclerView);
                }
            }

            internal void Detach(RecyclerView recyclerView)
            {
                recyclerViews.Remove(recyclerView);
            }

            public void NotifyDataSetChanged()
            {
                foreach (var recyclerView in recyclerViews.ToArray())
                {
                    recyclerView.RequestItemsLayout(true);
                }
                foreach (var observer in observers.ToArray())
                {
                    observer.OnChanged();
                }
            }

            public void NotifyItemChanged(int position)
            {
                NotifyItemRangeChanged(position, 1);
            }

            public void NotifyItemChanged(int position, Java.Lang.Object payload)
            {
                NotifyItemRangeChanged(position, 1);
            }

            public void NotifyItemRangeChanged(int positionStart, int itemCount)
            {
                foreach (var recyclerView in recyclerViews.ToArray())
                {
                    for (int i = 0; i < itemCount; i++)
                    {
                        recyclerView.RequestItemChanged(positionStart + i);
                    }
                }
                foreach (var observer in observers.ToArray())
                {
                    observer.OnItemRangeChanged(positionStart, itemCount);
                }
            }

            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload)
            {
                NotifyItemRangeChanged(positionStart, itemCount);
            }

            public void NotifyItemInserted(int position)
            {
                NotifyItemRangeInserted(position, 1);
            }

            public void NotifyItemRangeInserted(int positionStart, int itemCount)
            {
                foreach (var recyclerView in recyclerViews.ToArray())
                {
                    // An insertion causes a full reconcile. Holders are kept by position and view
                    // type, and every item is rebound. For example, inserting at 0 rebinds old
                    // item 0's holder to the new item 0. AndroidX binds only the inserted items
                    // and shifts the others.
                    recyclerView.RequestItemsLayout(true);
                }
                foreach (var observer in observers.ToArray())
                {
                    observer.OnItemRangeInserted(positionStart, itemCount);
                }
            }

            public void NotifyItemRemoved(int position)
            {
                NotifyItemRangeRemoved(position, 1);
            }

            public void NotifyItemRangeRemoved(int positionStart, int itemCount)
            {
                foreach (var recyclerView in recyclerViews.ToArray())
                {
                    // As with insertion, a removal rebinds every remaining item. AndroidX only
                    // shifts the positions of the items after the removed range.
                    recyclerView.RequestItemsLayout(true);
                }
                foreach (var observer in observers.ToArray())
                {
                    observer.OnItemRangeRemoved(positionStart, itemCount);
                }
            }
        }

        /// <summary>
        /// Observes an adapter's changes.
        /// </summary>
        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged()
            {
            }

            public virtual void OnItemRangeChanged(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeInserted(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeRemoved(int positionStart, int itemCount)
            {
            }
        }

        /// <summary>
        /// An item view and its place in the list.
        /// </summary>
        [Register("androidx/recyclerview/widget/RecyclerView$ViewHolder", DoNotGenerateAcw = true)]
        public abstract class ViewHolder : Java.Lang.Object
        {
            private int position = NoPosition;

            protected ViewHolder(View itemView)
            {
                if (itemView == null)
                {
                    throw new Java.Lang.IllegalArgumentException("itemView may not be null");
                }
                ItemView = itemView;
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public View ItemView { get; set; }

            public int AdapterPosition
            {
                get
                {
                    return Owner == null ? NoPosition : position;
                }
            }

            [Obsolete]
            public int Position
            {
                get
                {
                    return AdapterPosition;
                }
            }

            public long ItemId { get; internal set; } = NoId;

            public int ItemViewType { get; internal set; }

            /// <summary>
            /// The RecyclerView this holder is bound in (stand-in helper), or null.
            /// </summary>
            public RecyclerView Owner { get; private set; }

            internal void Bind(RecyclerView owner, int position)
            {
                Owner = owner;
                this.position = position;
            }

            internal void Unbind()
            {
                Owner = null;
                position = NoPosition;
            }

            public override string ToString()
            {
                return GetType().Name + "{" + Handle.ToString("x") + " position=" + AdapterPosition + " type=" + ItemViewType + "}";
            }
        }

        /// <summary>
        /// Places the item views. Every item is laid out here; the layout manager keeps the scroll position.
        /// </summary>
        [Register("androidx/recyclerview/widget/RecyclerView$LayoutManager", DoNotGenerateAcw = true)]
        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager()
            {
            }

            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            internal RecyclerView RecyclerView { get; set; }

            public int ChildCount
            {
                get
                {
                    return RecyclerView?.ChildCount ?? 0;
                }
            }

            public int ItemCount
            {
                get
                {
                    return RecyclerView?.GetAdapter()?.ItemCount ?? 0;
                }
            }

            public bool IsAttachedToWindow
            {
                get
                {
                    return RecyclerView != null && RecyclerView.IsAttachedToWindow;
                }
            }

            public View GetChildAt(int index)
            {
                return RecyclerView?.GetChildAt(index);
            }

            public virtual View FindViewByPosition(int position)
            {
                var holder = RecyclerView?.FindViewHolderForAdapterPosition(position);
                return holder?.ItemView?.Parent == RecyclerView ? holder.ItemView : null;
            }

            public int GetPosition(View view)
            {
                return RecyclerView?.GetChildAdapterPosition(view) ?? NoPosition;
            }

            public void RemoveViewAt(int index)
            {
                RecyclerView?.RemoveItemViewAt(index);
            }

            public void RemoveView(View child)
            {
                RecyclerView?.RemoveView(child);
            }

            public void RemoveAllViews()
            {
                RecyclerView?.RemoveAllViews();
            }

            public void RequestLayout()
            {
                RecyclerView?.RequestItemsLayout(true);
            }

            public virtual void ScrollToPosition(int position)
            {
                RecyclerView?.ScrollToItem(position, false);
            }

            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position)
            {
                (recyclerView ?? RecyclerView)?.ScrollToItem(position, true);
            }

            public abstract LayoutParams GenerateDefaultLayoutParams();
        }

        /// <summary>
        /// Layout state handed to layout managers.
        /// </summary>
        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        /// <summary>
        /// The layout parameters of an item view.
        /// </summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.MarginLayoutParams source)
                : base(source)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source)
                : base(source)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
            }
        }

        /// <summary>
        /// Draws around the items (nothing is drawn here; offsets are kept for the app's own use).
        /// </summary>
        [Register("androidx/recyclerview/widget/RecyclerView$ItemDecoration", DoNotGenerateAcw = true)]
        public abstract class ItemDecoration : Java.Lang.Object
        {
            protected ItemDecoration()
            {
            }

            protected ItemDecoration(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state)
            {
            }
        }

        /// <summary>
        /// Animates item changes (nothing is animated here).
        /// </summary>
        public abstract class ItemAnimator : Java.Lang.Object
        {
            public long ChangeDuration { get; set; } = 250;
        }

        /// <summary>
        /// Hears the RecyclerView scroll.
        /// </summary>
        [Register("androidx/recyclerview/widget/RecyclerView$OnScrollListener", DoNotGenerateAcw = true)]
        public abstract class OnScrollListener : Java.Lang.Object
        {
            protected OnScrollListener()
            {
            }

            protected OnScrollListener(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }

        /// <summary>
        /// Sees touches on the list before its items.
        /// </summary>
        [Register("androidx/recyclerview/widget/RecyclerView$OnItemTouchListener", "", "AndroidX.RecyclerView.Widget.RecyclerView/IOnItemTouchListenerInvoker")]
        public interface IOnItemTouchListener : IJavaObject, IDisposable
        {
            bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent e);

            void OnTouchEvent(RecyclerView recyclerView, MotionEvent e);

            void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept);
        }
    }

    /// <summary>
    /// The default item animator.
    /// </summary>
    public class SimpleItemAnimator : RecyclerView.ItemAnimator
    {
    }

    public class DefaultItemAnimator : SimpleItemAnimator
    {
    }

    /// <summary>
    /// Lays the items out in a line.
    /// </summary>
    [Register("androidx/recyclerview/widget/LinearLayoutManager", DoNotGenerateAcw = true)]
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
            : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        /// <summary>
        /// The attributes are ignored, so this always gives a vertical, non-reversed layout.
        /// AndroidX reads orientation, reverseLayout and stackFromEnd from the attributes.
        /// </summary>
        public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context)
        {
        }

        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }

        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
        {
            return new RecyclerView.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public int FindFirstVisibleItemPosition()
        {
            return RecyclerView?.ScrollPositionInternal ?? RecyclerView.NoPosition;
        }

        public int FindFirstCompletelyVisibleItemPosition()
        {
            // Always the same as FindFirstVisibleItemPosition. In AndroidX the result differs when
            // the first item is only partly shown.
            return FindFirstVisibleItemPosition();
        }

        public virtual void ScrollToPositionWithOffset(int position, int offset)
        {
            // The offset is ignored: only the position is used. AndroidX places the item that many
            // pixels from the start edge.
            ScrollToPosition(position);
        }
    }

    /// <summary>
    /// Lays the items out in a grid.
    /// </summary>
    [Register("androidx/recyclerview/widget/GridLayoutManager", DoNotGenerateAcw = true)]
    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount)
            : base(context)
        {
            // The span count is stored unchecked, and items are never placed in a grid. AndroidX
            // throws IllegalArgumentException for a span count below 1.
            SpanCount = spanCount;
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout)
            : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int SpanCount { get; set; }
    }

    /// <summary>
    /// A divider between items (not drawn).
    /// </summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public DividerItemDecoration(Context context, int orientation)
        {
            Orientation = orientation;
        }

        public int Orientation { get; private set; }

        /// <summary>
        /// Stays null, since the constructor never sets it. AndroidX loads the theme's
        /// android:listDivider drawable when the decoration is made.
        /// </summary>
        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }
    }

    /// <summary>
    /// Snaps the list to an item after a fling (no flings here).
    /// </summary>
    public abstract class SnapHelper : Java.Lang.Object
    {
        public RecyclerView AttachedTo { get; private set; }

        public virtual void AttachToRecyclerView(RecyclerView recyclerView)
        {
            AttachedTo = recyclerView;
        }
    }

    public class LinearSnapHelper : SnapHelper
    {
    }

    /// <summary>
    /// Swipe and drag support. The Device swipes an item with <see cref="Swipe"/>.
    /// </summary>
    [Register("androidx/recyclerview/widget/ItemTouchHelper", DoNotGenerateAcw = true)]
    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        public const int Start = 16;
        public const int End = 32;
        public const int ActionStateIdle = 0;
        public const int ActionStateSwipe = 1;
        public const int ActionStateDrag = 2;

        private static readonly List<ItemTouchHelper> attached = new List<ItemTouchHelper>();
        private readonly Callback callback;
        private RecyclerView recyclerView;

        public ItemTouchHelper(Callback callback)
        {
            this.callback = callback;
        }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (this.recyclerView != null)
            {
                this.recyclerView.RemoveItemDecoration(this);
                lock (attached)
                {
                    attached.Remove(this);
                }
            }
            this.recyclerView = recyclerView;
            if (recyclerView != null)
            {
                recyclerView.AddItemDecoration(this);
                lock (attached)
                {
                    attached.Add(this);
                }
            }
        }

        /// <summary>
        /// The helper attached to a RecyclerView, or null (stand-in helper).
        /// </summary>
        public static ItemTouchHelper For(RecyclerView recyclerView)
        {
            lock (attached)
            {
                return attached.FindLast(h => h.recyclerView == recyclerView);
            }
        }

        /// <summary>
        /// Swipes the item at a position in a direction (Left, Right...), when the callback allows it (stand-in helper).
        /// </summary>
        public bool Swipe(int position, int direction)
        {
            var holder = recyclerView?.FindViewHolderForAdapterPosition(position);
            if (holder == null)
            {
                return false;
            }
            int flags = callback.GetMovementFlags(recyclerView, holder);
            // The swipe directions are the second byte of the flags. For example,
            // MakeMovementFlags(0, Left|Right) gives 12 | (12 << 8) = 3084, and (3084 >> 8) & 0xff
            // is 12, so Left (4) passes. Start and End bits are compared as they stand here.
            // AndroidX first converts them to Left or Right by layout direction.
            int swipeFlags = (flags >> 8) & 0xff;
            if ((swipeFlags & direction) == 0)
            {
                return false;
            }
            // OnSwiped is called at once, with no swipe animation. AndroidX calls it after the
            // swiped view has animated out.
            callback.OnSwiped(holder, direction);
            return true;
        }

        /// <summary>
        /// Says which moves an item allows and what a move or a swipe does.
        /// </summary>
        public abstract class Callback : Java.Lang.Object
        {
            protected Callback()
            {
            }

            protected Callback(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public static int MakeMovementFlags(int dragFlags, int swipeFlags)
            {
                return MakeFlag(ActionStateIdle, swipeFlags | dragFlags) | MakeFlag(ActionStateSwipe, swipeFlags) | MakeFlag(ActionStateDrag, dragFlags);
            }

            public static int MakeFlag(int actionState, int directions)
            {
                return directions << (actionState * 8);
            }

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        }

        /// <summary>
        /// A callback with fixed drag and swipe directions.
        /// </summary>
        public abstract class SimpleCallback : Callback
        {
            private int dragDirs;
            private int swipeDirs;

            protected SimpleCallback(int dragDirs, int swipeDirs)
            {
                this.dragDirs = dragDirs;
                this.swipeDirs = swipeDirs;
            }

            protected SimpleCallback(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public virtual int GetDragDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
                return dragDirs;
            }

            public virtual int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
                return swipeDirs;
            }

            public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
            {
                return MakeMovementFlags(GetDragDirs(recyclerView, viewHolder), GetSwipeDirs(recyclerView, viewHolder));
            }
        }
    }
}
