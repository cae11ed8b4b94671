// Stand-in for the MSA server's audit form endpoints: an audit's detail (header data fields, state, transitions, the
// protocol's sections and questions with the answers kept on the record), the empty create form of an audit type, and
// the last update of a record (audit or checklist). Built from the licence's audits.json, checklists.json and
// auditforms.json (the states of an audit and one form per audit type: header fields and protocol sections).
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class AuditFormEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // AuditDetailResponse: the audit's data fields, its state's transitions (for the user it is assigned to) and
            // its type's protocol, each question with the answer kept under the record's Answers (by question id).
            app.MapGet("/msa/audit/{id:int}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string id = (string)context.Request.RouteValues["id"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject audit = FindRecord(tenant.Audits, id);
                if (audit == null)
                {
                    return Api.NotFound("There is no audit " + id + ".");
                }
                JObject model = DetailModel(tenant, audit, session);
                if (model == null)
                {
                    return Api.NotFound("There is no form for the audit type " + audit["SubType"] + ".");
                }
                return Api.Success(new JObject { ["AuditModel"] = model }, "Audit " + id + ".");
            })));

            // AuditCreateResponse: the empty form of an audit type (see FormEntity).
            app.MapGet("/msa/audit/GetForm/{subTypeKey}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string key = (string)context.Request.RouteValues["subTypeKey"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject entity = FormEntity(tenant, key, null, session);
                if (entity == null)
                {
                    return Api.NotFound("There is no form for the audit type " + key + ".");
                }
                return Api.Success(new JObject { ["Entity"] = entity }, "Create form of " + AuditEndpoints.SubTypeName(tenant, key) + ".");
            })));

            // RecordLastUpdatedModel: when an audit or a checklist was last changed (its LastUpdated, taken as UTC) and by whom.
            app.MapGet("/msa/Common/LastUpdated", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string id = Api.Query(context, "id");
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject record = FindRecord(tenant.Audits, id) ?? FindRecord(tenant.Checklists, id) ?? FindRecord(tenant.Actions, id) ?? FindRecord(tenant.Findings, id);
                if (record == null)
                {
                    return UnifiedAuditEndpoints.LastUpdated(tenant, id);
                }
                string stamp = (string)(record["LastUpdated"] ?? record["StartDate"]);
                if (!DateTime.TryParse(stamp, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime updated))
                {
                    return Api.NotFound("Record " + id + " has no last update.");
                }
                UserRecord by = store.FindUser((string)(record["LastUpdatedBy"] ?? record["CreatedBy"]), session.CustomerLicenseId);
                var answer = new JObject
                {
                    ["RecordLastUpdated"] = new JObject
                    {
                        ["LastUpdatedDateTime"] = updated.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "+00:00",
                        ["PersonName"] = by == null ? null : by.FirstName + " " + by.LastName,
                    },
                };
                return Api.Success(answer, "Record " + id + " last updated " + answer.SelectToken("RecordLastUpdated.LastUpdatedDateTime") + ".");
            })));

            // The references (links, files, system records) kept on an audit, or its photos (isMedia=True).
            app.MapGet("/msa/Common/GetReference", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string id = Api.Query(context, "recordId");
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject record = FindRecord(tenant.Audits, id) ?? FindRecord(tenant.Actions, id) ?? FindRecord(tenant.Findings, id);
                if (record == null)
                {
                    return Api.NotFound("There is no record " + id + ".");
                }
                bool media = string.Equals(Api.Query(context, "isMedia"), "true", StringComparison.OrdinalIgnoreCase);
                var references = record[media ? "Photos" : "References"] as JArray ?? new JArray();
                var answer = new JObject
                {
                    ["RecordReferenceModel"] = new JObject
                    {
                        ["RecordReferences"] = references,
                        ["Count"] = references.Count,
                        ["IsResiprocal"] = false,
                        ["FileSizeLimitInBytes"] = 10485760,
                    },
                };
                return Api.Success(answer, references.Count + " references of record " + id + ".");
            })));
        }

        /// <summary>
        /// The audit's AuditDetailModel: its data fields, its state's transitions (for the user it is assigned to) and its
        /// type's protocol, each question with the answer kept under the record's Answers (by question id); null without a form.
        /// </summary>
        internal static JObject DetailModel(Tenant tenant, JObject audit, Session session)
        {
            JObject form = Form(tenant, (string)audit["SubType"]);
            if (form == null)
            {
                return null;
            }
            JToken status = audit["Status"];
            JObject state = State(tenant, (string)status?["name"]);
            bool editable = IsEditable(audit, session);

            var fields = new JArray
            {
                new JObject
                {
                    ["FieldName"] = "State",
                    ["FieldLabel"] = "State",
                    ["FieldType"] = "DataFieldDisplayState",
                    ["Value"] = new JObject { ["Id"] = status?["id"], ["Name"] = status?["name"], ["StatusCode"] = state?["StatusCode"] },
                },
            };
            foreach (JObject field in Entries(form, "Fields"))
            {
                var item = new JObject
                {
                    ["FieldName"] = field["Name"],
                    ["FieldLabel"] = field["DisplayName"],
                    ["FieldType"] = field["FieldType"],
                    ["IsMandatory"] = field["Mandatory"] ?? false,
                    ["IsEditable"] = editable,
                    ["AllowMultiple"] = field["AllowMultiple"] ?? false,
                    ["Value"] = DetailValue(field, audit[(string)field["Record"]]),
                };
                if (field["Options"] != null)
                {
                    item["Options"] = new JArray(Entries(field, "Options").Select(o => new JObject { ["Id"] = o["Id"], ["DisplayValue"] = o["Value"] }));
                }
                fields.Add(item);
            }

            var sections = new JArray();
            foreach (JObject section in Entries(form, "Sections"))
            {
                var questions = new JArray();
                foreach (JObject template in Entries(section, "Questions"))
                {
                    var question = (JObject)template.DeepClone();
                    question["DisplayTitle"] = template["Title"];
                    question["OrderNumber"] = questions.Count + 1;
                    question["ElementType"] = "Question";
                    // The app writes into Answer when a question is answered: always send one.
                    JToken saved = audit.SelectToken("Answers['" + template["InternalId"] + "']");
                    question["Answer"] = new JObject
                    {
                        ["Value"] = saved?["Value"],
                        ["NotApplicable"] = saved?["NotApplicable"] ?? false,
                        ["Remarks"] = saved?["Remarks"],
                    };
                    questions.Add(question);
                }
                sections.Add(new JObject
                {
                    ["InternalId"] = section["InternalId"],
                    ["Title"] = section["Title"],
                    ["DisplayTitle"] = section["Title"],
                    ["OrderNumber"] = sections.Count + 1,
                    ["ElementType"] = "Section",
                    ["Elements"] = questions,
                });
            }
            var protocol = (JObject)form["Protocol"].DeepClone();
            protocol["Elements"] = sections;

            var model = new JObject
            {
                ["InternalId"] = audit["InternalId"],
                ["VersionItemId"] = audit["InternalId"],
                ["DataFields"] = fields,
                ["Transitions"] = editable ? Entries(state, "Transitions").DeepClone() : new JArray(),
                ["Protocol"] = protocol,
                ["ActionSubtypes"] = Entries(tenant.AuditForms, "ActionSubtypes").DeepClone(),
                ["FindingSubtypes"] = Entries(tenant.AuditForms, "FindingSubtypes").DeepClone(),
            };
            ReferenceRecordEndpoints.AddReferences(model, audit);
            return model;
        }

        /// <summary>
        /// An audit type's form as AuditFormDetailModel reads it: its type (TopLayout), its title field (MidLayout), its other
        /// header fields (BodyList.AuditConfiguration), the state and its transitions. Without an audit, the empty create
        /// form in the first state; with one, the form filled in from the record (as audit/create answers). Null without a form.
        /// </summary>
        internal static JObject FormEntity(Tenant tenant, string key, JObject audit, Session session)
        {
            JObject form = Form(tenant, key);
            JObject initial = Entries(tenant.AuditForms, "States").OfType<JObject>().FirstOrDefault();
            if (form == null || initial == null)
            {
                return null;
            }
            JObject state = audit == null ? initial : State(tenant, (string)audit.SelectToken("Status.name")) ?? initial;
            bool editable = audit == null || IsEditable(audit, session);
            string typeName = AuditEndpoints.SubTypeName(tenant, key);
            var typeField = new JObject
            {
                ["Name"] = "RecordType",
                ["DisplayName"] = "Type",
                ["FieldType"] = "DataFieldString",
                ["ReadOnly"] = true,
                ["Value"] = typeName,
                ["PlainValue"] = typeName,
                ["Options"] = new JArray(),
            };
            var fields = Entries(form, "Fields").OfType<JObject>().Select(f => new JObject
            {
                ["Name"] = f["Name"],
                ["DisplayName"] = f["DisplayName"],
                ["FieldType"] = f["FieldType"],
                ["Mandatory"] = f["Mandatory"] ?? false,
                ["ReadOnly"] = !editable,
                ["NodeType"] = f["NodeType"],
                ["AllowMultiple"] = f["AllowMultiple"] ?? false,
                ["Options"] = f["Options"]?.DeepClone() ?? new JArray(),
                ["Value"] = audit == null ? null : DetailValue(f, audit[(string)f["Record"]]),
            }).ToList();
            var titleFields = fields.Where(f => (string)f["FieldType"] == "DataFieldTitle").ToList();

            var entity = new JObject
            {
                ["Form"] = new JObject
                {
                    ["Header"] = new JArray
                    {
                        new JObject { ["Name"] = "TopLayout", ["Fields"] = new JArray { typeField } },
                        new JObject { ["Name"] = "MidLayout", ["Fields"] = new JArray(titleFields) },
                    },
                    ["BodyList"] = new JObject
                    {
                        ["AuditConfiguration"] = new JArray
                        {
                            new JObject
                            {
                                ["Name"] = "AuditDetails",
                                ["DisplayName"] = "Audit details",
                                ["Fields"] = new JArray(fields.Except(titleFields)),
                            },
                        },
                    },
                },
                ["State"] = new JObject
                {
                    ["StateKey"] = state["Name"],
                    ["StateId"] = state["Id"],
                    ["StateTitle"] = state["Name"],
                    ["DisplayName"] = state["Name"],
                    ["ProgressPercentage"] = state["Progress"],
                    ["SuperStatus"] = state["SuperStatus"],
                },
                ["InitialState"] = initial["Name"],
                ["Transitions"] = editable ? Entries(state, "Transitions").DeepClone() : new JArray(),
                ["RecordEditable"] = editable,
                ["SubType"] = key,
            };
            if (audit != null)
            {
                entity["InternalId"] = audit["InternalId"];
                entity["VersionItemId"] = audit["InternalId"];
                entity["Title"] = audit["Title"];
            }
            return entity;
        }

        /// <summary>
        /// Whether the session's user may change the audit: it is assigned to them and not closed.
        /// </summary>
        internal static bool IsEditable(JObject audit, Session session)
        {
            return string.Equals((string)audit["AssignedTo"], session.UserName, StringComparison.OrdinalIgnoreCase)
                && !AuditEndpoints.IsClosed(audit.SelectToken("Status.name"));
        }

        /// <summary>
        /// The value of a detail data field from the record's value, in the shape AuditDatafieldConverter reads: a location
        /// list as [{Id, Value}], a drop-down as the {Id, Value} of its option, anything else as its text.
        /// </summary>
        internal static JToken DetailValue(JObject field, JToken value)
        {
            if (value == null || value.Type == JTokenType.Null)
            {
                return null;
            }
            switch ((string)field["FieldType"])
            {
                case "DataFieldOrganisationUnit":
                case "DataFieldCategory":
                case "DataFieldManagementSystemCategory":
                    return new JArray(value.Select(l => new JObject { ["Id"] = l["id"], ["Value"] = l["name"] }));
                case "DataFieldPickList":
                    JToken option = Entries(field, "Options").FirstOrDefault(o => (string)o["Value"] == (string)value);
                    return option == null ? null : new JObject { ["Id"] = option["Id"], ["Value"] = option["Value"] };
                default:
                    return (string)value;
            }
        }

        internal static JObject FindRecord(JArray records, string id)
        {
            return records.OfType<JObject>().FirstOrDefault(r => (string)r["InternalId"] == id);
        }

        internal static JObject Form(Tenant tenant, string subTypeKey)
        {
            return subTypeKey == null ? null : tenant.AuditForms.SelectToken("Forms")?[subTypeKey] as JObject;
        }

        internal static JObject State(Tenant tenant, string name)
        {
            return Entries(tenant.AuditForms, "States").OfType<JObject>().FirstOrDefault(s => string.Equals((string)s["Name"], name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The list under a name (any case, as the app posts camelCase), or an empty one.</summary>
        internal static JArray Entries(JToken body, string name)
        {
            return (body as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase) as JArray ?? new JArray();
        }
    }
}
