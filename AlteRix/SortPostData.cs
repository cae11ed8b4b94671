/*
 * Plain holder of one column's sort, priority, width and visibility settings.
 */
namespace AlteRix
{
    public class SortPostData
    {
        public string Alias;
        public string Sorting;
        public int SortingPriority;
        public int DisplayWidth;
        public bool Hidden;
    }
}
