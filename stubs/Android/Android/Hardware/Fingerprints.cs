// Stand-in for Android (Mono.Android): Android.Hardware.Fingerprints.FingerprintManager (the Device plays the finger).
using System;
using Android.OS;

namespace Android.Hardware.Fingerprints
{
    public enum FingerprintState
    {
        AcquiredGood = 0,
        ErrorCanceled = 5,
        ErrorLockout = 7
    }

    /// <summary>A pending Authenticate is kept in <see cref="Pending"/>; <see cref="Touch"/> answers it (the Device's fingerprint command).</summary>
    public class FingerprintManager : Java.Lang.Object
    {
        internal static readonly FingerprintManager Instance = new FingerprintManager();

        public static bool HardwareDetected { get; set; } = true;

        public static bool Enrolled { get; set; } = true;

        private static AuthenticationCallback pending;
        private static CryptoObject pendingCrypto;

        public bool IsHardwareDetected
        {
            get { return HardwareDetected; }
        }

        public bool HasEnrolledFingerprints
        {
            get { return Enrolled; }
        }

        public static bool Pending
        {
            get { return pending != null; }
        }

        public void Authenticate(CryptoObject crypto, CancellationSignal cancel, FingerprintAuthenticationFlags flags, AuthenticationCallback callback, Handler handler)
        {
            // Flags and the handler are ignored, and a null callback or an already cancelled
            // signal is accepted. Android throws on a null callback, returns at once when the
            // signal is already cancelled, and delivers callbacks on the given handler.
            pending = callback;
            pendingCrypto = crypto;
            if (cancel != null)
            {
                cancel.CancelEvent += (s, e) =>
                {
                    if (pending == callback)
                    {
                        pending = null;
                        MainThreadQueue.Post(() => callback.OnAuthenticationError(FingerprintState.ErrorCanceled, new Java.Lang.String("Fingerprint operation canceled.")));
                    }
                };
            }
        }

        public void Authenticate(CryptoObject crypto, CancellationSignal cancel, int flags, AuthenticationCallback callback, Handler handler)
        {
            Authenticate(crypto, cancel, (FingerprintAuthenticationFlags)flags, callback, handler);
        }

        /// <summary>A finger on the sensor: a known one succeeds, an unknown one fails. False when nothing was waiting.</summary>
        public static bool Touch(bool recognised)
        {
            var callback = pending;
            if (callback == null)
            {
                return false;
            }
            var crypto = pendingCrypto;
            if (recognised)
            {
                pending = null;
                MainThreadQueue.Post(() => callback.OnAuthenticationSucceeded(new AuthenticationResult(crypto)));
            }
            else
            {
                MainThreadQueue.Post(callback.OnAuthenticationFailed);
            }
            return true;
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError(FingerprintState errorCode, Java.Lang.ICharSequence errString)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }

            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            public AuthenticationResult(CryptoObject crypto)
            {
                CryptoObject = crypto;
            }

            public CryptoObject CryptoObject { get; }
        }

        public sealed class CryptoObject : Java.Lang.Object
        {
            public CryptoObject(Javax.Crypto.Cipher cipher)
            {
                Cipher = cipher;
            }

            public CryptoObject(Java.Security.Signature signature)
            {
                Signature = signature;
            }

            public CryptoObject(Javax.Crypto.Mac mac)
            {
                Mac = mac;
            }

            public Javax.Crypto.Cipher Cipher { get; }

            public Java.Security.Signature Signature { get; }

            public Javax.Crypto.Mac Mac { get; }
        }
    }

    [Flags]
    public enum FingerprintAuthenticationFlags
    {
        None = 0
    }
}
