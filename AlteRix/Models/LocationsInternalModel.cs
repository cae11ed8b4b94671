/*
 * Realm record, keyed by Tag, caching a head location, internal and external location lists,
 * result type, message and errors.
 */
using System.Collections.Generic;
using Realms;

namespace AlteRix.Models
{
    public class LocationsInternalModel : RealmObject
    {
        public LocationsDetailAPI headLocation { get; set; }

        /// <summary>
        /// As the primary key, Tag allows only one stored record per value.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        public IList<LocationsDetailAPI> Locations { get; }

        public IList<LocationsDetailAPI> ExternalLocations { get; }

        public string ResultType { get; set; }

        public string Message {get;set;}

        public IList<ErrorsModel> Errors { get; }
    }
}
