namespace AlteRix
{
    /// <summary>
    /// Filter of the questions of a category by answer state (the status code of the filter option)
    /// </summary>
    public enum FilterStates
    {
        /// <summary>
        /// Values follow declaration order (All = 0), so reordering changes each member's number.
        /// </summary>
        All,
        UnAnswered,
        Answered
    }
}
