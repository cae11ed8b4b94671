// Stand-in for Realm .NET (the package is not served here): the base of the app's stored models.
//
// An object that is not in a database keeps its values in its own fields, as in Realm. When a Realm adds it, the
// values of its properties are copied into a table inside the object and IsManaged turns true; from then on the
// woven and hand-written properties read and write that table through GetValue and SetValue.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Realms
{
    public abstract class RealmObjectBase : INotifyPropertyChanged
    {
        private readonly object gate = new object();

        private Dictionary<string, object> managedValues;

        protected RealmObjectBase()
        {
            // The weaver gives get-only IList<T> auto-properties a list; give them one here.
            ObjectModel.For(GetType()).CreateLists(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [JsonIgnore]
        public bool IsManaged { get; private set; }

        [JsonIgnore]
        public Realm Realm { get; private set; }

        internal RealmStore Store
        {
            get { return Realm?.Store; }
        }

        protected object GetValue(string propertyName)
        {
            lock (gate)
            {
                if (managedValues != null && managedValues.TryGetValue(propertyName, out object value))
                {
                    return value;
                }
            }

            return ObjectModel.For(GetType()).DefaultValue(propertyName);
        }

        protected void SetValue(string propertyName, object value)
        {
            lock (gate)
            {
                if (managedValues == null)
                {
                    managedValues = new Dictionary<string, object>();
                }

                managedValues[propertyName] = value;
            }

            RaisePropertyChanged(propertyName);
        }

        protected void SetValueUnique(string propertyName, object value)
        {
            SetValue(propertyName, value);
        }

        protected IList<T> GetListValue<T>(string propertyName)
        {
            if (!IsManaged)
            {
                return new List<T>();
            }

            lock (gate)
            {
                if (managedValues.TryGetValue(propertyName, out object value) && value is IList<T> list)
                {
                    return list;
                }

                var created = new RealmList<T>();
                managedValues[propertyName] = created;
                return created;
            }
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Takes the object into a Realm: its property values move into the managed table.
        /// </summary>
        internal void Manage(Realm realm)
        {
            var values = ObjectModel.For(GetType()).ReadValues(this);
            lock (gate)
            {
                managedValues = values;
                IsManaged = true;
                Realm = realm;
            }
        }

        /// <summary>
        /// Lets the object go after it was removed: its values move back into its own fields.
        /// </summary>
        internal void Unmanage()
        {
            ObjectModel model = ObjectModel.For(GetType());
            var values = model.ReadValues(this);
            lock (gate)
            {
                IsManaged = false;
                Realm = null;
                managedValues = null;
            }

            model.WriteValues(this, values);
        }
    }

    public abstract class RealmObject : RealmObjectBase
    {
    }
}
