// Stand-in for Android (Mono.Android): Android.Security.Keystore (key specs for the stand-in key store).
using System;

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2,
        Sign = 4,
        Verify = 8
    }

    public sealed class KeyGenParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        private KeyGenParameterSpec(string keystoreAlias, KeyStorePurpose purposes)
        {
            KeystoreAlias = keystoreAlias;
            Purposes = purposes;
        }

        public string KeystoreAlias { get; }

        public KeyStorePurpose Purposes { get; }

        public string[] BlockModes { get; private set; }

        public string[] EncryptionPaddings { get; private set; }

        public bool IsUserAuthenticationRequired { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly KeyGenParameterSpec spec;

            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                spec = new KeyGenParameterSpec(keystoreAlias, purposes);
            }

            public Builder SetBlockModes(params string[] blockModes)
            {
                spec.BlockModes = blockModes;
                return this;
            }

            public Builder SetEncryptionPaddings(params string[] paddings)
            {
                spec.EncryptionPaddings = paddings;
                return this;
            }

            public Builder SetUserAuthenticationRequired(bool required)
            {
                spec.IsUserAuthenticationRequired = required;
                return this;
            }

            public KeyGenParameterSpec Build()
            {
                // Every call returns the same spec object, so later setter calls on the builder
                // also change specs that were already built, unlike Android, where build() creates
                // a new immutable spec.
                return spec;
            }
        }
    }
}
