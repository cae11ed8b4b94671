// Stand-in for Android (Mono.Android): Android.Views menus (IMenu, IMenuItem, MenuInflater) with a working in-memory menu.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public interface IMenu : IJavaObject, IDisposable
    {
        bool HasVisibleItems { get; }

        IMenuItem Add(Java.Lang.ICharSequence title);

        IMenuItem Add(int titleRes);

        IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);

        IMenuItem Add(int groupId, int itemId, int order, int titleRes);

        ISubMenu AddSubMenu(Java.Lang.ICharSequence title);

        ISubMenu AddSubMenu(int groupId, int itemId, int order, Java.Lang.ICharSequence title);

        void Clear();

        void Close();

        IMenuItem FindItem(int id);

        IMenuItem GetItem(int index);

        void RemoveGroup(int groupId);

        void RemoveItem(int id);

        void SetGroupCheckable(int group, bool checkable, bool exclusive);

        void SetGroupEnabled(int group, bool enabled);

        void SetGroupVisible(int group, bool visible);

        int Size();
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }

        ISubMenu SetHeaderTitle(Java.Lang.ICharSequence title);

        ISubMenu SetHeaderTitle(int titleRes);

        ISubMenu SetIcon(int iconRes);
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(Java.Lang.ICharSequence title);

        IContextMenu SetHeaderTitle(int titleRes);
    }

    public interface IContextMenuContextMenuInfo : IJavaObject, IDisposable
    {
    }

    public interface IMenuItemOnMenuItemClickListener : IJavaObject, IDisposable
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public interface IMenuItem : IJavaObject, IDisposable
    {
        int ItemId { get; }

        int GroupId { get; }

        int Order { get; }

        Java.Lang.ICharSequence TitleFormatted { get; }

        Java.Lang.ICharSequence TitleCondensedFormatted { get; }

        Drawable Icon { get; }

        bool IsVisible { get; }

        bool IsEnabled { get; }

        bool IsChecked { get; }

        bool IsCheckable { get; }

        bool HasSubMenu { get; }

        ISubMenu SubMenu { get; }

        View ActionView { get; }

        Intent Intent { get; }

        IMenuItem SetTitle(Java.Lang.ICharSequence title);

        IMenuItem SetTitle(int title);

        IMenuItem SetIcon(int iconRes);

        IMenuItem SetIcon(Drawable icon);

        IMenuItem SetVisible(bool visible);

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetChecked(bool @checked);

        IMenuItem SetCheckable(bool checkable);

        IMenuItem SetActionView(View view);

        IMenuItem SetActionView(int resId);

        IMenuItem SetIntent(Intent intent);

        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);

        void SetShowAsAction([GeneratedEnum] ShowAsAction actionEnum);

        IMenuItem SetShowAsActionFlags([GeneratedEnum] ShowAsAction actionEnum);
    }

    public static class IMenuExtensions
    {
        public static IMenuItem Add(this IMenu menu, string title)
        {
            return menu.Add(new Java.Lang.String(title ?? string.Empty));
        }

        public static IMenuItem Add(this IMenu menu, int groupId, int itemId, int order, string title)
        {
            return menu.Add(groupId, itemId, order, new Java.Lang.String(title ?? string.Empty));
        }

        public static ISubMenu AddSubMenu(this IMenu menu, string title)
        {
            return menu.AddSubMenu(new Java.Lang.String(title ?? string.Empty));
        }

        public static ISubMenu AddSubMenu(this IMenu menu, int groupId, int itemId, int order, string title)
        {
            return menu.AddSubMenu(groupId, itemId, order, new Java.Lang.String(title ?? string.Empty));
        }
    }

    public static class IMenuItemExtensions
    {
        public static IMenuItem SetTitle(this IMenuItem item, string title)
        {
            return item.SetTitle(title == null ? null : new Java.Lang.String(title));
        }

        public static string Title(this IMenuItem item)
        {
            return item.TitleFormatted?.ToString();
        }
    }

    /// <summary>A working menu (options menus, popup menus). Also Android's Menu constants.</summary>
    public class Menu : Java.Lang.Object, IMenu, IContextMenu
    {
        public const int None = 0;
        public const int First = 1;

        private readonly List<MenuItem> items = new List<MenuItem>();

        public Menu(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string HeaderTitle { get; private set; }

        /// <summary>The items in order (stand-in helper).</summary>
        public IList<MenuItem> Items
        {
            get
            {
                var sorted = new List<MenuItem>(items);
                sorted.Sort((a, b) => a.Order == b.Order ? items.IndexOf(a).CompareTo(items.IndexOf(b)) : a.Order.CompareTo(b.Order));
                return sorted;
            }
        }

        /// <summary>Raised when an item is selected through <see cref="MenuItem.Invoke"/> and no item listener took it.</summary>
        public event EventHandler<MenuItem> ItemSelected;

        internal bool RaiseItemSelected(MenuItem item)
        {
            var handler = ItemSelected;
            if (handler == null)
            {
                return false;
            }
            handler(this, item);
            return true;
        }

        public bool HasVisibleItems
        {
            get { return items.Exists(i => i.IsVisible); }
        }

        public IMenuItem Add(Java.Lang.ICharSequence title)
        {
            return Add(0, 0, 0, title);
        }

        public IMenuItem Add(int titleRes)
        {
            return Add(0, 0, 0, titleRes);
        }

        public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title)
        {
            var item = new MenuItem(this, groupId, itemId, order, title?.ToString());
            items.Add(item);
            return item;
        }

        public IMenuItem Add(int groupId, int itemId, int order, int titleRes)
        {
            return Add(groupId, itemId, order, new Java.Lang.String(Context?.GetString(titleRes) ?? string.Empty));
        }

        public ISubMenu AddSubMenu(Java.Lang.ICharSequence title)
        {
            return AddSubMenu(0, 0, 0, title);
        }

        public ISubMenu AddSubMenu(int groupId, int itemId, int order, Java.Lang.ICharSequence title)
        {
            var item = (MenuItem)Add(groupId, itemId, order, title);
            var sub = new SubMenu(Context, item);
            item.SubMenuValue = sub;
            return sub;
        }

        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// This does nothing here, while on Android it closes the menu if it is open.
        /// </summary>
        public void Close()
        {
        }

        public IMenuItem FindItem(int id)
        {
            foreach (var item in items)
            {
                if (item.ItemId == id)
                {
                    return item;
                }
                var found = item.SubMenuValue?.FindItem(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The first visible item with this title (stand-in helper).</summary>
        public MenuItem FindItemByTitle(string title)
        {
            foreach (var item in Items)
            {
                if (string.Equals(item.TitleFormatted?.ToString(), title, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        public IMenuItem GetItem(int index)
        {
            return Items[index];
        }

        public void RemoveGroup(int groupId)
        {
            items.RemoveAll(i => i.GroupId == groupId);
        }

        /// <summary>
        /// Every item with this id is removed here, while Android removes only the first one it
        /// finds.
        /// </summary>
        public void RemoveItem(int id)
        {
            items.RemoveAll(i => i.ItemId == id);
        }

        /// <summary>
        /// The exclusive flag is ignored here, so checking one item never unchecks the others. On
        /// Android an exclusive group allows only one checked item.
        /// </summary>
        public void SetGroupCheckable(int group, bool checkable, bool exclusive)
        {
            items.FindAll(i => i.GroupId == group).ForEach(i => i.SetCheckable(checkable));
        }

        public void SetGroupEnabled(int group, bool enabled)
        {
            items.FindAll(i => i.GroupId == group).ForEach(i => i.SetEnabled(enabled));
        }

        public void SetGroupVisible(int group, bool visible)
        {
            items.FindAll(i => i.GroupId == group).ForEach(i => i.SetVisible(visible));
        }

        public int Size()
        {
            return items.Count;
        }

        public IContextMenu SetHeaderTitle(Java.Lang.ICharSequence title)
        {
            HeaderTitle = title?.ToString();
            return this;
        }

        public IContextMenu SetHeaderTitle(int titleRes)
        {
            HeaderTitle = Context?.GetString(titleRes);
            return this;
        }
    }

    public class SubMenu : Menu, ISubMenu
    {
        public SubMenu(Context context, MenuItem item) : base(context)
        {
            Item = item;
        }

        public IMenuItem Item { get; }

        ISubMenu ISubMenu.SetHeaderTitle(Java.Lang.ICharSequence title)
        {
            SetHeaderTitle(title);
            return this;
        }

        ISubMenu ISubMenu.SetHeaderTitle(int titleRes)
        {
            SetHeaderTitle(titleRes);
            return this;
        }

        /// <summary>
        /// The icon is dropped here, while Android sets it on this submenu's item in the parent
        /// menu.
        /// </summary>
        public ISubMenu SetIcon(int iconRes)
        {
            return this;
        }
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        private string title;
        private IMenuItemOnMenuItemClickListener clickListener;

        public MenuItem(Menu menu, int groupId, int itemId, int order, string title)
        {
            Menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            this.title = title;
        }

        public Menu Menu { get; }

        public int ItemId { get; }

        public int GroupId { get; }

        public int Order { get; }

        public string Title
        {
            get { return title; }
        }

        public Java.Lang.ICharSequence TitleFormatted
        {
            get { return title == null ? null : new Java.Lang.String(title); }
        }

        public Java.Lang.ICharSequence TitleCondensedFormatted
        {
            get { return TitleFormatted; }
        }

        public Drawable Icon { get; private set; }

        public bool IsVisible { get; private set; } = true;

        public bool IsEnabled { get; private set; } = true;

        public bool IsChecked { get; private set; }

        public bool IsCheckable { get; private set; }

        public bool HasSubMenu
        {
            get { return SubMenuValue != null; }
        }

        internal SubMenu SubMenuValue { get; set; }

        public ISubMenu SubMenu
        {
            get { return SubMenuValue; }
        }

        public View ActionView { get; private set; }

        public Intent Intent { get; private set; }

        public ShowAsAction ShowAsAction { get; private set; }

        /// <summary>Selects the item as a tap would: its own listener first, then the menu's ItemSelected. True when taken.</summary>
        public bool Invoke()
        {
            if (!IsEnabled)
            {
                return false;
            }
            if (clickListener != null && clickListener.OnMenuItemClick(this))
            {
                return true;
            }
            return Menu != null && Menu.RaiseItemSelected(this);
        }

        public IMenuItem SetTitle(Java.Lang.ICharSequence title)
        {
            this.title = title?.ToString();
            return this;
        }

        public IMenuItem SetTitle(int title)
        {
            this.title = Menu?.Context?.GetString(title);
            return this;
        }

        public IMenuItem SetIcon(int iconRes)
        {
            Icon = iconRes == 0 ? null : new ResourceDrawable(iconRes);
            return this;
        }

        public IMenuItem SetIcon(Drawable icon)
        {
            Icon = icon;
            return this;
        }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }

        public IMenuItem SetChecked(bool @checked)
        {
            IsChecked = @checked;
            return this;
        }

        public IMenuItem SetCheckable(bool checkable)
        {
            IsCheckable = checkable;
            return this;
        }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            return this;
        }

        public IMenuItem SetActionView(int resId)
        {
            ActionView = LayoutInflater.From(Menu?.Context).Inflate(resId, null);
            return this;
        }

        public IMenuItem SetIntent(Intent intent)
        {
            Intent = intent;
            return this;
        }

        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener)
        {
            clickListener = menuItemClickListener;
            return this;
        }

        public void SetShowAsAction(ShowAsAction actionEnum)
        {
            ShowAsAction = actionEnum;
        }

        public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum)
        {
            ShowAsAction = actionEnum;
            return this;
        }

        public override string ToString()
        {
            return title;
        }
    }

    /// <summary>Fills a menu from the app's embedded Resources/menu/&lt;name&gt;.xml.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public void Inflate(int menuRes, IMenu menu)
        {
            // As on Android, the menu's XML is read as an XML resource, so a <menu> kept under layout/ serves too.
            string folder = "menu";
            string name = Android.Content.Res.ResourceTable.NameOf("Menu", menuRes);
            if (name == null && (name = Android.Content.Res.ResourceTable.NameOf("Layout", menuRes)) != null)
            {
                folder = "layout";
            }
            if (name == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + menuRes.ToString("x") + " is not a menu");
            }
            var doc = Android.Content.Res.ResourceTable.LoadXml(folder, name);
            if (doc?.Root == null)
            {
                throw new InflateException("Menu file Resources/menu/" + name + ".xml is not in the app assembly");
            }
            Fill(doc.Root, menu, 0);
        }

        private void Fill(XElement element, IMenu menu, int groupId)
        {
            foreach (var child in element.Elements())
            {
                var attrs = new AttributeSet(child);
                switch (child.Name.LocalName)
                {
                    // Only the group's id is read here. Android also applies a group's
                    // checkableBehavior, visible, enabled and orderInCategory attributes to the
                    // items inside it.
                    case "group":
                        Fill(child, menu, attrs.GetIdResourceValue(0));
                        break;
                    case "item":
                        int id = attrs.GetIdResourceValue(0);
                        int order = attrs.GetAttributeIntValue(AttributeSet.AndroidNamespace, "orderInCategory", 0);
                        string title = AttributeSet.ResolveText(attrs.AndroidValue("title")) ?? string.Empty;
                        var sub = child.Element("menu");
                        IMenuItem item;
                        if (sub != null)
                        {
                            var subMenu = menu.AddSubMenu(groupId, id, order, new Java.Lang.String(title));
                            Fill(sub, subMenu, 0);
                            item = subMenu.Item;
                        }
                        else
                        {
                            item = menu.Add(groupId, id, order, new Java.Lang.String(title));
                        }
                        item.SetVisible(attrs.GetAttributeBooleanValue(AttributeSet.AndroidNamespace, "visible", true));
                        item.SetEnabled(attrs.GetAttributeBooleanValue(AttributeSet.AndroidNamespace, "enabled", true));
                        item.SetCheckable(attrs.GetAttributeBooleanValue(AttributeSet.AndroidNamespace, "checkable", false));
                        item.SetChecked(attrs.GetAttributeBooleanValue(AttributeSet.AndroidNamespace, "checked", false));
                        // Item attributes beyond these, such as showAsAction, actionLayout,
                        // actionViewClass and titleCondensed, are not read here, unlike Android's
                        // MenuInflater.
                        int icon = attrs.GetAttributeResourceValue(AttributeSet.AndroidNamespace, "icon", 0);
                        if (icon != 0)
                        {
                            item.SetIcon(icon);
                        }
                        break;
                }
            }
        }
    }
}
