/*
 * Contract for downloading a file from a URL into a folder and raising OnFileDownloaded with
 * DownloadEventArgs.
 */
using System;
namespace SYDALIX.Utility
{
    public interface IDownloader
    {
        void DownloadFile(string url, string folder);

        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
