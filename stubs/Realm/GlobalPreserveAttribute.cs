// Stand-in for Realm .NET (the package is not served here): a second PreserveAttribute, in the global namespace.
//
// Four app files import both Realms and SQLite and write [Preserve]; sqlite-net-pcl has a public
// SQLite.PreserveAttribute, so with Realms.PreserveAttribute alone the name would be ambiguous (CS0104).
// C# looks in the global namespace before it looks in the namespaces that using directives import, so a bare
// [Preserve] binds to this class and is never ambiguous; [Realms.Preserve] still binds to the Realms one.
// Both mean the same: keep the member from the linker, which does nothing here.
using System;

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
