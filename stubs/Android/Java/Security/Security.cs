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

    public class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException()
        {
        }

        public GeneralSecurityException(string message) : base(message)
        {
        }
    }

    public class KeyStoreException : GeneralSecurityException
    {
        public KeyStoreException(string message) : base(message)
        {
        }
    }

    public class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException(string message) : base(message)
        {
        }
    }

    public class InvalidKeyException : GeneralSecurityException
    {
        public InvalidKeyException(string message) : base(message)
        {
        }
    }

    public class UnrecoverableKeyException : GeneralSecurityException
    {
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

    public class SecureRandom : Java.Lang.Object
    {
    }

    public class MessageDigest : Java.Lang.Object
    {
        private readonly string algorithm;
        private readonly System.IO.MemoryStream buffer = new System.IO.MemoryStream();

        private MessageDigest(string algorithm)
        {
            this.algorithm = algorithm;
        }

        public static MessageDigest GetInstance(string algorithm)
        {
            return new MessageDigest(algorithm.ToUpperInvariant().Replace("-", string.Empty));
        }

        public void Update(byte[] input)
        {
            buffer.Write(input, 0, input.Length);
        }

        public byte[] Digest()
        {
            var data = buffer.ToArray();
            buffer.SetLength(0);
            switch (algorithm)
            {
                case "MD5":
                    return System.Security.Cryptography.MD5.HashData(data);
                case "SHA1":
                    return System.Security.Cryptography.SHA1.HashData(data);
                default:
                    return System.Security.Cryptography.SHA256.HashData(data);
            }
        }

        public byte[] Digest(byte[] input)
        {
            Update(input);
            return Digest();
        }
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec : IJavaObject, IDisposable
    {
    }
}
