/*
 * Downloads a file from a URL into a folder on external storage and reports the outcome through an
 * event. Both download methods follow the same path. Each rejects a blank URL, builds a WebClient
 * with any tracking headers, stores the destination in pathToNewFile and starts an asynchronous
 * download. When the download finishes, Completed raises OnFileDownloaded. Errors thrown before
 * the transfer starts go to the action callback instead of the event.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using Android.Content;
using Android.OS;
using Android.Webkit;
using AlteRix;
using static Android.Provider.Settings;
using Java.Security;
using Android.App;
using Java.Util;
using Xamarin.Essentials;

namespace SYDALIX.Utility
{
    public class AndroidDownloader : Activity
    {
        #region events

        /// <summary>
        /// Raised once for each started download: FileSaved is false on any transfer error,
        /// otherwise true with the saved path.
        /// </summary>
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;
        #endregion

        /// <summary>
        /// Shared by both download methods and Completed, and each call overwrites it, so a
        /// completion reports the path stored by the most recent call on this instance.
        /// </summary>
        private string pathToNewFile;
        /// <summary>
        /// Invoked when setting up the download throws, for example on a malformed URL; errors
        /// reported by the transfer itself come through the event instead.
        /// </summary>
        public Action action;

        public void DownloadFile(string fileName, string url, string folder)
        {
            // A blank or whitespace-only URL ends the call without raising the event or the
            // callback.
            if (url.Trim().Length == 0)
            {
                return;
            }
            try
            {
                // The target is the external storage root joined with the given folder;
                // CreateDirectory does nothing if the folder already exists.
                string pathToNewFolder = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, folder);
                System.IO.Directory.CreateDirectory(pathToNewFolder);
                var webClient = new WebClient();

                if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                {
                    foreach (var headerValue in AppSettings.TrackingHeaders)
                    {
                        webClient.Headers.Add(headerValue.Key, headerValue.Value);
                    }

                }
                webClient.DownloadFileCompleted += Completed;
                // GetFileName keeps only the last segment, so "docs/a/report.pdf" is saved as
                // "report.pdf" in the target folder.
                pathToNewFile = Path.Combine(pathToNewFolder, Path.GetFileName(fileName));
                webClient.DownloadFileAsync(new Uri(url), pathToNewFile);
            }
            catch (Exception)
            {

                action();
            }
        }

        /// <summary>
        /// Same flow as DownloadFile, but saves into the app's external files directory under the
        /// attachments folder and sends the current user's license id, user name and access token
        /// as headers.
        /// </summary>
        public void DownloadFileWithCredientails(string fileName, string url, string folder)
        {
            if (url.Trim().Length == 0)
            {
                return;
            }
            System.Net.WebClient webClient = new System.Net.WebClient();
            try
            {
                var fileLocation = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), AlteRix.Constants.AttachmentsLocDir);

                // A failure to create the folder is ignored here and the download is still
                // attempted.
                try
                {
                    if (!System.IO.Directory.Exists(fileLocation))
                    {
                        System.IO.Directory.CreateDirectory(fileLocation);
                    }
                }
                catch (Exception)
                {
                }
                webClient.Headers.Add("CustomerLicenseId", AlteRix.SharedAppManager.Instance.CustomerLicenseId);

                webClient.Headers.Add("Platform", "Mobile");
                webClient.Headers.Add("userName", AlteRix.SharedAppManager.Instance.UserName);
                webClient.Headers.Add("Authorization", AlteRix.SharedAppManager.Instance.AccessToken);

                if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                {
                    foreach (var headerValue in AppSettings.TrackingHeaders)
                    {
                        webClient.Headers.Add(headerValue.Key, headerValue.Value);
                    }

                }
                webClient.DownloadFileCompleted += Completed;
                pathToNewFile = Path.Combine(fileLocation, Path.GetFileName(fileName));
                webClient.DownloadFileAsync(new Uri(url), pathToNewFile);
            }
            catch (Exception)
            {
                action();
            }
        }
        /// <summary>
        /// Any error on the finished transfer yields a failure event with no path; otherwise the
        /// event carries the path read from pathToNewFile at this moment.
        /// </summary>
        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (OnFileDownloaded != null)
                    OnFileDownloaded(this, new DownloadEventArgs(false));
            }
            else
            {
                if (OnFileDownloaded != null)
                    OnFileDownloaded(this, new DownloadEventArgs(true, pathToNewFile));
            }

        }

    }

    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved;
        /// <summary>
        /// Defaults to empty, so failure events carry an empty path.
        /// </summary>
        public string Filepath = "";
        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }

        public DownloadEventArgs(bool fileSaved, string pathToNewFile)
          : this(fileSaved)
        {
            FileSaved = fileSaved;
            Filepath = pathToNewFile;
        }
    }
}
