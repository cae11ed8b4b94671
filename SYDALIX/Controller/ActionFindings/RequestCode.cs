namespace SYDALIX.Controller.ActionFindings
{
    /// <summary>
    /// Request codes of the permissions asked before choosing a picture from the gallery or taking one.
    /// </summary>
    public enum RequestCode
    {
        /// <summary>
        /// Explicit values keep the two codes distinct and stable.
        /// </summary>
        ChooseFromGallery = 0,
        Camera = 1
    }
}
