// Stand-in for Android (Mono.Android): Android.Net (Uri, ConnectivityManager).
using System;
using System.Collections.Generic;

namespace Android.Net
{
    /// <summary>An Android URI (scheme://authority/path?query#fragment). FilePath (stand-in) tells where a content URI's data is on disk.</summary>
    public class Uri : Java.Lang.Object, Android.OS.IParcelable, IComparable
    {
        public static readonly Uri Empty = new Uri(string.Empty);

        private readonly string value;

        protected Uri(string value)
        {
            this.value = value ?? string.Empty;
            ParseParts(this.value);
        }

        public string Scheme { get; private set; }

        public string Authority { get; private set; }

        public string Host { get; private set; }

        public int Port { get; private set; } = -1;

        public string Path { get; private set; }

        public string Query { get; private set; }

        public string Fragment { get; private set; }

        public string SchemeSpecificPart { get; private set; }

        /// <summary>Where this URI's content is on disk, when known (stand-in helper).</summary>
        public string FilePath { get; set; }

        public IList<string> PathSegments
        {
            get
            {
                // Each call builds a new, writable list in this stub, unlike Android, which
                // returns an unmodifiable list.
                var list = new List<string>();
                foreach (var part in (Path ?? string.Empty).Split('/'))
                {
                    if (part.Length > 0)
                    {
                        list.Add(System.Uri.UnescapeDataString(part));
                    }
                }
                return list;
            }
        }

        public string LastPathSegment
        {
            get
            {
                var segments = PathSegments;
                return segments.Count == 0 ? null : segments[segments.Count - 1];
            }
        }

        public string GetPath()
        {
            return Path;
        }

        private void ParseParts(string s)
        {
            int colon = s.IndexOf(':');
            int slash = s.IndexOf('/');
            string rest = s;
            if (colon > 0 && (slash < 0 || colon < slash))
            {
                Scheme = s.Substring(0, colon);
                rest = s.Substring(colon + 1);
            }
            SchemeSpecificPart = rest;
            int hash = rest.IndexOf('#');
            if (hash >= 0)
            {
                Fragment = rest.Substring(hash + 1);
                rest = rest.Substring(0, hash);
            }
            int q = rest.IndexOf('?');
            if (q >= 0)
            {
                Query = rest.Substring(q + 1);
                rest = rest.Substring(0, q);
            }
            if (rest.StartsWith("//", StringComparison.Ordinal))
            {
                rest = rest.Substring(2);
                int end = rest.IndexOf('/');
                Authority = end < 0 ? rest : rest.Substring(0, end);
                rest = end < 0 ? string.Empty : rest.Substring(end);
                string hostPort = Authority;
                int at = hostPort.LastIndexOf('@');
                if (at >= 0)
                {
                    hostPort = hostPort.Substring(at + 1);
                }
                int pc = hostPort.LastIndexOf(':');
                if (pc >= 0 && int.TryParse(hostPort.Substring(pc + 1), out int port))
                {
                    Port = port;
                    hostPort = hostPort.Substring(0, pc);
                }
                Host = hostPort;
            }
            Path = rest.Length == 0 && Authority != null ? string.Empty : System.Uri.UnescapeDataString(rest);
            if (Scheme == "file")
            {
                FilePath = Path;
            }
        }

        /// <summary>
        /// A null string gives an empty URI in this stub, where Android's Uri.Parse throws
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            var uri = new Uri("file://" + file.AbsolutePath);
            uri.FilePath = file.AbsolutePath;
            return uri;
        }

        public static Uri FromParts(string scheme, string ssp, string fragment)
        {
            return new Uri(scheme + ":" + ssp + (fragment == null ? string.Empty : "#" + fragment));
        }

        public static string Decode(string s)
        {
            return s == null ? null : System.Uri.UnescapeDataString(s);
        }

        public override string ToString()
        {
            return value;
        }

        public override bool Equals(object obj)
        {
            return obj is Uri other && other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            return string.CompareOrdinal(value, obj?.ToString());
        }

        public sealed class Builder : Java.Lang.Object
        {
            private string scheme;
            private string authority;
            private string path = string.Empty;
            private readonly List<string> query = new List<string>();

            public Builder()
            {
            }

            internal Builder(string start)
            {
                var u = new Uri(start);
                scheme = u.Scheme;
                authority = u.Authority;
                path = u.Path ?? string.Empty;
                if (!string.IsNullOrEmpty(u.Query))
                {
                    query.AddRange(u.Query.Split('&'));
                }
            }

            public Builder Scheme(string value)
            {
                scheme = value;
                return this;
            }

            public Builder Authority(string value)
            {
                authority = value;
                return this;
            }

            public Builder Path(string value)
            {
                path = value;
                return this;
            }

            public Uri Build()
            {
                string s = (scheme == null ? string.Empty : scheme + ":") + (authority == null ? string.Empty : "//" + authority) + path + (query.Count == 0 ? string.Empty : "?" + string.Join("&", query));
                return new Uri(s);
            }
        }
    }

    /// <summary>Network state: <see cref="IsConnected"/> is what the phone reports (the Device switches it).</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        private static bool connected = true;

        public static bool IsConnected
        {
            get { return connected; }
            set
            {
                if (connected != value)
                {
                    connected = value;
                    Android.Content.Context.SendBroadcastFrom(null, new Android.Content.Intent(ConnectivityAction));
                }
            }
        }
    }

    public class Network : Java.Lang.Object
    {
    }
}
