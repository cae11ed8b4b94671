/*
 * Holds a response with an array of locations, plus a location node that nests its children and
 * records its parent id.
 */
using System;
using AlteRix.Models.Incident;

namespace AlteRix.Models
{
    public class LocationResponseModel : ResponseModel
    {
        public LocationsModel[] Locations { get; set; }
    }

    public class SubLocationsModel
    {
        public string Name { get; set; }

        public SubLocationsModel[] SubLocations { get; set; }
        public int ParentId { get; set; }
        public string Type { get; set; }
        public int Id { get; set; }
    }
}
