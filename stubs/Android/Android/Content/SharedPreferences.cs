// Stand-in for Android (Mono.Android): Android.Content.ISharedPreferences, kept as JSON files in the app's data folder.
using System;
using System.Collections.Generic;
using System.Text.Json;
using Android.Runtime;

namespace Android.Content
{
    public interface ISharedPreferences : IJavaObject, IDisposable
    {
        IDictionary<string, object> All { get; }

        bool Contains(string key);

        ISharedPreferencesEditor Edit();

        bool GetBoolean(string key, bool defValue);

        float GetFloat(string key, float defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        string GetString(string key, string defValue);

        ICollection<string> GetStringSet(string key, ICollection<string> defValues);

        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);

        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public interface ISharedPreferencesEditor : IJavaObject, IDisposable
    {
        void Apply();

        ISharedPreferencesEditor Clear();

        bool Commit();

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);

        ISharedPreferencesEditor Remove(string key);
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener : IJavaObject, IDisposable
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    /// <summary>A preferences file: data folder/shared_prefs/&lt;name&gt;.json, read on first use, written on Commit/Apply.</summary>
    public sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Open = new Dictionary<string, SharedPreferences>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();
        private readonly string path;

        private SharedPreferences(string path)
        {
            this.path = path;
            Load();
        }

        public static SharedPreferences Get(string name)
        {
            string folder = System.IO.Path.Combine(Android.App.Application.DataFolder, "shared_prefs");
            string file = System.IO.Path.Combine(folder, (name ?? "default") + ".json");
            lock (Open)
            {
                if (!Open.TryGetValue(file, out SharedPreferences prefs))
                {
                    prefs = new SharedPreferences(file);
                    Open[file] = prefs;
                }
                return prefs;
            }
        }

        /// <summary>Forgets the preferences held in memory (so they are read again from disk, as after a restart).</summary>
        public static void ResetCache()
        {
            lock (Open)
            {
                Open.Clear();
            }
        }

        public string FilePath
        {
            get { return path; }
        }

        private void Load()
        {
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            using (var doc = JsonDocument.Parse(System.IO.File.ReadAllText(path)))
            {
                foreach (var property in doc.RootElement.EnumerateObject())
                {
                    string type = property.Value.GetProperty("t").GetString();
                    var v = property.Value.GetProperty("v");
                    object value;
                    switch (type)
                    {
                        case "bool":
                            value = v.GetBoolean();
                            break;
                        case "int":
                            value = v.GetInt32();
                            break;
                        case "long":
                            value = v.GetInt64();
                            break;
                        case "float":
                            value = v.GetSingle();
                            break;
                        case "set":
                            var set = new List<string>();
                            foreach (var item in v.EnumerateArray())
                            {
                                set.Add(item.GetString());
                            }
                            value = set;
                            break;
                        default:
                            value = v.GetString();
                            break;
                    }
                    values[property.Name] = value;
                }
            }
        }

        private void Save()
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            using (var stream = new System.IO.MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    lock (values)
                    {
                        foreach (var pair in values)
                        {
                            writer.WriteStartObject(pair.Key);
                            switch (pair.Value)
                            {
                                case bool b:
                                    writer.WriteString("t", "bool");
                                    writer.WriteBoolean("v", b);
                                    break;
                                case int i:
                                    writer.WriteString("t", "int");
                                    writer.WriteNumber("v", i);
                                    break;
                                case long l:
                                    writer.WriteString("t", "long");
                                    writer.WriteNumber("v", l);
                                    break;
                                case float f:
                                    writer.WriteString("t", "float");
                                    writer.WriteNumber("v", f);
                                    break;
                                case ICollection<string> set:
                                    writer.WriteString("t", "set");
                                    writer.WriteStartArray("v");
                                    foreach (var item in set)
                                    {
                                        writer.WriteStringValue(item);
                                    }
                                    writer.WriteEndArray();
                                    break;
                                default:
                                    writer.WriteString("t", "string");
                                    writer.WriteString("v", pair.Value?.ToString());
                                    break;
                            }
                            writer.WriteEndObject();
                        }
                    }
                    writer.WriteEndObject();
                }
                System.IO.File.WriteAllBytes(path, stream.ToArray());
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (values)
                {
                    return new Dictionary<string, object>(values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (values)
            {
                return values.ContainsKey(key);
            }
        }

        /// <summary>
        /// A stored value of another type gives the default, where Android throws
        /// ClassCastException.
        /// </summary>
        private T GetValue<T>(string key, T defValue)
        {
            lock (values)
            {
                return key != null && values.TryGetValue(key, out object value) && value is T t ? t : defValue;
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return GetValue(key, defValue);
        }

        public float GetFloat(string key, float defValue)
        {
            return GetValue(key, defValue);
        }

        public int GetInt(string key, int defValue)
        {
            return GetValue(key, defValue);
        }

        public long GetLong(string key, long defValue)
        {
            return GetValue(key, defValue);
        }

        public string GetString(string key, string defValue)
        {
            return GetValue(key, defValue);
        }

        public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
        {
            return GetValue(key, defValues);
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        /// <summary>
        /// Listeners are held by strong references here. Android keeps only weak ones, so an
        /// unreferenced listener there can be collected and stop firing.
        /// </summary>
        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            listeners.Add(listener);
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            listeners.Remove(listener);
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences owner;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            private readonly HashSet<string> removed = new HashSet<string>();
            private bool clear;

            public Editor(SharedPreferences owner)
            {
                this.owner = owner;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                if (value == null)
                {
                    return Remove(key);
                }
                removed.Remove(key);
                changes[key] = value;
                return this;
            }

            /// <summary>
            /// Writes the file and calls listeners before returning, where Android's Apply updates
            /// memory at once and writes the file in the background.
            /// </summary>
            public void Apply()
            {
                Commit();
            }

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            /// <summary>
            /// Every put key is reported to listeners even when its value is unchanged, where
            /// Android skips keys whose new value equals the old one. The result is always true,
            /// and a failed write throws from Save instead of giving false.
            /// </summary>
            public bool Commit()
            {
                var changed = new List<string>();
                lock (owner.values)
                {
                    if (clear)
                    {
                        owner.values.Clear();
                    }
                    foreach (var key in removed)
                    {
                        if (owner.values.Remove(key))
                        {
                            changed.Add(key);
                        }
                    }
                    foreach (var pair in changes)
                    {
                        owner.values[pair.Key] = pair.Value;
                        changed.Add(pair.Key);
                    }
                }
                owner.Save();
                foreach (var listener in owner.listeners.ToArray())
                {
                    foreach (var key in changed)
                    {
                        listener.OnSharedPreferenceChanged(owner, key);
                    }
                }
                return true;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutFloat(string key, float value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutLong(string key, long value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values)
            {
                return Put(key, values == null ? null : new List<string>(values));
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                changes.Remove(key);
                removed.Add(key);
                return this;
            }
        }
    }
}
