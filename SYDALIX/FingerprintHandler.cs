using System;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Content;
using AndroidX.Core.Content;

namespace SYDALIX
{

    /// <summary>
    /// Forwards the scan result to successHandler. An instance made with the Login constructor has
    /// no successHandler, so its callbacks do nothing.
    /// </summary>
    [Obsolete]
    public class FingerprintHandler : FingerprintManager.AuthenticationCallback
    {
		// this is for when fingerprint auth is used to access db
		Action<bool> successHandler;

        // login
        Login login;

        Android.OS.CancellationSignal cenCancellationSignal;


        public FingerprintHandler(Action<bool> listener)
        {
            this.successHandler = listener;
        }
        public FingerprintHandler(Login ilogin)
        {
            this.login = ilogin;
        }


        [Obsolete]
        public void StartAuthentication(FingerprintManager fingerprintManager, FingerprintManager.CryptoObject cryptoObject,Context loginv)
        {
            // Each start gets a fresh signal, so StopListeningAuthentication cancels only the scan
            // started most recently.
            cenCancellationSignal = new CancellationSignal();

            // Without the fingerprint permission, this returns without scanning and no callback
            // ever reaches the listener.
            if (ContextCompat.CheckSelfPermission(loginv, Android.Manifest.Permission.UseFingerprint)
                != Android.Content.PM.Permission.Granted)
            {
                return;
            }
            fingerprintManager.Authenticate(cryptoObject, cenCancellationSignal, 0, this, null);
        }

		public void StopListeningAuthentication()
		{
			// Clearing the signal after cancelling means a second stop call does nothing.
			if (cenCancellationSignal != null)
			{
				cenCancellationSignal.Cancel();
				cenCancellationSignal = null;
			}
		}

        // Implement the OnAuthenticationFailed() method, which is the method that will be
        // called when the scanned fingerprint is not recognized by the device's fingerprint reader.
        public override void OnAuthenticationFailed()
        {
			// A rejected finger does not end the scan, so false can arrive several times before a
			// true.
			successHandler?.Invoke(false);
        }

        // Implement the OnAuthenticationSucceeded() method, which is the method that will be 
        // called when the user’s fingerprint is successfully scanned and recognized by the device.
        [Obsolete]
        public override void OnAuthenticationSucceeded(FingerprintManager.AuthenticationResult result)
        {
            successHandler?.Invoke(true);

        }
    }
}
