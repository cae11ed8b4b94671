// Stand-in for the MSA server: the reference data of the user's customer licence: the organisation tree (GetTree), the
// locations drawn from it (Locations), the event types (eventtypes) and the categories (Category).
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class ReferenceEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // The tree answers as a JSON array; the app wraps it as {"JSON": [...]} for its GetTreeResponse.
            app.MapGet("/msa/GetTree", Api.Handler(context => Api.WithSession(context, store, session =>
                Api.Json(store.GetTenant(session.CustomerLicenseId).Tree))));

            // A picker asks for the groups of the node types it shows ({"nodeTypes": [...]}): the organisation with
            // just those groups under it.
            app.MapPost("/msa/GetTree", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                var nodeTypes = ((await Api.ReadJson(context))?["nodeTypes"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
                var tree = (JArray)store.GetTenant(session.CustomerLicenseId).Tree.DeepClone();
                foreach (JToken root in tree)
                {
                    root["children"] = new JArray(root["children"].Where(group => nodeTypes.Contains((string)group["nodeType"])));
                }
                return Api.Json(tree);
            })));

            // LocationsInternalModel: the organisation as head location, the nodes under its "LocationType" group as
            // locations, those under its "ExternalLocationType" group as external locations.
            app.MapGet("/msa/Locations", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JToken root = tenant.Tree.FirstOrDefault();
                var answer = new JObject
                {
                    ["headLocation"] = root == null ? null : ToLocation(root, 0, 0, false),
                    ["Locations"] = GroupLocations(root, "LocationType"),
                    ["ExternalLocations"] = GroupLocations(root, "ExternalLocationType"),
                };
                return Api.Success(answer, CountLocations(answer["Locations"]) + " locations.");
            })));

            app.MapGet("/msa/eventtypes", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                JArray eventTypes = store.GetTenant(session.CustomerLicenseId).EventTypes;
                return Api.Success(new JObject { ["EventTypes"] = eventTypes }, eventTypes.Count + " event types.");
            })));

            app.MapGet("/msa/Category", Api.Handler(context => Api.WithSession(context, store, session => Categories(store, session))));
            app.MapGet("/msa/connect/Category", Api.Handler(context => Api.WithSession(context, store, session => Categories(store, session))));
        }

        private static IResult Categories(Store store, Session session)
        {
            JArray categories = store.GetTenant(session.CustomerLicenseId).Categories;
            return Api.Success(new JObject { ["Categories"] = categories }, categories.Count + " categories.");
        }

        private static JArray GroupLocations(JToken root, string groupType)
        {
            var result = new JArray();
            if (root == null)
            {
                return result;
            }
            foreach (JToken group in Children(root).Where(c => (string)c["nodeType"] == groupType))
            {
                foreach (JToken node in Children(group))
                {
                    result.Add(ToLocation(node, (int)root["id"], 1, true));
                }
            }
            return result;
        }

        /// <summary>
        /// A tree node in the shape of the app's LocationsDetailAPI, its children as SubLocations.
        /// </summary>
        private static JObject ToLocation(JToken node, int parentId, int level, bool withChildren)
        {
            var subLocations = new JArray();
            if (withChildren)
            {
                foreach (JToken child in Children(node))
                {
                    subLocations.Add(ToLocation(child, (int)node["id"], level + 1, true));
                }
            }
            return new JObject
            {
                ["Id"] = (int)node["id"],
                ["Name"] = (string)node["name"],
                ["Type"] = (string)node["nodeType"],
                ["Level"] = level,
                ["ParentId"] = parentId,
                ["selectable"] = (bool?)node["selectable"] ?? true,
                ["SubLocations"] = subLocations,
            };
        }

        private static IEnumerable<JToken> Children(JToken node)
        {
            return node["children"] as JArray ?? new JArray();
        }

        private static int CountLocations(JToken locations)
        {
            return locations.Sum(l => 1 + CountLocations(l["SubLocations"]));
        }
    }
}
