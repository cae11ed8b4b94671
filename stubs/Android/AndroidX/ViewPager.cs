// Stand-in for the AndroidX ViewPager binding (AndroidX.ViewPager.Widget: ViewPager, PagerAdapter) and the fragment pager
// adapters of AndroidX.Fragment.App. The pager really makes its pages: the current page and one on each side are
// instantiated by the adapter (InstantiateItem) as on Android; others are destroyed (DestroyItem). CurrentPageView is the
// page on screen, for the Device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    /// <summary>
    /// Pages that the user flips through.
    /// </summary>
    [Register("androidx/viewpager/widget/ViewPager", DoNotGenerateAcw = true)]
    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateSettling = 2;

        private readonly SortedDictionary<int, Java.Lang.Object> items = new SortedDictionary<int, Java.Lang.Object>();
        private readonly List<IOnPageChangeListener> pageChangeListeners = new List<IOnPageChangeListener>();
        private readonly List<IOnAdapterChangeListener> adapterChangeListeners = new List<IOnAdapterChangeListener>();
        private PagerAdapter adapter;
        private int currentItem;
        /// <summary>
        /// Fixed at 1, the Android default; this stub offers no way to change it, unlike the real
        /// ViewPager's OffscreenPageLimit property.
        /// </summary>
        private int offscreenPageLimit = 1;
        private bool populating;

        public ViewPager(Context context)
            : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public PagerAdapter Adapter
        {
            get
            {
                return adapter;
            }
            set
            {
                SetAdapter(value);
            }
        }

        public int CurrentItem
        {
            get
            {
                return currentItem;
            }
            set
            {
                SetCurrentItem(value, true);
            }
        }

        /// <summary>
        /// The value is only stored here; the stub does no layout, so unlike Android the margin
        /// puts no space between pages.
        /// </summary>
        public int PageMargin { get; set; }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public event EventHandler<PageScrolledEventArgs> PageScrolled;

        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        /// <summary>
        /// The view of the page on screen (stand-in helper), or null.
        /// </summary>
        public View CurrentPageView
        {
            get
            {
                Java.Lang.Object item;
                if (adapter == null || !items.TryGetValue(currentItem, out item))
                {
                    return null;
                }
                return Children.FirstOrDefault(child => adapter.IsViewFromObject(child, item));
            }
        }

        /// <summary>
        /// The instantiated pages by position (stand-in helper).
        /// </summary>
        public IDictionary<int, Java.Lang.Object> Items
        {
            get
            {
                return new Dictionary<int, Java.Lang.Object>(items);
            }
        }

        /// <summary>
        /// The smoothScroll argument is ignored: the page changes at once, with no animation or
        /// settling state, unlike Android, which animates a smooth scroll.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count <= 0)
            {
                currentItem = Math.Max(0, item);
                return;
            }
            int target = Math.Max(0, Math.Min(adapter.Count - 1, item));
            bool changed = target != currentItem;
            currentItem = target;
            Populate();
            if (changed)
            {
                DispatchPageSelected(target);
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            pageChangeListeners.Add(listener);
        }

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener)
        {
            pageChangeListeners.Remove(listener);
        }

        public void AddOnAdapterChangeListener(IOnAdapterChangeListener listener)
        {
            adapterChangeListeners.Add(listener);
        }

        public void RemoveOnAdapterChangeListener(IOnAdapterChangeListener listener)
        {
            adapterChangeListeners.Remove(listener);
        }

        private void SetAdapter(PagerAdapter value)
        {
            var old = adapter;
            if (old != null)
            {
                old.SetViewPagerObserver(null);
                old.StartUpdate(this);
                foreach (var pair in items.ToList())
                {
                    old.DestroyItem(this, pair.Key, pair.Value);
                }
                old.FinishUpdate(this);
                items.Clear();
                currentItem = 0;
            }
            adapter = value;
            if (adapter != null)
            {
                adapter.SetViewPagerObserver(this);
                Populate();
            }
            foreach (var listener in adapterChangeListeners.ToArray())
            {
                listener.OnAdapterChanged(this, old, value);
            }
        }

        internal void DataSetChanged()
        {
            if (adapter == null)
            {
                return;
            }
            int count = adapter.Count;
            bool needPopulate = false;
            adapter.StartUpdate(this);
            var moved = new SortedDictionary<int, Java.Lang.Object>();
            foreach (var pair in items.ToList())
            {
                int newPosition = adapter.GetItemPosition(pair.Value);
                if (newPosition == PagerAdapter.PositionUnchanged)
                {
                    if (pair.Key < count)
                    {
                        moved[pair.Key] = pair.Value;
                    }
                    else
                    {
                        adapter.DestroyItem(this, pair.Key, pair.Value);
                        needPopulate = true;
                    }
                }
                else if (newPosition == PagerAdapter.PositionNone)
                {
                    adapter.DestroyItem(this, pair.Key, pair.Value);
                    needPopulate = true;
                }
                else
                {
                    moved[newPosition] = pair.Value;
                    needPopulate = true;
                }
            }
            adapter.FinishUpdate(this);
            items.Clear();
            foreach (var pair in moved)
            {
                items[pair.Key] = pair.Value;
            }
            if (currentItem >= count)
            {
                currentItem = Math.Max(0, count - 1);
                needPopulate = true;
            }
            if (needPopulate || items.Count == 0)
            {
                Populate();
            }
        }

        private void Populate()
        {
            if (adapter == null || populating)
            {
                return;
            }
            populating = true;
            try
            {
                adapter.StartUpdate(this);
                // The AndroidX ViewPager throws IllegalStateException when the adapter's count has
                // changed without NotifyDataSetChanged; this stub never checks the count against
                // an earlier one.
                int count = adapter.Count;
                int start = Math.Max(0, currentItem - offscreenPageLimit);
                int end = Math.Min(count - 1, currentItem + offscreenPageLimit);
                foreach (var pair in items.ToList())
                {
                    if (pair.Key < start || pair.Key > end)
                    {
                        items.Remove(pair.Key);
                        adapter.DestroyItem(this, pair.Key, pair.Value);
                    }
                }
                for (int position = start; position <= end; position++)
                {
                    if (!items.ContainsKey(position))
                    {
                        items[position] = adapter.InstantiateItem(this, position);
                    }
                }
                Java.Lang.Object current;
                if (items.TryGetValue(currentItem, out current))
                {
                    adapter.SetPrimaryItem(this, currentItem, current);
                }
                adapter.FinishUpdate(this);
            }
            finally
            {
                populating = false;
            }
        }

        /// <summary>
        /// Every change fires the scrolled, selected and idle callbacks at once, in that order.
        /// Android reports these as the scroll actually runs rather than as one fixed burst.
        /// </summary>
        private void DispatchPageSelected(int position)
        {
            foreach (var listener in pageChangeListeners.ToArray())
            {
                listener.OnPageScrolled(position, 0f, 0);
                listener.OnPageSelected(position);
                listener.OnPageScrollStateChanged(ScrollStateIdle);
            }
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(position, 0f, 0));
            PageSelected?.Invoke(this, new PageSelectedEventArgs(position));
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(ScrollStateIdle));
        }

        [Register("androidx/viewpager/widget/ViewPager$OnPageChangeListener", "", "")]
        public interface IOnPageChangeListener : IJavaObject, IDisposable
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }

        [Register("androidx/viewpager/widget/ViewPager$OnAdapterChangeListener", "", "")]
        public interface IOnAdapterChangeListener : IJavaObject, IDisposable
        {
            void OnAdapterChanged(ViewPager viewPager, PagerAdapter oldAdapter, PagerAdapter newAdapter);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; private set; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
                PositionOffsetPixels = positionOffsetPixels;
            }

            public int Position { get; private set; }

            public float PositionOffset { get; private set; }

            public int PositionOffsetPixels { get; private set; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state)
            {
                State = state;
            }

            public int State { get; private set; }
        }
    }

    /// <summary>
    /// Makes the pages of a ViewPager.
    /// </summary>
    [Register("androidx/viewpager/widget/PagerAdapter", DoNotGenerateAcw = true)]
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        private ViewPager observer;

        protected PagerAdapter()
        {
        }

        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            throw new Java.Lang.UnsupportedOperationException("Required method instantiateItem was not overridden");
        }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new Java.Lang.UnsupportedOperationException("Required method destroyItem was not overridden");
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionUnchanged;
        }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return null;
        }

        public void NotifyDataSetChanged()
        {
            observer?.DataSetChanged();
        }

        internal void SetViewPagerObserver(ViewPager pager)
        {
            observer = pager;
        }
    }
}

namespace AndroidX.Fragment.App
{
    using AndroidX.ViewPager.Widget;

    /// <summary>
    /// A pager adapter whose pages are fragments that stay in the FragmentManager (detached when off screen).
    /// </summary>
    [Register("androidx/fragment/app/FragmentPagerAdapter", DoNotGenerateAcw = true)]
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;

        private readonly FragmentManager fragmentManager;
        private FragmentTransaction currentTransaction;
        private Fragment currentPrimaryItem;

        protected FragmentPagerAdapter(FragmentManager fm)
            : this(fm, BehaviorSetUserVisibleHint)
        {
        }

        /// <summary>
        /// The behavior argument is ignored, so the user-visible-hint path is always taken. In
        /// AndroidX, the resume-only-current-fragment behavior makes the adapter cap off-screen
        /// fragments with SetMaxLifecycle instead.
        /// </summary>
        protected FragmentPagerAdapter(FragmentManager fm, int behavior)
        {
            fragmentManager = fm;
        }

        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position)
        {
            return position;
        }

        public override void StartUpdate(ViewGroup container)
        {
            if (container.Id == View.NoId)
            {
                throw new Java.Lang.IllegalStateException("ViewPager with adapter " + this + " requires a view id");
            }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (currentTransaction == null)
            {
                currentTransaction = fragmentManager.BeginTransaction();
            }
            long itemId = GetItemId(position);
            string name = "android:switcher:" + container.Id + ":" + itemId;
            var fragment = fragmentManager.FindFragmentByTag(name);
            if (fragment != null && fragment.FragmentManager == fragmentManager)
            {
                currentTransaction.Attach(fragment);
            }
            else
            {
                fragment = GetItem(position);
                currentTransaction.Add(container, fragment, name);
            }
            if (fragment != currentPrimaryItem)
            {
                fragment.SetMenuVisibility(false);
                fragment.UserVisibleHint = false;
            }
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            if (currentTransaction == null)
            {
                currentTransaction = fragmentManager.BeginTransaction();
            }
            currentTransaction.Detach(fragment);
            if (fragment == currentPrimaryItem)
            {
                currentPrimaryItem = null;
            }
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = @object as Fragment;
            if (fragment != currentPrimaryItem)
            {
                if (currentPrimaryItem != null)
                {
                    currentPrimaryItem.SetMenuVisibility(false);
                    currentPrimaryItem.UserVisibleHint = false;
                }
                if (fragment != null)
                {
                    fragment.SetMenuVisibility(true);
                    fragment.UserVisibleHint = true;
                }
                currentPrimaryItem = fragment;
            }
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (currentTransaction != null)
            {
                var transaction = currentTransaction;
                currentTransaction = null;
                transaction.CommitNowAllowingStateLoss();
            }
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return ((Fragment)@object).View == view;
        }
    }
}
