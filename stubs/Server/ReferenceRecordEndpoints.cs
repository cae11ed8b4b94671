// Stand-in for the MSA server's reference endpoints: the text links, files and system records an audit (or action,
// finding) refers to, kept under its References, its uploaded photos under Photos (Common/GetReference lists both), the
// system record types and records that can be referred to (drawn from the licence's actions and findings), and the files.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class ReferenceRecordEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/msa/Common/SaveTextLinkReference", Api.Handler(context => OnRecord(context, store, "SourceId", (tenant, record) =>
            {
                string title = Api.Query(context, "title");
                string url = Api.Query(context, "url");
                if (string.IsNullOrWhiteSpace(title) || !Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    return Task.FromResult(Api.Invalid("A text link needs a title and a valid URL."));
                }
                var reference = Add(tenant, record, "References", new JObject { ["Title"] = title, ["Url"] = url, ["ReferenceType"] = "URL", ["Type"] = "Text / Link" });
                return Task.FromResult(Api.Success(new JObject(), "Link " + reference["Id"] + " kept with record " + record["InternalId"] + "."));
            })));

            app.MapPost("/msa/Common/SaveFileReference", Api.Handler(context => OnRecord(context, store, "sourceId", (tenant, record) =>
                SaveFile(context, tenant, record, "References", Api.Query(context, "name"), null))));

            // The photos of an audit (of one of its questions with QuestionId).
            app.MapPost("/msa/audit/{id:int}/upload", Api.Handler(context => OnRecord(context, store, "id", (tenant, record) =>
                SaveFile(context, tenant, record, "Photos", null, Api.Query(context, "QuestionId")))));

            // Each record named (comma separated ids of actions or findings) referred to.
            app.MapPost("/msa/Common/SaveSystemReference", Api.Handler(context => OnRecord(context, store, "sourceId", (tenant, record) =>
            {
                var ids = (Api.Query(context, "recordIds") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                var targets = ids.Select(i => AuditFormEndpoints.FindRecord(tenant.Actions, i.Trim()) ?? AuditFormEndpoints.FindRecord(tenant.Findings, i.Trim())).ToList();
                if (targets.Count == 0 || targets.Contains(null))
                {
                    return Task.FromResult(Api.NotFound("There is no system record " + Api.Query(context, "recordIds") + "."));
                }
                foreach (JObject target in targets)
                {
                    Add(tenant, record, "References", new JObject
                    {
                        ["RecordId"] = target["InternalId"],
                        ["Title"] = target["Title"],
                        ["ReferenceType"] = "System Record",
                        ["Type"] = "System Record",
                        ["Status"] = target["State"],
                        ["DueDate"] = target["DueDate"],
                    });
                }
                return Task.FromResult(Api.Success(new JObject(), targets.Count + " system record(s) referred to by record " + record["InternalId"] + "."));
            })));

            app.MapPost("/msa/Common/DeleteFilesAndTextLinkReference", Api.Handler(context => OnRecord(context, store, "SourceId", (tenant, record) =>
                Task.FromResult(Remove(record, r => (string)r["Id"] == Api.Query(context, "Id") && (string)r["ReferenceType"] != "System Record")))));

            app.MapPost("/msa/Common/DeleteSystemReference", Api.Handler(context => OnRecord(context, store, "sourceId", (tenant, record) =>
                Task.FromResult(Remove(record, r => (string)r["RecordId"] == Api.Query(context, "recordIds") && (string)r["ReferenceType"] == "System Record")))));

            // The kinds of record that can be referred to: one per subtype of the licence's actions and findings.
            app.MapGet("/msa/SystemRecords/GetRecordTypes", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                var types = tenant.Actions.Concat(tenant.Findings).Select(r => (string)r["SubType"]).Distinct().Select(s => new JObject
                {
                    ["RecordTypeKey"] = s.Split(':')[0] + "|" + s,
                    ["RecordType"] = s.Split(':')[1] + " " + s.Split(':')[0].ToLowerInvariant(),
                });
                return Api.Success(new JObject { ["RecordTypesModel"] = new JArray(types) }, "Record types.");
            })));

            // The records of one type, as a JSON array.
            app.MapGet("/msa/SystemRecords/GetSystemRecords", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                string subType = Api.Query(context, "SubTypeId");
                var records = Api.Query(context, "BaseTypeId") == "Finding" ? tenant.Findings : tenant.Actions;
                return Api.Json(new JArray(records.Where(r => (string)r["SubType"] == subType).Select(r => new JObject
                {
                    ["id"] = r["InternalId"],
                    ["name"] = r["Title"],
                    ["prefixNumber"] = ((string)r["SubType"]).Substring(0, 1) + "-" + r["InternalId"],
                    ["ImageClassName"] = ((string)r["SubType"]).Split(':')[0],
                })));
            })));

            // The content of a kept file or photo, by its URL (the app downloads it without its token, as from file storage).
            app.MapGet("/msa/Common/File/{licence}/{id:int}", Api.Handler(context =>
            {
                string id = (string)context.Request.RouteValues["id"];
                Tenant tenant = store.GetTenant((string)context.Request.RouteValues["licence"]);
                JObject file = tenant.Audits.Concat(tenant.Actions).Concat(tenant.Findings).SelectMany(r => Kept(r, "References").Concat(Kept(r, "Photos")))
                    .FirstOrDefault(f => (string)f["Id"] == id && f["Data"] != null);
                return Task.FromResult(file == null ? Api.NotFound("There is no file " + id + ".")
                    : Results.Bytes(Convert.FromBase64String((string)file["Data"]), (string)file["FileType"] ?? "application/octet-stream", (string)file["FileName"]));
            }));
        }

        /// <summary>
        /// The record's references and photos on its detail model, as AuditDetailModel reads them: DocumentAttachment,
        /// TextReferences, SystemReferences and MediaAttachment.
        /// </summary>
        internal static void AddReferences(JObject model, JObject record)
        {
            var references = Kept(record, "References");
            model["DocumentAttachment"] = new JArray(references.Where(r => (string)r["ReferenceType"] == "File").Select(Attachment));
            model["TextReferences"] = new JArray(references.Where(r => (string)r["ReferenceType"] == "URL").Select(Attachment));
            model["MediaAttachment"] = new JArray(Kept(record, "Photos").Select(Attachment));
            model["SystemReferences"] = new JArray(references.Where(r => (string)r["ReferenceType"] == "System Record").Select(r => new JObject
            {
                ["InternalId"] = r["RecordId"], ["Title"] = r["Title"], ["State"] = r["Status"], ["RecordType"] = r["Type"],
            }));
        }

        /// <summary>Runs the handler with the session's tenant and the audit, action or finding whose id the query (or route) names.</summary>
        private static Task<IResult> OnRecord(HttpContext context, Store store, string idName, Func<Tenant, JObject, Task<IResult>> handler)
        {
            return Api.WithSession(context, store, session =>
            {
                string id = (string)context.Request.RouteValues[idName] ?? Api.Query(context, idName);
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject record = AuditFormEndpoints.FindRecord(tenant.Audits, id) ?? AuditFormEndpoints.FindRecord(tenant.Actions, id) ?? AuditFormEndpoints.FindRecord(tenant.Findings, id);
                return record == null ? Task.FromResult(Api.NotFound("There is no record " + id + ".")) : handler(tenant, record);
            });
        }

        /// <summary>
        /// Keeps the first file of the multipart body under the record's list, titled as given, else by the part's name (the
        /// app sends photos as "inline" parts named by their title), else by its file name.
        /// </summary>
        private static async Task<IResult> SaveFile(HttpContext context, Tenant tenant, JObject record, string list, string title, string questionId)
        {
            var type = MediaTypeHeaderValue.TryParse(context.Request.ContentType, out var parsed) ? HeaderUtilities.RemoveQuotes(parsed.Boundary).Value : null;
            var reader = type == null ? null : new MultipartReader(type, context.Request.Body);
            MultipartSection section = reader == null ? null : await reader.ReadNextSectionAsync();
            while (section != null && (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var part) || string.IsNullOrEmpty(HeaderUtilities.RemoveQuotes(part.FileName).Value)))
            {
                section = await reader.ReadNextSectionAsync();
            }
            if (section == null)
            {
                return Api.Invalid("No file was sent.");
            }
            var disposition = ContentDispositionHeaderValue.Parse(section.ContentDisposition);
            string fileName = Path.GetFileName(HeaderUtilities.RemoveQuotes(disposition.FileName).Value);
            string name = HeaderUtilities.RemoveQuotes(disposition.Name).Value?.Trim('"');
            using (var data = new MemoryStream())
            {
                await section.Body.CopyToAsync(data);
                var file = Add(tenant, record, list, new JObject
                {
                    ["Title"] = !string.IsNullOrWhiteSpace(title) ? title : list == "Photos" && !string.IsNullOrWhiteSpace(name) ? name : fileName,
                    ["FileName"] = fileName,
                    ["FileType"] = section.ContentType,
                    ["FileSize"] = data.Length.ToString(),
                    ["ReferenceType"] = "File",
                    ["Type"] = "File",
                    ["QuestionId"] = int.TryParse(questionId, out int question) ? question : 0,
                    ["Data"] = Convert.ToBase64String(data.ToArray()),
                });
                file["Url"] = context.Request.Scheme + "://" + context.Request.Host + "/msa/Common/File/" + tenant.CustomerLicenseId + "/" + file["Id"];
                file["ThumbnailURL"] = file["Url"];
                return Api.Success(new JObject { ["ReferenceAttachmentModel"] = Attachment(file) }, "File " + file["Id"] + " kept with record " + record["InternalId"] + ".");
            }
        }

        /// <summary>A kept file as the app's AuditDetailAttachments.</summary>
        private static JObject Attachment(JObject r)
        {
            return new JObject
            {
                ["ID"] = r["Id"], ["Title"] = r["Title"], ["FileName"] = r["FileName"], ["Url"] = r["Url"], ["ThumbnailUrl"] = r["ThumbnailURL"],
                ["Type"] = r["Type"], ["FileType"] = r["FileType"], ["FileSize"] = r["FileSize"], ["QuestionId"] = r["QuestionId"] ?? 0,
            };
        }

        /// <summary>Adds the entry to the record's list with the next id of the licence's references and photos.</summary>
        private static JObject Add(Tenant tenant, JObject record, string list, JObject entry)
        {
            entry["Id"] = tenant.Audits.Concat(tenant.Actions).Concat(tenant.Findings).SelectMany(r => Kept(r, "References").Concat(Kept(r, "Photos")))
                .Select(r => (int?)r["Id"] ?? 0).DefaultIfEmpty(700).Max() + 1;
            if (!(record[list] is JArray entries))
            {
                record[list] = entries = new JArray();
            }
            entries.Add(entry);
            return entry;
        }

        private static JObject[] Kept(JToken record, string list)
        {
            return (record[list] as JArray)?.OfType<JObject>().ToArray() ?? new JObject[0];
        }

        /// <summary>Removes the record's reference or photo that matches.</summary>
        private static IResult Remove(JObject record, Func<JObject, bool> match)
        {
            JObject entry = Kept(record, "References").Concat(Kept(record, "Photos")).FirstOrDefault(match);
            if (entry == null)
            {
                return Api.NotFound("Record " + record["InternalId"] + " has no such reference.");
            }
            entry.Remove();
            return Api.Success(new JObject(), "Reference " + entry["Id"] + " of record " + record["InternalId"] + " removed.");
        }
    }
}
