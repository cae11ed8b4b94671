// Stand-in for Realm .NET (the package is not served here): the attributes that the app's models carry.
using System;

namespace Realms
{
    /// <summary>
    /// Marks the property whose value identifies the object: Add with update replaces the object with the same key,
    /// Find looks objects up by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>
    /// Put on a class by Realm's weaver; names the helper class that the weaver wrote for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WovenAttribute : Attribute
    {
        public WovenAttribute(Type helperType)
        {
            HelperType = helperType;
        }

        internal Type HelperType { get; }
    }

    /// <summary>
    /// Put on a property by Realm's weaver.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WovenPropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// Tells the Xamarin linker to keep a member; it has no effect here.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {
        }

        public PreserveAttribute(bool allMembers, bool conditional)
        {
            AllMembers = allMembers;
            Conditional = conditional;
        }

        public bool AllMembers { get; set; }

        public bool Conditional { get; set; }
    }
}
