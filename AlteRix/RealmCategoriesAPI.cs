/*
 * Holds a categories response as Realm-stored objects that are also filled from JSON, and turns
 * its category tree into a flat list of LocationsDetailAPI nodes. ConvertTolocationsDetail sends
 * each top-level category through convertFromCategories. That method recurses into SubCategories
 * and builds one node per category with convertFromCategoryModel. Each node appears once in the
 * flat list and also links its direct children through SubLocations, so callers get both a flat
 * view and a nested view.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;
using System.Linq;
using AlteRix.Models;

namespace AlteRix
{
    /// <summary>
    /// With OptIn, Json.NET reads and writes only the members marked with JsonProperty, so Tag and
    /// Username are kept in Realm but left out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CategoryResponse : RealmObject
    {
        /// <summary>
        /// This backing field caches the Realm-managed list, fetched by name on the first read, so
        /// later reads reuse the same list object.
        /// </summary>
        private IList<CategoriesModel> _Categories;
        [JsonProperty]
        public IList<CategoriesModel> Categories
        {
            get
            {
                if (_Categories == null)
                    _Categories = GetListValue<CategoriesModel>("Categories");
                return _Categories;
            }
        }

        [JsonProperty]
        public string ResultType { get; set; }
        [JsonProperty]
        public string Message { get; set; }
        private IList<ErrorsModel> _Errors;
        [JsonProperty]
        public IList<ErrorsModel> Errors
        {
            get
            {
                if (_Errors == null)
                    _Errors = GetListValue<ErrorsModel>("Errors");
                return _Errors;
            }
        }

        /// <summary>
        /// Each top-level category is converted with its own Id as ParentId, so a root node has
        /// ParentId equal to Id. An empty Categories list gives an empty result.
        /// </summary>
        public List<LocationsDetailAPI> ConvertTolocationsDetail()
        {
            List<LocationsDetailAPI> locationsDetailAPIs = new List<LocationsDetailAPI>();
            foreach (CategoriesModel item in Categories)
            {
                List<LocationsDetailAPI> locationsDetailAPIs1 = convertFromCategories(new List<CategoriesModel> { item },item.Id);
                locationsDetailAPIs.AddRange(locationsDetailAPIs1);
            }
            return locationsDetailAPIs;
        }

        /// <summary>
        /// Returns every node of the given subtrees in post-order, with descendants added before
        /// their parent. Example: for A(1) &gt; B(2) &gt; C(3) with ParentId 1, C gets ParentId 2
        /// and B gets ParentId 1. The result is [C, B, A], B.SubLocations holds C, and
        /// A.SubLocations holds B.
        /// </summary>
        public List<LocationsDetailAPI> convertFromCategories(List<CategoriesModel> categories, int ParentId)
        {
            List<LocationsDetailAPI> locationsDetailAPIs1 = new List<LocationsDetailAPI>();
            foreach (CategoriesModel item in categories)
            {
                LocationsDetailAPI locationsDetailAPI = convertFromCategoryModel(item, ParentId);
                if (item.SubCategories.Count > 0)
                {
                    List<LocationsDetailAPI> subLocationsDetailed = convertFromCategories(item.SubCategories.ToList(), item.Id);
                    locationsDetailAPIs1.AddRange(subLocationsDetailed);
                    // The recursive result holds all descendants, not just direct children, so
                    // filtering on ParentId keeps grandchildren out of this node's SubLocations.
                    foreach (LocationsDetailAPI sub in subLocationsDetailed.Where(s => s.ParentId == item.Id))
                    {
                        locationsDetailAPI.SubLocations.Add(sub);
                    }
                }
                locationsDetailAPIs1.Add(locationsDetailAPI);
            }
            return locationsDetailAPIs1;
        }

        /// <summary>
        /// Copies only Id, Name and the given ParentId. Subcategory links are added later by
        /// convertFromCategories, and every category node is marked selectable.
        /// </summary>
        public LocationsDetailAPI convertFromCategoryModel(CategoriesModel model, int ParentId)
        {
            LocationsDetailAPI locationsDetailAPI = new LocationsDetailAPI
            {
                ParentId = ParentId,
                Id = model.Id,
                Name = model.Name,
                selectable = true
            };
            return locationsDetailAPI;
        }

        /// <summary>
        /// Tag is the Realm primary key, so at most one stored CategoryResponse exists for each Tag
        /// value.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        public string Username { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class CategoriesModel : RealmObject
    {
        [JsonProperty]
        public int Id { get; set; }
        [JsonProperty]
        public string Name { get; set; }
        private IList<CategoriesModel> _SubCategories;
        [JsonProperty]
        public IList<CategoriesModel> SubCategories
        {
            get
            {
                if (_SubCategories == null)
                    _SubCategories = GetListValue<CategoriesModel>("SubCategories");
                return _SubCategories;
            }
        }
    }

    /// <summary>
    /// Has the same self-nesting shape as CategoriesModel, but with no JsonObject or JsonProperty
    /// attributes, so opt-in serialization rules do not apply to it.
    /// </summary>
    public class CategoriesDetailModel : RealmObject
    {
        private IList<CategoriesDetailModel> _SubCategories;
        public IList<CategoriesDetailModel> SubCategories
        {
            get
            {
                if (_SubCategories == null)
                    _SubCategories = GetListValue<CategoriesDetailModel>("SubCategories");
                return _SubCategories;
            }
        }
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
