// Stand-in for Realm .NET (the package is not served here): a database opened from a RealmConfiguration.
// Every instance opened on the same file shares that file's objects; a committed write saves them to the file.
using System;
using System.Linq;

namespace Realms
{
    public sealed class Realm : IDisposable
    {
        private Realm(RealmConfiguration config)
        {
            Store = RealmStore.Open(config, this);
        }

        internal RealmStore Store { get; }

        public static Realm GetInstance(RealmConfiguration config)
        {
            return new Realm(config ?? new RealmConfiguration());
        }

        /// <summary>
        /// Runs the action as one write transaction: the file is saved when it returns; when it throws, the
        /// objects it added are taken back and nothing is saved.
        /// </summary>
        public void Write(Action action)
        {
            Store.Write(this, action);
        }

        /// <summary>
        /// Adds the object and the objects it links to. With update, an object that has the same primary key
        /// takes the place of the one already stored; without, that is an error.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObjectBase
        {
            return Store.Add(this, obj, update);
        }

        public T Find<T>(string primaryKey) where T : RealmObjectBase
        {
            return Store.Find<T>(primaryKey);
        }

        public IQueryable<T> All<T>() where T : RealmObjectBase
        {
            return Store.All<T>().AsQueryable();
        }

        public void Remove(RealmObjectBase obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            Store.Remove(this, new[] { obj });
        }

        public void RemoveAll<T>() where T : RealmObjectBase
        {
            Store.Remove(this, Store.All<T>());
        }

        public void Dispose()
        {
            // The objects stay with the file's store; there is nothing to let go.
        }
    }
}
