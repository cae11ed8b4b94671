// Stand-in for Android (Mono.Android): Java.Lang.Object, the base of every bound Java type.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        private static long nextHandle = 1;
        private IntPtr handle;

        public Object()
        {
            // Handle is a number from a static counter, not a JNI reference to a Java peer as in
            // Mono.Android.
            handle = new IntPtr(System.Threading.Interlocked.Increment(ref nextHandle));
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            this.handle = handle == IntPtr.Zero ? new IntPtr(System.Threading.Interlocked.Increment(ref nextHandle)) : handle;
        }

        public IntPtr Handle
        {
            get { return handle; }
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            // Disposing only sets the flag and Handle keeps its value, whereas Mono.Android
            // releases the Java reference and Handle reads zero afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public virtual Java.Lang.Class Class
        {
            get { return new Java.Lang.Class(GetType()); }
        }

        public object ToNative()
        {
            if (this is JavaObjectWrapper wrapper)
            {
                return wrapper.Value;
            }
            return this;
        }

        public static Object FromObject(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object javaObject)
            {
                return javaObject;
            }
            if (value is string s)
            {
                return new Java.Lang.String(s);
            }
            return new JavaObjectWrapper(value);
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new Java.Lang.String(value);
        }

        public static implicit operator Object(int value)
        {
            return new Java.Lang.Integer(value);
        }

        public static implicit operator Object(long value)
        {
            return new Java.Lang.Long(value);
        }

        public static implicit operator Object(bool value)
        {
            return new Java.Lang.Boolean(value);
        }

        public static implicit operator Object(double value)
        {
            return new Java.Lang.Double(value);
        }

        public static implicit operator Object(float value)
        {
            return new Java.Lang.Float(value);
        }

        public static explicit operator string(Object value)
        {
            return value?.ToString();
        }

        public static explicit operator int(Object value)
        {
            return value is Integer i ? i.IntValue() : Convert.ToInt32(value?.ToNative());
        }

        public static explicit operator long(Object value)
        {
            return Convert.ToInt64(value?.ToNative());
        }

        public static explicit operator bool(Object value)
        {
            return Convert.ToBoolean(value?.ToNative());
        }

        public static explicit operator double(Object value)
        {
            return Convert.ToDouble(value?.ToNative());
        }
    }

    /// <summary>Holds a plain .NET value where the Java API takes a Java.Lang.Object.</summary>
    public class JavaObjectWrapper : Object
    {
        public JavaObjectWrapper(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString()
        {
            return Value?.ToString();
        }

        public override bool Equals(object obj)
        {
            return obj is JavaObjectWrapper other ? Equals(Value, other.Value) : Equals(Value, obj);
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }
    }

    public class Class : Object
    {
        public Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public string Name
        {
            // Gives the .NET type's full name, not the Java class name that the real class
            // returns.
            get { return Type.FullName; }
        }
    }

    public interface ICharSequence : IJavaObject, IDisposable, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public sealed class String : Object, ICharSequence, IComparable
    {
        private readonly string value;

        public String()
        {
            value = string.Empty;
        }

        public String(string value)
        {
            this.value = value ?? string.Empty;
        }

        public String(char[] value)
        {
            this.value = new string(value);
        }

        public String(byte[] bytes)
        {
            value = System.Text.Encoding.UTF8.GetString(bytes);
        }

        public String(byte[] bytes, string charsetName)
        {
            // An unknown charset name throws ArgumentException from .NET, not Java's
            // UnsupportedEncodingException.
            value = System.Text.Encoding.GetEncoding(charsetName).GetString(bytes);
        }

        public char CharAt(int index)
        {
            return value[index];
        }

        public int Length()
        {
            return value.Length;
        }

        public ICharSequence SubSequenceFormatted(int start, int end)
        {
            return new String(value.Substring(start, end - start));
        }

        public byte[] GetBytes()
        {
            return System.Text.Encoding.UTF8.GetBytes(value);
        }

        public byte[] GetBytes(string charsetName)
        {
            return System.Text.Encoding.GetEncoding(charsetName).GetBytes(value);
        }

        public bool IsEmpty
        {
            get { return value.Length == 0; }
        }

        public override string ToString()
        {
            return value;
        }

        public override bool Equals(object obj)
        {
            if (obj is String other)
            {
                return value == other.value;
            }
            if (obj is string s)
            {
                return value == s;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            return string.CompareOrdinal(value, obj?.ToString());
        }

        public IEnumerator<char> GetEnumerator()
        {
            return value.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return value.GetEnumerator();
        }

        public static implicit operator String(string value)
        {
            return value == null ? null : new String(value);
        }

        public static explicit operator string(String value)
        {
            return value?.value;
        }
    }

    public interface IRunnable : IJavaObject, IDisposable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action action;

        public Runnable()
        {
        }

        public Runnable(Action handler)
        {
            action = handler;
        }

        public virtual void Run()
        {
            action?.Invoke();
        }
    }

    public class Thread : Object, IRunnable
    {
        private readonly Action action;

        public Thread()
        {
        }

        public Thread(Action runHandler)
        {
            action = runHandler;
        }

        public Thread(IRunnable runnable)
        {
            action = runnable.Run;
        }

        public virtual void Run()
        {
            action?.Invoke();
        }

        public void Start()
        {
            // Runs as a background thread, so it does not keep the process alive, unlike a Java
            // thread, which is non-daemon by default.
            var thread = new System.Threading.Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public static void Sleep(long millis)
        {
            System.Threading.Thread.Sleep((int)millis);
        }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static string GetProperty(string key)
        {
            // Knows only line.separator; every other key gives null here, while Java fills in many
            // system properties.
            return key == "line.separator" ? "\n" : null;
        }
    }
}
