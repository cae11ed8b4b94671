/*
 * Holds the title and checked state for one management-system row, which stays editable unless
 * IsEditable is set to false.
 */
namespace AlteRix
{
	public class ManagementOwnerCellViewModel
	{
		public string Title { get; set; }
		public bool IsChecked { get; set; }
		public bool IsEditable = true;

		public ManagementOwnerCellViewModel(string managementSytemTitle, bool isEnabled)
		{
			this.Title = managementSytemTitle;
			this.IsChecked = isEnabled;
		}
        
		public void UpdateCheckedState(int row)
		{

		}
	}
}
