/*
 * Defines a location tree node that is stored in Realm and deserialized from JSON in opt-in mode.
 * Only members marked [JsonProperty] are read from the payload, so isSelected and ChildrenExist
 * hold local state only. LocationFilterAPI is a lighter copy used for filtering. Only its Id and
 * Name are serialized.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;
namespace AlteRix.Models
{
    [JsonObject(MemberSerialization.OptIn)] // Explicit. Marking specific properties with [JsonProperty] format for deserialize
    public class LocationsDetailAPI : RealmObject
    {
        /// <summary>
        /// This property has a getter only. Realm owns the list, so children are added to it rather
        /// than assigned.
        /// </summary>
        [JsonProperty]
        public IList<LocationsDetailAPI> SubLocations { get; }

        public bool isSelected { get; set; }

        public bool ChildrenExist { get; set; }

        [JsonProperty]
        public int ParentId { get; set; }

        [JsonProperty]
        public string Type { get; set; }

        [JsonProperty]
        public int Id { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public int Level { get; set; }

        [JsonProperty]
        public bool selectable { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class LocationFilterAPI
    {
        [JsonProperty]
        public int Id { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        public string Type { get; set; }

        public int Level { get; set; }

        public int ParentId { get; set; }

        /// <summary>
        /// Copies ParentId, Type, Id and Name, but not Level.
        /// </summary>
        public LocationFilterAPI(LocationsDetailAPI location)
        {
            ParentId = location.ParentId;
            Type = location.Type;
            Id = location.Id;
            Name = location.Name;
        }

        public LocationFilterAPI() { }
    }
}
