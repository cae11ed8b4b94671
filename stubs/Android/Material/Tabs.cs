// Stand-in for the Material Components binding: Google.Android.Material.Tabs.TabLayout. Each tab is a TabView (a LinearLayout
// holding a TextView with the tab's text) inside the layout, so the Device shows and taps it; a tap selects the tab and fires
// the tab listeners. SetupWithViewPager makes a tab per page (again when the pager's adapter is set) and keeps tab and page in step.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace Google.Android.Material.Tabs
{
    /// <summary>
    /// A row of tabs.
    /// </summary>
    [Register("com/google/android/material/tabs/TabLayout", DoNotGenerateAcw = true)]
    public class TabLayout : HorizontalScrollView
    {
        private readonly List<Tab> tabs = new List<Tab>();
        private readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();
        private LinearLayout strip;
        private Tab selected;
        private ViewPager viewPager;
        private PageListener pageListener;

        public TabLayout(Context context)
            : base(context)
        {
            Init();
        }

        public TabLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init();
        }

        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        protected TabLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        private void Init()
        {
            // The strip holds only the tab views; no selection indicator is drawn, unlike
            // Material's sliding indicator.
            strip = new LinearLayout(Context);
            base.AddView(strip);
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public event EventHandler<TabUnselectedEventArgs> TabUnselected;

        public event EventHandler<TabReselectedEventArgs> TabReselected;

        public Tab NewTab()
        {
            var tab = new Tab(this);
            tab.View = new TabView(Context, tab);
            return tab;
        }

        public void AddTab(Tab tab)
        {
            AddTab(tab, tabs.Count == 0);
        }

        public void AddTab(Tab tab, bool setSelected)
        {
            AddTab(tab, tabs.Count, setSelected);
        }

        public void AddTab(Tab tab, int position)
        {
            AddTab(tab, position, tabs.Count == 0);
        }

        public void AddTab(Tab tab, int position, bool setSelected)
        {
            if (tab.Parent != this)
            {
                throw new Java.Lang.IllegalArgumentException("Tab belongs to a different TabLayout.");
            }
            // An out-of-range position is clamped here, so -1 inserts at the front and a too-large
            // one appends; Material throws for positions outside 0..count.
            position = Math.Max(0, Math.Min(tabs.Count, position));
            tabs.Insert(position, tab);
            Renumber();
            strip.AddView(tab.View, position);
            if (setSelected)
            {
                tab.Select();
            }
        }

        public Tab GetTabAt(int index)
        {
            return index >= 0 && index < tabs.Count ? tabs[index] : null;
        }

        public void RemoveAllTabs()
        {
            // Removed tabs keep their Parent, View and Position here, and their views keep their
            // selected flag, whereas Material resets each removed tab.
            tabs.Clear();
            strip.RemoveAllViews();
            selected = null;
        }

        public void AddOnTabSelectedListener(IOnTabSelectedListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void SelectTab(Tab tab)
        {
            if (tab == selected)
            {
                if (tab != null)
                {
                    foreach (var listener in listeners.ToArray())
                    {
                        listener.OnTabReselected(tab);
                    }
                    TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                }
                return;
            }
            var old = selected;
            selected = tab;
            if (old != null)
            {
                old.View.Selected = false;
                foreach (var listener in listeners.ToArray())
                {
                    listener.OnTabUnselected(old);
                }
                TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old));
            }
            if (tab != null)
            {
                tab.View.Selected = true;
                foreach (var listener in listeners.ToArray())
                {
                    listener.OnTabSelected(tab);
                }
                TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            }
        }

        public void SetupWithViewPager(ViewPager viewPager)
        {
            SetupWithViewPager(viewPager, true);
        }

        public void SetupWithViewPager(ViewPager viewPager, bool autoRefresh)
        {
            if (this.viewPager != null && pageListener != null)
            {
                this.viewPager.RemoveOnPageChangeListener(pageListener);
            }
            this.viewPager = viewPager;
            if (viewPager == null)
            {
                return;
            }
            if (pageListener == null)
            {
                pageListener = new PageListener(this);
            }
            viewPager.AddOnPageChangeListener(pageListener);
            viewPager.RemoveOnAdapterChangeListener(pageListener);
            // Only a new adapter rebuilds the tabs here; Material with autoRefresh also watches
            // the adapter's data set, so a NotifyDataSetChanged on the same adapter repopulates
            // there but leaves these tabs as they were.
            if (autoRefresh)
            {
                viewPager.AddOnAdapterChangeListener(pageListener);
            }
            PopulateFromPager();
        }

        private void PopulateFromPager()
        {
            RemoveAllTabs();
            var adapter = viewPager?.Adapter;
            if (adapter == null)
            {
                return;
            }
            for (int i = 0; i < adapter.Count; i++)
            {
                AddTab(NewTab().SetText(adapter.GetPageTitleFormatted(i)), false);
            }
            int current = viewPager.CurrentItem;
            if (current >= 0 && current < tabs.Count)
            {
                selected = null;
                tabs[current].Select();
            }
        }

        internal void OnTabTapped(Tab tab)
        {
            tab.Select();
        }

        internal void OnTabSelectedInternal(Tab tab)
        {
            SelectTab(tab);
            if (viewPager != null && tab != null && viewPager.CurrentItem != tab.Position)
            {
                viewPager.CurrentItem = tab.Position;
            }
        }

        private void Renumber()
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                tabs[i].Position = i;
            }
        }

        private sealed class PageListener : Java.Lang.Object, ViewPager.IOnPageChangeListener, ViewPager.IOnAdapterChangeListener
        {
            private readonly TabLayout owner;

            public PageListener(TabLayout owner)
            {
                this.owner = owner;
            }

            public void OnAdapterChanged(ViewPager viewPager, PagerAdapter oldAdapter, PagerAdapter newAdapter)
            {
                owner.PopulateFromPager();
            }

            public void OnPageScrollStateChanged(int state)
            {
            }

            /// <summary>
            /// Scrolling moves nothing here, and tabs change only when a page is selected, whereas
            /// Material tracks the scroll with its indicator.
            /// </summary>
            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            public void OnPageSelected(int position)
            {
                var tab = owner.GetTabAt(position);
                if (tab != null && tab != owner.selected)
                {
                    owner.SelectTab(tab);
                }
            }
        }

        /// <summary>
        /// One tab.
        /// </summary>
        public class Tab : Java.Lang.Object
        {
            private Java.Lang.ICharSequence text;

            internal Tab(TabLayout parent)
            {
                Parent = parent;
            }

            public TabLayout Parent { get; private set; }

            public TabView View { get; internal set; }

            public int Position { get; internal set; } = -1;

            public Java.Lang.Object Tag { get; set; }

            public Java.Lang.ICharSequence TextFormatted
            {
                get
                {
                    return text;
                }
                set
                {
                    text = value;
                    View?.Update();
                }
            }

            public string Text
            {
                get
                {
                    return text?.ToString();
                }
                set
                {
                    TextFormatted = value == null ? null : new Java.Lang.String(value);
                }
            }

            public Java.Lang.ICharSequence ContentDescriptionFormatted { get; private set; }

            public string ContentDescription
            {
                get
                {
                    return ContentDescriptionFormatted?.ToString();
                }
            }

            public View CustomView { get; private set; }

            public bool IsSelected
            {
                get
                {
                    return Parent != null && Parent.selected == this;
                }
            }

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetText(Java.Lang.ICharSequence text)
            {
                TextFormatted = text;
                return this;
            }

            public Tab SetText(int resId)
            {
                return SetText(Parent?.Context?.GetString(resId));
            }

            public Tab SetContentDescription(string contentDesc)
            {
                ContentDescriptionFormatted = contentDesc == null ? null : new Java.Lang.String(contentDesc);
                if (View != null)
                {
                    View.ContentDescription = contentDesc;
                }
                return this;
            }

            public Tab SetContentDescription(int resId)
            {
                return SetContentDescription(Parent?.Context?.GetString(resId));
            }

            public Tab SetIcon(int resId)
            {
                // The resource is ignored and no icon is shown, unlike Material, which sets the
                // tab's icon.
                return this;
            }

            public Tab SetCustomView(View view)
            {
                CustomView = view;
                View?.Update();
                return this;
            }

            public Tab SetCustomView(int layoutResId)
            {
                return SetCustomView(LayoutInflater.From(Parent.Context).Inflate(layoutResId, View, false));
            }

            public void Select()
            {
                if (Parent == null)
                {
                    throw new Java.Lang.IllegalArgumentException("Tab not attached to a TabLayout");
                }
                Parent.OnTabSelectedInternal(this);
            }
        }

        /// <summary>
        /// The view of a tab: its text (or custom view). A tap selects the tab.
        /// </summary>
        public class TabView : LinearLayout
        {
            private readonly TextView textView;
            private View customView;

            internal TabView(Context context, Tab tab)
                : base(context)
            {
                Tab = tab;
                textView = new TextView(context);
                AddView(textView);
                Clickable = true;
                Focusable = true;
                Click += (sender, e) => Tab.Parent?.OnTabTapped(Tab);
            }

            public Tab Tab { get; private set; }

            internal void Update()
            {
                textView.Text = Tab.Text ?? string.Empty;
                if (customView != Tab.CustomView)
                {
                    if (customView != null)
                    {
                        RemoveView(customView);
                    }
                    customView = Tab.CustomView;
                    if (customView != null)
                    {
                        var parent = customView.Parent as ViewGroup;
                        parent?.RemoveView(customView);
                        AddView(customView);
                    }
                }
                textView.Visibility = customView == null ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        [Register("com/google/android/material/tabs/TabLayout$OnTabSelectedListener", "", "")]
        public interface IOnTabSelectedListener : IJavaObject, IDisposable
        {
            void OnTabReselected(Tab tab);

            void OnTabSelected(Tab tab);

            void OnTabUnselected(Tab tab);
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; private set; }
        }

        public class TabUnselectedEventArgs : EventArgs
        {
            public TabUnselectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; private set; }
        }

        public class TabReselectedEventArgs : EventArgs
        {
            public TabReselectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; private set; }
        }
    }
}
