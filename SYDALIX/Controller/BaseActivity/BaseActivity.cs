/*
 * Base class for the app's activities. It runs a session-inactivity timer and a loading overlay,
 * and provides error-list dialogs, notification setup, speech input and camera/gallery pickers.
 * The timer lives in one static field shared by all activities: creation, pause and every user
 * interaction stop and discard it, then start a new one, so the timeout counts from the latest of
 * these. When it elapses, ShowSessionAlert flags the timeout and shows a dialog on the UI thread;
 * dismissing it logs out and finishes the activity. Picker and speech results return through
 * OnActivityResult under the request codes held here.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Gms.Extensions;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using SYDALIX.UnifiedAudit.AuditListing;
using AlteRix;
using Firebase;
using Firebase.Iid;
using Java.IO;
using static Android.OS.Environment;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using static AlteRix.DisplayStrings.NotificationConfirmation;
namespace SYDALIX.Controller.BaseActivity
{
    /// <summary>
    /// Parent Base Activity
    /// </summary>
    [Activity(Label = "BaseActivity",ScreenOrientation =  ScreenOrientation.Portrait)]
    public class BaseActivity : FragmentActivity  //Controlling timeout based on session timeout in sharedpreference
    {
        //variables
        /// <summary>
        /// set when the session times out
        /// </summary>
        public bool isSessionTimeOut = false; //used for toast session timeout
        public bool isRecording = false;
        /// <summary>
        /// Matches the default requestCode of StartMicRecordingActivity and the 10 that
        /// StartRecording passes, so OnActivityResult handlers can check speech results against
        /// VOICE.
        /// </summary>
        protected readonly int VOICE = 10; //feture varaibles
        protected readonly int PickImageId = 1111;
        /// <summary>
        /// Set by CreateImageFile to the absolute path of the newest temporary photo file.
        /// </summary>
        protected string currentPhotoPath; //to view the captured image in inital setup
        protected readonly int MEDIA_PICKER = 1001;
        private NotificationReceiver notificationReceiver;

        /// <summary>
        /// Static and reassigned from getInstance() in every OnCreate, so all activities share the
        /// same progress helper.
        /// </summary>
        public static CShowProgress cShowProgress;
        public ProgressBar Loader;
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        /// <summary>
        /// Shared by every activity. Null means no session timer is currently running.
        /// </summary>
        public static System.Timers.Timer activeTimer; //for session timeout
        public RelativeLayout.LayoutParams Parameters;
        public const string TAG = "BaseActivity";
        /// <summary>
        /// Remembers the timer this activity created, so OnDestroy can tell whether the shared
        /// timer still belongs to it.
        /// </summary>
        private System.Timers.Timer sessionTimer; //timer created by this activity


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestedOrientation = ScreenOrientation.Portrait;
            // The loader starts hidden. Subclasses add it to their own layout with Parameters,
            // which centres it in a RelativeLayout.
            Loader = new ProgressBar(this);
            Loader.SetBackgroundResource(Color.Transparent);
            Loader.Visibility = ViewStates.Gone;
            cShowProgress = CShowProgress.getInstance();
            Parameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
            Parameters.AddRule(LayoutRules.CenterInParent);
            notificationReceiver = new NotificationReceiver();
            // Discards any timer left by the previous activity and starts a fresh one, so opening
            // a screen resets the timeout.
            StartSession();
        }
        /// <summary>
        /// for while waiting the server response
        /// </summary>
        public void ShowLoading()
        {
            try
            {
                if (cShowProgress != null)
                    cShowProgress.showProgress(this);
                // NotTouchable blocks all touches on the window while loading. Flags are not
                // counted, so one HideLoading clears the block no matter how many ShowLoading
                // calls came before.
                Window.SetFlags(WindowManagerFlags.NotTouchable, WindowManagerFlags.NotTouchable);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        public void HideLoading()
        {
            try
            {
                if (cShowProgress != null)
                    cShowProgress.hideProgress();
                Window.ClearFlags(WindowManagerFlags.NotTouchable);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Keeps the soft keyboard hidden when the activity becomes visible.
            Window.SetSoftInputMode(SoftInput.StateHidden);
        }

        public void StartSession()
        {
            // The order matters. InvalidateSession nulls the timer, so StartSessionTimer builds a
            // new one with the full interval; otherwise it would only call Start on the existing
            // timer.
            InvalidateSession();
            StartSessionTimer();
        }

        protected void FetchGallery(bool withoutVedio = false)
        {
            // Without read-storage permission nothing happens; no permission request is made here.
            if (CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
            {
                // light weight 
                if (withoutVedio)
                {
                    //Create an Intent with action as ACTION_PICK
                    Intent intent = new Intent();
                    intent.SetType("image/*");
                    intent.PutExtra(Intent.ExtraLocalOnly, true);
                    // Picking is limited to local files and allows several items at once.
                    intent.PutExtra(Intent.ExtraAllowMultiple, true);
                    intent.PutExtra(Intent.ExtraMimeTypes, new string[] { "image/*" });
                    intent.SetAction(Intent.ActionGetContent);
                    // Launching the Intent
                    StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), PickImageId);

                }
                else //https://www.geeksforgeeks.org/how-to-select-image-from-gallery-and-image-capture-using-camera-in-android/
                {
                    Intent intent = new Intent();
                    // Both branches report under PickImageId (1111), so the result handler cannot
                    // tell them apart by request code.
                    intent.SetType("video/*, image/*");
                    intent.PutExtra(Intent.ExtraLocalOnly, true);
                    intent.PutExtra(Intent.ExtraAllowMultiple, true);
                    intent.PutExtra(Intent.ExtraMimeTypes, new string[] { "image/*", "video/*" });
                    intent.SetAction(Intent.ActionGetContent);
                    // Launching the Intent
                    StartActivityForResult(Intent.CreateChooser(intent, "Select Picture or Video"), PickImageId);

                }
            }
        }

        #region PUSH_NOTIFICATION
        /// <summary>
        /// to check there is google play service is available or not in the device
        /// </summary>
        /// <returns></returns>
        /// 
        public bool IsNotificationServiceAvailable()
        {
            try
            {
                // Any result other than Success shows an alert and returns false. A
                // user-resolvable error includes its numeric code in the message.
                int availability = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
                if (availability != ConnectionResult.Success)
                {
                    if (GoogleApiAvailability.Instance.IsUserResolvableError(availability))
                    {
                        CommonFunctionality.alertDialog(DisplayStrings.Common.Error.Localised(), this, GoogleAPIUnavailable.Localised() + " " + availability.ToString());
                    }
                    else
                    {
                        CommonFunctionality.alertDialog(CompatableIssue.Localised(), this, DeviceNotSupported.Localised());
                    }
                    return false;
                }

                // Firebase is initialised only after Play services are confirmed available.
                FirebaseApp.InitializeApp(ApplicationContext);
                PrintFirebaseToken();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Reads the instance token into a local variable. Because the method is async void,
        /// callers cannot await it, and any failure is swallowed inside.
        /// </summary>
        public async void PrintFirebaseToken()
        {
            try
            {
                var result = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();
                var token = result.Token;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// To create a notification chanel for incoming requests
        /// </summary>
        public void CreateNotificationChannel()
        {
            // Notification channels exist only from API 26, so older devices skip this.
            if ((int)Android.OS.Build.VERSION.SdkInt < 26) //less than oreo
            {
                return;
            }
            var name = CHANNEL_ID;
            var description = string.Empty;
            var channel = new
                Android.App.NotificationChannel(CHANNEL_ID, name, Android.App.NotificationImportance.Default)
            { Description = description };
            var NManager = (Android.App.NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            NManager.CreateNotificationChannel(channel);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Pairs with the RegisterReceiver in OnResume, so the receiver is only registered
            // while the activity is in the foreground.
            UnregisterReceiver(notificationReceiver);
            // Pausing restarts the inactivity countdown from now.
            InvalidateSession();
            StartSessionTimer();
        }

        protected override void OnResume()
        {
            base.OnResume();
            RegisterReceiver(notificationReceiver, new IntentFilter("com.norlania.connect"));
        }
        #endregion
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            // Every touch or key event restarts the countdown, so the timeout only fires after a
            // full interval with no interaction.
            InvalidateSession();
            StartSessionTimer();
        }

        #region COMMON

        public void HideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
                // If nothing has focus, CurrentFocus is null; the resulting exception is caught
                // and written to the console.
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception exception)
            {
                System.Console.Write(exception);
            }

        }
        #endregion
        #region SERVER_ERROR_ALERT

        /// <summary>
        /// Numbers each error on its own line, for example ["A","B"] becomes "1. A\n2. B". An empty
        /// list gives an empty message. Localised is applied to the whole joined text.
        /// </summary>
        public static void ShowResponseError(Context context, List<string> errorList, Action completion = null)
        {
            string message = "";
            for (int index = 0; index < errorList.Count; index++)
            {
                message = message + $"{index + 1}. " + errorList[index];
                if (index < errorList.Count - 1)
                {
                    message += "\n";
                }
            }
            CommonFunctionality.alertDialogShow(context, DisplayStrings.Common.Error.Localised(), (message).Localised(), () => { completion?.Invoke(); });
        }

        public static void ShowResponseErrorWithTitleAndOkButton(Context context, List<string> errorList, Action completion = null)
        {
            string message = "";
            // A single error is shown without a number; two or more are numbered as in
            // ShowResponseError.
            if (errorList.Count == 1)
            {
                message = errorList[0];
            }
            else
            {
                for (int index = 0; index < errorList.Count; index++)
                {
                    message = message + $"{index + 1}. " + errorList[index];
                    if (index < errorList.Count - 1)
                    {
                        message += "\n";
                    }
                }
            }
            
            CommonFunctionality.alertDialogWithOkButtonShow(context, DisplayStrings.Common.Error.Localised(), (message).Localised(), () => { completion?.Invoke(); });
        }

        public static void ShowResponseError(Context context, List<ErrorsModel> errorList, Action onDismissed = null)
        {
            string message = "";
            for (int index = 0; index < errorList.Count; index++)
            {
                message = message + $"{index + 1}. " + errorList[index].Message;
                if (index < errorList.Count - 1)
                {
                    message += "\n";
                }
            }
            CommonFunctionality.alertDialogShow(context, DisplayStrings.Common.Error.Localised(), (message).Localised(), () => { onDismissed?.Invoke(); });
        }

        /// <summary>
        /// The title is empty unless showTitle is true; the message is numbered the same way.
        /// </summary>
        public static void ShowResponseWithoutTitle(Context context, List<string> errorList, bool showTitle = false, Action completion = null)
        {
            string message = "";
            for (int index = 0; index < errorList.Count; index++)
            {
                message = message + $"{index + 1}. " + errorList[index];
                if (index < errorList.Count - 1)
                {
                    message += "\n";
                }
            }
            CommonFunctionality.alertDialogShow(context, showTitle ? DisplayStrings.Common.Error.Localised() : "", (message).Localised(), () => { completion?.Invoke(); });
        }

        public static void ShowResponseWithoutTitle(Context context, List<ErrorsModel> errorList, bool showTitle = false, Action onDismissed = null)
        {
            string message = "";
            for (int index = 0; index < errorList.Count; index++)
            {
                message = message + $"{index + 1}. " + errorList[index].Message;
                if (index < errorList.Count - 1)
                {
                    message += "\n";
                }
            }
            // An empty error list shows a saved-successfully message instead of an empty dialog.
            if(!string.IsNullOrEmpty(message))
            {
            CommonFunctionality.alertDialogShow(context, showTitle ? DisplayStrings.Common.Error.Localised() : "", (message).Localised(), () => { onDismissed?.Invoke(); }, null, false);
            }
            // Show message instead of showing nothing
            else
            {
                CommonFunctionality.alertDialogWithOkButtonShow(context, "" , DisplayStrings.Common.SavedSuccessfully.Localised() , () => {});
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return  base.OnTouchEvent(e); 
        }

        #endregion

        #region FEATURE_MIC_RECORDING
        /// <summary>
        /// mic startrecording implementation
        /// </summary>
        public void StartMicRecordingActivity(int requestCode = 10)
        {
            try
            {
                //Navigate to microphone
                var voiceIntent = new Intent(Android.Speech.RecognizerIntent.ActionRecognizeSpeech);
                // Free-form recognition with 1500 ms silence thresholds, a 15000 ms minimum input
                // length, a single result and the device's default locale.
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguageModel, Android.Speech.RecognizerIntent.LanguageModelFreeForm);
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraPrompt, "Speak Now");
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraMaxResults, 1);
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default);

                StartActivityForResult(voiceIntent, requestCode);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// onclick of mic then checking the PackageManager is available for this device, if device contain mic means its enable my click method
        /// else show popup no mic.
        /// </summary>
        /// <param name="MicButton">Default Display: No mic</param>
        public void StartRecording(ImageButton MicButton)
        {
            if (this.PackageManager.HasSystemFeature(PackageManager.FeatureMicrophone))
            {
                // isRecording flips on each tap, and recognition launches only on taps that set it
                // to true.
                MicButton.Click += (s, arg) =>
                {
                    isRecording = !isRecording;
                    if (isRecording)
                    {
                        try
                        {
                            StartMicRecordingActivity(10);
                        }
                        catch (Exception)
                        {

                        }
                    }
                };
            }
            else
            {
                // With no microphone, the alert appears as soon as this method runs. The button is
                // disabled only when OK is pressed.
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(MicButton.Context);
                alert.SetTitle(DisplayStrings.MicroPhone.NoMicrophone.Localised());
                alert.SetPositiveButton("OK", (senderAlert, args) =>
                {
                    MicButton.Enabled = false;
                });
                alert.Show();
            }
        }

        #endregion
        #region SESSION_TIMEOUT
        /// <summary>
        /// start the session timer, to timeout the session after the configured minutes of inactivity
        /// </summary>
        public void StartSessionTimer()
        {
            if (activeTimer == null)
            {
                // A stored session time of 0 falls back to the default from AppSettings.
                var timeoutMinutes = SharedAppManager.Instance.SessionTime;
                if(timeoutMinutes == 0)
                {
                    timeoutMinutes = AppSettings.DefaultSessionExpiryTimeMinutes;
                }
                activeTimer = new System.Timers.Timer();
                // Minutes converted to milliseconds, for example 15 minutes gives 900000 ms.
                activeTimer.Interval = new TimeSpan(0, timeoutMinutes, 0).TotalMilliseconds;
                activeTimer.Enabled = true;
                // Removing before adding keeps exactly one ShowSessionAlert handler on the timer.
                activeTimer.Elapsed -= ShowSessionAlert;
                activeTimer.Elapsed += ShowSessionAlert;
                sessionTimer = activeTimer;
            }
            // If a timer already exists, it is only started again, not rebuilt.
            activeTimer.Start();
        }

        public void ShowAlert()
        {
            // Dismissing the dialog logs out first and then finishes this activity.
            CommonFunctionality.alertDialogShow(this, DisplayStrings.SessionTimeout.SessionTimeoutTitle.Localised(), DisplayStrings.SessionTimeout.SessionTimeoutMessage.Localised(), () =>
             {
                 Logout();
                 Finish();
             }, null, false);
        }

        public void OnBackButtonPressed()
        {
            OnBackPressed();
            this.Finish();
        }

        public override void OnBackPressed()
        {
            this.Finish();
        }

        public void Logout()
        {
            try
            {
                // Clears the static SQLite helper before the login screen is opened.
                SQLiteHelper.sqliteHelper = null;
                Intent loginIntent = new Intent(this, typeof(Login));
                StartActivity(loginIntent);
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// DO anything when the time interval reached
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ShowSessionAlert(object sender, ElapsedEventArgs e)
        {
            isSessionTimeOut = true;
            // Elapsed runs on a thread-pool thread, so the dialog must be posted to the UI thread
            // through RunOnUiThread.
            Thread thrReports = new Thread(new ThreadStart(() =>
            {
                RunOnUiThread(() =>
                {
                    ShowAlert();
                });
            }));
            thrReports.Start();
            // Stops and nulls the shared timer, so it does not fire again until the next
            // StartSessionTimer.
            InvalidateSession();
        }

        public void InvalidateSession()
        {
            if (activeTimer == null)
            {
                return;
            }
            activeTimer.Stop();
            activeTimer = null;
        }

        //Session Timeout
        protected override void OnDestroy()
        {
            // If another activity has since replaced the shared timer, it is left running.
            if (activeTimer == sessionTimer)
                InvalidateSession();
            base.OnDestroy();
        }

        #endregion

        #region FEATURES
        //feature methods
        /// <summary>
        /// onb icon click add new
        /// </summary>
        protected void MediaCapture()
        {
            if (CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
            {
                // Both capture intents are offered as initial choices in a chooser built around an
                // empty intent.
                Intent cameraImageIntent = new Intent(MediaStore.ActionImageCapture);
                Intent cameraVideoIntent = new Intent(MediaStore.ActionVideoCapture);

                try
                {
                    // Create the File where the photo should go
                    File _File = CreateImageFile();
                    // If no file could be created, the image intent is sent without an output
                    // location.
                    if (_File != null)
                    {
                        Android.Net.Uri _Uri = Android.Net.Uri.FromFile(_File);

                        if ((int)Android.OS.Build.VERSION.SdkInt >= 24 && _File != null)
                        {
                            _Uri = FileProvider.GetUriForFile(this, "com.norlania.connect.provider", _File);
                        }
                        cameraImageIntent.PutExtra(MediaStore.ExtraOutput, _Uri);
                    }

                    // ExtraDurationLimit is measured in seconds, so this caps video at 6000
                    // seconds.
                    cameraVideoIntent.PutExtra(MediaStore.ExtraDurationLimit, 6000);

                    //Show the user prompt - images or video
                    Intent chooserIntent = Intent.CreateChooser(new Intent(), "Capture Image or Video");
                    chooserIntent.PutExtra(Intent.ExtraInitialIntents, new Intent[] { cameraImageIntent, cameraVideoIntent });
                    StartActivityForResult(chooserIntent, MEDIA_PICKER);
                }
                catch (Java.IO.IOException)
                {
                }
            }
        }

        protected File CreateImageFile()
        {
            // Create an image file name
            string imageFileName = "IMG_";
            File storageDir = GetExternalFilesDir(DirectoryPictures);
            // CreateTempFile inserts a unique part between prefix and suffix, for example
            // IMG_1234567.jpg, in the app's external Pictures folder.
            File image = File.CreateTempFile(
                imageFileName,  /* prefix */
                ".jpg",         /* suffix */
                storageDir      /* directory */
            );

            // Save a file: path for use with ACTION_VIEW intents
            currentPhotoPath = image.AbsolutePath;
            return image;
        }
        #endregion
    }

}
