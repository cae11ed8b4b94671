/*
 * Wraps a list of strings as dropdown rows, handing out one cell view model per row. It can also
 * map each row position to an integer key held in a second list.
 */
using System.Collections.Generic;

///
// Common View Model that is used for the second Dropdown that is 
//used in sorting and Sequential Audit
///

namespace AlteRix
{
    public class ChooseActionCellViewModel
    {
        public string Text;

        public ChooseActionCellViewModel(string text)
        {
            Text = text;
        }
    }

    public class ChooseActionViewModel
    {
        private readonly List<string> Datasource;
        /// <summary>
        /// Read by position, in step with Datasource; it is set only by the two-argument
        /// constructor.
        /// </summary>
        private readonly List<int> keyIndex;
        public string Title;

        public int RowCount
        {
            get { return Datasource.Count; }
        }

        public int selectedIndex = 9999;

        /// <summary>
        /// keyIndex stays null with this constructor, so GetIndex needs the two-argument form.
        /// </summary>
        public ChooseActionViewModel(List<string> datasource)
        {
            Datasource = datasource;
        }

        public ChooseActionViewModel(List<string> datasource, List<int> keyIndex)
        {
            Datasource = datasource;
            this.keyIndex = keyIndex;
        }

        public ChooseActionCellViewModel GetCellViewModel(int index)
        {
            return new ChooseActionCellViewModel(Datasource[index]);
        }

        /// <summary>
        /// Returns the key stored at the same position as the row; index must lie within keyIndex.
        /// </summary>
        public int GetIndex(int index)
        {
            return keyIndex[index];
        }
    }
}
