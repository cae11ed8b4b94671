// Stand-in for Android (Mono.Android): Android.Manifest permission names.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string Camera = "android.permission.CAMERA";
            public const string CaptureVideoOutput = "android.permission.CAPTURE_VIDEO_OUTPUT";
            public const string Internet = "android.permission.INTERNET";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
            public const string UseBiometric = "android.permission.USE_BIOMETRIC";
            public const string Vibrate = "android.permission.VIBRATE";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }

        public static class Permission_group
        {
            public const string Camera = "android.permission-group.CAMERA";
            public const string Storage = "android.permission-group.STORAGE";
            public const string Location = "android.permission-group.LOCATION";
        }
    }
}
