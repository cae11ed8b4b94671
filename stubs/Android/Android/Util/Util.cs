// Stand-in for Android (Mono.Android): Android.Util (IAttributeSet, DisplayMetrics, TypedValue, Log...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject, IDisposable
    {
        int AttributeCount { get; }

        string GetAttributeName(int index);

        string GetAttributeValue(int index);

        string GetAttributeValue(string @namespace, string name);

        bool GetAttributeBooleanValue(string @namespace, string attribute, bool defaultValue);

        int GetAttributeIntValue(string @namespace, string attribute, int defaultValue);

        int GetAttributeResourceValue(string @namespace, string attribute, int defaultValue);

        int GetIdResourceValue(int defaultValue);

        string IdAttribute { get; }

        string ClassAttribute { get; }

        string StyleAttribute { get; }

        string PositionDescription { get; }
    }

    /// <summary>The attributes of one layout XML element (stand-in; "@+id/x" resolves through the app's Resource.Id).</summary>
    public class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        public const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        private readonly List<KeyValuePair<XName, string>> attributes = new List<KeyValuePair<XName, string>>();

        public AttributeSet(XElement element)
        {
            Element = element;
            if (element != null)
            {
                foreach (var a in element.Attributes())
                {
                    if (!a.IsNamespaceDeclaration)
                    {
                        attributes.Add(new KeyValuePair<XName, string>(a.Name, a.Value));
                    }
                }
            }
        }

        public XElement Element { get; }

        public int AttributeCount
        {
            get { return attributes.Count; }
        }

        public string GetAttributeName(int index)
        {
            return attributes[index].Key.LocalName;
        }

        public string GetAttributeValue(int index)
        {
            return attributes[index].Value;
        }

        public string GetAttributeValue(string @namespace, string name)
        {
            foreach (var pair in attributes)
            {
                // An attribute written without a namespace matches a request for any namespace
                // here, whereas a real AttributeSet matches the namespace exactly.
                if (pair.Key.LocalName == name && (@namespace == null || pair.Key.NamespaceName == @namespace || pair.Key.NamespaceName.Length == 0))
                {
                    return pair.Value;
                }
            }
            if (@namespace == AndroidNamespace)
            {
                return null;
            }
            // For any namespace other than android, a second pass accepts the name in any
            // namespace, so an app: request can return an attribute from another prefix.
            foreach (var pair in attributes)
            {
                if (pair.Key.LocalName == name)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>An android: attribute, or null.</summary>
        public string AndroidValue(string name)
        {
            return GetAttributeValue(AndroidNamespace, name);
        }

        public bool GetAttributeBooleanValue(string @namespace, string attribute, bool defaultValue)
        {
            string v = GetAttributeValue(@namespace, attribute);
            return v == null ? defaultValue : v == "true";
        }

        public int GetAttributeIntValue(string @namespace, string attribute, int defaultValue)
        {
            string v = GetAttributeValue(@namespace, attribute);
            return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public int GetAttributeResourceValue(string @namespace, string attribute, int defaultValue)
        {
            string v = GetAttributeValue(@namespace, attribute);
            int id = ResolveReference(v);
            return id == 0 ? defaultValue : id;
        }

        public int GetIdResourceValue(int defaultValue)
        {
            int id = ResolveReference(IdAttribute);
            return id == 0 ? defaultValue : id;
        }

        public string IdAttribute
        {
            get { return GetAttributeValue(AndroidNamespace, "id"); }
        }

        public string ClassAttribute
        {
            get { return GetAttributeValue(null, "class"); }
        }

        public string StyleAttribute
        {
            get { return GetAttributeValue(null, "style"); }
        }

        public string PositionDescription
        {
            get { return Element?.Name.LocalName; }
        }

        /// <summary>"@+id/x", "@id/x", "@layout/x", "@drawable/x", "@string/x"... to the app's resource value; 0 when unknown.</summary>
        public static int ResolveReference(string value)
        {
            if (string.IsNullOrEmpty(value) || value[0] != '@')
            {
                return 0;
            }
            string body = value.Substring(1).TrimStart('+');
            int slash = body.IndexOf('/');
            if (slash < 0)
            {
                return 0;
            }
            string type = body.Substring(0, slash);
            int colon = type.IndexOf(':');
            if (colon >= 0)
            {
                type = type.Substring(colon + 1);
            }
            string name = body.Substring(slash + 1);
            string kind = char.ToUpperInvariant(type[0]) + type.Substring(1);
            return Android.Content.Res.ResourceTable.IdOf(kind, name);
        }

        /// <summary>Text of an attribute: "@string/x" looked up, else the literal.</summary>
        public static string ResolveText(string value)
        {
            if (value != null && value.StartsWith("@string/", StringComparison.Ordinal))
            {
                int id = ResolveReference(value);
                return id == 0 ? value.Substring(8) : Android.Content.Res.ResourceTable.GetString(id);
            }
            return value;
        }

        public static int ParseSize(string value, int defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }
            if (value == "match_parent" || value == "fill_parent")
            {
                return -1;
            }
            if (value == "wrap_content")
            {
                return -2;
            }
            // Units are stripped but not scaled, so "16dp" and "16px" both give 16 and "12.5sp"
            // gives 12, whereas Android converts dp and sp through the display density.
            string digits = value.TrimEnd('d', 'p', 's', 'x', 'i');
            return float.TryParse(digits, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? (int)f : defaultValue;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        internal static readonly DisplayMetrics Default = new DisplayMetrics();

        public DisplayMetrics()
        {
            // Android's constructor leaves every field at zero until the system or setToDefaults
            // fills them, whereas this stub starts each instance as a fixed 1080 by 1920 screen.
            WidthPixels = 1080;
            HeightPixels = 1920;
            Density = 2.625f;
            ScaledDensity = 2.625f;
            DensityDpi = DisplayMetricsDensity.Xxhigh;
            Xdpi = 420;
            Ydpi = 420;
        }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density { get; set; }

        public float ScaledDensity { get; set; }

        public DisplayMetricsDensity DensityDpi { get; set; }

        public float Xdpi { get; set; }

        public float Ydpi { get; set; }

        public void SetTo(DisplayMetrics o)
        {
            WidthPixels = o.WidthPixels;
            HeightPixels = o.HeightPixels;
            Density = o.Density;
            ScaledDensity = o.ScaledDensity;
            DensityDpi = o.DensityDpi;
            Xdpi = o.Xdpi;
            Ydpi = o.Ydpi;
        }
    }

    public enum DisplayMetricsDensity
    {
        Low = 120,
        Medium = 160,
        Tv = 213,
        High = 240,
        Xhigh = 320,
        D420 = 420,
        Xxhigh = 480,
        Xxxhigh = 640,
        Default = 160
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }

    public class TypedValue : Java.Lang.Object
    {
        public int Data { get; set; }

        public int ResourceId { get; set; }

        public static float ApplyDimension([GeneratedEnum] ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            // A null metrics object falls back to the shared fixed default, so 10 dip gives 26.25,
            // whereas Android's applyDimension fails on null for any unit other than px.
            metrics = metrics ?? DisplayMetrics.Default;
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt:
                    return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In:
                    return value * metrics.Xdpi;
                case ComplexUnitType.Mm:
                    return value * metrics.Xdpi / 25.4f;
                default:
                    return value;
            }
        }
    }

    /// <summary>Android's log: kept in <see cref="Lines"/> (and written to the debug output).</summary>
    public static class Log
    {
        public static readonly List<string> Lines = new List<string>();

        private static int Write(string level, string tag, string msg)
        {
            string line = level + "/" + tag + ": " + msg;
            lock (Lines)
            {
                Lines.Add(line);
                // Only the newest 2000 lines are kept, and the oldest line is dropped first.
                if (Lines.Count > 2000)
                {
                    Lines.RemoveAt(0);
                }
            }
            System.Diagnostics.Debug.WriteLine(line);
            return line.Length;
        }

        public static int Debug(string tag, string msg)
        {
            return Write("D", tag, msg);
        }

        public static int Debug(string tag, string format, params object[] args)
        {
            return Write("D", tag, SafeFormat(format, args));
        }

        public static int Info(string tag, string msg)
        {
            return Write("I", tag, msg);
        }

        public static int Info(string tag, string format, params object[] args)
        {
            return Write("I", tag, SafeFormat(format, args));
        }

        public static int Error(string tag, string msg)
        {
            return Write("E", tag, msg);
        }

        public static int Error(string tag, string format, params object[] args)
        {
            return Write("E", tag, SafeFormat(format, args));
        }

        public static int Error(string tag, string msg, Java.Lang.Throwable tr)
        {
            return Write("E", tag, msg + " " + tr);
        }

        private static string SafeFormat(string format, object[] args)
        {
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                // A malformed format string is logged unformatted here, whereas Xamarin's
                // formatting overloads let the FormatException propagate.
                return format;
            }
        }
    }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags)
        {
            // The flags are ignored, and URL-safe characters are always accepted, but input
            // without its '=' padding throws FormatException here, whereas Android's Base64
            // decodes unpadded input.
            return Convert.FromBase64String(str.Replace('-', '+').Replace('_', '/').Trim());
        }

        public static byte[] Decode(byte[] input, Base64Flags flags)
        {
            return Decode(System.Text.Encoding.ASCII.GetString(input), flags);
        }
    }

    [Flags]
    public enum Base64Flags
    {
        Default = 0,
        NoPadding = 1,
        NoWrap = 2,
        Crlf = 4,
        UrlSafe = 8,
        NoClose = 16
    }
}
