// Stand-in for Android (Mono.Android): Android.Content.Res (Resources, ColorStateList, AssetManager) and the app's resource table.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content.Res
{
    /// <summary>
    /// Reads the app's generated <c>&lt;App&gt;.Resource</c> class (nested Layout, Id, Drawable, Color, Menu, Mipmap, String)
    /// and the XML files embedded in the app assembly as <c>Resources/&lt;kind&gt;/&lt;name&gt;.xml</c> (stand-in, not an Android type).
    /// </summary>
    public static class ResourceTable
    {
        private static readonly object Gate = new object();
        private static Assembly appAssembly;
        private static Dictionary<string, Dictionary<int, string>> byValue;
        private static Dictionary<string, Dictionary<string, int>> byName;
        private static Dictionary<string, string> strings;
        private static Dictionary<string, string> colors;

        /// <summary>The app assembly; when not set, the assembly of the running Application or of the first Activity.</summary>
        public static Assembly AppAssembly
        {
            get
            {
                if (appAssembly == null)
                {
                    var app = Android.App.Application.Current;
                    if (app != null && app.GetType().Assembly != typeof(ResourceTable).Assembly)
                    {
                        return app.GetType().Assembly;
                    }
                    var activity = Android.App.ActivityStack.Top;
                    if (activity != null && activity.GetType().Assembly != typeof(ResourceTable).Assembly)
                    {
                        return activity.GetType().Assembly;
                    }
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (FindResourceClass(assembly) != null)
                        {
                            return assembly;
                        }
                    }
                }
                return appAssembly;
            }
            set
            {
                lock (Gate)
                {
                    appAssembly = value;
                    byValue = null;
                    byName = null;
                    strings = null;
                    colors = null;
                }
            }
        }

        private static Type FindResourceClass(Assembly assembly)
        {
            if (assembly == null || assembly.IsDynamic)
            {
                return null;
            }
            string name = assembly.GetName().Name;
            var type = assembly.GetType(name + ".Resource", false);
            if (type != null)
            {
                return type;
            }
            try
            {
                foreach (var t in assembly.GetTypes())
                {
                    if (t.Name == "Resource" && t.GetNestedType("Layout") != null && t.GetNestedType("Id") != null)
                    {
                        return t;
                    }
                }
            }
            catch (ReflectionTypeLoadException)
            {
            }
            return null;
        }

        private static void EnsureMaps()
        {
            lock (Gate)
            {
                if (byValue != null)
                {
                    return;
                }
                var values = new Dictionary<string, Dictionary<int, string>>(StringComparer.OrdinalIgnoreCase);
                var names = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);
                var resource = FindResourceClass(AppAssembly);
                if (resource != null)
                {
                    foreach (var nested in resource.GetNestedTypes())
                    {
                        var v = new Dictionary<int, string>();
                        var n = new Dictionary<string, int>();
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (field.FieldType == typeof(int))
                            {
                                int value = (int)field.GetValue(null);
                                if (!v.ContainsKey(value))
                                {
                                    v[value] = field.Name;
                                }
                                n[field.Name] = value;
                            }
                        }
                        values[nested.Name] = v;
                        names[nested.Name] = n;
                    }
                }
                byValue = values;
                byName = names;
            }
        }

        /// <summary>The name of a resource id of a kind ("Layout", "Id", "Drawable", ...), or null.</summary>
        public static string NameOf(string kind, int id)
        {
            EnsureMaps();
            return byValue.TryGetValue(kind, out var map) && map.TryGetValue(id, out string name) ? name : null;
        }

        /// <summary>The name of an id in any kind, or null.</summary>
        public static string NameOfAny(int id)
        {
            EnsureMaps();
            foreach (var map in byValue.Values)
            {
                if (map.TryGetValue(id, out string name))
                {
                    return name;
                }
            }
            return null;
        }

        /// <summary>The value of a named resource of a kind, or 0.</summary>
        public static int IdOf(string kind, string name)
        {
            EnsureMaps();
            if (name == null || !byName.TryGetValue(kind, out var map))
            {
                return 0;
            }
            if (map.TryGetValue(name, out int value))
            {
                return value;
            }
            foreach (var pair in map)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }
            return 0;
        }

        /// <summary>Loads an embedded resource file "Resources/&lt;folder&gt;/&lt;name&gt;.xml" from the app assembly, or null.</summary>
        public static XDocument LoadXml(string folder, string name)
        {
            var assembly = AppAssembly;
            if (assembly == null || name == null)
            {
                return null;
            }
            string wanted = "Resources/" + folder + "/" + name + ".xml";
            string found = null;
            foreach (var resourceName in assembly.GetManifestResourceNames())
            {
                string normal = resourceName.Replace('\\', '/');
                if (string.Equals(normal, wanted, StringComparison.OrdinalIgnoreCase) || normal.EndsWith("/" + wanted, StringComparison.OrdinalIgnoreCase))
                {
                    found = resourceName;
                    break;
                }
            }
            if (found == null)
            {
                return null;
            }
            using (var stream = assembly.GetManifestResourceStream(found))
            {
                return XDocument.Load(stream);
            }
        }

        private static Dictionary<string, string> LoadValues(string element)
        {
            var result = new Dictionary<string, string>();
            var doc = LoadXml("values", element == "string" ? "strings" : "colors");
            if (doc?.Root != null)
            {
                foreach (var e in doc.Root.Elements(element))
                {
                    string name = (string)e.Attribute("name");
                    if (name != null)
                    {
                        result[name] = e.Value;
                    }
                }
            }
            return result;
        }

        public static string GetString(int id)
        {
            string name = NameOf("String", id);
            if (name == null)
            {
                return null;
            }
            lock (Gate)
            {
                if (strings == null)
                {
                    strings = LoadValues("string");
                }
                return strings.TryGetValue(name, out string value) ? value.Replace("\\'", "'").Replace("\\n", "\n") : name;
            }
        }

        public static int GetColor(int id)
        {
            string name = NameOf("Color", id);
            if (name == null)
            {
                return unchecked((int)0xFF000000);
            }
            lock (Gate)
            {
                if (colors == null)
                {
                    colors = LoadValues("color");
                }
                if (!colors.TryGetValue(name, out string value))
                {
                    return unchecked((int)0xFF000000);
                }
                for (int i = 0; i < 5 && value.StartsWith("@color/", StringComparison.Ordinal); i++)
                {
                    if (!colors.TryGetValue(value.Substring(7), out value))
                    {
                        return unchecked((int)0xFF000000);
                    }
                }
                try
                {
                    return Android.Graphics.Color.ParseColor(value).ToArgb();
                }
                catch (Exception)
                {
                    return unchecked((int)0xFF000000);
                }
            }
        }
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources System = new Resources();

        public virtual Android.Util.DisplayMetrics DisplayMetrics
        {
            get { return Android.Util.DisplayMetrics.Default; }
        }

        /// <summary>
        /// Each read builds a fresh Configuration with the default locale and portrait orientation,
        /// where Android reports the device's current configuration.
        /// </summary>
        public virtual Configuration Configuration
        {
            get { return new Configuration(); }
        }

        /// <summary>
        /// Only an id missing from the generated resource class throws. An id that is there but has
        /// no entry in the embedded strings file returns the resource's own name, where Android
        /// would return its text.
        /// </summary>
        public string GetString(int id)
        {
            string value = ResourceTable.GetString(id);
            if (value == null)
            {
                throw new NotFoundException("String resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture));
            }
            return value;
        }

        /// <summary>
        /// Arguments become strings before formatting, so %d or %x print the argument's string
        /// form, where Java formats the number or throws when given a string.
        /// </summary>
        public string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            string format = GetString(id);
            var args = new object[formatArgs?.Length ?? 0];
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = formatArgs[i]?.ToString();
            }
            return Java.Lang.StringFormat.Format(format, args);
        }

        /// <summary>
        /// Returns plain text: XElement.Value drops any markup inside the string element, unlike
        /// Android's styled CharSequence.
        /// </summary>
        public Java.Lang.ICharSequence GetText(int id)
        {
            return new Java.Lang.String(GetString(id));
        }

        /// <summary>
        /// An id not in the generated Color class, a missing entry or an unparsable value gives
        /// opaque black instead of the NotFoundException Android throws. The theme overload ignores
        /// its theme.
        /// </summary>
        public int GetColor(int id)
        {
            return ResourceTable.GetColor(id);
        }

        public int GetColor(int id, Theme theme)
        {
            return ResourceTable.GetColor(id);
        }

        /// <summary>
        /// Any colour state list resource reduces to one colour for every state. Android parses the
        /// selector file and picks a colour per state.
        /// </summary>
        public ColorStateList GetColorStateList(int id)
        {
            return ColorStateList.ValueOf(new Android.Graphics.Color(GetColor(id)));
        }

        public ColorStateList GetColorStateList(int id, Theme theme)
        {
            return GetColorStateList(id);
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            return new Android.Graphics.Drawables.ResourceDrawable(id);
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme)
        {
            return GetDrawable(id);
        }

        /// <summary>
        /// Always false for any id, where Android reads the bool resource and throws
        /// NotFoundException for an unknown id.
        /// </summary>
        public bool GetBoolean(int id)
        {
            return false;
        }

        public class Theme : Java.Lang.Object
        {
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException()
            {
            }

            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;

        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3
    }

    public class ColorStateList : Java.Lang.Object
    {
        /// <summary>
        /// The states are ignored and the first colour becomes the default whatever its state set,
        /// and an empty array gives 0. Android takes the colour of the first empty (wildcard) state
        /// set when there is one.
        /// </summary>
        public ColorStateList(int[][] states, int[] colors)
        {
            DefaultColor = colors != null && colors.Length > 0 ? colors[0] : 0;
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color)
        {
            return new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
        }

        public override string ToString()
        {
            return "ColorStateList{" + new Android.Graphics.Color(DefaultColor) + "}";
        }
    }

    /// <summary>Assets: files embedded in the app assembly under "Assets/", else files in an "Assets" folder beside it.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public System.IO.Stream Open(string fileName)
        {
            var assembly = ResourceTable.AppAssembly;
            if (assembly != null)
            {
                foreach (var name in assembly.GetManifestResourceNames())
                {
                    string normal = name.Replace('\\', '/');
                    if (normal.EndsWith("Assets/" + fileName, StringComparison.OrdinalIgnoreCase) || normal.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        return assembly.GetManifestResourceStream(name);
                    }
                }
                string beside = global::System.IO.Path.Combine(global::System.IO.Path.GetDirectoryName(assembly.Location) ?? ".", "Assets", fileName);
                if (global::System.IO.File.Exists(beside))
                {
                    return global::System.IO.File.OpenRead(beside);
                }
            }
            throw new Java.IO.FileNotFoundException(fileName);
        }

        public System.IO.Stream Open(string fileName, Access accessMode)
        {
            return Open(fileName);
        }

        /// <summary>
        /// Always empty, where Android lists the asset names under the path.
        /// </summary>
        public string[] List(string path)
        {
            return new string[0];
        }
    }

    public enum Access
    {
        Unknown = 0,
        Random = 1,
        Streaming = 2,
        Buffer = 3
    }
}

namespace Java.Lang
{
    /// <summary>Java's String.format conversions (%s, %d, %1$s...) for resource strings.</summary>
    public static class StringFormat
    {
        public static string Format(string format, params object[] args)
        {
            if (format == null)
            {
                return null;
            }
            var sb = new global::System.Text.StringBuilder();
            int next = 0;
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (c != '%' || i + 1 >= format.Length)
                {
                    sb.Append(c);
                    continue;
                }
                int j = i + 1;
                if (format[j] == '%')
                {
                    sb.Append('%');
                    i = j;
                    continue;
                }
                if (format[j] == 'n')
                {
                    sb.Append('\n');
                    i = j;
                    continue;
                }
                int argIndex = -1;
                int k = j;
                while (k < format.Length && char.IsDigit(format[k]))
                {
                    k++;
                }
                if (k < format.Length && format[k] == '$' && k > j)
                {
                    argIndex = int.Parse(format.Substring(j, k - j), CultureInfo.InvariantCulture) - 1;
                    j = k + 1;
                }
                // Flags, width and precision between % and the conversion letter are skipped, so
                // %05d prints its argument unpadded, unlike Java.
                while (j < format.Length && !char.IsLetter(format[j]))
                {
                    j++;
                }
                if (j >= format.Length)
                {
                    sb.Append(format.Substring(i));
                    break;
                }
                int index = argIndex >= 0 ? argIndex : next++;
                // A missing argument prints nothing, where Java throws
                // MissingFormatArgumentException.
                sb.Append(index < args.Length ? args[index] : string.Empty);
                i = j;
            }
            return sb.ToString();
        }
    }
}
