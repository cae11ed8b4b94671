using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("EMA SharedTests")]
[assembly: InternalsVisibleTo("EMA SharedAndroidTests")]
[assembly: InternalsVisibleTo("EMA SharediOSTests")]
[assembly: InternalsVisibleTo("Normedex.Shared")]
