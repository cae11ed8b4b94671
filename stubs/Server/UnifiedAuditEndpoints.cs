// Stand-in for the MSA server: unified (supplier) audits: their list page (search, filters, sort), list metadata, the
// reference data of the supplier module, an audit with its sections, last update, save, submit, uploads and payment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class UnifiedAuditEndpoints
    {
        private static readonly string[] ListFields = { "Id", "Title", "Field1", "Field2", "Field3", "Field4", "DueDate", "State", "SuperStatus", "IsOverDue", "IsCertificationRejected", "LastUpdatedDate" };

        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/msa/connect/audit/Page", Api.Handler(context => Api.WithSession(context, store, session =>
                Page(context, store, session, new JObject()))));
            app.MapPost("/msa/connect/audit/Page", Api.Handler(context => Api.WithSession(context, store, async session =>
                Page(context, store, session, await Api.ReadJson(context)))));

            app.MapGet("/msa/connect/Audit/Metadata", Api.Handler(context => Api.WithSession(context, store, session =>
                Api.Success(new JObject { ["MetaDataList"] = new JObject { ["Fields"] = Data(store, session)["Metadata"].DeepClone() } }, "Unified audit list fields."))));

            foreach (var (path, name, key) in new[] { ("ManagementSystem", "ManagementSystems", "ManagementSystems"), ("Currency", "Currencies", "Currencies"), ("causes", "JSON", "Causes") })
            {
                app.MapGet("/msa/connect/" + path, Api.Handler(context => Api.WithSession(context, store, session =>
                    Api.Success(new JObject { [name] = Data(store, session)[key].DeepClone() }, path + "."))));
            }
            app.MapGet("/msa/connect/DepartmentProcess", Api.Handler(context => Api.WithSession(context, store, session =>
                Api.Success(new JObject { ["Departments"] = Data(store, session)["Departments"].DeepClone(), ["Process"] = Data(store, session)["Processes"].DeepClone() }, "Departments and processes."))));

            app.MapGet("/msa/connect/audit/{id:int}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                JObject audit = Find(store, session, (string)context.Request.RouteValues["id"]);
                return audit == null ? Api.NotFound("There is no supplier audit " + context.Request.RouteValues["id"] + ".")
                    : Api.Success(new JObject { ["AuditModel"] = audit["AuditModel"].DeepClone() }, "Supplier audit " + audit["Id"] + ".");
            })));

            app.MapGet("/msa/connect/Common/LastUpdated", Api.Handler(context => Api.WithSession(context, store, session =>
                LastUpdated(store.GetTenant(session.CustomerLicenseId), Api.Query(context, "id")))));

            app.MapPost("/msa/connect/audit/save", Api.Handler(context => Api.WithSession(context, store, async session =>
                Keep(store, session, Api.Query(context, "id"), await Api.ReadJson(context), false))));
            app.MapPost("/msa/connect/audit/submit", Api.Handler(context => Api.WithSession(context, store, async session =>
                Keep(store, session, Api.Query(context, "id"), await Api.ReadJson(context), true))));
            app.MapPost("/msa/connect/audit/payment", Api.Handler(context => Api.WithSession(context, store, async session =>
                Pay(store, session, await Api.ReadJson(context)))));

            app.MapPost("/msa/connect/upload/Attachment", Api.Handler(context => Api.WithSession(context, store, async session =>
                await Upload(context, store, session, "Attachments"))));
            app.MapPost("/msa/connect/upload/Certification", Api.Handler(context => Api.WithSession(context, store, async session =>
                await Upload(context, store, session, "Certifications"))));
        }

        /// <summary>
        /// RecordLastUpdatedModel of a supplier audit (its AuditLastUpdated), or null when the id is none of them.
        /// </summary>
        internal static IResult LastUpdated(Tenant tenant, string id)
        {
            JObject audit = tenant.UnifiedAudits["Audits"].OfType<JObject>().FirstOrDefault(a => (string)a["Id"] == id);
            return audit == null ? Api.NotFound("There is no record " + id + ".")
                : Api.Success(new JObject { ["AuditLastUpdated"] = audit["LastUpdatedDate"] }, "Supplier audit " + id + " last updated.");
        }

        private static JObject Data(Store store, Session session)
        {
            return store.GetTenant(session.CustomerLicenseId).UnifiedAudits;
        }

        /// <summary>
        /// A supplier audit; its AuditModel, until first saved, is its header over its own sections or the licence's template.
        /// </summary>
        private static JObject Find(Store store, Session session, string id)
        {
            JObject data = Data(store, session);
            JObject audit = data["Audits"].OfType<JObject>().FirstOrDefault(a => (string)a["Id"] == id);
            if (audit != null && audit["AuditModel"] == null)
            {
                audit["AuditModel"] = new JObject
                {
                    ["Id"] = audit["Id"],
                    ["Title"] = audit["Title"],
                    ["RecordEditable"] = true,
                    ["LastUpdatedDateTime"] = audit["LastUpdatedDate"],
                    ["State"] = new JObject { ["StateTitle"] = audit["State"], ["DisplayName"] = audit["State"], ["SuperStatus"] = audit["SuperStatus"] },
                    ["Sections"] = (audit["Sections"] ?? data["Sections"]).DeepClone(),
                };
            }
            return audit;
        }

        /// <summary>
        /// A page of list rows: the searchTerm in the title, each posted filter (value in the field, or one of arrValue),
        /// sorted by the first column definition (Asc/Desc), paged by PageNumber and PageSize.
        /// </summary>
        private static IResult Page(HttpContext context, Store store, Session session, JObject body)
        {
            if (!int.TryParse(Api.Query(context, "PageNumber"), out int page) || page < 1
                || !int.TryParse(Api.Query(context, "PageSize"), out int size) || size < 1)
            {
                return Api.Invalid("PageNumber and PageSize must be whole numbers from 1.");
            }
            IEnumerable<JObject> rows = Data(store, session)["Audits"].OfType<JObject>().Select(Row);
            string search = Api.Field(body, "searchTerm");
            if (!string.IsNullOrEmpty(search))
            {
                rows = rows.Where(r => ((string)r["Title"]).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            foreach (JObject filter in AuditFormEndpoints.Entries(body, "Filters").OfType<JObject>())
            {
                string alias = Api.Field(filter, "alias");
                string value = Api.Field(filter, "value");
                var values = AuditFormEndpoints.Entries(filter, "arrValue").Select(v => (string)v).ToList();
                if (!string.IsNullOrEmpty(value))
                {
                    rows = rows.Where(r => ((string)r[alias] ?? "").IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
                }
                if (values.Count > 0)
                {
                    rows = rows.Where(r => values.Contains((string)r[alias], StringComparer.OrdinalIgnoreCase));
                }
            }
            JObject sort = AuditFormEndpoints.Entries(body, "ColumnDefinitions").OfType<JObject>().FirstOrDefault();
            string sortAlias = sort == null ? null : Api.Field(sort, "alias");
            if (sortAlias != null)
            {
                rows = string.Equals(Api.Field(sort, "sorting"), "Desc", StringComparison.OrdinalIgnoreCase)
                    ? rows.OrderByDescending(r => (string)r[sortAlias], StringComparer.OrdinalIgnoreCase)
                    : rows.OrderBy(r => (string)r[sortAlias], StringComparer.OrdinalIgnoreCase);
            }
            var all = rows.ToList();
            int pageCount = Math.Max(1, (all.Count + size - 1) / size);
            var pageRows = all.Skip((page - 1) * size).Take(size).ToList();
            var list = new JObject
            {
                ["rows"] = new JArray(pageRows),
                ["rowCount"] = all.Count,
                ["pageSize"] = size,
                ["pageCount"] = pageCount,
                ["currentPage"] = page,
                ["startRow"] = pageRows.Count == 0 ? 0 : (page - 1) * size + 1,
                ["endRow"] = pageRows.Count == 0 ? 0 : (page - 1) * size + pageRows.Count,
            };
            return Api.Success(new JObject { ["AuditList"] = list }, "Page " + page + " of " + pageCount + ": " + pageRows.Count + " of " + all.Count + " supplier audits.");
        }

        private static JObject Row(JObject audit)
        {
            var row = new JObject();
            foreach (string field in ListFields.Where(f => audit[f] != null))
            {
                row[field] = audit[field].DeepClone();
            }
            return row;
        }

        /// <summary>
        /// Keeps the posted AuditModel as the audit's and stamps its last update; a submit checks that each mandatory
        /// field and question is answered, then moves the audit to Submitted, or answers with its payment when one is due.
        /// </summary>
        private static IResult Keep(Store store, Session session, string id, JObject model, bool submit)
        {
            JObject audit = Find(store, session, id);
            if (audit == null)
            {
                return Api.NotFound("There is no supplier audit " + id + ".");
            }
            if (model["Sections"] == null)
            {
                return Api.Invalid("The audit has no sections.");
            }
            if (submit)
            {
                var missing = Unanswered(model).ToList();
                if (missing.Count > 0)
                {
                    return Api.Invalid("Please answer: " + string.Join(", ", missing) + ".");
                }
            }
            string stamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            model["LastUpdatedDateTime"] = stamp;
            model.Remove("MobileUpdatedDateTime");
            audit["AuditModel"] = model;
            audit["LastUpdatedDate"] = stamp;
            var answer = new JObject { ["AuditLastUpdated"] = stamp, ["LastUpdatedDateTime"] = stamp };
            if (!submit)
            {
                return Api.Success(answer, "The audit is saved.");
            }
            JToken payment = audit["Payment"];
            if (payment != null && (string)payment["Status"] != "Paid")
            {
                answer["Payment"] = payment.DeepClone();
                return Api.Success(answer, "The audit fee is due.");
            }
            audit["State"] = "Submitted";
            audit["SuperStatus"] = "Decision";
            return Api.Success(answer, "The audit is submitted.");
        }

        /// <summary>
        /// Takes an audit's fee with the Drop-in's nonce (NonceId, and PayerId for PayPal): marks its Payment paid under a
        /// transaction id made here, keeps the nonce, and answers with the Payment whose Fields the app lists.
        /// </summary>
        private static IResult Pay(Store store, Session session, JObject body)
        {
            JObject audit = Find(store, session, Api.Field(body, "AuditId"));
            if (audit?["Payment"] == null)
            {
                return Api.NotFound("There is no supplier audit fee of " + Api.Field(body, "AuditId") + ".");
            }
            string nonce = Api.Field(body, "NonceId");
            if (string.IsNullOrEmpty(nonce))
            {
                return Api.Invalid("A payment nonce is expected.");
            }
            var payment = (JObject)audit["Payment"];
            string transaction = "TX" + audit["Id"] + "-" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            payment["Status"] = "Paid";
            payment["NonceId"] = nonce;
            payment["PayerId"] = Api.Field(body, "PayerId");
            payment["Fields"] = new JArray
            {
                new JObject { ["Name"] = "Transaction ID", ["Value"] = transaction },
                new JObject { ["Name"] = "Amount", ["Value"] = payment["AmountText"] },
            };
            return Api.Success(new JObject { ["Payment"] = payment.DeepClone() }, "The audit fee is paid: " + transaction + ".");
        }

        private static IEnumerable<string> Unanswered(JObject model)
        {
            foreach (JObject field in model.Descendants().OfType<JObject>().Where(f => (bool?)f["IsMandatory"] == true))
            {
                bool answered = field["QuestionType"] != null
                    ? (field["Value"] as JArray ?? new JArray()).Count > 0 || !string.IsNullOrEmpty((string)field["Comments"])
                    : !IsEmpty(field["Value"]);
                if (!answered)
                {
                    yield return (string)(field["FieldLabel"] ?? field["DisplayTitle"]);
                }
            }
        }

        /// <summary>
        /// Whether a field's value holds nothing: null, an empty text, or an object none of whose values is set.
        /// </summary>
        private static bool IsEmpty(JToken value)
        {
            return value == null || !(value is JContainer container ? container.Descendants() : new[] { value }).OfType<JValue>().Any(v => v.Type != JTokenType.Null
                && !string.IsNullOrEmpty(v.ToString()) && v.ToString() != "0" && v.Type != JTokenType.Boolean);
        }

        /// <summary>
        /// Keeps an uploaded file (multipart "File") against the audit and answers with its attachment details.
        /// </summary>
        private static async System.Threading.Tasks.Task<IResult> Upload(HttpContext context, Store store, Session session, string kind)
        {
            if (!context.Request.HasFormContentType)
            {
                return Api.Invalid("A file is expected.");
            }
            var form = await context.Request.ReadFormAsync();
            IFormFile file = form.Files.FirstOrDefault();
            JObject audit = Find(store, session, form["Audit_Id"].ToString());
            if (file == null || file.Length == 0 || audit == null)
            {
                return Api.Invalid("A file of a known audit is expected.");
            }
            var kept = audit[kind] as JArray ?? (JArray)(audit[kind] = new JArray());
            int attachmentId = 60000 + kept.Count + 1;
            var details = new JObject
            {
                ["ID"] = attachmentId,
                ["FileName"] = file.FileName,
                ["Title"] = file.FileName,
                ["Url"] = "connect/upload/" + kind + "/" + attachmentId,
                ["Size"] = file.Length + " bytes",
                ["Entity_Id"] = form["Entity_Id"].ToString(),
            };
            kept.Add(details);
            if (kind == "Attachments")
            {
                return Api.Success(new JObject { ["AttachmentDetails"] = details }, file.FileName + " is kept.");
            }
            // CertificateOptions: the certificate chosen from the audit's certification form, its number and file.
            string certificationId = form["Certification_Id"].ToString();
            JToken certificate = audit.Descendants().OfType<JObject>().FirstOrDefault(o => (string)o["CertificateId"] == certificationId);
            var certificateDetails = new JObject
            {
                ["Id"] = attachmentId,
                ["CertificateId"] = int.TryParse(certificationId, out int certificateId) ? certificateId : 0,
                ["CertificateName"] = certificate?["CertificateName"],
                ["CertificateNumber"] = form["CertificationNumber"].ToString(),
                ["CertificateFileName"] = file.FileName,
                ["Status"] = "Valid",
                ["Size"] = details["Size"],
                ["Url"] = details["Url"],
            };
            details["Certificate"] = certificateDetails;
            return Api.Success(new JObject { ["CertificateDetails"] = certificateDetails }, file.FileName + " is kept.");
        }
    }
}
