namespace SYDALIX.Controller.Audit
{
    /// <summary>
    /// Request codes of the screens the questionnaire starts for a result: speech input for the search bar,
    /// an answer and its remarks (StartMicRecordingActivity), the camera (MEDIA_PICKER) and the gallery (PickImageId).
    /// </summary>
    public enum Intents
    {
        MicrophoneSpeechToText = 10,
        MicrophoneSpeechToTextCell = 11,
        MicrophoneSpeechToTextCellRemarks = 12,
        /// <summary>
        /// Each code must differ from the others so a returned result maps to exactly one screen.
        /// </summary>
        CameraReturned = 1001,
        GalleryPictureReturned = 1111
    }
}
