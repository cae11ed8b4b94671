// Stand-in for Android (Mono.Android): Java.Security (KeyStore holding generated keys in memory).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Security
{
    public interface IKey : IJavaObject, IDisposable
    {
        string Algorithm { get; }

        string Format { get; }

        byte[] GetEncoded();
    }

    public class KeyStore : Java.Lang.Object
    {
        internal static readonly Dictionary<string, IKey> AndroidKeys = new Dictionary<string, IKey>();

        private KeyStore(string type)
        {
            Type = type;
        }

        public string Type { get; }

        public static KeyStore GetInstance(string type)
        {
            return new KeyStore(type);
        }

        public void Load(ILoadStoreParameter param)
        {
        }

        public void Load(System.IO.Stream stream, char[] password)
        {
        }

        public IKey GetKey(string alias, char[] password)
        {
            lock (AndroidKeys)
            {
                // Finds only keys a KeyGenerator stored in the shared in-memory table; the store
                // type, Load calls and password play no part.
                return AndroidKeys.TryGetValue(alias, out IKey key) ? key : null;
            }
        }

        public interface ILoadStoreParameter : IJavaObject, IDisposable
        {
        }
    }

    public class Signature : Java.Lang.Object
    {
        public static Signature GetInstance(string algorithm)
        {
            return new Signature();
        }
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec : IJavaObject, IDisposable
    {
    }
}
