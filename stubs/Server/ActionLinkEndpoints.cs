// Stand-in for the MSA server's links of actions and findings: attachments uploaded to a record, the actions raised
// from a record (RecordActionsPopup) and an action taken off its parent (DeleteParent). Kept on the licence's records.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class ActionLinkEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            foreach (ActionEndpoints.Kind kind in new[] { ActionEndpoints.Actions, ActionEndpoints.Findings })
            {
                MapUpload(app, store, kind);
            }

            // ActionsListResponse: the actions raised from the parent record, as list rows, page by page.
            app.MapGet("/msa/action/RecordActionsPopup/Page", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string parentId = Api.Query(context, "ParentRecordId");
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                var rows = tenant.Actions.OfType<JObject>()
                    .Where(a => !string.IsNullOrEmpty(parentId) && (string)a["ParentId"] == parentId)
                    .Select(a => ActionEndpoints.Row(store, tenant, a))
                    .ToList();
                foreach (JObject row in rows)
                {
                    // The popup's rows also carry the text fields the app splits (categories, people involved).
                    row["OrganisationalScopeLocations"] = (string)row["OrganisationalScopeLocations"] ?? "";
                    row["MSCategories"] = "";
                    row["PersonInvolved"] = row["Owner"];
                }
                return ActionEndpoints.PageOf(context, rows.Cast<JToken>().ToList(), "actions of record " + parentId);
            })));

            // The action no longer raised from its parent: the link is dropped, the action stays.
            app.MapMethods("/msa/Action/DeleteParent/{id:int}", new[] { "PUT", "POST" }, Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string id = (string)context.Request.RouteValues["id"];
                string parentId = Api.Query(context, "parentId");
                JObject action = AuditFormEndpoints.FindRecord(store.GetTenant(session.CustomerLicenseId).Actions, id);
                if (action == null || (string)action["ParentId"] != parentId)
                {
                    return Api.NotFound("There is no action " + id + " of record " + parentId + ".");
                }
                if (!ActionFormEndpoints.Editable(action, session))
                {
                    return Api.Invalid("Action " + id + " cannot be changed.");
                }
                action.Remove("ParentId");
                return Api.Success(new JObject(), "Action " + id + " taken off record " + parentId + ".");
            })));
        }

        /// <summary>
        /// The files posted (multipart) kept as the record's attachments; answered as a MediaAttachmentResponse.
        /// </summary>
        private static void MapUpload(WebApplication app, Store store, ActionEndpoints.Kind kind)
        {
            app.MapPost("/msa/" + kind.Route + "/{id:int}/upload", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                string id = (string)context.Request.RouteValues["id"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject record = AuditFormEndpoints.FindRecord(kind.Records(tenant), id);
                if (record == null)
                {
                    return Api.NotFound("There is no " + kind.Route + " " + id + ".");
                }
                // The app posts each file as an "inline" part, which the form reader passes over: the parts are read as they come.
                var photos = record["Photos"] as JArray ?? new JArray();
                JObject kept = null;
                MediaTypeHeaderValue.TryParse(context.Request.ContentType, out MediaTypeHeaderValue type);
                string boundary = HeaderUtilities.RemoveQuotes(type?.Boundary ?? default).Value;
                var reader = string.IsNullOrEmpty(boundary) ? null : new MultipartReader(boundary, context.Request.Body);
                MultipartSection section;
                while (reader != null && (section = await reader.ReadNextSectionAsync()) != null)
                {
                    ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out ContentDispositionHeaderValue disposition);
                    using (var data = new MemoryStream())
                    {
                        await section.Body.CopyToAsync(data);
                        int photoId = photos.Select(p => (int?)p["ID"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                        kept = new JObject
                        {
                            ["ID"] = photoId,
                            ["FileName"] = HeaderUtilities.RemoveQuotes(disposition?.FileName ?? default).Value,
                            ["Title"] = disposition?.Name.Value?.Trim('"', '\\'),
                            ["FileType"] = section.ContentType,
                            ["Type"] = section.ContentType,
                            ["Size"] = data.Length.ToString(),
                            ["ReferencedEntityId"] = int.Parse(id),
                            ["Url"] = context.Request.Scheme + "://" + context.Request.Host + "/msa/" + kind.Route + "/" + id + "/upload/" + photoId,
                            ["LastUpdated"] = DateTime.UtcNow.ToString("s"),
                            ["Data"] = Convert.ToBase64String(data.ToArray()),
                        };
                        photos.Add(kept);
                    }
                }
                if (kept == null)
                {
                    return Api.Invalid("No file was sent.");
                }
                record["Photos"] = photos;
                // Kept, and answered without a message or the kept model (the app reads that as success and adds nothing more).
                return Api.Json(new JObject { ["ResultType"] = Api.Ok, ["Errors"] = new JArray() });
            })));

            // An attachment's file, as it was posted.
            app.MapGet("/msa/" + kind.Route + "/{id:int}/upload/{photo:int}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                JObject record = AuditFormEndpoints.FindRecord(kind.Records(store.GetTenant(session.CustomerLicenseId)), (string)context.Request.RouteValues["id"]);
                JToken photo = (record?["Photos"] as JArray)?.FirstOrDefault(p => (string)p["ID"] == (string)context.Request.RouteValues["photo"]);
                return photo?["Data"] == null ? Api.NotFound("There is no such attachment.") : Results.Bytes(Convert.FromBase64String((string)photo["Data"]), (string)photo["FileType"]);
            })));
        }
    }
}
