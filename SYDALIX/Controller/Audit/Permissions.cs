namespace SYDALIX.Controller.Audit
{
    /// <summary>
    /// Request codes of the permissions the questionnaire asks for before opening the gallery or the camera.
    /// </summary>
    public enum Permissions
    {
        /// <summary>
        /// Each value must differ from the others so a permission result maps to one request.
        /// </summary>
        ExternalStorageRead = 100,
        Camera = 101
    }
}
