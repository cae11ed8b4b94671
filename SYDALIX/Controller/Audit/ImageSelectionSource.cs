namespace SYDALIX.Controller.Audit
{
    /// <summary>
    /// The choices of the picture source list, in their order; also the request codes of their permissions.
    /// </summary>
    public enum ImageSelectionSource
    {
        /// <summary>
        /// Gallery must stay 0 and Camera 1, because each value is both a list position and a
        /// request code.
        /// </summary>
        Gallery = 0,
        Camera = 1
    }
}
