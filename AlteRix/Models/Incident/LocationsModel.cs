/*
 * Plain, non-Realm location node whose SubLocations array nests child locations; Level can be set
 * only inside this assembly.
 */
using System;

namespace AlteRix.Models.Incident
{
    public class LocationsModel
    {
        public LocationsModel[] SubLocations { get; set; }
        public int ParentId { get; set; }
        public string Type { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int Level { get; internal set; }
    }
}
