// Stand-in for Android (Mono.Android): Android.Views.LayoutInflater, building view trees from the app's embedded layout XML.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        protected LayoutInflater(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; }

        public IFactory Factory { get; set; }

        public static LayoutInflater From(Context context)
        {
            // A null context falls back to the application context here, while Android's
            // LayoutInflater.from throws on a null context.
            if (context is Android.App.Activity activity)
            {
                return activity.LayoutInflater;
            }
            return new LayoutInflater(context ?? Android.App.Application.Context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var builtIn = BuiltInLayout(resource);
            if (builtIn != null)
            {
                return Finish(builtIn, root, attachToRoot);
            }
            string name = Android.Content.Res.ResourceTable.NameOf("Layout", resource);
            if (name == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " is not a layout");
            }
            var doc = Android.Content.Res.ResourceTable.LoadXml("layout", name);
            if (doc?.Root == null)
            {
                throw new InflateException("Layout file Resources/layout/" + name + ".xml is not in the app assembly");
            }
            return Inflate(doc.Root, root, attachToRoot);
        }

        public View Inflate(System.Xml.XmlReader parser, ViewGroup root)
        {
            return Inflate(XElement.Load(parser), root, root != null);
        }

        /// <summary>Inflates a layout element (stand-in helper).</summary>
        public View Inflate(XElement element, ViewGroup root, bool attachToRoot)
        {
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                InflateChildren(element, root);
                return root;
            }
            var view = CreateViewFromElement(element, root);
            if (view is ViewGroup group)
            {
                InflateChildren(element, group);
            }
            view.NotifyFinishInflate();
            return Finish(view, root, attachToRoot, new AttributeSet(element));
        }

        private View Finish(View view, ViewGroup root, bool attachToRoot, AttributeSet attrs = null)
        {
            if (root != null)
            {
                var lp = attrs == null ? view.LayoutParameters : root.GenerateLayoutParams(attrs);
                if (attachToRoot)
                {
                    root.AddView(view, lp);
                    return root;
                }
                if (lp != null)
                {
                    view.LayoutParameters = lp;
                }
            }
            return view;
        }

        private void InflateChildren(XElement parentElement, ViewGroup parent)
        {
            foreach (var child in parentElement.Elements())
            {
                string tag = child.Name.LocalName;
                // Here <requestFocus> and <tag> are skipped. Android gives focus to the enclosing
                // view for the first and sets a keyed tag on it for the second.
                if (tag == "requestFocus" || tag == "tag")
                {
                    continue;
                }
                if (tag == "include")
                {
                    InflateInclude(child, parent);
                    continue;
                }
                // A nested <merge> has its children added straight to the parent here, whereas
                // Android throws an InflateException because <merge /> must be the root element.
                if (tag == "merge")
                {
                    InflateChildren(child, parent);
                    continue;
                }
                var view = CreateViewFromElement(child, parent);
                if (view is ViewGroup group)
                {
                    InflateChildren(child, group);
                }
                var attrs = new AttributeSet(child);
                parent.AddView(view, parent.GenerateLayoutParams(attrs));
                // Here onFinishInflate runs after the child has been added to its parent, while
                // Android calls it before addView.
                view.NotifyFinishInflate();
            }
        }

        private void InflateInclude(XElement include, ViewGroup parent)
        {
            string layout = (string)include.Attribute("layout");
            int id = AttributeSet.ResolveReference(layout);
            if (id == 0)
            {
                throw new InflateException("<include> names an unknown layout: " + layout);
            }
            string name = Android.Content.Res.ResourceTable.NameOf("Layout", id);
            var doc = Android.Content.Res.ResourceTable.LoadXml("layout", name);
            if (doc?.Root == null)
            {
                throw new InflateException("Layout file Resources/layout/" + name + ".xml is not in the app assembly");
            }
            if (doc.Root.Name.LocalName == "merge")
            {
                InflateChildren(doc.Root, parent);
                return;
            }
            var view = Inflate(doc.Root, parent, false);
            var includeAttrs = new AttributeSet(include);
            int overrideId = includeAttrs.GetIdResourceValue(0);
            if (overrideId != 0)
            {
                view.Id = overrideId;
            }
            string visibility = includeAttrs.AndroidValue("visibility");
            if (visibility != null)
            {
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            if (includeAttrs.AndroidValue("layout_width") != null && includeAttrs.AndroidValue("layout_height") != null)
            {
                view.LayoutParameters = parent.GenerateLayoutParams(includeAttrs);
            }
            parent.AddView(view);
        }

        /// <summary>Creates one view for an element: the (Context, IAttributeSet) constructor, else (Context).</summary>
        public View CreateViewFromElement(XElement element, ViewGroup parent)
        {
            string name = element.Name.LocalName;
            if (name == "view")
            {
                name = (string)element.Attribute("class") ?? "View";
            }
            var attrs = new AttributeSet(element);
            View view = null;
            if (Factory != null)
            {
                view = Factory.OnCreateView(name, Context, attrs);
            }
            if (view == null && Context is Android.App.Activity activity)
            {
                view = activity.OnCreateView(parent, name, Context, attrs);
            }
            if (view == null)
            {
                var type = ResolveViewType(name);
                // An unknown tag becomes a FrameLayout (when it has child elements) or a plain
                // View here, while Android throws an InflateException for a class it cannot load.
                if (type == null)
                {
                    type = element.HasElements ? typeof(FrameLayout) : typeof(View);
                }
                view = Construct(type, attrs);
            }
            if (view.Attributes == null)
            {
                view.ApplyInflatedAttributes(attrs);
            }
            return view;
        }

        private View Construct(Type type, AttributeSet attrs)
        {
            try
            {
                var withAttrs = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
                if (withAttrs != null)
                {
                    return (View)withAttrs.Invoke(new object[] { Context, attrs });
                }
                // The (Context) constructor is a fallback of this stub. Android's inflater uses
                // only the (Context, AttributeSet) constructor and throws when it is missing.
                var plain = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
                if (plain != null)
                {
                    return (View)plain.Invoke(new object[] { Context });
                }
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            throw new InflateException("Binary XML: error inflating class " + type.FullName + ": no (Context, IAttributeSet) or (Context) constructor");
        }

        /// <summary>The view type of a layout tag: Android.Widget/Views/Webkit for plain names, a full name (any case) for dotted ones.</summary>
        public static Type ResolveViewType(string name)
        {
            lock (TypeCache)
            {
                if (TypeCache.TryGetValue(name, out Type cached))
                {
                    return cached;
                }
            }
            Type found = null;
            var candidates = new List<string>();
            if (name.IndexOf('.') < 0)
            {
                candidates.Add("Android.Widget." + name);
                candidates.Add("Android.Views." + name);
                candidates.Add("Android.Webkit." + name);
            }
            else
            {
                candidates.Add(name);
            }
            // Type names match here regardless of case, while Android resolves layout class names
            // case-sensitively.
            foreach (var candidate in candidates)
            {
                found = typeof(View).Assembly.GetType(candidate, false, true);
                if (found != null && typeof(View).IsAssignableFrom(found))
                {
                    break;
                }
                found = null;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }
                    var t = assembly.GetType(candidate, false, true);
                    if (t != null && typeof(View).IsAssignableFrom(t))
                    {
                        found = t;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            // A dotted name that was not found falls back to any concrete View subclass with the
            // same short name in any loaded assembly. Android throws for a fully qualified class
            // it cannot load.
            if (found == null && name.IndexOf('.') >= 0)
            {
                string shortName = name.Substring(name.LastIndexOf('.') + 1);
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = Array.FindAll(e.Types, t => t != null);
                    }
                    foreach (var t in types)
                    {
                        if (string.Equals(t.Name, shortName, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(t) && !t.IsAbstract)
                        {
                            found = t;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            lock (TypeCache)
            {
                TypeCache[name] = found;
            }
            return found;
        }

        /// <summary>
        /// Framework list-item layouts are built in code as bare views that carry only the
        /// text1/text2 ids. The padding and text styling of Android's own layout XML are absent.
        /// </summary>
        private View BuiltInLayout(int resource)
        {
            switch (resource)
            {
                case Android.Resource.Layout.SimpleListItem1:
                case Android.Resource.Layout.SimpleSpinnerItem:
                case Android.Resource.Layout.SimpleSpinnerDropDownItem:
                case Android.Resource.Layout.SimpleDropDownItem1Line:
                case Android.Resource.Layout.SelectDialogItem:
                    return new TextView(Context) { Id = Android.Resource.Id.Text1 };
                case Android.Resource.Layout.SimpleListItemChecked:
                case Android.Resource.Layout.SimpleListItemSingleChoice:
                case Android.Resource.Layout.SimpleListItemMultipleChoice:
                    return new CheckedTextView(Context) { Id = Android.Resource.Id.Text1 };
                case Android.Resource.Layout.SimpleListItem2:
                    var two = new LinearLayout(Context) { Orientation = Orientation.Vertical };
                    two.AddView(new TextView(Context) { Id = Android.Resource.Id.Text1 });
                    two.AddView(new TextView(Context) { Id = Android.Resource.Id.Text2 });
                    return two;
                default:
                    return null;
            }
        }

        public interface IFactory : IJavaObject, IDisposable
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }
    }

    public partial class View
    {
        /// <summary>Applies the layout attributes to a view whose constructor did not take them (stand-in helper).</summary>
        internal void ApplyInflatedAttributes(AttributeSet attrs)
        {
            ApplyAttributes(attrs);
        }
    }
}

namespace Android
{
    /// <summary>Android's own resources (android.R).</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
            public const int Home = 16908332;
            public const int List = 16908298;
            public const int Empty = 16908292;
            public const int Title = 16908310;
            public const int Message = 16908299;
            public const int Icon = 16908294;
            public const int Edit = 16908291;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
            public const int SimpleListItemChecked = 17367045;
            public const int SimpleListItemSingleChoice = 17367055;
            public const int SimpleListItemMultipleChoice = 17367056;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleDropDownItem1Line = 17367050;
            public const int SelectDialogItem = 17367057;
        }

        public static class Color
        {
            public const int Transparent = 17170445;
            public const int White = 17170443;
            public const int Black = 17170444;
        }

        public static class Drawable
        {
        }

        public static class Attribute
        {
        }

        public static class Style
        {
        }

        public static class String
        {
            public const int Ok = 17039370;
            public const int Cancel = 17039360;
        }
    }
}
