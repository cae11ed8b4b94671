// Stand-in for the MSA server's action, finding and NORLANIA finding lists: the header cards of each overview, the
// user's records page by page (header card, filters, sort) and the lists' filter and sort fields (Metadata). Every answer
// is computed from the licence's actions.json, findings.json and norlaniafindings.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class ActionEndpoints
    {
        private static readonly string[] ClosedStates = { "Closed", "Completed", "Cancelled" };

        /// <summary>
        /// One kind of record: its route, what it is called, the licence's records, its header cards (card name, display
        /// name, image class, the rows it counts) and the fields of its list (alias, display name, filter type; null: sort only).
        /// </summary>
        internal class Kind
        {
            public string Route;
            public string Name;
            public Func<Tenant, JArray> Records;
            public (string Name, string DisplayName, string ImageClass, Func<JObject, bool> Counts)[] Cards;
            public (string Alias, string DisplayName, string FilterType)[] Fields;
        }

        private static readonly (string, string, string)[] ListFields =
        {
            ("DueDate", "Due date", null),
            ("State", "State", "flatList"),
            ("RecordType", "Type", "flatList"),
            ("OrganisationalScopeLocations", "Location", "hierarchicalList"),
            ("Title", "Title", "String"),
        };

        internal static readonly Kind Actions = new Kind
        {
            Route = "action",
            Name = "actions",
            Records = tenant => tenant.Actions,
            Cards = new (string, string, string, Func<JObject, bool>)[]
            {
                ("AllActions", "All actions", "imgClassAction", row => true),
                ("MyActionsToDo", "To do", "imgClassToDo", row => !IsClosed(row)),
                ("Overdue", "Overdue", "imgClassOverdue", row => (string)row["IsOverDue"] == "Yes"),
                ("Closed", "Closed", "imgClassFinding", row => IsClosed(row)),
            },
            Fields = ListFields,
        };

        internal static readonly Kind Findings = new Kind
        {
            Route = "finding",
            Name = "findings",
            Records = tenant => tenant.Findings,
            Cards = new (string, string, string, Func<JObject, bool>)[]
            {
                ("AllFindings", "All findings", "imgClassFinding", row => true),
                ("OpenFindings", "Open", "imgClassToDo", row => !IsClosed(row)),
                ("Overdue", "Overdue", "imgClassOverdue", row => (string)row["IsOverDue"] == "Yes"),
                ("Closed", "Closed", "imgClassAudit", row => IsClosed(row)),
            },
            Fields = ListFields,
        };

        internal static readonly Kind NorlaniaFindings = new Kind
        {
            Route = "bsifindings",
            Name = "NORLANIA findings",
            Records = tenant => tenant.NorlaniaFindings,
            Cards = new (string, string, string, Func<JObject, bool>)[]
            {
                ("AllFindings", "All findings", "imgClassFinding", row => true),
                ("CapDue", "CAP due", "imgClassToDo", row => (string)row["CapStatus"] != "Accepted"),
                ("CapAccepted", "CAP accepted", "imgClassAudit", row => (string)row["CapStatus"] == "Accepted"),
            },
            Fields = new (string, string, string)[]
            {
                ("CapDueDate", "CAP due date", null),
                ("FindingNumber", "Finding number", null),
                ("OrganisationalScopeLocations", "Location", "hierarchicalList"),
                ("CapStatus", "CAP status", "flatList"),
                ("Standard", "Standard", "flatList"),
                ("Title", "Title", "String"),
                ("InternalGUID", "Finding id", "String"),
            },
        };

        public static void Map(WebApplication app, Store store)
        {
            foreach (Kind kind in new[] { Actions, Findings, NorlaniaFindings })
            {
                MapList(app, store, kind);
            }
        }

        private static void MapList(WebApplication app, Store store, Kind kind)
        {
            // HeaderCardResponse: each card with the number of the user's records it counts.
            app.MapPost("/msa/" + kind.Route + "/HeaderCards", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                List<JObject> rows = Rows(store, session, kind);
                var cards = new JArray();
                foreach (var card in kind.Cards)
                {
                    int count = rows.Count(card.Counts);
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
                return Api.Success(new JObject { ["headerCards"] = cards }, cards.Count + " header cards of " + kind.Name + ".");
            })));

            // The list page: a GET gives the user's records as they are; a POST narrows them by its header card and
            // filters and orders them by its first column definition sorted Asc or Desc.
            app.MapMethods("/msa/" + kind.Route + "/Page", new[] { "GET", "POST" }, Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject body = HttpMethods.IsPost(context.Request.Method) ? await Api.ReadJson(context) : new JObject();
                IEnumerable<JObject> rows = Rows(store, session, kind);

                string cardName = Api.Field(body, "headerCard");
                if (!string.IsNullOrEmpty(cardName))
                {
                    var card = kind.Cards.FirstOrDefault(c => Is(c.Name, cardName));
                    if (card.Name == null)
                    {
                        return Api.Invalid("There is no header card " + cardName + ".");
                    }
                    rows = rows.Where(card.Counts);
                }

                foreach (JObject filter in AuditFormEndpoints.Entries(body, "filters").OfType<JObject>())
                {
                    string alias = Api.Field(filter, "alias");
                    if (!kind.Fields.Any(f => f.FilterType != null && f.Alias == alias))
                    {
                        return Api.Invalid("The list of " + kind.Name + " cannot be filtered by " + alias + ".");
                    }
                    string value = Api.Field(filter, "value");
                    var values = AuditFormEndpoints.Entries(filter, "arrValue").Select(v => (string)v).ToList();
                    // A location is matched by its name or its id.
                    rows = rows.Where(r => new[] { (string)r[alias], alias == "OrganisationalScopeLocations" ? (string)r["LocationId"] : null }
                        .Any(c => values.Count > 0 ? values.Any(v => Is(c, v)) : string.IsNullOrEmpty(value) || Holds(c, value)));
                }

                var sort = AuditFormEndpoints.Entries(body, "columnDefinitions").OfType<JObject>()
                    .FirstOrDefault(c => Is(Api.Field(c, "sorting"), "Asc") || Is(Api.Field(c, "sorting"), "Desc"));
                if (sort != null)
                {
                    string alias = Api.Field(sort, "alias");
                    if (!kind.Fields.Any(f => f.Alias == alias))
                    {
                        return Api.Invalid("The list of " + kind.Name + " cannot be sorted by " + alias + ".");
                    }
                    Func<JObject, string> key = r => (string)r[alias];
                    rows = Is(Api.Field(sort, "sorting"), "Asc")
                        ? rows.OrderBy(key, StringComparer.OrdinalIgnoreCase)
                        : rows.OrderByDescending(key, StringComparer.OrdinalIgnoreCase);
                }

                return PageOf(context, rows.Cast<JToken>().ToList(), kind.Name);
            })));

            // FilterListResponse: the fields of the list, each flat-list filter's options drawn from the user's records.
            app.MapGet("/msa/" + kind.Route + "/Metadata", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                List<JObject> rows = Rows(store, session, kind);
                var fields = new JArray();
                foreach (var field in kind.Fields)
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
                            ["flatListOptions"] = field.FilterType != "flatList" ? new JArray() : new JArray(rows.Select(r => (string)r[field.Alias]).Where(v => !string.IsNullOrEmpty(v))
                                .Distinct().OrderBy(v => v, StringComparer.OrdinalIgnoreCase)
                                .Select(v => new JObject { ["key"] = v, ["value"] = v, ["selected"] = false })),
                            ["appliedFilter"] = new JArray(),
                        };
                    }
                    fields.Add(item);
                }
                return Api.Success(new JObject { ["fields"] = fields }, fields.Count + " fields of the list of " + kind.Name + ".");
            })));
        }

        #region Rows

        /// <summary>
        /// The list rows of the records assigned to the session's user, in the order of the records.
        /// </summary>
        internal static List<JObject> Rows(Store store, Session session, Kind kind)
        {
            Tenant tenant = store.GetTenant(session.CustomerLicenseId);
            return kind.Records(tenant).OfType<JObject>()
                .Where(r => string.Equals((string)r["AssignedTo"], session.UserName, StringComparison.OrdinalIgnoreCase))
                .Select(r => Row(store, tenant, r))
                .ToList();
        }

        /// <summary>
        /// The list row of a record (ActionsListModel, FindingsListModel, NORLANIAFindingListModel).
        /// </summary>
        internal static JObject Row(Store store, Tenant tenant, JObject record)
        {
            UserRecord owner = store.FindUser((string)record["AssignedTo"], tenant.CustomerLicenseId);
            JObject parent = ParentOf(tenant, record);
            var row = new JObject
            {
                ["Id"] = (string)record["InternalId"],
                ["Title"] = record["Title"],
                ["DueDate"] = record["DueDate"],
                ["LastUpdatedDate"] = record["LastUpdated"],
                ["State"] = record["State"],
                ["IsOverDue"] = (bool?)record["IsOverdue"] == true && !IsClosed(record) ? "Yes" : "No",
                ["Owner"] = owner == null ? (string)record["AssignedTo"] : owner.FirstName + " " + owner.LastName,
                ["OrganisationalScopeLocations"] = record.SelectToken("OrganisationScopeLocation[0].name"),
                ["LocationId"] = (string)record.SelectToken("OrganisationScopeLocation[0].id"),
                ["RecordType"] = AuditEndpoints.SubTypeName(tenant, (string)record["SubType"]),
                ["SubType"] = record["SubType"],
                ["Type"] = record["SubType"],
                ["ParentEntityId"] = (string)record["ParentId"],
                ["ParentTitle"] = parent?["Title"],
                ["Actions"] = tenant.Actions.OfType<JObject>().Count(a => (string)a["ParentId"] == (string)record["InternalId"] && record["SubType"]?.ToString().StartsWith("Finding") == true).ToString(),
                ["MediaReferences"] = ((record["Photos"] as JArray)?.Count ?? 0).ToString(),
            };
            foreach (string name in new[] { "InternalGUID", "FindingNumber", "Standard", "Certificate", "FindingRaised", "TargetDate", "CapStatus", "CapDueDate" })
            {
                if (record[name] != null)
                {
                    row[name] = record[name];
                }
            }
            return row;
        }

        /// <summary>
        /// The finding an action was raised from, or null.
        /// </summary>
        internal static JObject ParentOf(Tenant tenant, JObject record)
        {
            string parentId = (string)record["ParentId"];
            return string.IsNullOrEmpty(parentId) ? null : AuditFormEndpoints.FindRecord(tenant.Findings, parentId);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// One page of rows (PageNumber, PageSize of the query, any case) in the shape of the app's paged list responses.
        /// </summary>
        internal static IResult PageOf(HttpContext context, List<JToken> rows, string what)
        {
            if (!int.TryParse(Api.Query(context, "PageNumber"), out int page) || page < 1)
            {
                return Api.Invalid("PageNumber must be a whole number from 1.");
            }
            if (!int.TryParse(Api.Query(context, "PageSize") ?? "10", out int size) || size < 1)
            {
                return Api.Invalid("PageSize must be a whole number from 1.");
            }
            int pageCount = Math.Max(1, (rows.Count + size - 1) / size);
            var pageRows = rows.Skip((page - 1) * size).Take(size).ToList();
            var answer = new JObject
            {
                ["rows"] = new JArray(pageRows),
                ["RecordCount"] = rows.Count,
                ["rowCount"] = rows.Count,
                ["pageSize"] = size,
                ["pageCount"] = pageCount,
                ["currentPage"] = page,
                ["startRow"] = pageRows.Count == 0 ? 0 : (page - 1) * size + 1,
                ["endRow"] = pageRows.Count == 0 ? 0 : (page - 1) * size + pageRows.Count,
            };
            return Api.Success(answer, "Page " + page + " of " + pageCount + ": " + pageRows.Count + " of " + rows.Count + " " + what + ".");
        }

        internal static bool Is(string text, string word)
        {
            return string.Equals(text, word, StringComparison.OrdinalIgnoreCase);
        }

        internal static bool Holds(string text, string part)
        {
            return text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        internal static bool IsClosed(JObject recordOrRow)
        {
            return ClosedStates.Contains((string)recordOrRow["State"], StringComparer.OrdinalIgnoreCase);
        }

        #endregion
    }
}
