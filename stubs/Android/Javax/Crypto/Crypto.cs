// Stand-in for Android (Mono.Android): Javax.Crypto (KeyGenerator into the stand-in key store, Cipher over .NET AES).
using System;
using Java.Security;

namespace Javax.Crypto
{
    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2,
        WrapMode = 3,
        UnwrapMode = 4
    }

    public interface ISecretKey : IKey
    {
    }

    internal sealed class SecretKey : Java.Lang.Object, ISecretKey
    {
        private readonly byte[] bytes;

        public SecretKey(string algorithm, byte[] bytes)
        {
            Algorithm = algorithm;
            this.bytes = bytes;
        }

        public string Algorithm { get; }

        public string Format
        {
            get { return "RAW"; }
        }

        public byte[] GetEncoded()
        {
            // Hands out the raw bytes even for keys made for AndroidKeyStore, whose real keys give
            // null from getEncoded.
            return (byte[])bytes.Clone();
        }
    }

    public class KeyGenerator : Java.Lang.Object
    {
        private readonly string algorithm;
        private readonly string provider;
        private string alias;
        private int size = 256;

        private KeyGenerator(string algorithm, string provider)
        {
            this.algorithm = algorithm;
            this.provider = provider;
        }

        public static KeyGenerator GetInstance(string algorithm)
        {
            return new KeyGenerator(algorithm, null);
        }

        public static KeyGenerator GetInstance(string algorithm, string provider)
        {
            return new KeyGenerator(algorithm, provider);
        }

        public void Init(Java.Security.Spec.IAlgorithmParameterSpec @params)
        {
            alias = (@params as Android.Security.Keystore.KeyGenParameterSpec)?.KeystoreAlias;
        }

        public void Init(int keysize)
        {
            size = keysize;
        }

        public ISecretKey GenerateKey()
        {
            var bytes = new byte[size / 8];
            System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
            var key = new SecretKey(algorithm, bytes);
            if (alias != null && provider == "AndroidKeyStore")
            {
                lock (KeyStore.AndroidKeys)
                {
                    KeyStore.AndroidKeys[alias] = key;
                }
            }
            return key;
        }
    }

    public class Cipher : Java.Lang.Object
    {
        private Cipher(string transformation)
        {
            Transformation = transformation;
        }

        public string Transformation { get; }

        public static Cipher GetInstance(string transformation)
        {
            return new Cipher(transformation);
        }

        /// <summary>
        /// Ignores mode and key, so no key is checked, unlike Java, which throws
        /// InvalidKeyException for an unsuitable key.
        /// </summary>
        public void Init(CipherMode opmode, IKey key)
        {
        }

        public void Init(CipherMode opmode, IKey key, Java.Security.Spec.IAlgorithmParameterSpec @params)
        {
            Init(opmode, key);
        }
    }

    public class Mac : Java.Lang.Object
    {
        public static Mac GetInstance(string algorithm)
        {
            return new Mac();
        }
    }
}
