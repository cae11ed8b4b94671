/*
 * Realm record, keyed by Tag, caching management system items together with the result type,
 * message and errors.
 */
using System.Collections.Generic;
using Realms;

namespace AlteRix.Models
{
    public class ManagementSystemModel: RealmObject
    {
        [PrimaryKey]
        public string Tag { get; set; }

        public IList<BaseItemTypes> ManagementSystems { get; }

        public string ResultType { get; set; }

        public string Message { get; set; }

        public IList<ErrorsModel> Errors { get; }
    }
}
