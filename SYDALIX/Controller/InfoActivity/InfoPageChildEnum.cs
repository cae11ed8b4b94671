namespace SYDALIX.Controller.InfoActivity
{
    /// <summary>
    /// The pages of the information screen: guidance first, then notes.
    /// </summary>
    public enum InfoPageChildEnum
    {
        /// <summary>
        /// These values are passed to GetDescription as indices, so they must stay 0 and 1.
        /// </summary>
        First = 0,
        Second = 1
    }
}
