namespace SYDALIX
{
    /// <summary>
    /// The colours of the record states, as hex strings for Color.ParseColor.
    /// </summary>
    public static class CustomColor
    {
        /// <summary>
        /// Each value is a six-digit #RRGGBB string; ParseColor rejects other shapes.
        /// </summary>
        public const string GeneralBackgroundColor2 = "#FFFFFF";
        public const string GeneralSecondaryCTA = "#5B6770";
        /// <summary>
        /// Status colours below map one to one to record states.
        /// </summary>
        public const string StatusPreliminary = "#F5A623";
        public const string StatusLive = "#1E88E5";
        public const string StatusDecision = "#8E44AD";
        public const string StatusFinished = "#43A047";
        public const string StatusTerminated = "#D32F2F";
    }
}
