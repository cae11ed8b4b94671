// Stand-in for Android (Mono.Android): Android.Speech.RecognizerIntent (its intent answered by the Device with spoken text).
namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ActionWebSearch = "android.speech.action.WEB_SEARCH";
        public const string ExtraResults = "android.speech.extra.RESULTS";
        public const string ExtraConfidenceScores = "android.speech.extra.CONFIDENCE_SCORES";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string LanguageModelFreeForm = "free_form";
        public const string LanguageModelWebSearch = "web_search";
        public const string ExtraPrompt = "android.speech.extra.PROMPT";
        public const string ExtraMaxResults = "android.speech.extra.MAX_RESULTS";
        public const string ExtraLanguage = "android.speech.extra.LANGUAGE";
        public const string ExtraPartialResults = "android.speech.extra.PARTIAL_RESULTS";
        public const string ExtraSpeechInputCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_COMPLETE_SILENCE_LENGTH_MILLIS";
        public const string ExtraSpeechInputPossiblyCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_POSSIBLY_COMPLETE_SILENCE_LENGTH_MILLIS";
        public const string ExtraSpeechInputMinimumLengthMillis = "android.speech.extras.SPEECH_INPUT_MINIMUM_LENGTH_MILLIS";
    }

    public static class SpeechRecognizer
    {
        public const string ResultsRecognition = "results_recognition";

        public static bool IsRecognitionAvailable(Android.Content.Context context)
        {
            return true;
        }
    }
}
