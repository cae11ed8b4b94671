// Stand-in for Realm .NET (the package is not served here): what the stand-in knows about one model class,
// found by reflection and kept per class.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Realms
{
    internal sealed class ObjectModel
    {
        private static readonly ConcurrentDictionary<Type, ObjectModel> Models = new ConcurrentDictionary<Type, ObjectModel>();

        private readonly Dictionary<string, PropertyInfo> propertiesByName;

        private readonly List<KeyValuePair<FieldInfo, Type>> listFields = new List<KeyValuePair<FieldInfo, Type>>();

        private ObjectModel(Type type)
        {
            Type = type;
            var properties = new List<PropertyInfo>();
            var seen = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(RealmObjectBase) && t != typeof(RealmObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (PropertyInfo property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (property.GetIndexParameters().Length > 0 || !seen.Add(property.Name))
                    {
                        continue;
                    }

                    properties.Add(property);
                    // Only the first [PrimaryKey] property found is kept, searching from the class
                    // itself toward its bases. Realm rejects a model class that declares more than
                    // one primary key.
                    if (property.GetCustomAttribute<PrimaryKeyAttribute>() != null && PrimaryKey == null)
                    {
                        PrimaryKey = property;
                    }

                    // A get-only auto-property: the compiler's backing field sits in the declaring class.
                    Type element = ListElementType(property.PropertyType);
                    if (element != null && property.SetMethod == null && property.PropertyType.IsInterface)
                    {
                        FieldInfo field = t.GetField("<" + property.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                        if (field != null && field.FieldType.IsAssignableFrom(typeof(RealmList<>).MakeGenericType(element)))
                        {
                            listFields.Add(new KeyValuePair<FieldInfo, Type>(field, typeof(RealmList<>).MakeGenericType(element)));
                        }
                    }
                }
            }

            propertiesByName = properties.ToDictionary(p => p.Name);
            // No [Ignored] attribute is checked here, so every public readable and settable
            // property takes part. Realm leaves [Ignored] properties out of the schema.
            ValueProperties = properties
                .Where(p => p.GetMethod != null && (p.SetMethod != null || (ListElementType(p.PropertyType) != null && IsAuto(p))))
                .ToList();
            StoredProperties = ValueProperties.Where(p => IsStorable(p.PropertyType)).ToList();
            LinkProperties = StoredProperties
                .Where(p => typeof(RealmObjectBase).IsAssignableFrom(p.PropertyType)
                    || typeof(RealmObjectBase).IsAssignableFrom(ListElementType(p.PropertyType) ?? typeof(object)))
                .ToList();
        }

        public Type Type { get; }

        public PropertyInfo PrimaryKey { get; }

        /// <summary>Properties whose values move into the managed table (readable and settable, or lists).</summary>
        public List<PropertyInfo> ValueProperties { get; }

        /// <summary>Properties of the kinds Realm stores, written to the database file.</summary>
        public List<PropertyInfo> StoredProperties { get; }

        /// <summary>Stored properties that hold other model objects.</summary>
        public List<PropertyInfo> LinkProperties { get; }

        public static ObjectModel For(Type type)
        {
            return Models.GetOrAdd(type, t => new ObjectModel(t));
        }

        public static Type ListElementType(Type type)
        {
            if (type == null || type.IsArray || type == typeof(string))
            {
                return null;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>))
            {
                return type.GetGenericArguments()[0];
            }

            Type list = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
            return list?.GetGenericArguments()[0];
        }

        public void CreateLists(object instance)
        {
            foreach (var pair in listFields)
            {
                if (pair.Key.GetValue(instance) == null)
                {
                    pair.Key.SetValue(instance, Activator.CreateInstance(pair.Value));
                }
            }
        }

        public object DefaultValue(string propertyName)
        {
            if (propertiesByName.TryGetValue(propertyName, out PropertyInfo property) && property.PropertyType.IsValueType)
            {
                return Activator.CreateInstance(property.PropertyType);
            }

            return null;
        }

        public object GetPrimaryKey(RealmObjectBase instance)
        {
            return PrimaryKey?.GetValue(instance);
        }

        public Dictionary<string, object> ReadValues(RealmObjectBase instance)
        {
            var values = new Dictionary<string, object>();
            foreach (PropertyInfo property in ValueProperties)
            {
                try
                {
                    values[property.Name] = property.GetValue(instance);
                }
                catch (Exception)
                {
                    // A getter that fails on this object holds nothing to keep.
                }
            }

            return values;
        }

        public void WriteValues(RealmObjectBase instance, Dictionary<string, object> values)
        {
            foreach (PropertyInfo property in ValueProperties)
            {
                if (!values.TryGetValue(property.Name, out object value))
                {
                    continue;
                }

                try
                {
                    if (property.SetMethod != null)
                    {
                        property.SetValue(instance, value);
                    }
                    else if (property.GetValue(instance) is IList list && value is IEnumerable items && !ReferenceEquals(list, value))
                    {
                        list.Clear();
                        foreach (object item in items.Cast<object>().ToList())
                        {
                            list.Add(item);
                        }
                    }
                }
                catch (Exception)
                {
                    // A setter that refuses the value leaves the property as it was.
                }
            }
        }

        /// <summary>The model objects this one links to, directly or in its lists.</summary>
        /// <summary>A get-only list that Realm keeps is an auto-property; one with a body of its own is not stored.</summary>
        private static bool IsAuto(PropertyInfo property)
        {
            return property.DeclaringType.GetField("<" + property.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null;
        }

        public IEnumerable<RealmObjectBase> Links(RealmObjectBase instance)
        {
            foreach (PropertyInfo property in LinkProperties)
            {
                object value;
                try
                {
                    value = property.GetValue(instance);
                }
                catch (Exception)
                {
                    continue;
                }

                if (value is RealmObjectBase single)
                {
                    yield return single;
                }
                else if (value is IEnumerable items)
                {
                    foreach (object item in items.Cast<object>().ToList())
                    {
                        if (item is RealmObjectBase linked)
                        {
                            yield return linked;
                        }
                    }
                }
            }
        }

        /// <summary>Makes every link of this object that points at a key of <paramref name="replacements"/> point at its value (null removes).</summary>
        public void ReplaceLinks(RealmObjectBase instance, IDictionary<RealmObjectBase, RealmObjectBase> replacements)
        {
            foreach (PropertyInfo property in LinkProperties)
            {
                object value;
                try
                {
                    value = property.GetValue(instance);
                }
                catch (Exception)
                {
                    continue;
                }

                if (value is RealmObjectBase single)
                {
                    if (replacements.TryGetValue(single, out RealmObjectBase replacement) && property.SetMethod != null)
                    {
                        property.SetValue(instance, replacement);
                    }
                }
                else if (value is IList list)
                {
                    for (int i = list.Count - 1; i >= 0; i--)
                    {
                        if (list[i] is RealmObjectBase item && replacements.TryGetValue(item, out RealmObjectBase replacement))
                        {
                            if (replacement == null)
                            {
                                list.RemoveAt(i);
                            }
                            else
                            {
                                list[i] = replacement;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This stub counts DateTime, TimeSpan and arrays of storable element types (such as int[])
        /// as stored. Realm .NET does not accept these as persisted property types; among arrays,
        /// it stores only byte[].
        /// </summary>
        private static bool IsStorable(Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsPrimitive || underlying.IsEnum || underlying == typeof(string) || underlying == typeof(decimal)
                || underlying == typeof(DateTime) || underlying == typeof(DateTimeOffset) || underlying == typeof(Guid)
                || underlying == typeof(TimeSpan) || underlying == typeof(byte[]) || typeof(RealmObjectBase).IsAssignableFrom(underlying))
            {
                return true;
            }

            if (underlying.IsArray)
            {
                return IsStorable(underlying.GetElementType());
            }

            Type element = ListElementType(underlying);
            if (element != null)
            {
                return IsStorable(element);
            }

            Type dictionary = underlying.IsGenericType && underlying.GetGenericTypeDefinition() == typeof(IDictionary<,>)
                ? underlying
                : underlying.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            return dictionary != null && dictionary.GetGenericArguments()[0] == typeof(string) && IsStorable(dictionary.GetGenericArguments()[1]);
        }
    }
}
