// Stand-in for the MSA server: what Home shows: the mobile menu of the licence with its counts (Menu/GetMobileMenu),
// the counts of the user's open audits and tasks, and the updates (posts) with the user's read marks.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class HomeEndpoints
    {
        private static readonly string[] ClosedStates = { "Closed", "Completed", "Cancelled" };

        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/msa/Menu/GetMobileMenu", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                LicenceRecord licence = store.FindLicence(session.CustomerLicenseId);
                if (tenant.Menu == null)
                {
                    return Api.NotFound("No mobile menu is set up for customer licence " + session.CustomerLicenseId + ".");
                }
                var menu = (JObject)tenant.Menu.DeepClone();
                menu["CompanyName"] = licence?.CompanyName;
                menu["CompanyLogo"] = licence?.CompanyLogo;
                int audits = OpenAudits(tenant, session.UserName).Count();
                int tasks = OpenTasks(tenant, session.UserName).Count();
                foreach (JObject item in menu.SelectTokens("MenuModel.Elements[*].Elements[*]").OfType<JObject>())
                {
                    string key = (string)item["ElementKey"];
                    if (key == "Mobile:Auditing" || key == "Supplier_Audit")
                    {
                        item["Count"] = audits;
                    }
                    else if (key == "Mobile:Task")
                    {
                        item["Count"] = tasks;
                    }
                }
                return Api.Success(menu, "Mobile menu of " + (licence?.CompanyName ?? session.CustomerLicenseId) + ".");
            })));

            // AuditListResponse: the user's open audits and their number.
            app.MapGet("/msa/audit/count", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                var audits = new JArray(OpenAudits(store.GetTenant(session.CustomerLicenseId), session.UserName));
                var answer = new JObject { ["AuditList"] = audits, ["RecordCount"] = audits.Count };
                return Api.Success(answer, audits.Count + " open audits.");
            })));

            // TaskListReponseModel: the user's open tasks and their number.
            app.MapGet("/msa/task/count", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                var tasks = new JArray(OpenTasks(store.GetTenant(session.CustomerLicenseId), session.UserName));
                var answer = new JObject { ["TaskList"] = tasks, ["RecordCount"] = tasks.Count };
                return Api.Success(answer, tasks.Count + " open tasks.");
            })));

            // TaskListReponseModel of the task list: the user's open tasks.
            app.MapGet("/msa/task/recordlist", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                var tasks = new JArray(OpenTasks(store.GetTenant(session.CustomerLicenseId), session.UserName));
                var answer = new JObject { ["TaskList"] = tasks, ["RecordCount"] = tasks.Count };
                return Api.Success(answer, tasks.Count + " open tasks.");
            })));

            // AuditTaskCountResponse of the unified (supplier) home page.
            app.MapGet("/msa/connect/homepage/count", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                var answer = new JObject
                {
                    ["Supplier_Audit"] = OpenAudits(tenant, session.UserName).Count(),
                    ["SCM_Task"] = OpenTasks(tenant, session.UserName).Count(),
                };
                return Api.Success(answer, "Counts of " + session.UserName + ".");
            })));

            // HomeUpdatesResponse: the posts for the platform asked that are in force at the date-time sent, newest first,
            // each marked AlreadyRead when the user has read it.
            app.MapPost("/msa/updates", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject body = await Api.ReadJson(context);
                string platform = Api.Field(body, "Platform") ?? Api.Header(context, "Platform") ?? "Mobile";
                DateTime at = ParseDate(Api.Field(body, "DateTime")) ?? DateTime.Now;
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                var updates = new JArray();
                foreach (JObject update in tenant.Updates.OfType<JObject>()
                    .Where(u => IsFor(u, platform, at))
                    .OrderByDescending(u => (string)u["LastUpdated"], StringComparer.Ordinal))
                {
                    updates.Add(WithReadMark(tenant, update, session.UserName));
                }
                return Api.Success(new JObject { ["Updates"] = updates }, updates.Count + " updates.");
            })));

            // An event on an update (Open, Read, Close); a Read marks it read for the user.
            app.MapPost("/msa/updates/events/create", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject body = await Api.ReadJson(context);
                string id = Api.Query(context, "Id") ?? Api.Field(body, "IdUpdate");
                string type = Api.Field(body, "Type");
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject update = FindUpdate(tenant, id);
                if (update == null)
                {
                    return Api.NotFound("There is no update " + id + ".");
                }
                if (string.IsNullOrEmpty(type))
                {
                    return Api.Invalid("The event type (Open, Read or Close) is required.");
                }
                tenant.UpdateEvents.Add(new JObject
                {
                    ["IdUpdate"] = (int)update["Id"],
                    ["UserName"] = session.UserName,
                    ["Type"] = type,
                    ["DateTime"] = Api.Field(body, "DateTime"),
                    ["Application"] = Api.Field(body, "Application"),
                    ["Platform"] = Api.Field(body, "Platform"),
                });
                var answer = new JObject { ["Updates"] = new JArray(WithReadMark(tenant, update, session.UserName)) };
                return Api.Success(answer, type + " of update " + update["Id"] + " recorded.");
            })));

            // The pictures of the updates ({MSA}/updates/image/<licence>/<id>), from data/<licence>/images/<id>.png.
            app.MapGet("/msa/updates/image/{licence}/{id}", (string licence, string id) =>
            {
                if (licence.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    return Api.NotFound("No such picture.");
                }
                string path = Path.Combine(store.DataDir, licence, "images", id + ".png");
                if (!File.Exists(path))
                {
                    return Api.NotFound("There is no picture of update " + id + ".");
                }
                return Results.File(File.ReadAllBytes(path), "image/png");
            });
        }

        public static JObject[] OpenAudits(Tenant tenant, string userName)
        {
            return tenant.Audits.OfType<JObject>()
                .Where(a => string.Equals((string)a["AssignedTo"], userName, StringComparison.OrdinalIgnoreCase))
                .Where(a => !ClosedStates.Contains((string)a.SelectToken("Status.name"), StringComparer.OrdinalIgnoreCase))
                .ToArray();
        }

        public static JObject[] OpenTasks(Tenant tenant, string userName)
        {
            return tenant.Tasks.OfType<JObject>()
                .Where(t => string.Equals((string)t["TaskOwner"], userName, StringComparison.OrdinalIgnoreCase))
                .Where(t => !ClosedStates.Contains((string)t["TaskState"], StringComparer.OrdinalIgnoreCase))
                .ToArray();
        }

        private static JObject FindUpdate(Tenant tenant, string id)
        {
            return tenant.Updates.OfType<JObject>().FirstOrDefault(u => (string)u["Id"] == id?.Trim());
        }

        private static JObject WithReadMark(Tenant tenant, JObject update, string userName)
        {
            var copy = (JObject)update.DeepClone();
            copy["AlreadyRead"] = tenant.UpdateEvents.Any(e => (int)e["IdUpdate"] == (int)update["Id"]
                && string.Equals((string)e["UserName"], userName, StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)e["Type"], "Read", StringComparison.OrdinalIgnoreCase));
            return copy;
        }

        private static bool IsFor(JObject update, string platform, DateTime at)
        {
            var platforms = update["Platforms"] as JArray;
            if (platforms != null && platforms.Count > 0
                && !platforms.Any(p => string.Equals((string)p, platform, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }
            DateTime? from = ParseDate((string)update["EffectiveFrom"]);
            DateTime? to = ParseDate((string)update["EffectiveTo"]);
            return (from == null || from <= at) && (to == null || at <= to);
        }

        private static DateTime? ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            string[] formats = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd", "MM/dd/yyyy HH:mm" };
            if (DateTime.TryParseExact(text.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime exact))
            {
                return exact;
            }
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
            {
                return parsed;
            }
            return null;
        }
    }
}
