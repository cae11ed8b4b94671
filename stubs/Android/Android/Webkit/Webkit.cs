// Stand-in for Android (Mono.Android): Android.Webkit (MimeTypeMap, WebView keeping what it was given).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Webkit
{
    /// <summary>
    /// Maps extensions to MIME types from a small fixed table, so many types Android knows give
    /// null here; WebView only stores what it is given and posts OnPageFinished for URL loads.
    /// </summary>
    public class MimeTypeMap : Java.Lang.Object
    {
        private static readonly MimeTypeMap Instance = new MimeTypeMap();

        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "png", "image/png" }, { "gif", "image/gif" }, { "bmp", "image/bmp" },
            { "webp", "image/webp" }, { "heic", "image/heic" }, { "mp4", "video/mp4" }, { "3gp", "video/3gpp" }, { "mov", "video/quicktime" },
            { "mp3", "audio/mpeg" }, { "m4a", "audio/mp4" }, { "wav", "audio/x-wav" }, { "pdf", "application/pdf" },
            { "doc", "application/msword" }, { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" }, { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "ppt", "application/vnd.ms-powerpoint" }, { "pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { "txt", "text/plain" }, { "csv", "text/csv" }, { "html", "text/html" }, { "htm", "text/html" }, { "xml", "text/xml" },
            { "json", "application/json" }, { "zip", "application/zip" }
        };

        public static MimeTypeMap Singleton
        {
            get { return Instance; }
        }

        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }
            string s = url;
            int cut = s.IndexOfAny(new[] { '#', '?' });
            if (cut >= 0)
            {
                s = s.Substring(0, cut);
            }
            int slash = s.LastIndexOf('/');
            string name = slash >= 0 ? s.Substring(slash + 1) : s;
            int dot = name.LastIndexOf('.');
            // Android returns an empty string for a file name with any character outside letters,
            // digits and a few marks, but this stub only rejects spaces.
            if (dot < 0 || name.IndexOf(' ') >= 0)
            {
                return string.Empty;
            }
            return name.Substring(dot + 1);
        }

        public string GetMimeTypeFromExtension(string extension)
        {
            return extension != null && Types.TryGetValue(extension, out string type) ? type : null;
        }

        public string GetExtensionFromMimeType(string mimeType)
        {
            foreach (var pair in Types)
            {
                if (string.Equals(pair.Value, mimeType, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Key;
                }
            }
            return null;
        }
    }

    public class WebSettings : Java.Lang.Object
    {
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    /// <summary>A web view: keeps the URL or the HTML it was given (and the HTML as plain text); no rendering.</summary>
    public class WebView : Android.Widget.AbsoluteLayout
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public string Data { get; private set; }

        public string Text
        {
            get { return Data == null ? null : Android.Text.SpannedHtml.ToPlainText(Data); }
        }

        public WebViewClient WebViewClient { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
            Data = null;
            var client = WebViewClient;
            Android.OS.MainThreadQueue.Post(() => client?.OnPageFinished(this, url));
        }

        /// <summary>
        /// Unlike LoadUrl here and unlike Android, no OnPageFinished is posted.
        /// </summary>
        public void LoadData(string data, string mimeType, string encoding)
        {
            Url = null;
            Data = data;
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl;
            Data = data;
            var client = WebViewClient;
            Android.OS.MainThreadQueue.Post(() => client?.OnPageFinished(this, baseUrl));
        }
    }
}

namespace Android.Widget
{
    public class AbsoluteLayout : Android.Views.ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context)
        {
        }

        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
