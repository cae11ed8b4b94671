namespace SYDALIX.Controller.ActionFindings
{
    /// <summary>
    /// The media choices of the short form, in their order; also the request codes of their permissions.
    /// </summary>
    public enum MediaOptions
    {
        /// <summary>
        /// Renumbering these also changes the permission request codes.
        /// </summary>
        PhotoGallery = 0,
        Camera = 1
    }
}
