/*
 * Wraps the Realm database in static helpers. Each call opens an instance through GetInstance,
 * which fixes the database file name and schema version, and every change runs inside a Realm
 * write transaction. Objects are found and deleted by primary key, and the private constructor
 * keeps the class from being instantiated.
 */
using Newtonsoft.Json;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class RealmManager
    {
        private RealmManager()
        {
        }

        /// <summary>
        /// A null object is ignored. Adding with update set to true replaces any stored object with
        /// the same primary key instead of throwing.
        /// </summary>
        public static void Add<T>(T obj) where T : RealmObject
        {
            if (obj == null)
            {
                return;
            }

            var rObject = GetInstance();
            rObject.Write((() => rObject.Add(obj, true)));
        }

        /// <summary>
        /// Runs the caller's action inside a write transaction, which Realm requires for any change
        /// to managed objects.
        /// </summary>
        public static void Update(Action action)
        {
            Realm rObject = GetInstance();
            rObject.Write(action);
        }

        /// <summary>
        /// Realm's Find returns null when no object has the key.
        /// </summary>
        public static T GetObject<T>(string primaryKey) where T : RealmObject
        {
            Realm rObject = GetInstance();
            return rObject.Find<T>(primaryKey);
        }

        public static List<T> GetList<T>() where T : RealmObject
        {
            Realm rObject = GetInstance();

            return rObject.All<T>().ToList();
        }

        /// <summary>
        /// A key with no stored object makes no write.
        /// </summary>
        public static void DeleteObject<T>(string key) where T : RealmObject
        {
            var rObject = GetInstance();

            T item = rObject.Find<T>(key);
            if (item != null)
            {
                rObject.Write((() => rObject.Remove(item)));
            }
        }

        public static void DeleteAllObjects<T>() where T : RealmObject
        {
            var rObject = GetInstance();
            rObject.Write((() => rObject.RemoveAll<T>()));
        }

        /// <summary>
        /// The starting value of 1 is overwritten by 126. Realm requires this number to rise
        /// whenever a stored class's schema changes, and because the migration callback is empty,
        /// such a change applies only Realm's automatic addition and removal of properties.
        /// </summary>
        public static Realm GetInstance()
        {
            ulong schemaVersion = 1;
            string configurationName = "brarilio.realm";
            schemaVersion = 126;
            var config = new RealmConfiguration(configurationName)
            {
                SchemaVersion = schemaVersion,
                MigrationCallback = (migration, oldSchemaVersion) =>
                {
                }
            };

            return Realm.GetInstance(config);
        }
    }
}
