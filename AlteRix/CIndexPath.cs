/*
 * Holds a section and row pair; the constructor takes the section first.
 */
namespace AlteRix
{
	public class CIndexPath
	{
		public int Row;
		public int Section;
		public CIndexPath(int section, int row)
		{
			Section = section;
			Row = row;
		}
	}
}
