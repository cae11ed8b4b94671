// Stand-in for Realm .NET (the package is not served here): the objects of one database file, kept in memory and
// saved to the file as JSON after each committed write, so that a later run finds them again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Realms
{
    /// <summary>
    /// Keeps one object graph per full database path in memory, shared by every Realm opened on
    /// that path, and finds each stored object by walking links from the added roots. It reloads
    /// from the JSON file when the file changed on disk and no write is running, and saves the
    /// whole graph after each outermost write commits, as well as after a load that creates the
    /// file or changes its schema version.
    /// </summary>
    internal sealed class RealmStore
    {
        private static readonly Dictionary<string, RealmStore> Stores = new Dictionary<string, RealmStore>(StringComparer.Ordinal);

        private static readonly JsonSerializerSettings FileSettings = new JsonSerializerSettings
        {
            ContractResolver = new StoreContractResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Formatting = Formatting.Indented,
            Error = (sender, args) => args.ErrorContext.Handled = true,
        };

        private readonly string path;

        // Objects added by the app, in the order they came; the objects they link to are reached through them.
        private List<RealmObjectBase> roots = new List<RealmObjectBase>();

        private List<RealmObjectBase> rootsBeforeWrite;

        // Every object of the file, roots and linked ones, as found after the last write.
        private List<RealmObjectBase> everything;

        private int writeDepth;

        private Realm writingRealm;

        private bool loaded;

        private ulong schemaVersion;

        private DateTime savedStamp;

        private long savedLength = -1;

        private RealmStore(string path)
        {
            this.path = path;
        }

        public object Sync { get; } = new object();

        public static RealmStore Open(RealmConfiguration config, Realm realm)
        {
            RealmStore store;
            lock (Stores)
            {
                if (!Stores.TryGetValue(config.DatabasePath, out store))
                {
                    store = new RealmStore(config.DatabasePath);
                    Stores.Add(config.DatabasePath, store);
                }
            }

            lock (store.Sync)
            {
                if (store.writeDepth == 0 && (!store.loaded || !store.FileIsAsSaved()))
                {
                    store.Load(config, realm);
                }
            }

            return store;
        }

        public void Write(Realm realm, Action action)
        {
            lock (Sync)
            {
                if (writeDepth == 0)
                {
                    rootsBeforeWrite = new List<RealmObjectBase>(roots);
                    writingRealm = realm;
                    everything = null;
                }

                writeDepth++;
                try
                {
                    action();
                }
                catch
                {
                    writeDepth--;
                    if (writeDepth == 0)
                    {
                        // When the outermost write throws, only the list of roots is put back in
                        // this stub; property values set during the action stay changed, unlike
                        // Realm, which rolls back every change of the transaction.
                        roots = rootsBeforeWrite;
                        rootsBeforeWrite = null;
                        writingRealm = null;
                        everything = null;
                    }

                    throw;
                }

                writeDepth--;
                if (writeDepth == 0)
                {
                    // Objects put into managed lists or links during the write become managed too.
                    foreach (RealmObjectBase item in Reachable(roots).Where(o => o.Store != this))
                    {
                        item.Manage(writingRealm);
                    }

                    rootsBeforeWrite = null;
                    writingRealm = null;
                    everything = null;
                    Save();
                }
            }
        }

        public T Add<T>(Realm realm, T obj, bool update) where T : RealmObjectBase
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            Write(realm, () =>
            {
                List<RealmObjectBase> existing = Reachable(roots);
                var stored = new HashSet<RealmObjectBase>(existing, ReferenceEqualityComparer.Instance);
                List<RealmObjectBase> incoming = Reachable(new[] { obj }).Where(o => !stored.Contains(o)).ToList();
                var replacements = new Dictionary<RealmObjectBase, RealmObjectBase>(ReferenceEqualityComparer.Instance);
                foreach (RealmObjectBase item in incoming)
                {
                    ObjectModel model = ObjectModel.For(item.GetType());
                    if (model.PrimaryKey == null)
                    {
                        continue;
                    }

                    object key = model.GetPrimaryKey(item);
                    RealmObjectBase old = existing.FirstOrDefault(o => o.GetType() == item.GetType() && Equals(model.GetPrimaryKey(o), key));
                    if (old == null)
                    {
                        continue;
                    }

                    if (!update)
                    {
                        // A duplicate primary key without update throws InvalidOperationException
                        // in this stub, where Realm throws its own
                        // RealmDuplicatePrimaryKeyValueException.
                        throw new InvalidOperationException("An object of type " + item.GetType().Name + " with primary key '" + key + "' is already in the Realm.");
                    }

                    replacements[old] = item;

                    // The old object now reads the new values, as all Realm objects of one row do.
                    model.WriteValues(old, model.ReadValues(item));
                }

                if (replacements.Count > 0)
                {
                    ReplaceEverywhere(replacements);
                }

                foreach (RealmObjectBase item in incoming)
                {
                    item.Manage(realm);
                }

                if (!roots.Contains(obj, ReferenceEqualityComparer.Instance))
                {
                    roots.Add(obj);
                }
            });
            return obj;
        }

        public IEnumerable<T> All<T>() where T : RealmObjectBase
        {
            lock (Sync)
            {
                if (writeDepth > 0)
                {
                    return Reachable(roots).Where(o => o.GetType() == typeof(T) && o.Store == this).Cast<T>().ToList();
                }

                if (everything == null)
                {
                    everything = Reachable(roots);
                }

                return everything.Where(o => o.GetType() == typeof(T) && o.Store == this).Cast<T>().ToList();
            }
        }

        public T Find<T>(object key) where T : RealmObjectBase
        {
            ObjectModel model = ObjectModel.For(typeof(T));
            if (model.PrimaryKey == null)
            {
                throw new InvalidOperationException(typeof(T).Name + " does not have a primary key.");
            }

            return All<T>().FirstOrDefault(o => Equals(model.GetPrimaryKey(o), key));
        }

        public void Remove(Realm realm, IEnumerable<RealmObjectBase> objects)
        {
            Write(realm, () =>
            {
                var removed = new Dictionary<RealmObjectBase, RealmObjectBase>(ReferenceEqualityComparer.Instance);
                foreach (RealmObjectBase item in objects.Where(o => o != null && o.Store == this))
                {
                    removed[item] = null;
                }

                if (removed.Count == 0)
                {
                    return;
                }

                ReplaceEverywhere(removed);
                foreach (RealmObjectBase item in removed.Keys)
                {
                    // Removed objects turn back into unmanaged objects that keep their values in
                    // this stub, whereas in Realm a removed object becomes invalid and reading its
                    // properties throws.
                    item.Unmanage();
                }
            });
        }

        private static List<RealmObjectBase> Reachable(IEnumerable<RealmObjectBase> start)
        {
            var seen = new HashSet<RealmObjectBase>(ReferenceEqualityComparer.Instance);
            var pending = new Stack<RealmObjectBase>(start.Reverse());
            var found = new List<RealmObjectBase>();
            while (pending.Count > 0)
            {
                RealmObjectBase item = pending.Pop();
                if (item == null || !seen.Add(item))
                {
                    continue;
                }

                found.Add(item);
                foreach (RealmObjectBase linked in ObjectModel.For(item.GetType()).Links(item).Reverse())
                {
                    pending.Push(linked);
                }
            }

            return found;
        }

        private void ReplaceEverywhere(IDictionary<RealmObjectBase, RealmObjectBase> replacements)
        {
            foreach (RealmObjectBase item in Reachable(roots))
            {
                ObjectModel.For(item.GetType()).ReplaceLinks(item, replacements);
            }

            var newRoots = new List<RealmObjectBase>();
            foreach (RealmObjectBase root in roots)
            {
                RealmObjectBase kept = replacements.TryGetValue(root, out RealmObjectBase replacement) ? replacement : root;
                if (kept != null && !newRoots.Contains(kept, ReferenceEqualityComparer.Instance))
                {
                    newRoots.Add(kept);
                }
            }

            roots = newRoots;
        }

        private bool FileIsAsSaved()
        {
            var file = new FileInfo(path);
            if (!file.Exists)
            {
                return savedLength < 0;
            }

            return file.Length == savedLength && file.LastWriteTimeUtc == savedStamp;
        }

        private void Load(RealmConfiguration config, Realm realm)
        {
            loaded = true;
            everything = null;
            roots = new List<RealmObjectBase>();
            ulong fileVersion = config.SchemaVersion;
            bool exists = File.Exists(path);
            if (exists)
            {
                DatabaseFile content = JsonConvert.DeserializeObject<DatabaseFile>(File.ReadAllText(path), FileSettings);
                if (content != null)
                {
                    fileVersion = content.SchemaVersion;
                    roots = (content.Objects ?? new List<RealmObjectBase>()).Where(o => o != null).ToList();
                }

                foreach (RealmObjectBase item in Reachable(roots))
                {
                    item.Manage(realm);
                }
            }

            Remember();
            if (exists && fileVersion < config.SchemaVersion)
            {
                config.MigrationCallback?.Invoke(new Migration(), fileVersion);
            }

            // A file whose schema version is above the configured one is rewritten here with the
            // configured version, unlike Realm, which refuses to open such a file and throws.
            if (!exists || fileVersion != config.SchemaVersion)
            {
                schemaVersion = config.SchemaVersion;
                Save();
            }
            else
            {
                schemaVersion = fileVersion;
            }
        }

        private void Save()
        {
            var content = new DatabaseFile { SchemaVersion = schemaVersion, Objects = roots };
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            string temporary = path + ".saving";
            File.WriteAllText(temporary, JsonConvert.SerializeObject(content, FileSettings));
            File.Move(temporary, path, true);
            Remember();
        }

        private void Remember()
        {
            var file = new FileInfo(path);
            savedLength = file.Exists ? file.Length : -1;
            savedStamp = file.Exists ? file.LastWriteTimeUtc : default(DateTime);
        }

        private sealed class DatabaseFile
        {
            public ulong SchemaVersion { get; set; }

            public List<RealmObjectBase> Objects { get; set; }
        }

        /// <summary>
        /// Writes a model's stored properties under their C# names, whatever JSON attributes the app gave them
        /// for its server, as Realm keeps every stored property.
        /// </summary>
        private sealed class StoreContractResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(RealmObjectBase).IsAssignableFrom(objectType))
                {
                    contract.ItemRequired = null;
                    contract.ItemConverter = null;
                    contract.ExtensionDataGetter = null;
                    contract.ExtensionDataSetter = null;
                }

                return contract;
            }

            protected override JsonConverter ResolveContractConverter(Type objectType)
            {
                return typeof(RealmObjectBase).IsAssignableFrom(objectType) ? null : base.ResolveContractConverter(objectType);
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                if (!typeof(RealmObjectBase).IsAssignableFrom(type))
                {
                    return base.CreateProperties(type, memberSerialization);
                }

                var properties = new List<JsonProperty>();
                foreach (PropertyInfo property in ObjectModel.For(type).StoredProperties)
                {
                    properties.Add(new JsonProperty
                    {
                        PropertyName = property.Name,
                        UnderlyingName = property.Name,
                        PropertyType = property.PropertyType,
                        DeclaringType = property.DeclaringType,
                        ValueProvider = new ReflectionValueProvider(property),
                        Readable = true,
                        Writable = property.SetMethod != null,
                    });
                }

                return properties;
            }
        }
    }
}
