/*
 * Provides a fragment base that starts the platform speech recognizer as an activity for result,
 * tagged with the request code VOICE. The recognizer's answer comes back through OnActivityResult
 * with requestCode 10. The other lifecycle overrides only forward to the AndroidX fragment.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AlteRix;
using System;
using Fragment = AndroidX.Fragment.App.Fragment;
using Android.Speech;

namespace SYDALIX.Views.Fragments
{
    public class BaseFragment : Fragment
    {
        /// <summary>
        /// Request code that is sent with the recognizer intent and returned to OnActivityResult,
        /// so the speech result can be told apart from other results.
        /// </summary>
        protected readonly int VOICE = 10;

        public void StartMicRecordingActivity()
        {
            try
            {
                var intent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
                intent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
                intent.PutExtra(RecognizerIntent.ExtraPrompt, "Speak Now");
                // Silence of 1500 ms ends the input, or may end it.
                intent.PutExtra(RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);
                intent.PutExtra(RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
                // Asks for at least 15000 ms of input, which is 15 seconds.
                intent.PutExtra(RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
                // Only the single best transcription is asked for.
                intent.PutExtra(RecognizerIntent.ExtraMaxResults, 1);
                intent.PutExtra(RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default);
                // If building or launching the intent throws, the empty catch below drops the
                // exception and the method returns without starting anything.
                StartActivityForResult(intent, VOICE);
            }
            catch (Exception e)
            {

            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
