/*
 * Three Realm-stored reply records, each holding lists of detail items next to the ResultType,
 * Message and Errors fields of a server reply. Tag is the primary key of each, so every stored
 * record of one type needs a distinct Tag.
 */
using Realms;
using System.Collections.Generic;

namespace AlteRix.Models
{
    public class CategoryModel : RealmObject
    {
        /// <summary>
        /// Realm supplies this list, which is why there is no setter; items are added to it rather
        /// than the list being replaced.
        /// </summary>
        public IList<CategoriesDetailModel> Categories { get; }
        public string ResultType { get; set; }
        public string Message { get; set; }
        public IList<ErrorsModel> Errors { get; }
        [PrimaryKey]
        public string Tag { get; set; }

    }

    public class CurrenciesModel : RealmObject
    {
        public IList<CurrenciesDetailModel> Currencies { get; }
        public string ResultType { get; set; }
        public string Message { get; set; }
        public IList<ErrorsModel> Errors { get; }
        [PrimaryKey]
        public string Tag { get; set; }

    }

    public class DepartmentProcessModel : RealmObject
    {
        public IList<DepartmentDetailModel> Departments { get; }
        public IList<ProcessDetailModel> Process { get; }
        public string ResultType { get; set; }
        public string Message { get; set; }
        public IList<ErrorsModel> Errors { get; }
        [PrimaryKey]
        public string Tag { get; set; }

    }
}
