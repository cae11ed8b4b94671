// Stand-in for Realm .NET (the package is not served here): where a database lives and which schema version it has.
using System;
using System.IO;

namespace Realms
{
    /// <summary>
    /// Called when a database file written with an older schema version is opened.
    /// </summary>
    public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

    /// <summary>
    /// Handed to the migration callback.
    /// </summary>
    public sealed class Migration
    {
        internal Migration()
        {
        }
    }

    public class RealmConfiguration
    {
        private const string DefaultFileName = "default.realm";

        /// <summary>
        /// A relative path is taken from Realm's default folder, the personal folder (made if it is missing, as
        /// .NET gives an empty name for a personal folder that does not exist).
        /// </summary>
        public RealmConfiguration(string optionalPath = null)
        {
            string path = string.IsNullOrEmpty(optionalPath) ? DefaultFileName : optionalPath;
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), path);
            }

            DatabasePath = Path.GetFullPath(path);
        }

        internal string DatabasePath { get; }

        public ulong SchemaVersion { get; set; }

        public MigrationCallbackDelegate MigrationCallback { get; set; }
    }
}
