/*
 * Describes one update item: caption texts, thumbnail and full image, video and external link,
 * button text, read and internal flags, and an integer id.
 */
namespace AlteRix
{
    public interface HomeUpdatesModel
    {
        string ImageText { get; set; }
        string ImageDetailText { get; set; }
        string Thumbnail { get; set; }
        string FullImage { get; set; }
        string VideoUrl { get; set; }
        string ExternalLink { get; set; }
        string CTAButton { get; set; }
        bool IsRead { get; set; }
        bool IsInternal { get; set; }
        int Id { get; set; }
    }
}
