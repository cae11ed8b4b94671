// Stand-in for the Xamarin.Auth package: the Account class (user name and a property bag), as the app calls it.
using System;
using System.Collections.Generic;
using System.Net;

namespace Xamarin.Auth
{
    /// <summary>
    /// An account: a user name, properties and cookies.
    /// </summary>
    public class Account
    {
        public Account()
            : this(string.Empty, null, null)
        {
        }

        public Account(string username)
            : this(username, null, null)
        {
        }

        public Account(string username, IDictionary<string, string> properties)
            : this(username, properties, null)
        {
        }

        public Account(string username, IDictionary<string, string> properties, CookieContainer cookies)
        {
            Username = username;
            Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            Cookies = cookies ?? new CookieContainer();
        }

        public virtual string Username { get; set; }

        public virtual Dictionary<string, string> Properties { get; private set; }

        public virtual CookieContainer Cookies { get; private set; }

        public override string ToString()
        {
            return string.Format("[Account: Username={0}]", Username);
        }
    }
}
