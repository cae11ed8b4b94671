/*
 * Runs fingerprint sign-in behind a prompt dialog that cannot be cancelled. SetTouchAlert shows
 * the dialog and checks the permission, the sensor, enrolled prints and the lock screen. It then
 * creates an authentication-bound AES/GCM key in the Android keystore, initializes a cipher with
 * it and hands the cipher to FingerprintHandler. A successful scan comes back through
 * TouchEventCaptured, which returns Result.Ok and leaves the screen. OnCreate and OnResume both
 * start the flow and OnPause tears it down; touchAlertActive stops the two starts from running it
 * twice.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Xamarin.Essentials;
using Android.Content;
using Android;
using Android.Provider;
using System;
using Android.Hardware.Fingerprints;
using AlteRix;

namespace SYDALIX.Account
{
    [Activity(Label = "TouchidScreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TouchidScreen : Activity
    {
        CommonFunctionality common = new CommonFunctionality(mContext);
        string KEY_NAME = "NORLANIA";
        Java.Security.KeyStore keyStore;
        Javax.Crypto.Cipher cipher;
        public static Context mContext = Application.Context;
        LinearLayout touchMain;
        FingerprintHandler fingerPrintHelper;
        AlertDialog dialog;
        /// <summary>
        /// Set while a prompt and listener are active. OnCreate and then OnResume both call
        /// SetTouchAlert on first launch, so the second call does nothing until OnPause clears this
        /// flag.
        /// </summary>
        bool touchAlertActive;
        [Obsolete]
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.touchidscreen);
            touchMain = FindViewById<LinearLayout>(Resource.Id.touchmain);
            touchMain.SetBackgroundResource(Resource.Color.backgroundGradientDark);

            SetTouchAlert();
        }
        [Obsolete]
        private void SetTouchAlert()
        {
            if (touchAlertActive)
            {
                return;
            }
            touchAlertActive = true;
            TouchidCustomAlertDialog();
            KeyguardManager keyguardManager = (KeyguardManager)GetSystemService(Android.Content.Context.KeyguardService);
            FingerprintManager fingerPrintManager = (FingerprintManager)GetSystemService(Android.Content.Context.FingerprintService);


            //check runtime permission
            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.UseFingerprint) != Android.Content.PM.Permission.Granted)
            {
                // Without the permission the dialog stays up, but no listening starts and no
                // message is shown.
                return;
            }

            if (!fingerPrintManager.IsHardwareDetected)
            {
                Toast.MakeText(this, "FingerPrint authentication permission not enable", ToastLength.Short).Show();
            }
            else
            {
                if (!fingerPrintManager.HasEnrolledFingerprints)
                {
                    Toast.MakeText(this, "Register at least one fingerprint in Settings", ToastLength.Short).Show();
                }

                else
                {
                    if (!keyguardManager.IsKeyguardSecure)
                    {
                        Toast.MakeText(this, "Lock screen security not enable in Settings", ToastLength.Short).Show();
                    }
                    else
                    {
                        // A key that requires user authentication can only be created with a
                        // secure lock screen, so generation is skipped otherwise.
                        GenKey();
                    }

                    // CipherInit runs even when GenKey was skipped. Any exception inside it, such
                    // as a missing key or an unset keyStore, makes it return false, and then no
                    // listening starts.
                    if (CipherInit())
                    {
                        var cryptoObject = new FingerprintManager.CryptoObject(cipher);
                        fingerPrintHelper = new FingerprintHandler(TouchEventCaptured);
                        // The CryptoObject ties the scan to the cipher, whose key can be used only
                        // after the user authenticates.
                        fingerPrintHelper.StartAuthentication(fingerPrintManager, cryptoObject, this);
                    }

                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetTouchAlert();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Stops the sensor and removes the dialog when the screen leaves the foreground.
            // Either may still be null if setup stopped early.
            fingerPrintHelper?.StopListeningAuthentication();
            dialog?.Dismiss();
            touchAlertActive = false;
        }

        [Obsolete]
        internal void TouchEventCaptured(bool success)
        {
            if (success)
            {
                Intent returnIntent = new Intent();
                // The empty intent with Result.Ok tells the calling activity the scan passed, and
                // OnBackPressed then finishes this screen. A failed scan leaves the prompt open.
                SetResult(Result.Ok, returnIntent);
                OnBackPressed();
            }
        }

        private void TouchidCustomAlertDialog()
        {
            // Any failure while building the dialog is swallowed and can leave dialog unassigned.
            // OnPause handles that through its null-conditional call.
            try
            {
                var view = LayoutInflater.Inflate(Resource.Layout.biometricAlert, null);

                var title = view.FindViewById<TextView>(Resource.Id.exampleTitle);
                TextView proceedtxt = view.FindViewById<TextView>(Resource.Id.proceedtxt);
                Button cancelBtn = view.FindViewById<Button>(Resource.Id.cancelBtn);

                title.Text = string.Format(DisplayStrings.TouchScreen.TouchTitle.Localised(),
                    Resources.GetString(Resource.String.app_name));
                proceedtxt.Text = DisplayStrings.Login.ProceedToAuthenticate.Localised();
                cancelBtn.Text = DisplayStrings.Common.Cancel.Localised();

                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                dialog = builder.Create();
                dialog.SetView(view);
                // Back presses and outside touches cannot close the prompt. The only way out is
                // the cancel button, which stops listening and opens Login.
                dialog.SetCancelable(false);
                dialog.SetCanceledOnTouchOutside(false);
                var cancelButton = view.FindViewById<Button>(Resource.Id.cancelBtn);
                cancelButton.Click += delegate
                {
                    fingerPrintHelper?.StopListeningAuthentication();
                    Intent intent = new Intent(this, typeof(Login));
                    StartActivity(intent);
                };
                dialog.Show();
            }
            catch (Exception)
            {
            }
        }

        private bool CipherInit()
        {
            try
            {
                cipher = Javax.Crypto.Cipher.GetInstance("AES/GCM/NoPadding");
                keyStore.Load(null);
                Java.Security.IKey _key = keyStore.GetKey(KEY_NAME, null);
                // In encrypt mode GCM produces its own IV, so no parameters are passed.
                cipher.Init(Javax.Crypto.CipherMode.EncryptMode, _key);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private void GenKey()
        {
            keyStore = Java.Security.KeyStore.GetInstance("AndroidKeyStore");
            Javax.Crypto.KeyGenerator keyGenerator = null;

            // The key is generated by the Android keystore provider and is fetched back by alias
            // in CipherInit.
            keyGenerator = Javax.Crypto.KeyGenerator.GetInstance("AES", "AndroidKeyStore");

            keyStore.Load(null);

            // The purposes, the GCM block mode, no padding and the authentication requirement must
            // agree with the AES/GCM/NoPadding transformation in CipherInit, or Init there fails.
            var ff = new Android.Security.Keystore.KeyGenParameterSpec.Builder(KEY_NAME, Android.Security.Keystore.KeyStorePurpose.Encrypt | Android.Security.Keystore.KeyStorePurpose.Decrypt)
                .SetBlockModes(new string[] { "GCM" })
                .SetUserAuthenticationRequired(true)
                .SetEncryptionPaddings(new string[] { "NoPadding" })
                .Build();
            keyGenerator.Init(ff);

            // Runs under the same alias on every pass that reaches GenKey, so each resume with a
            // secure lock screen generates the key again.
            keyGenerator.GenerateKey();
        }

        public void getsuccessresult(string result)
        {
            // Compares without regard to case through ToUpper. Strings other than success or fail
            // are ignored.
            if (result.ToUpper() == "SUCCESS")
            {
                OnBackPressed();
            }
            else if (result.ToUpper() == "FAIL")
            {
                Toast.MakeText(this, "Fingerprint login failed", ToastLength.Long).Show();
            }

        }
    }

}
