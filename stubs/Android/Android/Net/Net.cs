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

        public string EncodedAuthority
        {
            get { return Authority; }
        }

        public string Host { get; private set; }

        public int Port { get; private set; } = -1;

        public string Path { get; private set; }

        public string EncodedPath
        {
            get { return Path == null ? null : string.Join("/", Array.ConvertAll(Path.Split('/'), System.Uri.EscapeDataString)); }
        }

        public string Query { get; private set; }

        public string EncodedQuery
        {
            get { return Query; }
        }

        public string Fragment { get; private set; }

        public string SchemeSpecificPart { get; private set; }

        /// <summary>Where this URI's content is on disk, when known (stand-in helper).</summary>
        public string FilePath { get; set; }

        public bool IsAbsolute
        {
            get { return Scheme != null; }
        }

        public bool IsRelative
        {
            get { return Scheme == null; }
        }

        public IList<string> PathSegments
        {
            get
            {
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

        public string GetQueryParameter(string key)
        {
            if (Query == null)
            {
                return null;
            }
            foreach (var pair in Query.Split('&'))
            {
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                if (System.Uri.UnescapeDataString(k) == key)
                {
                    return eq < 0 ? string.Empty : System.Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
            }
            return null;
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

        public static Uri WithAppendedPath(Uri baseUri, string pathSegment)
        {
            return new Uri(baseUri.ToString().TrimEnd('/') + "/" + System.Uri.EscapeDataString(pathSegment));
        }

        public static string Encode(string s)
        {
            return s == null ? null : System.Uri.EscapeDataString(s);
        }

        public static string Decode(string s)
        {
            return s == null ? null : System.Uri.UnescapeDataString(s);
        }

        public Builder BuildUpon()
        {
            return new Builder(value);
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

            public Builder AppendPath(string segment)
            {
                path = path.TrimEnd('/') + "/" + System.Uri.EscapeDataString(segment);
                return this;
            }

            public Builder AppendQueryParameter(string key, string value)
            {
                query.Add(System.Uri.EscapeDataString(key) + "=" + System.Uri.EscapeDataString(value ?? string.Empty));
                return this;
            }

            public Uri Build()
            {
                string s = (scheme == null ? string.Empty : scheme + ":") + (authority == null ? string.Empty : "//" + authority) + path + (query.Count == 0 ? string.Empty : "?" + string.Join("&", query));
                return new Uri(s);
            }
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        None = -1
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

        public NetworkInfo ActiveNetworkInfo
        {
            get { return connected ? new NetworkInfo() : null; }
        }

        public Network ActiveNetwork
        {
            get { return connected ? new Network() : null; }
        }

        public NetworkCapabilities GetNetworkCapabilities(Network network)
        {
            return network == null ? null : new NetworkCapabilities();
        }
    }

    public class Network : Java.Lang.Object
    {
    }

    public class NetworkCapabilities : Java.Lang.Object
    {
        public bool HasTransport(TransportType transportType)
        {
            return transportType == TransportType.Wifi;
        }

        public bool HasCapability(NetCapability capability)
        {
            return true;
        }
    }

    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
        Bluetooth = 2,
        Ethernet = 3
    }

    public enum NetCapability
    {
        Internet = 12,
        Validated = 16
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected
        {
            get { return ConnectivityManager.IsConnected; }
        }

        public bool IsConnectedOrConnecting
        {
            get { return ConnectivityManager.IsConnected; }
        }

        public bool IsAvailable
        {
            get { return ConnectivityManager.IsConnected; }
        }

        public ConnectivityType Type
        {
            get { return ConnectivityType.Wifi; }
        }
    }
}
