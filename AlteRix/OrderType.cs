namespace AlteRix {
    /// <summary>
    /// Asc and Desc hold the same strings as SortTypes; None has no SortTypes counterpart.
    /// </summary>
    public static class OrderType {
        /// Used for Ascending sort
        public const string Asc = "Asc";

        /// Used for Descending sort
        public const string Desc = "Desc";

        /// Used when sort is not applied
        public const string None = "None";
    }
}
