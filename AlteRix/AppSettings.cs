using System;
using System.Collections.Generic;
using System.IO;

namespace AlteRix
{
    /// <summary>
    /// Settings of the App
    /// </summary>
    public static class AppSettings
    {
        #region Server

        /// <summary>
        /// Address of the MSA API (ends with "msa/"; the login endpoint is this address without "msa/").
        /// Read from the environment variable SYDALIX_BASE_URI, else the server on this machine.
        /// </summary>
        public static readonly string BaseURI = string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("SYDALIX_BASE_URI"))
            ? "http://127.0.0.1:5080/msa/"
            : Environment.GetEnvironmentVariable("SYDALIX_BASE_URI");

        /// <summary>
        /// Headers sent with every download of a file
        /// </summary>
        public static readonly Dictionary<string, string> TrackingHeaders = new Dictionary<string, string>();

        /// <summary>
        /// Minutes after which an idle session expires, when the server gives none
        /// </summary>
        public static readonly int DefaultSessionExpiryTimeMinutes = 20;

        #endregion

        #region Local database

        /// <summary>
        /// File name of the SQLite database
        /// </summary>
        public static readonly string DbName = "SYDALIX.db3";

        /// <summary>
        /// Full path of the SQLite database
        /// </summary>
        public static string DbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DbName);

        /// <summary>
        /// Query for the default language strings (stored without user)
        /// </summary>
        public static readonly string QueryForUserNameNull = "Select * from LocalizedStrings where UserName is null";

        #endregion

        #region Licences

        /// <summary>
        /// Syncfusion licence key: none is held, so the licence check stays in force
        /// </summary>
        public static readonly string SyncfusionLicens = "";

        #endregion
    }
}
