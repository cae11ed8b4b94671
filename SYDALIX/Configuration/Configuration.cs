/*
 * Holds string settings read from a JSON file embedded in the app assembly, reached through the
 * single ConfigurationManager.Instance. The first read of the Configuration property calls
 * LoadAppSettings, which opens the resource named by EvmeriaFile and deserializes it with Json.NET
 * into a static field that every later read shares. If the resource is missing, the field stays
 * null, the getter returns null, and the next read tries to load again.
 */
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using AlteRix;

namespace SYDALIX.Configuration
{
    /// <summary>
    /// Property bag filled by Json.NET; each property takes the matching JSON value, and any
    /// property absent from the file stays null.
    /// </summary>
    public class Configuration
    {
        public string Logo { get; set; }
        public string SessionIdentifier { get; set; }
        public string SettingBackButton { get; set; }
        public string ForgotBackButton { get; set; }
        public string SplashScreenBackground { get; set; }
        public string TouchTitle { get; set; }
        public string TouchIcon { get; set; }
    }
    public class ConfigurationManager
    {
        #region Private Properties
        const string SupplierFile = "Configuration.SupplierConfiguration.json";
        const string EvmeriaFile = "Configuration.EvmeriaConfiguration.json";
        #endregion

        public static ConfigurationManager Instance = new ConfigurationManager();

        private ConfigurationManager()
        {
        }

        #region Public Properties
        public Configuration Configuration
        {
            get
            {
                if (configuration == null)
                {
                    LoadAppSettings();
                }
                return configuration;
            }
        }

        #endregion
        private static Configuration configuration;

        static void LoadAppSettings()
        {
            Assembly assembly = typeof(Configuration).GetTypeInfo().Assembly;
            // Manifest resource names are the assembly name, a dot and the folder-qualified file
            // name, so an assembly named App looks up App.Configuration.EvmeriaConfiguration.json.
            Stream stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.{EvmeriaFile}");

            if (stream == null)
                return;

            using (var reader = new System.IO.StreamReader(stream))
            {
                configuration = JsonConvert.DeserializeObject<Configuration>(reader.ReadToEnd());
            }
        }
    }
}
