// Stand-in for the MSA server's NORLANIA findings and their corrective action plans (CAPs): a finding's detail (its fields,
// state and CAP history section), its CAP history page by page, the CAP form, a CAP submitted with its supporting
// attachments and a CAP's view. Computed from the licence's norlaniafindings.json, each finding keeping its CAPs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class CapEndpoints
    {
        /// <summary>The fields of a CAP: name, display name, the CAP's value it holds; the attachments field last.</summary>
        private static readonly (string Name, string DisplayName, string Record)[] CapFields =
        {
            ("RootCause", "Root cause", "RootCause"),
            ("Correction", "Correction", "Correction"),
            ("CorrectiveAction", "Corrective action", "CorrectiveAction"),
        };

        private const string AttachmentField = "SupportingAttachment";

        public static void Map(WebApplication app, Store store)
        {
            // NORLANIAFindingsDetailResponse: the finding of an InternalGUID.
            app.MapGet("/msa/bsifindings/{guid}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string guid = (string)context.Request.RouteValues["guid"];
                JObject finding = Find(store, session, guid);
                if (finding == null)
                {
                    return Api.NotFound("There is no NORLANIA finding " + guid + ".");
                }
                return Api.Success(new JObject { ["Entity"] = Detail(finding, session) }, "NORLANIA finding " + finding["FindingNumber"] + ".");
            })));

            // CorrectiveActionPlanHistoryResponse: the finding's CAPs, newest first, page by page.
            app.MapGet("/msa/NORLANIAFindings/NORLANIACapsPopup/Page", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                JObject finding = Find(store, session, Api.Query(context, "InternalGUID"));
                if (finding == null)
                {
                    return Api.NotFound("There is no NORLANIA finding " + Api.Query(context, "InternalGUID") + ".");
                }
                var rows = Caps(finding).OfType<JObject>().OrderByDescending(c => (int)c["Id"]).Select(c => (JToken)HistoryRow(finding, c)).ToList();
                return ActionEndpoints.PageOf(context, rows, "corrective action plans of " + finding["FindingNumber"]);
            })));

            // CorrectiveActionPlanShortFormResponse: the empty CAP form of a finding (refNumber: its InternalGUID).
            app.MapGet("/msa/bsifindings/cap/GetForm", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                JObject finding = Find(store, session, Api.Query(context, "refNumber"));
                if (finding == null)
                {
                    return Api.NotFound("There is no NORLANIA finding " + Api.Query(context, "refNumber") + ".");
                }
                if (!CapDue(finding, session))
                {
                    return Api.Invalid("No corrective action plan is due for " + finding["FindingNumber"] + ".");
                }
                return Api.Success(new JObject { ["Entity"] = CapForm(finding, null) }, "Corrective action plan form of " + finding["FindingNumber"] + ".");
            })));

            // A CAP submitted for the finding of an InternalGUID: the posted fields ([{Name, Value}]) and attachments
            // ([{Description, FileContent}]); refused while no CAP is due or a field is left empty.
            app.MapPost("/msa/bsifindings/cap/submit/{guid}", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                string guid = (string)context.Request.RouteValues["guid"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject finding = Find(store, session, guid);
                if (finding == null)
                {
                    return Api.NotFound("There is no NORLANIA finding " + guid + ".");
                }
                if (!CapDue(finding, session))
                {
                    return Api.Invalid("No corrective action plan is due for " + finding["FindingNumber"] + ".");
                }
                JArray posted = await Api.ReadJsonToken(context) as JArray ?? new JArray();
                var cap = new JObject
                {
                    ["Id"] = tenant.NorlaniaFindings.SelectMany(f => Caps((JObject)f)).Select(c => (int)c["Id"]).DefaultIfEmpty(0).Max() + 1,
                };
                var errors = new List<string>();
                foreach (var field in CapFields)
                {
                    JObject item = posted.OfType<JObject>().FirstOrDefault(i => ActionEndpoints.Is(Api.Field(i, "Name"), field.Name));
                    JToken value = item?.GetValue("Value", StringComparison.OrdinalIgnoreCase);
                    string text = value is JObject holder ? Api.Field(holder, "ValueStr") : (string)value;
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        errors.Add(field.DisplayName + " is required.");
                    }
                    cap[field.Record] = text;
                }
                if (errors.Count > 0)
                {
                    return Api.Invalid(string.Join(" ", errors));
                }
                cap["Attachments"] = new JArray(posted.OfType<JArray>().SelectMany(a => a.OfType<JObject>())
                    .Select(a => new JObject { ["Description"] = Api.Field(a, "Description"), ["FileContent"] = Api.Field(a, "FileContent") }));
                cap["SubmittedOn"] = DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                cap["SubmittedBy"] = session.UserName;
                cap["Status"] = "Submitted";
                Caps(finding).Add(cap);
                finding["CapStatus"] = "Submitted";
                return Api.Success(new JObject { ["Entity"] = CapForm(finding, cap) }, "Corrective action plan " + cap["Id"] + " submitted for " + finding["FindingNumber"] + ".");
            })));

            // CorrectiveActionPlanShortFormResponse: a CAP of the finding (refNumber: its InternalGUID) as a read-only form.
            app.MapGet("/msa/bsifindings/cap/{id:int}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string id = (string)context.Request.RouteValues["id"];
                JObject finding = Find(store, session, Api.Query(context, "refNumber"));
                JObject cap = finding == null ? null : Caps(finding).OfType<JObject>().FirstOrDefault(c => (string)c["Id"] == id);
                if (cap == null)
                {
                    return Api.NotFound("There is no corrective action plan " + id + ".");
                }
                return Api.Success(new JObject { ["Entity"] = CapForm(finding, cap) }, "Corrective action plan " + id + " of " + finding["FindingNumber"] + ".");
            })));
        }

        #region Forms

        /// <summary>
        /// NORLANIAFindingDetailModel: the finding's title (MidLayout "Finding"), its details and its CAP history section,
        /// whose grid offers Create while a CAP is due.
        /// </summary>
        private static JObject Detail(JObject finding, Session session)
        {
            bool editable = ActionFormEndpoints.Editable(finding, session);
            var details = new JArray();
            foreach (var (name, display) in new[] { ("FindingNumber", "Finding number"), ("Standard", "Standard"), ("Certificate", "Certificate"),
                ("FindingRaised", "Finding raised"), ("TargetDate", "Target date"), ("CapStatus", "CAP status"), ("CapDueDate", "CAP due date") })
            {
                details.Add(Field(name, display, "DataFieldString", finding[name], true));
            }
            var history = new JObject
            {
                ["Name"] = "CorrectiveActionPlanHistory",
                ["DisplayName"] = "Corrective action plans",
                ["FieldType"] = "DataFieldGrid",
                ["IsGridEditable"] = editable,
                ["GridActions"] = CapDue(finding, session)
                    ? new JArray { new JObject { ["Identifier"] = "Create", ["DisplayName"] = "Create", ["Url"] = "bsifindings/cap/GetForm" } }
                    : new JArray(),
            };
            string state = (string)finding["State"];
            return new JObject
            {
                ["Form"] = new JObject
                {
                    ["Header"] = new JArray
                    {
                        new JObject { ["Name"] = "TopLayout", ["Fields"] = new JArray { Field("RecordType", "Type", "DataFieldString", "NORLANIA finding", true) } },
                        new JObject { ["Name"] = "MidLayout", ["Fields"] = new JArray { Field("Finding", "Finding", "DataFieldTitle", finding["Title"], true) } },
                    },
                    ["Body"] = new JArray
                    {
                        new JObject { ["Name"] = "FindingDetails", ["DisplayName"] = "Finding details", ["Fields"] = details },
                        new JObject { ["Name"] = "CorrectiveActionPlanHistory", ["DisplayName"] = "Corrective action plans", ["Fields"] = new JArray { history } },
                    },
                },
                ["State"] = new JObject { ["StateKey"] = state, ["StateTitle"] = state, ["DisplayName"] = state, ["ProgressPercentage"] = ActionEndpoints.IsClosed(finding) ? 1 : 0 },
                ["InitialState"] = "Open",
                ["Transitions"] = new JArray(),
                ["InternalId"] = finding["InternalId"],
                ["InternalGUID"] = finding["InternalGUID"],
                ["VersionItemId"] = finding["InternalId"],
                ["RecordEditable"] = editable,
                ["SubType"] = "NORLANIAFinding",
            };
        }

        /// <summary>
        /// CorrectiveActionShortFormModel: the CAP form of a finding, empty (InternalId 0) or with a CAP's values, read-only.
        /// </summary>
        private static JObject CapForm(JObject finding, JObject cap)
        {
            string title = "Corrective action plan of " + finding["FindingNumber"];
            var fields = new JArray { Field("Title", "Title", "DataFieldString", title, true) };
            foreach (var field in CapFields)
            {
                fields.Add(Field(field.Name, field.DisplayName, "DataFieldLongString", cap?[field.Record], cap != null));
            }
            fields.Add(new JObject
            {
                ["Name"] = AttachmentField,
                ["DisplayName"] = "Supporting attachments",
                ["FieldType"] = "DataFieldCAPAttachment",
                ["Type"] = "Field",
                ["ReadOnly"] = cap != null,
                // The app takes a list as attachments when its items hold all four of these.
                ["Value"] = new JArray(cap == null ? Enumerable.Empty<JToken>() : Attachments(cap).OfType<JObject>().Select((a, i) => new JObject
                {
                    ["DocumentAttachmentID"] = i + 1,
                    ["Description"] = a["Description"],
                    ["AttachmentURI"] = "",
                    ["FileContent"] = a["FileContent"],
                })),
            });
            int id = cap == null ? 0 : (int)cap["Id"];
            return new JObject
            {
                ["Fields"] = fields,
                ["Title"] = title,
                ["InternalId"] = id,
                ["VersionItemId"] = id,
                ["SubType"] = "CorrectiveActionPlan",
                ["RecordEditable"] = cap == null,
                ["State"] = new JObject { ["StateKey"] = (string)cap?["Status"] ?? "Draft", ["DisplayName"] = (string)cap?["Status"] ?? "Draft" },
                ["Properties"] = new JObject { ["InternalId"] = id, ["parentId"] = finding["InternalId"] },
            };
        }

        /// <summary>
        /// CorrectiveActionPlanModel: a CAP as a row of the finding's history.
        /// </summary>
        private static JObject HistoryRow(JObject finding, JObject cap)
        {
            return new JObject
            {
                ["CAPID"] = (string)cap["Id"],
                ["Title"] = cap["CorrectiveAction"],
                ["SuperType"] = "Corrective action plan",
                ["Status"] = cap["Status"],
                ["CapDueDate"] = finding["CapDueDate"],
                ["Submited"] = cap["SubmittedOn"],
                ["Reviewed"] = cap["ReviewedOn"],
                ["Assessor"] = cap["Assessor"],
            };
        }

        private static JObject Field(string name, string displayName, string fieldType, JToken value, bool readOnly)
        {
            return new JObject
            {
                ["Name"] = name,
                ["DisplayName"] = displayName,
                ["FieldType"] = fieldType,
                ["Type"] = "Field",
                ["Mandatory"] = !readOnly && fieldType == "DataFieldLongString",
                ["ReadOnly"] = readOnly,
                ["Value"] = (string)value,
                ["PlainValue"] = (string)value,
            };
        }

        #endregion

        #region Helpers

        /// <summary>The session's user's NORLANIA finding of an InternalGUID, or null.</summary>
        private static JObject Find(Store store, Session session, string guid)
        {
            return store.GetTenant(session.CustomerLicenseId).NorlaniaFindings.OfType<JObject>()
                .FirstOrDefault(f => !string.IsNullOrEmpty(guid) && ActionEndpoints.Is((string)f["InternalGUID"], guid)
                    && ActionEndpoints.Is((string)f["AssignedTo"], session.UserName));
        }

        /// <summary>A CAP may be submitted while the finding is the user's, open, and its last CAP is neither waiting nor accepted.</summary>
        private static bool CapDue(JObject finding, Session session)
        {
            string status = (string)finding["CapStatus"];
            return ActionFormEndpoints.Editable(finding, session) && status != "Submitted" && status != "Accepted";
        }

        private static JArray Caps(JObject finding)
        {
            if (!(finding["Caps"] is JArray caps))
            {
                caps = new JArray();
                finding["Caps"] = caps;
            }
            return caps;
        }

        private static JArray Attachments(JObject cap)
        {
            return cap["Attachments"] as JArray ?? new JArray();
        }

        #endregion
    }
}
