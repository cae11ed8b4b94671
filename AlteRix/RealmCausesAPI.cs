/*
 * Stores a causes response in Realm and flattens its tree of CausesDetailModel entries into
 * LocationsDetailAPI nodes, reading the top level from the JSON list and each entry's children
 * below it. Two parallel sets of overloads do the same walk. The ones without a flag mark every
 * node selectable, while the ones taking isSelectable pass that value unchanged down to every
 * descendant. Each top-level cause is converted as its own subtree with its own Id as ParentId,
 * recursion emits children before their parent, and each node's SubLocations gets only its direct
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Realms;
using Newtonsoft.Json;
using AlteRix.Models;

namespace AlteRix
{
    public class CausesModel : RealmObject
    {

        /// <summary>
        /// This backing field caches the Realm list on first read. The string passed to
        /// GetListValue must match the property name JSON, not the field name.
        /// </summary>
        private IList<CausesDetailModel> _CausesModel;
        public IList<CausesDetailModel> JSON
        {
            get
            {
                if (_CausesModel == null)
                    _CausesModel = GetListValue<CausesDetailModel>("JSON");
                return _CausesModel;
            }
        }
        public string ResultType { get; set; }
        public string Message { get; set; }
        private IList<ErrorsModel> _Errors;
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
        /// Tag is the Realm primary key, so at most one CausesModel is stored for each Tag value.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        /// <summary>
        /// Gives the same result as ConvertTolocationsDetail(true), with every node selectable. An
        /// empty JSON list gives an empty result.
        /// </summary>
        public List<LocationsDetailAPI> ConvertTolocationsDetail()
        {
            List<LocationsDetailAPI> locationsDetailAPIs = new List<LocationsDetailAPI>();
            foreach (CausesDetailModel item in JSON)
            {
                List<LocationsDetailAPI> locationsDetailAPIs1 = convertFromCauses(new List<CausesDetailModel> { item },item.Id);
                locationsDetailAPIs.AddRange(locationsDetailAPIs1);
            }
            return locationsDetailAPIs;
        }

        /// <summary>
        /// Does the same flattening, but applies isSelectable to every node, roots and descendants
        /// alike. For example, false gives a list in which no entry is selectable.
        /// </summary>
        public List<LocationsDetailAPI> ConvertTolocationsDetail(Boolean isSelectable)
        {
            List<LocationsDetailAPI> locationsDetailAPIs = new List<LocationsDetailAPI>();
            foreach (CausesDetailModel item in JSON)
            {
                List<LocationsDetailAPI> locationsDetailAPIs1 = convertFromCauses(new List<CausesDetailModel> { item }, item.Id,isSelectable);
                locationsDetailAPIs.AddRange(locationsDetailAPIs1);
            }
            return locationsDetailAPIs;
        }

        /// <summary>
        /// Walks the tree in post-order. Example: for root X(5) with children Y(6) and Z(7), called
        /// with ParentId 5, the result is [Y, Z, X]. Y and Z carry ParentId 5, and X.SubLocations
        /// holds Y then Z in list order.
        /// </summary>
        public List<LocationsDetailAPI> convertFromCauses(List<CausesDetailModel> causes,int ParentId, Boolean isSelectable)
        {
            List<LocationsDetailAPI> locationsDetailAPIs = new List<LocationsDetailAPI>();
            foreach(CausesDetailModel item in causes)
            {
                LocationsDetailAPI locationsDetailAPI = convertFromCausesModel(item, ParentId, isSelectable);
                if (item.children.Count > 0)
                {
                    List<LocationsDetailAPI> subLocationsDetailed = convertFromCauses(item.children.ToList(), item.Id, isSelectable);
                    locationsDetailAPIs.AddRange(subLocationsDetailed);
                    // The recursive result also contains deeper descendants, so filtering on
                    // ParentId keeps grandchildren out of this node's SubLocations.
                    foreach(LocationsDetailAPI sub in subLocationsDetailed.Where(s => s.ParentId == item.Id))
                    {
                        locationsDetailAPI.SubLocations.Add(sub);
                    }
                }
                locationsDetailAPIs.Add(locationsDetailAPI);
            }
            return locationsDetailAPIs;
        }

        /// <summary>
        /// Copies Id and Name, and takes ParentId and selectable from the caller. Child links are
        /// added afterwards by convertFromCauses.
        /// </summary>
        public LocationsDetailAPI convertFromCausesModel(CausesDetailModel model,int ParentId, Boolean isSelectable)
        {
            LocationsDetailAPI locationsDetailAPI = new LocationsDetailAPI
            {
                ParentId = ParentId,
                Id = model.Id,
                Name = model.Name,
                selectable = isSelectable
            };
            return locationsDetailAPI;
        }

        /// <summary>
        /// Does the same walk as the overload above, with selectable fixed to true through the
        /// two-argument convertFromCausesModel.
        /// </summary>
        public List<LocationsDetailAPI> convertFromCauses(List<CausesDetailModel> causes, int ParentId)
        {
            List<LocationsDetailAPI> locationsDetailAPIs = new List<LocationsDetailAPI>();
            foreach (CausesDetailModel item in causes)
            {
                LocationsDetailAPI locationsDetailAPI = convertFromCausesModel(item, ParentId);
                if (item.children.Count > 0)
                {
                    List<LocationsDetailAPI> subLocationsDetailed = convertFromCauses(item.children.ToList(), item.Id);
                    locationsDetailAPIs.AddRange(subLocationsDetailed);
                    foreach (LocationsDetailAPI sub in subLocationsDetailed.Where(s => s.ParentId == item.Id))
                    {
                        locationsDetailAPI.SubLocations.Add(sub);
                    }
                }
                locationsDetailAPIs.Add(locationsDetailAPI);
            }
            return locationsDetailAPIs;
        }

        public LocationsDetailAPI convertFromCausesModel(CausesDetailModel model, int ParentId)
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
    }

    /// <summary>
    /// Each entry can nest further entries through children. The conversions recurse once per level
    /// of nesting.
    /// </summary>
    public class CausesDetailModel : RealmObject
    {
        private IList<CausesDetailModel> _children;
        [JsonProperty]
        public IList<CausesDetailModel> children
        {
            get
            {
                if (_children == null)
                    _children = GetListValue<CausesDetailModel>("children");
                return _children;
            }
        }
        [JsonProperty]
        public int Id { get; set; }
        [JsonProperty]
        public int ItemOrder { get; set; }
        [JsonProperty]
        public string Name { get; set; }
    }
}
