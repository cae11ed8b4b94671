/*
 * Fetches picture bytes on a background task from an existing device path, a file URI or an
 * HTTP(S) address, then posts the bytes, or null, to the main looper. GetImageBytes checks a
 * process-wide dictionary first and stores every non-null result, so a second request for the same
 * string is answered from memory, whether it came from disk or network. LoadImagePicaso adds a
 * per-ImageView token on top, so only the latest request made for a recycled view writes its
 * bitmap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using AlteRix;

namespace SYDALIX.Utility
{
    /// <summary>
    /// Loads pictures for the lists: from a file on the device or from the server (with the user's session
    /// headers), in the background, handing the result back on the main thread. Downloads are kept in memory
    /// for the run of the app.
    /// </summary>
    public static class CustomDowunloader
    {
        #region Variable declaration

        /// <summary>
        /// Keyed by the exact url string, with nothing in this class ever removing entries. It is
        /// locked on each access because several background tasks read and write it at once.
        /// </summary>
        private static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();
        /// <summary>
        /// One HttpClient shared by every download.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Maps each ImageView to the token of its latest request. Keys are held weakly, so a
        /// discarded view is not kept alive by this table.
        /// </summary>
        private static readonly ConditionalWeakTable<ImageView, object> requests = new ConditionalWeakTable<ImageView, object>();

        #endregion

        /// <summary>
        /// Loads the picture's bytes; the completion gets null when it cannot be loaded.
        /// </summary>
        public static void LoadImages(string url, Action<byte[]> completion)
        {
            // A null or empty url completes at once on the calling thread, not posted to the main
            // looper.
            if (string.IsNullOrEmpty(url))
            {
                completion?.Invoke(null);
                return;
            }
            // GetImageBytes blocks on .Result, which is why the work runs on the thread pool
            // rather than the caller's thread.
            Task.Run(() =>
            {
                byte[] data = null;
                try
                {
                    data = GetImageBytes(url);
                }
                catch (Exception)
                {
                }
                // The completion runs on the main thread even after a failure. Any exception, such
                // as a missing file or a network error, leaves data null.
                new Handler(Looper.MainLooper).Post(() => completion?.Invoke(data));
            });
        }

        /// <summary>
        /// Loads the picture into the image view.
        /// </summary>
        public static void LoadImage(Context context, string url, ImageView imageView)
        {
            LoadImagePicaso(context, url, imageView, null);
        }

        /// <summary>
        /// Loads the picture into the image view and tells whether it could be shown.
        /// </summary>
        public static void LoadImagePicaso(Context context, string url, ImageView imageView, Action<bool> completion)
        {
            // A fresh object per call identifies this request. A later call for the same view
            // replaces it in the table.
            var token = new object();
            if (imageView != null)
            {
                // Remove comes first because ConditionalWeakTable.Add throws when the key is
                // already present.
                requests.Remove(imageView);
                requests.Add(imageView, token);
            }
            LoadImages(url, data =>
            {
                // If the view has since been given another url, for example a recycled row, the
                // older result is dropped without calling the completion. This stops a slow
                // download from overwriting a newer picture.
                if (imageView != null && !(requests.TryGetValue(imageView, out object current) && current == token))
                {
                    return;
                }
                // Stays false for null or empty data, a null view, or bytes that DecodeByteArray
                // cannot turn into a bitmap.
                bool loaded = false;
                if (data != null && data.Length > 0 && imageView != null)
                {
                    var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                    if (bitmap != null)
                    {
                        imageView.SetImageBitmap(bitmap);
                        loaded = true;
                    }
                }
                completion?.Invoke(loaded);
            });
        }

        private static byte[] GetImageBytes(string url)
        {
            lock (cache)
            {
                if (cache.TryGetValue(url, out byte[] cached))
                {
                    return cached;
                }
            }

            byte[] data = null;
            // A plain path that exists on disk is tried before any URI parsing.
            if (System.IO.File.Exists(url))
            {
                data = System.IO.File.ReadAllBytes(url);
            }
            else if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                if (uri.IsFile)
                {
                    data = System.IO.File.Exists(uri.LocalPath) ? System.IO.File.ReadAllBytes(uri.LocalPath) : null;
                }
                else
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, uri);
                    var session = SharedAppManager.Instance;
                    // Session headers are added only when an access token exists; otherwise the
                    // request goes without them.
                    if (!string.IsNullOrEmpty(session.AccessToken))
                    {
                        request.Headers.TryAddWithoutValidation("Authorization", session.AccessToken);
                        request.Headers.TryAddWithoutValidation("CustomerLicenseId", session.CustomerLicenseId);
                        request.Headers.TryAddWithoutValidation("userName", session.UserName);
                        request.Headers.TryAddWithoutValidation("Platform", "Mobile");
                    }
                    if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Any())
                    {
                        foreach (var header in AppSettings.TrackingHeaders)
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    var response = client.SendAsync(request).Result;
                    // A non-success status leaves data null. Null is not cached, so a later
                    // request tries again.
                    if (response.IsSuccessStatusCode)
                    {
                        data = response.Content.ReadAsByteArrayAsync().Result;
                    }
                }
            }

            if (data != null)
            {
                lock (cache)
                {
                    cache[url] = data;
                }
            }
            return data;
        }
    }
}
