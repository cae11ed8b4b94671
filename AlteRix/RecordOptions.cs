/*
 * One selectable option: an integer id, display text and a checked flag.
 */
namespace AlteRix
{
    public interface RecordOptions
    {
        int Id { get; set; }
        string DisplayValue { get; set; }
        bool IsChecked { get; set; }
    }

}
