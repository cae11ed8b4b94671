// Stand-in for the MSA server's audit endpoints: the header cards of the audit overview, the user's audit list page by
// page (search, filters, header card, sort), the list's filter and sort fields (Metadata), and the checklists an audit
// is created from. Every answer is computed from the licence's audits.json and checklists.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class AuditEndpoints
    {
        private static readonly string[] ClosedStates = { "Closed", "Completed", "Cancelled" };

        /// <summary>
        /// The fields of the audit list (FilterListModel): alias (a row field), display name, filter type (null: sort only).
        /// </summary>
        private static readonly (string Alias, string DisplayName, string FilterType)[] Fields =
        {
            ("DueDate", "Due date", null),
            ("State", "State", "flatList"),
            ("RecordType", "Type", "flatList"),
            ("OrganisationalScopeLocations", "Location", "hierarchicalList"),
            ("Title", "Title", "String"),
        };

        /// <summary>
        /// The header cards (HeaderCardModel): card name, display name, image class and the rows it counts
        /// (all, not closed, overdue, closed: Completed, Closed or Cancelled).
        /// </summary>
        private static readonly (string Name, string DisplayName, string ImageClass, Func<JObject, bool> Counts)[] Cards =
        {
            ("AllAudits", "All audits", "imgClassAudit", row => true),
            ("MyAuditsToDo", "To do", "imgClassToDo", row => !IsClosed(row)),
            ("Overdue", "Overdue", "imgClassOverdue", row => (string)row["IsOverDue"] == "Yes"),
            ("Completed", "Completed", "imgClassFinding", row => IsClosed(row)),
        };

        public static void Map(WebApplication app, Store store)
        {
            // HeaderCardResponse: each card with the number of the user's audits it counts.
            app.MapPost("/msa/audit/HeaderCards", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                List<AuditRow> audits = UserAudits(store, session);
                var cards = new JArray();
                foreach (var card in Cards)
                {
                    int count = audits.Count(a => card.Counts(a.Row));
                    cards.Add(new JObject
                    {
                        ["cardName"] = card.Name,
                        ["displayName"] = card.DisplayName,
                        ["imageClass"] = card.ImageClass,
                        ["cardType"] = "SingleValue",
                        ["value"] = count,
                        ["totalValue"] = count,
                    });
                }
                return Api.Success(new JObject { ["headerCards"] = cards }, cards.Count + " header cards.");
            })));

            // AuditPageListResponse: a GET gives the user's audits as they are; a POST narrows them by its headerCard and
            // filters and orders them by its first columnDefinitions entry sorted Asc or Desc.
            app.MapMethods("/msa/audit/Page", new[] { "GET", "POST" }, Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject body = HttpMethods.IsPost(context.Request.Method) ? await Api.ReadJson(context) : new JObject();
                IEnumerable<AuditRow> audits = UserAudits(store, session);

                string cardName = Api.Field(body, "headerCard");
                if (!string.IsNullOrEmpty(cardName))
                {
                    var card = Cards.FirstOrDefault(c => Is(c.Name, cardName));
                    if (card.Name == null)
                    {
                        return Api.Invalid("There is no header card " + cardName + ".");
                    }
                    audits = audits.Where(a => card.Counts(a.Row));
                }

                foreach (JObject filter in AuditFormEndpoints.Entries(body, "filters").OfType<JObject>())
                {
                    string alias = Api.Field(filter, "alias");
                    if (!Fields.Any(f => f.FilterType != null && f.Alias == alias))
                    {
                        return Api.Invalid("The audit list cannot be filtered by " + alias + ".");
                    }
                    string value = Api.Field(filter, "value");
                    var values = AuditFormEndpoints.Entries(filter, "arrValue").Select(v => (string)v).ToList();
                    audits = audits.Where(a => Matches(Candidates(a, alias), value, values));
                }

                var sort = AuditFormEndpoints.Entries(body, "columnDefinitions").OfType<JObject>()
                    .FirstOrDefault(c => Is(Api.Field(c, "sorting"), "Asc") || Is(Api.Field(c, "sorting"), "Desc"));
                if (sort != null)
                {
                    string alias = Api.Field(sort, "alias");
                    if (!Fields.Any(f => f.Alias == alias))
                    {
                        return Api.Invalid("The audit list cannot be sorted by " + alias + ".");
                    }
                    Func<AuditRow, string> key = a => (string)a.Row[alias];
                    audits = Is(Api.Field(sort, "sorting"), "Asc")
                        ? audits.OrderBy(key, StringComparer.OrdinalIgnoreCase)
                        : audits.OrderByDescending(key, StringComparer.OrdinalIgnoreCase);
                }

                return ActionEndpoints.PageOf(context, audits.Select(a => (JToken)a.Row).ToList(), "audits");
            })));

            // FilterListResponse: the fields of the audit list, each filter's options drawn from the user's audits.
            app.MapGet("/msa/audit/Metadata", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                List<AuditRow> audits = UserAudits(store, session);
                var fields = new JArray();
                foreach (var field in Fields)
                {
                    var item = new JObject
                    {
                        ["alias"] = field.Alias,
                        ["displayName"] = field.DisplayName,
                        ["sorting"] = "None",
                        ["alwaysHidden"] = false,
                    };
                    if (field.FilterType != null)
                    {
                        item["filter"] = new JObject
                        {
                            ["type"] = field.FilterType,
                            ["operations"] = new JArray { new JObject { ["operation"] = "Contains", ["displayName"] = "Contains" } },
                            ["flatListOptions"] = field.FilterType == "flatList" ? Options(audits, field.Alias) : new JArray(),
                            ["appliedFilter"] = new JArray(),
                        };
                    }
                    fields.Add(item);
                }
                return Api.Success(new JObject { ["fields"] = fields }, fields.Count + " fields of the audit list.");
            })));

            // AuditCheckListResponse: the licence's checklists; a POST narrows them to those whose title or sequence holds
            // its searchTerm.
            app.MapMethods("/msa/CheckList/Page", new[] { "GET", "POST" }, Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                string listName = Api.Query(context, "RecordListName");
                if (!string.IsNullOrEmpty(listName) && !string.Equals(listName, "CheckLists", StringComparison.OrdinalIgnoreCase))
                {
                    return Api.Invalid("There is no record list " + listName + ".");
                }
                JObject body = HttpMethods.IsPost(context.Request.Method) ? await Api.ReadJson(context) : new JObject();
                string term = Api.Field(body, "searchTerm")?.Trim();
                var rows = store.GetTenant(session.CustomerLicenseId).Checklists.OfType<JObject>()
                    .Where(c => string.IsNullOrEmpty(term) || Holds((string)c["Title"], term) || Holds((string)c["Sequence"], term))
                    .Select(c => (JToken)new JObject
                    {
                        ["Id"] = (string)c["InternalId"],
                        ["Sequence"] = c["Sequence"],
                        ["Title"] = c["Title"],
                        ["LastUpdated"] = c["LastUpdated"],
                        ["ProtocolDescription"] = c["ProtocolDescription"],
                    })
                    .ToList();
                return ActionEndpoints.PageOf(context, rows, "checklists");
            })));

            // AuditCheckListDetailResponse: one checklist and the audit type (subtype of the mobile menu) it creates.
            app.MapGet("/msa/CheckList/{id:int}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string id = (string)context.Request.RouteValues["id"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject checklist = tenant.Checklists.OfType<JObject>().FirstOrDefault(c => (string)c["InternalId"] == id);
                if (checklist == null)
                {
                    return Api.NotFound("There is no checklist " + id + ".");
                }
                var entity = (JObject)checklist.DeepClone();
                entity["SubTypeName"] = SubTypeName(tenant, (string)checklist["SubTypeKey"]);
                return Api.Success(new JObject { ["Entity"] = entity }, "Checklist " + checklist["Sequence"] + ".");
            })));
        }

        /// <summary>
        /// An audit record and its list row (AuditPageListModel).
        /// </summary>
        private class AuditRow
        {
            public JObject Record;
            public JObject Row;
        }

        /// <summary>
        /// The audits assigned to the session's user, in the order of the records, each with its row.
        /// </summary>
        private static List<AuditRow> UserAudits(Store store, Session session)
        {
            Tenant tenant = store.GetTenant(session.CustomerLicenseId);
            UserRecord owner = store.FindUser(session.UserName, session.CustomerLicenseId);
            return tenant.Audits.OfType<JObject>()
                .Where(a => string.Equals((string)a["AssignedTo"], session.UserName, StringComparison.OrdinalIgnoreCase))
                .Select(a => new AuditRow
                {
                    Record = a,
                    Row = new JObject
                    {
                        ["Id"] = (string)a["InternalId"],
                        ["Title"] = a["Title"],
                        ["DueDate"] = a["DueDate"],
                        ["IsOverDue"] = (bool?)a["IsOverdue"] == true && !IsClosed(a.SelectToken("Status.name")) ? "Yes" : "No",
                        ["State"] = a.SelectToken("Status.name"),
                        ["SuperStatus"] = a["SuperStatus"],
                        ["Owner"] = owner == null ? (string)a["AssignedTo"] : owner.FirstName + " " + owner.LastName,
                        ["OrganisationalScopeLocations"] = Join(a["OrganisationScopeLocation"], "name"),
                        ["RecordType"] = SubTypeName(tenant, (string)a["SubType"]),
                        ["AuditMSCategories"] = Join(a["ManagementSystemCategories"], null),
                        ["PersonInvolved"] = Join(a["PersonsInvolved"], null),
                    },
                })
                .ToList();
        }

        /// <summary>
        /// The values a filter on the alias compares: the row's value, and for a type its key, for a location its id.
        /// </summary>
        private static IEnumerable<string> Candidates(AuditRow audit, string alias)
        {
            if (alias == "OrganisationalScopeLocations")
            {
                return (audit.Record["OrganisationScopeLocation"] ?? new JArray()).SelectMany(l => new[] { (string)l["id"], (string)l["name"] });
            }
            if (alias == "RecordType")
            {
                return new[] { (string)audit.Record["SubType"], (string)audit.Row["RecordType"] };
            }
            return new[] { (string)audit.Row[alias] };
        }

        /// <summary>
        /// A filter with an arrValue keeps the audits that have one of its values; one with a value, those that hold it.
        /// </summary>
        private static bool Matches(IEnumerable<string> candidates, string value, List<string> values)
        {
            if (values.Count > 0)
            {
                return candidates.Any(c => values.Any(v => string.Equals(c, v, StringComparison.OrdinalIgnoreCase)));
            }
            return string.IsNullOrEmpty(value) || candidates.Any(c => Holds(c, value));
        }

        /// <summary>
        /// The options of a flat-list filter (FlatListOptionsModel): key and value, a location's key being its id.
        /// </summary>
        private static JArray Options(List<AuditRow> audits, string alias)
        {
            IEnumerable<(string Key, string Value)> options;
            if (alias == "OrganisationalScopeLocations")
            {
                options = audits.SelectMany(a => a.Record["OrganisationScopeLocation"] ?? new JArray())
                    .Select(l => ((string)l["id"], (string)l["name"]));
            }
            else if (alias == "RecordType")
            {
                options = audits.Select(a => ((string)a.Record["SubType"], (string)a.Row["RecordType"]));
            }
            else
            {
                options = audits.Select(a => ((string)a.Row[alias], (string)a.Row[alias]));
            }
            return new JArray(options.Where(o => !string.IsNullOrEmpty(o.Key)).Distinct().OrderBy(o => o.Value, StringComparer.OrdinalIgnoreCase)
                .Select(o => new JObject { ["key"] = o.Key, ["value"] = o.Value, ["selected"] = false }));
        }

        /// <summary>
        /// The display name of a subtype in the licence's mobile menu, else its key.
        /// </summary>
        internal static string SubTypeName(Tenant tenant, string key)
        {
            JToken subType = tenant.Menu?.SelectTokens("$..SubTypes[*]").FirstOrDefault(s => (string)s["SubTypeKey"] == key);
            return (string)subType?["SubTypeName"] ?? key;
        }

        private static string Join(JToken list, string field)
        {
            return string.Join(", ", (list ?? new JArray()).Select(t => field == null ? (string)t : (string)t[field]));
        }

        private static bool Is(string text, string word)
        {
            return string.Equals(text, word, StringComparison.OrdinalIgnoreCase);
        }

        private static bool Holds(string text, string part)
        {
            return text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        internal static bool IsClosed(JToken stateOrRow)
        {
            string state = stateOrRow is JObject row ? (string)row["State"] : (string)stateOrRow;
            return ClosedStates.Contains(state, StringComparer.OrdinalIgnoreCase);
        }
    }
}
