namespace AlteRix
{
    //Default- unselected & 
    //Partially selected -Consolidation location or child location is selected
    //Selected - if all the elements are Selected
    public enum SelectDataType {
        UnSelected,
        Selected,
        PartiallySelected,
        /// <summary>
        /// These are aliases: SelectChecked is Selected, and SelectUnChecked is UnSelected.
        /// </summary>
        SelectChecked = Selected,
        SelectUnChecked = UnSelected
    }
}
