// Stand-in for Android (Mono.Android): Android.Content.Intent, IntentFilter, ComponentName, BroadcastReceiver.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2,
        FromBackground = 4,
        DebugLogResolution = 8,
        ExcludeStoppedPackages = 16,
        IncludeStoppedPackages = 32,
        GrantPersistableUriPermission = 64,
        GrantPrefixUriPermission = 128,
        ReceiverRegisteredOnly = 1073741824,
        ReceiverReplacePending = 536870912,
        ReceiverForeground = 268435456,
        NoHistory = 1073741824,
        SingleTop = 536870912,
        NewTask = 268435456,
        MultipleTask = 134217728,
        ClearTop = 67108864,
        ForwardResult = 33554432,
        PreviousIsTop = 16777216,
        ExcludeFromRecents = 8388608,
        BroughtToFront = 4194304,
        ResetTaskIfNeeded = 2097152,
        LaunchedFromHistory = 1048576,
        ClearWhenTaskReset = 524288,
        NewDocument = 524288,
        NoUserAction = 262144,
        ReorderToFront = 131072,
        NoAnimation = 65536,
        ClearTask = 32768,
        TaskOnHome = 16384,
        RetainInRecents = 8192,
        LaunchAdjacent = 4096
    }

    public class Intent : Java.Lang.Object, IParcelable, Java.Lang.ICloneable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public const string ExtraLocalOnly = "android.intent.extra.LOCAL_ONLY";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        private readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            SetClass(packageContext, type);
        }

        public Intent(Context packageContext, Java.Lang.Class cls) : this(packageContext, cls.Type)
        {
        }

        public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type)
        {
            Action = action;
            Data = uri;
            SetClass(packageContext, type);
        }

        public Intent(Intent o)
        {
            if (o != null)
            {
                Action = o.Action;
                Data = o.Data;
                Type = o.Type;
                Flags = o.Flags;
                ComponentType = o.ComponentType;
                Component = o.Component;
                ClipData = o.ClipData;
                categories.AddRange(o.categories);
                if (o.Extras != null)
                {
                    // Package is not copied here; Android's copy constructor copies the package as
                    // well.
                    ExtrasBundle = new Bundle(o.Extras);
                }
            }
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString
        {
            get { return Data?.ToString(); }
        }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        public string Package { get; set; }

        public ClipData ClipData { get; set; }

        public ComponentName Component { get; set; }

        /// <summary>The .NET type this explicit intent names (stand-in helper).</summary>
        public Type ComponentType { get; set; }

        public ICollection<string> Categories
        {
            get { return categories; }
        }

        private Bundle ExtrasBundle { get; set; }

        public Bundle Extras
        {
            get { return ExtrasBundle; }
        }

        private Bundle EnsureExtras()
        {
            if (ExtrasBundle == null)
            {
                ExtrasBundle = new Bundle();
            }
            return ExtrasBundle;
        }

        public object Clone()
        {
            return new Intent(this);
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            // Duplicates are kept, because this stub uses a list; Android keeps categories in a
            // set.
            categories.Add(category);
            return this;
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            ComponentType = type;
            // packageContext is ignored, and the package always comes from PackageNameValue;
            // Android takes the package name from packageContext.
            Component = type == null ? null : new ComponentName(Android.Content.PM.PackageManager.PackageNameValue, type.FullName);
            return this;
        }

        public Intent SetClass(Context packageContext, Java.Lang.Class cls)
        {
            return SetClass(packageContext, cls.Type);
        }

        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm)
        {
            if (Component != null)
            {
                return Component;
            }
            // pm is ignored here, and an explicit component is returned without checking that it
            // exists; Android queries the package manager and gives null when nothing matches.
            return Android.App.ActivityStack.CanHandleExternally(this) ? new ComponentName("android", Action ?? "external") : null;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title)
        {
            return CreateChooser(target, title?.ToString());
        }

        public bool HasExtra(string name)
        {
            return ExtrasBundle != null && ExtrasBundle.ContainsKey(name);
        }

        public Intent PutExtras(Bundle extras)
        {
            EnsureExtras().PutAll(extras);
            return this;
        }

        public Intent PutExtras(Intent src)
        {
            EnsureExtras().PutAll(src?.Extras);
            return this;
        }

        private Intent Put(string name, object value)
        {
            EnsureExtras().PutValue(name, value);
            return this;
        }

        private object Get(string name)
        {
            return ExtrasBundle?.GetValue(name);
        }

        public Intent PutExtra(string name, string value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, int value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, long value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, bool value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, double value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, float value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, short value)
        {
            // In this stub the short is widened to int, so GetIntExtra reads it back; Android
            // stores a short, and getIntExtra returns the default for it.
            return Put(name, (int)value);
        }

        public Intent PutExtra(string name, char value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, byte[] value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, string[] value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, int[] value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, long[] value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, bool[] value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, Bundle value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, IParcelable[] value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, Java.IO.ISerializable value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, Java.Lang.ICharSequence value)
        {
            // Only the text is kept; Android stores the CharSequence itself, spans included.
            return Put(name, value?.ToString());
        }

        public Intent PutStringArrayListExtra(string name, IList<string> value)
        {
            return Put(name, value == null ? null : new List<string>(value));
        }

        public string GetStringExtra(string name)
        {
            object value = Get(name);
            return value as string ?? (value is Java.Lang.ICharSequence cs ? cs.ToString() : null);
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            object value = Get(name);
            return value is int i ? i : defaultValue;
        }

        public long GetLongExtra(string name, long defaultValue)
        {
            object value = Get(name);
            // An int extra is accepted here as a long; Android's getLongExtra returns the default
            // for an int value.
            return value is long l ? l : value is int i ? i : defaultValue;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            object value = Get(name);
            return value is bool b ? b : defaultValue;
        }

        public IList<string> GetStringArrayListExtra(string name)
        {
            return Get(name) as IList<string>;
        }

        public Java.Lang.Object GetParcelableExtra(string name)
        {
            return Get(name) as Java.Lang.Object;
        }

        public IParcelable[] GetParcelableArrayExtra(string name)
        {
            return Get(name) as IParcelable[];
        }

        public IList<IParcelable> GetParcelableArrayListExtra(string name)
        {
            return Get(name) as IList<IParcelable>;
        }

        public override string ToString()
        {
            return "Intent { act=" + Action + " cmp=" + (ComponentType?.FullName ?? Component?.ClassName) + " dat=" + Data + " typ=" + Type + " }";
        }
    }

    public sealed class ComponentName : Java.Lang.Object, IParcelable
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public ComponentName(Context pkg, string cls) : this(pkg?.PackageName, cls)
        {
        }

        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName, cls.FullName)
        {
        }

        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg?.PackageName, cls.Name)
        {
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public string FlattenToString()
        {
            return PackageName + "/" + ClassName;
        }

        public override string ToString()
        {
            return "ComponentInfo{" + FlattenToString() + "}";
        }
    }

    public class IntentFilter : Java.Lang.Object, IParcelable
    {
        private readonly List<string> actions = new List<string>();
        private readonly List<string> categories = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public IntentFilter(string action, string dataType)
        {
            // dataType is ignored in this stub; Android adds it to the filter, and then only
            // intents with a matching type match.
            AddAction(action);
        }

        public int Priority { get; set; }

        public void AddAction(string action)
        {
            if (action != null)
            {
                actions.Add(action);
            }
        }

        public void AddCategory(string category)
        {
            categories.Add(category);
        }

        public bool Matches(Intent intent)
        {
            // Only the action is checked here, so categories and data never affect a match;
            // Android also matches the intent's categories and data against the filter.
            return intent != null && (actions.Count == 0 || actions.Contains(intent.Action));
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract void OnReceive(Context context, Intent intent);

        public int ResultCode { get; set; }

        public string ResultData { get; set; }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException()
        {
        }

        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Java.Lang
{
    public interface ICloneable : Android.Runtime.IJavaObject, IDisposable
    {
    }
}
