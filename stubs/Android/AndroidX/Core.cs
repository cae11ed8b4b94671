// Stand-in for the AndroidX Core binding: AndroidX.Core.Content (ContextCompat, FileProvider), AndroidX.Core.App
// (ActivityCompat, NotificationManagerCompat), AndroidX.Core.Text (HtmlCompat), AndroidX.Core.Widget (NestedScrollView)
// and AndroidX.Core.Hardware.Fingerprint (FingerprintManagerCompat).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace AndroidX.Core.Content
{
    /// <summary>
    /// Context helpers of AndroidX Core.
    /// </summary>
    public class ContextCompat : Java.Lang.Object
    {
        public static int GetColor(Context context, int id)
        {
            return context.GetColor(id);
        }

        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id)
        {
            return context.GetColorStateList(id);
        }

        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id)
        {
            return context.GetDrawable(id);
        }

        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return context.CheckSelfPermission(permission);
        }

        public static Java.IO.File[] GetExternalFilesDirs(Context context, string type)
        {
            return context.GetExternalFilesDirs(type);
        }

        public static void StartActivity(Context context, Intent intent, Android.OS.Bundle options)
        {
            // The options bundle is ignored in this stub, unlike AndroidX, where ContextCompat
            // passes it on to Context.StartActivity with the intent.
            context.StartActivity(intent);
        }
    }

    /// <summary>
    /// Shares app files as content:// URIs; the URI is registered with the ContentResolver stand-in so it reads the file.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            string path = file.AbsolutePath;
            var uri = Android.Net.Uri.Parse("content://" + authority + "/files/" + Uri.EscapeDataString(path.TrimStart('/')).Replace("%2F", "/"));
            ContentResolver.RegisterContentFile(uri, path);
            return uri;
        }
    }
}

namespace AndroidX.Core.App
{
    /// <summary>
    /// Activity helpers of AndroidX Core.
    /// </summary>
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            activity.RequestPermissions(permissions, requestCode);
        }

        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission)
        {
            return activity.ShouldShowRequestPermissionRationale(permission);
        }

        public static void FinishAffinity(Activity activity)
        {
            activity.FinishAffinity();
        }

        public static void StartActivityForResult(Activity activity, Intent intent, int requestCode, Android.OS.Bundle options)
        {
            // The options bundle is dropped here, unlike AndroidX, where ActivityCompat forwards
            // it to the activity.
            activity.StartActivityForResult(intent, requestCode);
        }
    }

    /// <summary>
    /// Notification helpers of AndroidX Core: notifications are enabled unless the Device or a test says otherwise.
    /// </summary>
    public class NotificationManagerCompat : Java.Lang.Object
    {
        private static readonly NotificationManagerCompat instance = new NotificationManagerCompat();

        public static bool NotificationsEnabled { get; set; } = true;

        /// <summary>
        /// The context is ignored and one shared instance is returned, so the answer comes from the
        /// static flag, not from the system settings the AndroidX class reads.
        /// </summary>
        public static NotificationManagerCompat From(Context context)
        {
            return instance;
        }

        public bool AreNotificationsEnabled()
        {
            return NotificationsEnabled;
        }

        /// <summary>
        /// The body is empty in this stub, whereas in AndroidX Cancel removes the posted
        /// notification with that id.
        /// </summary>
        public void Cancel(int id)
        {
        }
    }
}

namespace AndroidX.Core.Text
{
    /// <summary>
    /// HTML to text: tags are dropped (line breaks for br, p, div, li), entities decoded. No styling is kept.
    /// </summary>
    public class HtmlCompat : Java.Lang.Object
    {
        public const int FromHtmlModeLegacy = 0;
        public const int FromHtmlModeCompact = 63;

        private static readonly Regex BlockEnd = new Regex(@"</\s*(p|div|h[1-6]|li|ul|ol|blockquote|tr)\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex Break = new Regex(@"<\s*br\s*/?\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex Drop = new Regex(@"<\s*(script|style)[^>]*>.*?</\s*\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);
        private static readonly Regex Tag = new Regex(@"<[^>]*>", RegexOptions.Compiled);
        private static readonly Regex Spaces = new Regex(@"[ \t\r\n\f]+", RegexOptions.Compiled);

        public static Android.Text.ISpanned FromHtml(string source, int flags)
        {
            return new Android.Text.SpannableString(ToText(source, flags));
        }

        public static Android.Text.ISpanned FromHtml(string source, int flags, Java.Lang.Object imageGetter, Java.Lang.Object tagHandler)
        {
            // The image getter and tag handler are ignored here, whereas in Android they load img
            // sources and handle unknown tags.
            return FromHtml(source, flags);
        }

        /// <summary>
        /// The text Android shows for an HTML string.
        /// </summary>
        public static string ToText(string source, int flags)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }
            string s = Drop.Replace(source, string.Empty);
            s = Spaces.Replace(s, " ");
            s = Break.Replace(s, "\n");
            string blockBreak = flags == FromHtmlModeLegacy ? "\n\n" : "\n";
            s = BlockEnd.Replace(s, blockBreak);
            s = Tag.Replace(s, string.Empty);
            s = WebUtility.HtmlDecode(s);
            s = s.Replace('\u00a0', ' ');
            var lines = s.Split('\n');
            var builder = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append('\n');
                }
                builder.Append(i == 0 ? lines[i].TrimStart(' ') : lines[i].Trim(' '));
            }
            return builder.ToString().TrimEnd('\n', ' ');
        }
    }
}

namespace AndroidX.Core.Widget
{
    /// <summary>
    /// A vertical scroll container. Scrolling raises ScrollChange and the scroll listener.
    /// </summary>
    [Register("androidx/core/widget/NestedScrollView", DoNotGenerateAcw = true)]
    public class NestedScrollView : FrameLayout
    {
        private IOnScrollChangeListener scrollChangeListener;

        public NestedScrollView(Context context)
            : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public new event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public void SetOnScrollChangeListener(IOnScrollChangeListener listener)
        {
            scrollChangeListener = listener;
        }

        public void SmoothScrollTo(int x, int y)
        {
            // The stub moves to the target in one step and fires the listener and ScrollChange
            // once, whereas the AndroidX view animates the scroll.
            MoveTo(x, y);
        }

        private void MoveTo(int x, int y)
        {
            int oldX = ScrollX;
            int oldY = ScrollY;
            if (oldX == x && oldY == y)
            {
                return;
            }
            ScrollTo(x, y);
            scrollChangeListener?.OnScrollChange(this, x, y, oldX, oldY);
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, x, y, oldX, oldY));
        }

        [Register("androidx/core/widget/NestedScrollView$OnScrollChangeListener", "", "")]
        public new interface IOnScrollChangeListener : IJavaObject, IDisposable
        {
            void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
        }

        public new class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                V = v;
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }

            public NestedScrollView V { get; private set; }

            public int ScrollX { get; private set; }

            public int ScrollY { get; private set; }

            public int OldScrollX { get; private set; }

            public int OldScrollY { get; private set; }
        }
    }
}

namespace AndroidX.Core.Hardware.Fingerprint
{
    /// <summary>
    /// Fingerprint helpers of AndroidX Core: reports what the platform FingerprintManager stand-in reports.
    /// </summary>
    public class FingerprintManagerCompat : Java.Lang.Object
    {
        private readonly Context context;

        private FingerprintManagerCompat(Context context)
        {
            this.context = context;
        }

        public static FingerprintManagerCompat From(Context context)
        {
            return new FingerprintManagerCompat(context);
        }

        private Android.Hardware.Fingerprints.FingerprintManager Platform
        {
            get
            {
                return context?.GetSystemService(Context.FingerprintService) as Android.Hardware.Fingerprints.FingerprintManager;
            }
        }

        public bool IsHardwareDetected
        {
            get
            {
                return Platform?.IsHardwareDetected ?? false;
            }
        }

        public bool HasEnrolledFingerprints
        {
            get
            {
                return Platform?.HasEnrolledFingerprints ?? false;
            }
        }
    }
}
