/*
 * Backs a searchable checklist of RecordOptions. Options is the list currently shown, and
 * CompleteOptions keeps the full list passed to the constructor. OnlyShowFilterOptions swaps
 * Options between a filtered copy and the full list. Rows are read by index from Options, so row
 * numbers refer to the current, possibly filtered, view.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
	public class ManagementOwnerViewModel
	{
		public IList<RecordOptions> Options;
		public SingleListType Type;
		public int SelectedIndex;
		private IList<RecordOptions> CompleteOptions;
		private IList<RecordOptions> FilterOptions ;
		public bool isEditable;  
		readonly List<string> UpdatedSelectedList = new List<string>();

		public ManagementOwnerViewModel(IList<RecordOptions> optionsList,bool IsEditable)
		{
			this.Options = optionsList;
			this.CompleteOptions = optionsList;
			this.isEditable = IsEditable;
		}

		public ManagementOwnerCellViewModel GetManagementCellModel(int row)
		{
			var title = this.Options[row].DisplayValue;
			var isChecked = this.Options[row].IsChecked;
			var cell = new ManagementOwnerCellViewModel(title, isChecked);

			return cell;
		}

		public List<RecordOptions> GetListData()
        {
			if (this.Type == SingleListType.ManagementSystem)
			{
				return this.Options.ToList();
			}
			else
			{
				return this.Options.ToList();
			}
		}

		public List<RecordOptions> GetCompleteData()
		{
			return this.CompleteOptions?.ToList();
		}

		public bool IsValueSelectedInList()
		{
			// Reports a selection only when the list is editable, and it checks only the options
			// currently shown.
			return this.Options.Any((x) => x.IsChecked == true) && this.isEditable;
		}

		public void OnlyShowFilterOptions(string searchText)
		{
			// Matching is a case-insensitive substring test, e.g. "own" matches "Owner"; null or
			// empty text restores the full list.
			if (!string.IsNullOrEmpty(searchText))
			{
				//slice the entire list
				this.FilterOptions = this.CompleteOptions.ToList().FindAll((item)=>
				{
					return item.DisplayValue.ToLower().Contains(searchText.ToLower());
				});
				//filter value
				this.Options = this.FilterOptions;
			}
			else
			{
				//Reset
				this.Options = this.CompleteOptions;
			}
		}
	}
}
