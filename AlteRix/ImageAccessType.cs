/*
 * Access modes for image screens, numbered 0 to 19 with no aliases.
 */
namespace AlteRix
{
    public enum ImageAccessType
    {
        ViewOnly,
        CanAddNew,
        CanEdit,
        AccessTypeEditableShortFormPreview,
        AccessTypeMobile,
        ActionSheetMedia,
        Add,
        Attaching,
        COMMUNITY_AUDITS,
        Capture,
        Custom,
        Edit,
        Editable,
        Fetching,
        File,
        Initial,
        Local,
        Read,
        captureRightsNEdit,
        /// <summary>
        /// Distinct from ViewOnly (0) despite differing only by case, so the two never compare
        /// equal.
        /// </summary>
        viewOnly
    }
}
