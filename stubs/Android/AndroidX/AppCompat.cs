// Stand-in for the AndroidX AppCompat binding: AndroidX.AppCompat.Widget (PopupMenu, ListPopupWindow, SwitchCompat),
// AndroidX.AppCompat.View.Menu (MenuBuilder, MenuPopupHelper) and AndroidX.AppCompat.App.AlertDialog.
// A shown popup menu is listed in MenuPopupHelper.Showing with its items; the Device picks one with Pick, which fires
// PopupMenu.MenuItemClick and closes the menu.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.View.Menu
{
    /// <summary>
    /// The menu of a popup menu.
    /// </summary>
    public class MenuBuilder : Android.Views.Menu
    {
        public MenuBuilder(Context context)
            : base(context)
        {
        }

        public IList<IMenuItem> VisibleItems
        {
            get
            {
                return Items.Where(i => i.IsVisible).Cast<IMenuItem>().ToList();
            }
        }
    }

    /// <summary>
    /// Shows a MenuBuilder as a popup by an anchor view. While shown it is listed in <see cref="Showing"/>.
    /// </summary>
    public class MenuPopupHelper : Java.Lang.Object
    {
        private static readonly List<MenuPopupHelper> showing = new List<MenuPopupHelper>();

        public MenuPopupHelper(Context context, MenuBuilder menu)
            : this(context, menu, null)
        {
        }

        public MenuPopupHelper(Context context, MenuBuilder menu, Android.Views.View anchorView)
        {
            Context = context;
            Menu = menu;
            AnchorView = anchorView;
        }

        /// <summary>
        /// The popup menus on screen, oldest first (for the Device).
        /// </summary>
        public static IList<MenuPopupHelper> Showing
        {
            get
            {
                lock (showing)
                {
                    return showing.ToArray();
                }
            }
        }

        public Context Context { get; private set; }

        public MenuBuilder Menu { get; private set; }

        public Android.Views.View AnchorView { get; set; }

        public bool ForceShowIcon { get; private set; }

        public int Gravity { get; set; }

        public bool IsShowing { get; private set; }

        internal event EventHandler Dismissed;

        public void SetForceShowIcon(bool forceShowIcon)
        {
            ForceShowIcon = forceShowIcon;
        }

        public void Show()
        {
            if (!TryShow())
            {
                throw new Java.Lang.IllegalStateException("MenuPopupHelper cannot be used without an anchor");
            }
        }

        /// <summary>
        /// The x and y offsets are ignored; the popup is listed as shown just as by Show(), whereas
        /// Android places it at that offset from the anchor.
        /// </summary>
        public void Show(int x, int y)
        {
            Show();
        }

        public bool TryShow()
        {
            if (IsShowing)
            {
                return true;
            }
            if (AnchorView == null)
            {
                return false;
            }
            IsShowing = true;
            lock (showing)
            {
                showing.Add(this);
            }
            return true;
        }

        public void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            lock (showing)
            {
                showing.Remove(this);
            }
            Dismissed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Picks an item as a tap would: the item's listener or the popup's MenuItemClick, then the menu closes (stand-in helper).
        /// </summary>
        public bool Pick(IMenuItem item)
        {
            var menuItem = item as MenuItem;
            if (menuItem == null || !IsShowing)
            {
                return false;
            }
            bool taken = menuItem.Invoke();
            Dismiss();
            return taken;
        }

        /// <summary>
        /// Picks the visible item with this title (stand-in helper).
        /// </summary>
        public bool Pick(string title)
        {
            var item = Menu.Items.FirstOrDefault(i => i.IsVisible && string.Equals(i.Title, title, StringComparison.Ordinal))
                ?? Menu.Items.FirstOrDefault(i => i.IsVisible && string.Equals(i.Title?.Trim(), title?.Trim(), StringComparison.OrdinalIgnoreCase));
            return item != null && Pick(item);
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    using AndroidX.AppCompat.View.Menu;

    /// <summary>
    /// A popup menu by an anchor view.
    /// </summary>
    [Register("androidx/appcompat/widget/PopupMenu", DoNotGenerateAcw = true)]
    public class PopupMenu : Java.Lang.Object
    {
        private readonly MenuBuilder menu;
        private readonly MenuPopupHelper popup;
        private IOnMenuItemClickListener menuItemClickListener;
        private IOnDismissListener dismissListener;

        public PopupMenu(Context context, Android.Views.View anchor)
            : this(context, anchor, (int)GravityFlags.NoGravity)
        {
        }

        public PopupMenu(Context context, Android.Views.View anchor, int gravity)
        {
            Context = context;
            Anchor = anchor;
            menu = new MenuBuilder(context);
            menu.ItemSelected += OnItemSelected;
            popup = new MenuPopupHelper(context, menu, anchor) { Gravity = gravity };
            popup.Dismissed += OnPopupDismissed;
        }

        public Context Context { get; private set; }

        public Android.Views.View Anchor { get; private set; }

        public IMenu Menu
        {
            get
            {
                return menu;
            }
        }

        public MenuInflater MenuInflater
        {
            get
            {
                return new MenuInflater(Context);
            }
        }

        public int Gravity
        {
            get
            {
                return popup.Gravity;
            }
            set
            {
                popup.Gravity = value;
            }
        }

        /// <summary>
        /// The helper that shows this menu (stand-in helper; listed in MenuPopupHelper.Showing while shown).
        /// </summary>
        public MenuPopupHelper Popup
        {
            get
            {
                return popup;
            }
        }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public event EventHandler<DismissEventArgs> DismissEvent;

        public void Inflate(int menuRes)
        {
            MenuInflater.Inflate(menuRes, menu);
        }

        public void Show()
        {
            popup.Show();
        }

        public void Dismiss()
        {
            popup.Dismiss();
        }

        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener)
        {
            menuItemClickListener = listener;
        }

        public void SetOnDismissListener(IOnDismissListener listener)
        {
            dismissListener = listener;
        }

        /// <summary>
        /// Both the listener and MenuItemClick run, and the listener's result is ignored. In the
        /// Android binding, subscribing to MenuItemClick installs its own listener in place of the
        /// one set with SetOnMenuItemClickListener.
        /// </summary>
        private void OnItemSelected(object sender, MenuItem item)
        {
            if (menuItemClickListener != null)
            {
                menuItemClickListener.OnMenuItemClick(item);
            }
            var handler = MenuItemClick;
            if (handler != null)
            {
                handler(this, new MenuItemClickEventArgs(true, item));
            }
        }

        private void OnPopupDismissed(object sender, EventArgs e)
        {
            dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, new DismissEventArgs(this));
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; private set; }
        }

        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu)
            {
                Menu = menu;
            }

            public PopupMenu Menu { get; private set; }
        }

        [Register("androidx/appcompat/widget/PopupMenu$OnMenuItemClickListener", "", "")]
        public interface IOnMenuItemClickListener : IJavaObject, IDisposable
        {
            bool OnMenuItemClick(IMenuItem item);
        }

        [Register("androidx/appcompat/widget/PopupMenu$OnDismissListener", "", "")]
        public interface IOnDismissListener : IJavaObject, IDisposable
        {
            void OnDismiss(PopupMenu menu);
        }
    }

    /// <summary>
    /// A list in a popup by an anchor view. While shown it is listed in <see cref="Showing"/>; its item views are made by the adapter.
    /// </summary>
    public class ListPopupWindow : Java.Lang.Object
    {
        public const int MatchParent = -1;
        public const int WrapContent = -2;

        private static readonly List<ListPopupWindow> showing = new List<ListPopupWindow>();
        private IListAdapter adapter;

        public ListPopupWindow(Context context)
        {
            Context = context;
        }

        public ListPopupWindow(Context context, IAttributeSet attrs)
            : this(context)
        {
        }

        public static IList<ListPopupWindow> Showing
        {
            get
            {
                lock (showing)
                {
                    return showing.ToArray();
                }
            }
        }

        public Context Context { get; private set; }

        public Android.Views.View AnchorView { get; set; }

        public int Width { get; set; } = WrapContent;

        public int Height { get; set; } = WrapContent;

        public bool IsShowing { get; private set; }

        public IListAdapter Adapter
        {
            get
            {
                return adapter;
            }
        }

        /// <summary>
        /// The item views made by the adapter when shown (stand-in helper).
        /// </summary>
        public IList<Android.Views.View> ItemViews { get; private set; } = new Android.Views.View[0];

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        public event EventHandler DismissEvent;

        public void SetAdapter(IListAdapter adapter)
        {
            this.adapter = adapter;
        }

        public void Show()
        {
            var views = new List<Android.Views.View>();
            if (adapter != null)
            {
                var parent = new FrameLayout(Context);
                // A view is made for every adapter item at once, each with a new FrameLayout as
                // parent. Android's drop-down list makes row views only as they come into view.
                for (int i = 0; i < adapter.Count; i++)
                {
                    views.Add(adapter.GetView(i, null, parent));
                }
            }
            ItemViews = views;
            if (!IsShowing)
            {
                IsShowing = true;
                lock (showing)
                {
                    showing.Add(this);
                }
            }
        }

        public void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            lock (showing)
            {
                showing.Remove(this);
            }
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clicks the item at a position; false when the popup is not showing or the position is not in the list.
        /// </summary>
        public bool PerformItemClick(int position)
        {
            if (!IsShowing || adapter == null || position < 0 || position >= adapter.Count)
            {
                return false;
            }
            var view = position < ItemViews.Count ? ItemViews[position] : null;
            long id = adapter.GetItemId(position);
            // The parent passed to handlers is null here, unlike Android, which passes the
            // drop-down list view.
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, view, position, id));
            return true;
        }
    }

    /// <summary>
    /// The AppCompat switch.
    /// </summary>
    [Register("androidx/appcompat/widget/SwitchCompat", DoNotGenerateAcw = true)]
    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context)
            : base(context)
        {
        }

        public SwitchCompat(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public SwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected SwitchCompat(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// The AppCompat alert dialog: the platform alert dialog (so the Device shows its title, message and buttons).
    /// </summary>
    public class AlertDialog : Android.App.AlertDialog
    {
        public AlertDialog(Context context)
            : base(context)
        {
        }

        public AlertDialog(Context context, int themeResId)
            : base(context, themeResId)
        {
        }

        /// <summary>
        /// Builds an AppCompat alert dialog.
        /// </summary>
        public new class Builder : Java.Lang.Object
        {
            private readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();
            private bool cancelable = true;

            public Builder(Context context)
            {
                Context = context;
            }

            /// <summary>
            /// The theme is ignored and the dialog is built as with the plain constructor, unlike
            /// Android, which applies the theme to the dialog.
            /// </summary>
            public Builder(Context context, int themeResId)
                : this(context)
            {
            }

            public Context Context { get; private set; }

            public Builder SetTitle(string title)
            {
                steps.Add(d => d.SetTitle(title));
                return this;
            }

            public Builder SetTitle(Java.Lang.ICharSequence title)
            {
                steps.Add(d => d.SetTitle(title));
                return this;
            }

            public Builder SetTitle(int titleId)
            {
                steps.Add(d => d.SetTitle(titleId));
                return this;
            }

            public Builder SetMessage(string message)
            {
                steps.Add(d => d.SetMessage(message));
                return this;
            }

            public Builder SetMessage(Java.Lang.ICharSequence message)
            {
                steps.Add(d => d.SetMessage(message));
                return this;
            }

            public Builder SetMessage(int messageId)
            {
                steps.Add(d => d.SetMessage(Context.GetString(messageId)));
                return this;
            }

            public Builder SetView(Android.Views.View view)
            {
                steps.Add(d => d.SetView(view));
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Positive, text, handler));
                return this;
            }

            public Builder SetPositiveButton(Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Positive, text, handler));
                return this;
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Positive, Context.GetString(textId), handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Negative, text, handler));
                return this;
            }

            public Builder SetNegativeButton(Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Negative, text, handler));
                return this;
            }

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Negative, Context.GetString(textId), handler));
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Neutral, text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(Context);
                foreach (var step in steps)
                {
                    step(dialog);
                }
                dialog.SetCancelable(cancelable);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
