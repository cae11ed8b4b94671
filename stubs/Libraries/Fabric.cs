// Stand-in for the Fabric and Crashlytics bindings: Fabric.With(context, kits) records the kits; nothing is reported.
using System.Collections.Generic;
using Android.Content;

namespace Fabric
{
    /// <summary>
    /// A Fabric kit.
    /// </summary>
    public abstract class Kit : Java.Lang.Object
    {
        public virtual string Identifier
        {
            get
            {
                return GetType().FullName;
            }
        }

        public virtual string Version
        {
            get
            {
                return "0";
            }
        }
    }

    /// <summary>
    /// Fabric start-up.
    /// </summary>
    public class Fabric : Java.Lang.Object
    {
        private static Fabric singleton;
        private readonly List<Kit> kits = new List<Kit>();

        private Fabric(Context context)
        {
            Context = context;
        }

        public Context Context { get; private set; }

        public static bool IsInitialized
        {
            get
            {
                return singleton != null;
            }
        }

        public static Fabric Singleton
        {
            get
            {
                return singleton;
            }
        }

        public static Fabric With(Context context, params Kit[] kits)
        {
            if (singleton == null)
            {
                singleton = new Fabric(context);
            }
            if (kits != null)
            {
                singleton.kits.AddRange(kits);
            }
            return singleton;
        }
    }
}

namespace Crashlytics
{
    /// <summary>
    /// The Crashlytics kit: logged messages and exceptions are kept in memory only.
    /// </summary>
    public class Crashlytics : global::Fabric.Kit
    {
        private static readonly List<string> logged = new List<string>();

        public static void Log(string message)
        {
            lock (logged)
            {
                logged.Add(message);
            }
        }
    }
}
