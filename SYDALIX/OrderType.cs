namespace SYDALIX
{
    /// <summary>
    /// Order type.
    /// </summary>
    public static class OrderType
    {
        /// <summary>
        /// Asc
        /// </summary>
        public const string Asc = "Asc";
        /// <summary>
        /// Desc
        /// </summary>
        public const string Desc = "Desc";
        /// <summary>
        /// Means no ordering; these are strings, so matching with == is case-sensitive.
        /// </summary>
        public const string None = "None";

    }
}
