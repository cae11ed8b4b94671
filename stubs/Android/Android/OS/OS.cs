// Stand-in for Android (Mono.Android): Android.OS (Bundle, Handler, Looper, Build, Environment...).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject, IDisposable
    {
    }

    public interface IBinder : IJavaObject, IDisposable
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            if (other != null)
            {
                foreach (var pair in other.values)
                {
                    values[pair.Key] = pair.Value;
                }
            }
        }

        public int Size()
        {
            return values.Count;
        }

        public bool IsEmpty
        {
            get { return values.Count == 0; }
        }

        public bool ContainsKey(string key)
        {
            return key != null && values.ContainsKey(key);
        }

        public void Remove(string key)
        {
            values.Remove(key);
        }

        public void Clear()
        {
            values.Clear();
        }

        public void PutAll(Bundle bundle)
        {
            if (bundle != null)
            {
                foreach (var pair in bundle.values)
                {
                    values[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>The raw stored value (stand-in helper).</summary>
        public object GetValue(string key)
        {
            return key != null && values.TryGetValue(key, out object value) ? value : null;
        }

        /// <summary>Stores a raw value (stand-in helper).</summary>
        public void PutValue(string key, object value)
        {
            values[key] = value;
        }

        public Java.Lang.Object Get(string key)
        {
            return Java.Lang.Object.FromObject(GetValue(key));
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            // Any stored value that is not a string comes back through its ToString() in this
            // stub, so an int stored as 5 gives "5", whereas Android's getString returns null for
            // a value of another type.
            return GetValue(key) as string ?? GetValue(key)?.ToString();
        }

        public string GetString(string key, string defaultValue)
        {
            // A key stored with a null value returns null here, whereas Android's getString(key,
            // defaultValue) returns defaultValue for a null value as well as for a missing key.
            return ContainsKey(key) ? GetString(key) : defaultValue;
        }

        public void PutInt(string key, int value)
        {
            values[key] = value;
        }

        public int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public int GetInt(string key, int defaultValue)
        {
            object value = GetValue(key);
            return value is int i ? i : defaultValue;
        }

        public void PutLong(string key, long value)
        {
            values[key] = value;
        }

        public long GetLong(string key)
        {
            return GetLong(key, 0);
        }

        public long GetLong(string key, long defaultValue)
        {
            object value = GetValue(key);
            // An int stored with PutInt is widened and returned here, whereas Android's getLong
            // returns the default for a value that is not a long.
            return value is long l ? l : value is int i ? i : defaultValue;
        }

        public double GetDouble(string key)
        {
            object value = GetValue(key);
            return value is double d ? d : 0;
        }

        public void PutFloat(string key, float value)
        {
            values[key] = value;
        }

        public float GetFloat(string key)
        {
            object value = GetValue(key);
            return value is float f ? f : 0;
        }

        public void PutBoolean(string key, bool value)
        {
            values[key] = value;
        }

        public bool GetBoolean(string key)
        {
            return GetBoolean(key, false);
        }

        public bool GetBoolean(string key, bool defaultValue)
        {
            object value = GetValue(key);
            return value is bool b ? b : defaultValue;
        }
    }

    public class PersistableBundle : Bundle
    {
    }

    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper Main = new Looper();

        private Looper()
        {
        }

        public static Looper MainLooper
        {
            get { return Main; }
        }

        public static void Prepare()
        {
        }

        /// <summary>
        /// Empty in this stub, so the call returns at once, whereas Android's Looper.loop blocks
        /// and runs the thread's message queue until the looper quits.
        /// </summary>
        public static void Loop()
        {
        }

        public Java.Lang.Thread Thread
        {
            get { return new Java.Lang.Thread(); }
        }
    }

    public class Message : Java.Lang.Object
    {
        public int What { get; set; }

        public Bundle Data { get; set; }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler()
        {
        }

        /// <summary>
        /// The looper argument is ignored, and every post from this handler goes to the same main
        /// queue, unlike Android, where the handler runs its messages on the given looper's thread.
        /// </summary>
        public Handler(Looper looper)
        {
        }

        public Handler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Looper Looper
        {
            get { return Looper.MainLooper; }
        }

        public bool Post(Action action)
        {
            MainThreadQueue.Post(action, this);
            return true;
        }

        public bool Post(Java.Lang.IRunnable r)
        {
            MainThreadQueue.Post(r.Run, r);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            MainThreadQueue.PostDelayed(action, delayMillis, this);
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis)
        {
            MainThreadQueue.PostDelayed(r.Run, delayMillis, r);
            return true;
        }
    }

    public enum BuildVersionCodes
    {
        Base = 1,
        Kitkat = 19,
        KitkatWatch = 20,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
        CurDevelopment = 10000
    }

    public static class Build
    {
        public static string Model { get; set; } = "Device";
        public static string Device { get; set; } = "standin";
        public static string Id { get; set; } = "STANDIN";

        public static class VERSION
        {
            /// <summary>
            /// Fixed at API 28 with release "9" and settable, whereas on a device these values come
            /// from the running system and are read-only.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;

            public static string Release { get; set; } = "9";
        }
    }

    public static class Environment
    {
        public static string DirectoryPictures = "Pictures";

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = new Java.IO.File(System.IO.Path.Combine(Android.App.Application.DataFolder, "sdcard"));
                dir.Mkdirs();
                return dir;
            }
        }
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime()
        {
            return MainThreadQueue.Now;
        }

        public static void Sleep(long ms)
        {
            System.Threading.Thread.Sleep((int)ms);
        }
    }

    public class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }

        public event EventHandler CancelEvent;

        public void Cancel()
        {
            if (!IsCanceled)
            {
                IsCanceled = true;
                CancelEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>Hands a result code back to whoever made it; with a handler the result is posted to the main queue.</summary>
    public class ResultReceiver : Java.Lang.Object, IParcelable
    {
        private readonly Handler handler;

        public ResultReceiver(Handler handler)
        {
            this.handler = handler;
        }

        public void Send(int resultCode, Bundle resultData)
        {
            if (handler == null)
            {
                OnReceiveResult(resultCode, resultData);
                return;
            }
            MainThreadQueue.Post(() => OnReceiveResult(resultCode, resultData));
        }

        protected virtual void OnReceiveResult(int resultCode, Bundle resultData)
        {
        }
    }
}
