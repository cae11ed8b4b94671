namespace SYDALIX.ReusableListAdapter
{
    /// <summary>
    /// An action chosen on an attachment of a list item (edit, delete, download...), with the item's position.
    /// </summary>
    public class EditAction
    {
        /// <summary>
        /// Nullable so that "no action chosen" can be represented.
        /// </summary>
        public AlteRix.AttachmentType? action
        {
            get; set;
        }

        public int Position
        {
            get; set;
        }
    }
}
