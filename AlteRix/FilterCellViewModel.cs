/*
 * Holds one selectable filter entry for display: its title, its operation type, its checked state
 * and the filter option it came from.
 */
namespace AlteRix
{
    public class FilterCellViewModel
    {
        public FilterOperationType OperationType;
        public string Title { get; set; }
        public bool IsChecked { get; set; }
        public FilterOption filterOptions { get; set; }

        public FilterCellViewModel(FilterOption filterOption, FilterOperationType filterOperationType, bool isEnabled)
        {
            Title = filterOption.Name;
            OperationType = filterOperationType;
            // IsChecked is false only when isEnabled is false and OrderType is neither "Asc" nor
            // "Desc"; for example, disabled with "Asc" still gives true.
            IsChecked = (!isEnabled && (filterOption.OrderType != "Asc") && (filterOption.OrderType != "Desc")) ? false : true;
            filterOptions = filterOption;
        }
    }
}
