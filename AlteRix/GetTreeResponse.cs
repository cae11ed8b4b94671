/*
 * Holds a tree response as a Realm object keyed by Tag and flattens one subtree of it into
 * LocationsDetailAPI entries. Each method picks its branch by comparing Tag with
 * SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag). ConvertTolocationsDetail finds
 * the requested node with GetTreeByNodeType and stores its localised name in Title. It then hands
 * that node, or its children, to convertFromCategories, which recurses down the tree and builds
 * each entry with convertFromCategoryModel. In the matching-tag branch,
 * GetOfflineLocationsRootNode can supply an "OrganisationType" root that heads the list.
 */
using System.Linq;
using Newtonsoft.Json;
using Realms;
using AlteRix.Models;
using System.Collections.Generic;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class GetTreeResponse : RealmObject
    {
        /// <summary>
        /// Root nodes of the tree; every lookup starts here.
        /// </summary>
        [JsonProperty]
        public IList<TreeModel> JSON { get; }
        [JsonProperty]
        public string ResultType { get; set; }
        [JsonProperty]
        public string Message { get; set; }
        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }


        /// <summary>
        /// Returns a flat list in which descendants come before their ancestors, and each entry is
        /// also linked into its parent's SubLocations.
        /// </summary>
        public List<LocationsDetailAPI> ConvertTolocationsDetail(string nodeType)
        {
            if (Tag != SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag))
            {
                List<LocationsDetailAPI> locations = new List<LocationsDetailAPI>();
                // Only this branch returns early on a null nodeType; the other branch passes null
                // on to the lookups.
                if (nodeType == null)
                {
                    return locations;
                }

                var node = GetTreeByNodeType(nodeType);
                if (node != null)
                {
                    Title = node.name.Localised();
                    // The found node is its own parent, so its ParentId equals its id.
                    var lst = convertFromCategories(new List<TreeModel>() { node }, node.id);

                    locations.AddRange(lst);
                }

                return locations;
            }
            else
            {
                List<LocationsDetailAPI> locations = new List<LocationsDetailAPI>();
                // Non-null only when nodeType is "LocationType"; that root is emitted first,
                // before any children.
                var rootNode = GetOfflineLocationsRootNode(nodeType);
                var node = GetTreeByNodeType(nodeType);
                if (node != null)
                {
                    Title = node.name.Localised();
                    if (rootNode != null)
                    {
                        var model = convertFromCategoryModel(rootNode,rootNode.id);
                        // Marked as having children even though its SubLocations list is not
                        // filled here.
                        if (model != null)
                            model.ChildrenExist = true;

                        locations.Add(model);
                    }
                    // The found node itself is not emitted in this branch, only its children's
                    // subtrees.
                    foreach (var child in node.children)
                    {
                        // Without a root node, each child is its own parent; a child with id 7
                        // gets ParentId 7.
                        var parentId = (rootNode != null ? rootNode.id : child.id);
                        var lst = convertFromCategories(new List<TreeModel>() { child }, parentId);

                        locations.AddRange(lst);
                    }

                }
                return locations;
            }
        }

        public TreeModel GetTreeByNodeType(string nodeType)
        {
            if(Tag != SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag))
            {
                // When there are exactly two roots and the first is "OrganisationType", that root
                // is returned whatever nodeType was asked for.
                if (JSON.Count == 2 && JSON[0].nodeType == "OrganisationType")
                {
                    return JSON[0];
                }
                // Searches only the roots and their direct children; the first match wins, and
                // deeper nodes are never found.
                foreach (var root in JSON)
                {
                    if (root.nodeType == nodeType)
                    {
                        return root;
                    }
                    foreach (var child in root.children)
                    {
                        if (child.nodeType == nodeType)
                        {
                            return child;
                        }
                    }
                }
                return null;
            }
            else
            {
                // Same two-level search, without the two-root shortcut.
                foreach (var root in JSON)
                {
                    if (root.nodeType == nodeType)
                    {
                        return root;
                    }
                    foreach (var child in root.children)
                    {
                        if (child.nodeType == nodeType)
                        {
                            return child;
                        }
                    }
                }
                return null;
            }
            

            
        }

        /// <summary>
        /// Returns the first "OrganisationType" root, but only for a matching Tag and nodeType
        /// "LocationType"; otherwise null.
        /// </summary>
        public TreeModel GetOfflineLocationsRootNode(string nodeType)
        {
            if (Tag == SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag) && nodeType == "LocationType")
            {
                foreach (var root in JSON)
                {
                    if (root.nodeType == "OrganisationType")
                    {
                        return root;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each node is converted with the given ParentId, and its children are converted
        /// recursively with the node's id as their parent. All descendants are appended before the
        /// node itself, and only entries whose ParentId is the node's id go into its SubLocations.
        /// </summary>
        public List<LocationsDetailAPI> convertFromCategories(List<TreeModel> nodes, int ParentId)
        {
            if (Tag != SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag))
            {
                List<LocationsDetailAPI> subCategory = new List<LocationsDetailAPI>();
                foreach (TreeModel node in nodes)
                {
                    LocationsDetailAPI category = convertFromCategoryModel(node, ParentId);
                    var subParent = node.id;
                    IList<TreeModel> nodeList = node.children.ToList();
                    if (node.children.Count > 0)
                    {
                        // A lone child with id 0 acts as a wrapper and is skipped. For node 5
                        // whose only child has id 0 and children 8 and 9, entries 8 and 9 get
                        // ParentId 5, and no entry is made for id 0.
                        if (node.children.Count == 1 && node.children[0].id == 0)
                        {
                            nodeList = node.children[0].children;
                        }
                        else
                        {
                            nodeList = node.children.ToList();
                            subParent = node.id;
                        }

                        List<LocationsDetailAPI> children = convertFromCategories(nodeList.ToList(), subParent);

                        subCategory.AddRange(children);

                        // Filtering on ParentId keeps grandchildren and deeper entries out of this
                        // node's SubLocations.
                        foreach (var child in children.Where(c => c.ParentId == subParent))
                        {
                            category.SubLocations.Add(child);
                        }
                    }

                    subCategory.Add(category);
                }

                return subCategory;
            }
            else
            {
                List<LocationsDetailAPI> subCategory = new List<LocationsDetailAPI>();
                foreach (TreeModel node in nodes)
                {
                    LocationsDetailAPI category = convertFromCategoryModel(node, ParentId);
                    if (node.children.Count > 0)
                    {
                        // This branch has no id-0 wrapper handling, so such a child is emitted
                        // like any other.
                        List<LocationsDetailAPI> children = convertFromCategories(node.children.ToList(), node.id);
                        subCategory.AddRange(children);

                        foreach (var child in children.Where(c => c.ParentId == node.id))
                        {
                            category.SubLocations.Add(child);
                        }
                    }

                    subCategory.Add(category);
                }
                return subCategory;
            }
            
        }

        /// <summary>
        /// Copies id, name and the given ParentId; selectable comes from the node, or is forced to
        /// true when Tag matches.
        /// </summary>
        public LocationsDetailAPI convertFromCategoryModel(TreeModel model,int ParentId)
        {
            if (Tag != SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag))
            {
                LocationsDetailAPI category = new LocationsDetailAPI()
                {
                    ParentId = ParentId,
                    Id = model.id,
                    Name = model.name,
                    selectable = model.selectable
                };

                return category;
            }
            else
            {
                LocationsDetailAPI category = new LocationsDetailAPI()
                {
                    ParentId = ParentId,
                    Id = model.id,
                    Name = model.name,
                    selectable = true
                };

                return category;
            }
            
        }

        /// <summary>
        /// Primary key; comparing it with the database tag selects the branch in each method above.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// Plain field, empty until ConvertTolocationsDetail sets it to the found node's localised
        /// name.
        /// </summary>
        public string Title = "";
    }
}
