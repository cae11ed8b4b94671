/*
 * Plain data shapes: a findings reply that extends ResponseModel with three string fields, and a
 * latitude/longitude pair.
 */
namespace AlteRix.Models
{
    class FindingsModel : ResponseModel
    {
        public string TotalFindings { get; set; }

        public string FindingType { get; set; }

        public string Image { get; set; }
    }

    public class GeoDataModel 
    {
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }
}
