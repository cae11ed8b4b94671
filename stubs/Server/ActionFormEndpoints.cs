// Stand-in for the MSA server's action and finding forms: the empty create form of a subtype, a record's detail (its
// fields, state, transitions and attachments; a NORLANIA finding's too), create, save and state change, the cause tree and
// the action subtypes.
// Built from the licence's actions.json, findings.json, norlaniafindings.json and actionforms.json (states, fields per kind, causes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class ActionFormEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            foreach (ActionEndpoints.Kind kind in new[] { ActionEndpoints.Actions, ActionEndpoints.Findings })
            {
                MapKind(app, store, kind);
            }

            // CausesModel: the licence's cause tree.
            app.MapGet("/msa/Causes/GetTree", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                var causes = AuditFormEndpoints.Entries(store.GetTenant(session.CustomerLicenseId).ActionForms, "Causes");
                return Api.Success(new JObject { ["JSON"] = causes.DeepClone() }, causes.Count + " causes.");
            })));

            // ActionSubTypeResponse: the action subtypes of the mobile menu, each with the fields of its short form.
            app.MapGet("/msa/finding/getactionsubTypes", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                var subTypes = new JArray(SubTypes(tenant, "Mobile:AllActions").Select(s => new JObject
                {
                    ["SubTypeKey"] = s["SubTypeKey"],
                    ["SubTypeName"] = s["SubTypeName"],
                    ["Fields"] = new JArray(Fields(tenant, "Action").Select(f => Field(tenant, f, null, true))),
                }));
                return Api.Success(new JObject { ["SubTypes"] = subTypes }, subTypes.Count + " action subtypes.");
            })));

            // NORLANIAFindingsDetailResponse: a NORLANIA finding's detail ({Entity}) by its InternalGUID, read only: the
            // finding (MidLayout's Finding field, the title the app reads), its other fields and its state.
            app.MapGet("/msa/bsifindings/{guid}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string guid = (string)context.Request.RouteValues["guid"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject record = tenant.NorlaniaFindings.OfType<JObject>().FirstOrDefault(r => (string)r["InternalGUID"] == guid);
                if (record == null)
                {
                    return Api.NotFound("There is no NORLANIA finding " + guid + ".");
                }
                var fields = Fields(tenant, "NORLANIAFinding").Select(f => Field(tenant, f, record, false)).ToList();
                var title = fields.Where(f => (string)f["FieldType"] == "DataFieldTitle").ToList();
                var entity = new JObject
                {
                    ["Form"] = new JObject
                    {
                        ["Header"] = new JArray { new JObject { ["Name"] = "MidLayout", ["Fields"] = new JArray(title) } },
                        ["Body"] = new JArray { new JObject { ["Name"] = "FindingDetails", ["DisplayName"] = "Finding details", ["Fields"] = new JArray(fields.Except(title)) } },
                    },
                    ["State"] = new JObject { ["StateKey"] = record["State"], ["StateTitle"] = record["State"], ["DisplayName"] = record["State"] },
                    ["InternalId"] = record["InternalId"],
                    ["InternalGUID"] = guid,
                    ["VersionItemId"] = record["InternalId"],
                    ["RecordEditable"] = false,
                };
                return Api.Success(new JObject { ["Entity"] = entity }, "NORLANIA finding " + record["FindingNumber"] + ".");
            })));

            ActionLinkEndpoints.Map(app, store);
        }

        private static void MapKind(WebApplication app, Store store, ActionEndpoints.Kind kind)
        {
            string what = kind == ActionEndpoints.Actions ? "Action" : "Finding";

            // A record's detail ({Entity}) by its id, or the empty create form of a subtype by its key.
            app.MapGet("/msa/" + kind.Route + "/{key}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string key = (string)context.Request.RouteValues["key"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                if (int.TryParse(key, out _))
                {
                    JObject record = AuditFormEndpoints.FindRecord(kind.Records(tenant), key);
                    if (record == null)
                    {
                        return Api.NotFound("There is no " + what.ToLowerInvariant() + " " + key + ".");
                    }
                    return Answer(context, store, tenant, what, record, session, what + " " + key + ".");
                }
                if (!SubTypes(tenant, "Mobile:All" + what + "s").Any(s => (string)s["SubTypeKey"] == key))
                {
                    return Api.NotFound("There is no " + what.ToLowerInvariant() + " type " + key + ".");
                }
                var form = Entity(store, tenant, what, new JObject { ["SubType"] = key }, session);
                return Api.Success(new JObject { ["Entity"] = form }, "Create form of " + AuditEndpoints.SubTypeName(tenant, key) + ".");
            })));

            // The new record of a subtype from the posted fields ([{Name, Value}]); refused while a mandatory one is empty.
            // An action raised from a finding (Action/CreateFromParent) is created the same way, with the finding as its parent.
            Delegate create = Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                string subType = Api.Query(context, "subtype");
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                if (!SubTypes(tenant, "Mobile:All" + what + "s").Any(s => (string)s["SubTypeKey"] == subType))
                {
                    return Api.Invalid("There is no " + what.ToLowerInvariant() + " type " + subType + ".");
                }
                var record = new JObject
                {
                    ["InternalId"] = NextId(tenant),
                    ["SubType"] = subType,
                    ["State"] = (string)States(tenant).First()["Name"],
                    ["AssignedTo"] = session.UserName,
                    ["IsOverdue"] = false,
                    ["LastUpdated"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                };
                string parentId = Api.Query(context, "ParentRecordId");
                if (!string.IsNullOrEmpty(parentId) && parentId != "0")
                {
                    record["ParentId"] = int.Parse(parentId);
                }
                List<string> errors = Apply(tenant, what, record, await Api.ReadJsonToken(context), true);
                if (errors.Count > 0)
                {
                    return Api.Invalid(string.Join(" ", errors));
                }
                kind.Records(tenant).Add(record);
                return Answer(context, store, tenant, what, record, session, what + " " + record["InternalId"] + " created.");
            }));
            app.MapPost("/msa/" + kind.Route + "/create", create);
            if (kind == ActionEndpoints.Actions)
            {
                app.MapPost("/msa/Action/CreateFromParent", create);
            }

            // The record with the posted fields changed; refused, and nothing kept, while a mandatory one is emptied.
            app.MapMethods("/msa/" + kind.Route + "/Save/{id:int}", new[] { "PUT", "POST" }, Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                string id = (string)context.Request.RouteValues["id"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject record = AuditFormEndpoints.FindRecord(kind.Records(tenant), id);
                if (record == null)
                {
                    return Api.NotFound("There is no " + what.ToLowerInvariant() + " " + id + ".");
                }
                var copy = (JObject)record.DeepClone();
                List<string> errors = Apply(tenant, what, copy, await Api.ReadJsonToken(context), false);
                if (errors.Count > 0)
                {
                    return Api.Invalid(string.Join(" ", errors));
                }
                copy["LastUpdated"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                foreach (JProperty property in copy.Properties())
                {
                    record[property.Name] = property.Value.DeepClone();
                }
                return Answer(context, store, tenant, what, record, session, what + " " + id + " saved.");
            })));

            // The record moved to the state given, when its state offers that transition.
            app.MapMethods("/msa/" + kind.Route + "/Transit/{id:int}", new[] { "PUT", "POST" }, Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string id = (string)context.Request.RouteValues["id"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject record = AuditFormEndpoints.FindRecord(kind.Records(tenant), id);
                if (record == null)
                {
                    return Api.NotFound("There is no " + what.ToLowerInvariant() + " " + id + ".");
                }
                string target = Api.Query(context, "state");
                JObject current = State(tenant, (string)record["State"]);
                bool offered = AuditFormEndpoints.Entries(current, "Transitions").Any(t => ActionEndpoints.Is((string)t["DestinationState"], target));
                if (!offered || !Editable(record, session))
                {
                    return Api.Invalid(what + " " + id + " cannot move from " + record["State"] + " to " + target + ".");
                }
                record["State"] = (string)State(tenant, target)["Name"];
                return Api.Success(new JObject { ["Entity"] = Entity(store, tenant, what, record, session) }, what + " " + id + " moved to " + record["State"] + ".");
            })));
        }

        #region Forms

        /// <summary>
        /// The record as its detail ({Entity}) or, when the query asks for the short form, as its short form
        /// (ActionShortFormModel: the fields in one list, its state and transitions, Properties with its id and parent).
        /// </summary>
        private static IResult Answer(HttpContext context, Store store, Tenant tenant, string what, JObject record, Session session, string message)
        {
            JObject entity = Entity(store, tenant, what, record, session);
            if (!ActionEndpoints.Is(Api.Query(context, "shortForm"), "true"))
            {
                return Api.Success(new JObject { ["Entity"] = entity }, message);
            }
            var shortForm = new JObject
            {
                ["Fields"] = new JArray(entity.SelectTokens("Form.Header[1].Fields[*]").Concat(entity.SelectTokens("Form.Body[0].Fields[*]"))),
                ["Transitions"] = entity["Transitions"],
                ["State"] = entity["State"],
                ["VersionItemId"] = record["InternalId"],
                ["Properties"] = new JObject { ["InternalId"] = record["InternalId"], ["parentId"] = record["ParentId"] ?? 0 },
                ["MediaAttachments"] = entity["MediaAttachments"],
            };
            return Api.Success(new JObject { ["Entity"] = shortForm }, message);
        }

        /// <summary>
        /// A record's detail (ActionsDetailModel, FindingsDetailModel; for a record without an id, the create form): its type
        /// and title (Header), its other fields (Body), its state and transitions, its attachments and, for a finding, its actions.
        /// </summary>
        internal static JObject Entity(Store store, Tenant tenant, string what, JObject record, Session session)
        {
            bool editable = record["InternalId"] == null || Editable(record, session);
            string typeName = AuditEndpoints.SubTypeName(tenant, (string)record["SubType"]);
            var fields = Fields(tenant, what).Select(f => Field(tenant, f, record, editable)).ToList();
            var title = fields.Where(f => (string)f["FieldType"] == "DataFieldTitle").ToList();
            JObject state = State(tenant, (string)record["State"]) ?? States(tenant).First();
            var typeField = new JObject
            {
                ["Name"] = "RecordType",
                ["DisplayName"] = "Type",
                ["FieldType"] = "DataFieldString",
                ["ReadOnly"] = true,
                ["Value"] = typeName,
                ["PlainValue"] = typeName,
            };
            var entity = new JObject
            {
                ["Form"] = new JObject
                {
                    ["Header"] = new JArray
                    {
                        new JObject { ["Name"] = "TopLayout", ["Fields"] = new JArray { typeField } },
                        new JObject { ["Name"] = "MidLayout", ["Fields"] = new JArray(title) },
                    },
                    ["Body"] = new JArray
                    {
                        new JObject { ["Name"] = what + "Details", ["DisplayName"] = what + " details", ["Fields"] = new JArray(fields.Except(title)) },
                        GridSection("Photos", editable),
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
                ["InitialState"] = States(tenant).First()["Name"],
                ["Transitions"] = editable ? AuditFormEndpoints.Entries(state, "Transitions").DeepClone() : new JArray(),
                ["RecordEditable"] = editable,
                ["SubType"] = record["SubType"],
                ["MediaAttachments"] = record["Photos"]?.DeepClone() ?? new JArray(),
            };
            if (record["InternalId"] != null)
            {
                entity["InternalId"] = record["InternalId"];
                entity["VersionItemId"] = record["InternalId"];
                entity["Title"] = record["Title"];
                entity["Actions"] = new JArray
                {
                    new JObject { ["Identifier"] = "Save", ["DisplayName"] = "Save", ["Url"] = what.ToLowerInvariant() + "/Save/" + record["InternalId"] },
                };
            }
            if (what == "Finding")
            {
                // The finding's actions: the app lists them from action/RecordActionsPopup.
                ((JArray)entity["Form"]["Body"]).Add(GridSection("Actions", editable));
            }
            return entity;
        }

        /// <summary>
        /// A section the app shows as a grid of its own (Photos, Actions), with an add button while the record is editable.
        /// </summary>
        private static JObject GridSection(string name, bool editable)
        {
            var field = new JObject { ["Name"] = name, ["DisplayName"] = name, ["FieldType"] = "DataFieldGrid", ["IsGridEditable"] = editable };
            return new JObject { ["Name"] = name, ["DisplayName"] = name, ["Fields"] = new JArray { field } };
        }

        /// <summary>
        /// A data field of the form (DetailFieldsModel) with the record's value, in the shape the app reads.
        /// </summary>
        private static JObject Field(Tenant tenant, JObject field, JObject record, bool editable)
        {
            JToken value = record == null ? null : record[(string)field["Record"]];
            if ((string)field["FieldType"] == "DataFieldCause")
            {
                value = value == null ? null : new JArray(value.Select(c => new JObject { ["Id"] = c["id"], ["Value"] = c["name"] }));
            }
            else
            {
                value = value == null ? null : AuditFormEndpoints.DetailValue(field, value);
            }
            return new JObject
            {
                ["Name"] = field["Name"],
                ["DisplayName"] = field["DisplayName"],
                ["FieldType"] = field["FieldType"],
                ["Mandatory"] = field["Mandatory"] ?? false,
                ["ReadOnly"] = !editable,
                ["NodeType"] = field["NodeType"],
                ["AllowMultiple"] = field["AllowMultiple"] ?? false,
                ["Options"] = field["Options"]?.DeepClone() ?? new JArray(),
                ["Value"] = value,
                ["PlainValue"] = value is JValue ? value : null,
            };
        }

        /// <summary>
        /// Keeps the posted fields ([{Name, Value}], or a model with them under DataFields) on the record; a create
        /// (whole) also checks the fields not sent. The messages of the mandatory fields left empty or values not taken.
        /// </summary>
        internal static List<string> Apply(Tenant tenant, string what, JObject record, JToken posted, bool whole)
        {
            JArray list = posted as JArray ?? AuditFormEndpoints.Entries(posted, "DataFields");
            var values = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
            foreach (JObject item in list.OfType<JObject>())
            {
                string name = Api.Field(item, "Name") ?? Api.Field(item, "FieldName");
                if (name != null)
                {
                    values[name] = item.GetValue("Value", StringComparison.OrdinalIgnoreCase);
                }
            }
            var errors = new List<string>();
            foreach (JObject field in Fields(tenant, what))
            {
                string name = (string)field["Name"];
                if (!values.TryGetValue(name, out JToken value) && !whole)
                {
                    continue;
                }
                JToken kept = RecordValue(tenant, field, value);
                if (kept == null && (bool?)field["Mandatory"] == true)
                {
                    errors.Add(field["DisplayName"] + " is required.");
                    continue;
                }
                record[(string)field["Record"]] = kept;
            }
            return errors;
        }

        /// <summary>
        /// The record's value of a posted field value: locations and causes as [{id, name}] (from [{Id, Value}] or
        /// {ValueList}), a pick-list choice as its text, anything else as text; null when empty.
        /// </summary>
        private static JToken RecordValue(Tenant tenant, JObject field, JToken value)
        {
            if (value == null || value.Type == JTokenType.Null)
            {
                return null;
            }
            string type = (string)field["FieldType"];
            if (type == "DataFieldOrganisationUnit" || type == "DataFieldCause")
            {
                JToken items = value is JObject holder ? holder.GetValue("ValueList", StringComparison.OrdinalIgnoreCase) : value;
                var list = new JArray((items as JArray ?? new JArray()).OfType<JObject>()
                    .Select(i => new JObject
                    {
                        ["id"] = i.GetValue("Id", StringComparison.OrdinalIgnoreCase),
                        ["name"] = i.GetValue("Value", StringComparison.OrdinalIgnoreCase) ?? i.GetValue("Name", StringComparison.OrdinalIgnoreCase),
                    }));
                return list.Count == 0 ? null : list;
            }
            string text = Text(value);
            if (type == "DataFieldPickList")
            {
                JToken option = AuditFormEndpoints.Entries(field, "Options")
                    .FirstOrDefault(o => (string)o["Value"] == text || (string)o["Id"] == text);
                return option?["Value"];
            }
            return string.IsNullOrWhiteSpace(text) ? null : text;
        }

        /// <summary>
        /// The text of a posted value: a scalar, or the string or value a value object holds.
        /// </summary>
        private static string Text(JToken value)
        {
            if (value is JObject holder)
            {
                return Api.Field(holder, "ValueStr") ?? Api.Field(holder, "Value") ?? Api.Field(holder, "Id");
            }
            return value is JValue scalar && scalar.Value != null ? Convert.ToString(scalar.Value, CultureInfo.InvariantCulture) : null;
        }

        #endregion

        #region Helpers

        internal static bool Editable(JObject record, Session session)
        {
            return string.Equals((string)record["AssignedTo"], session.UserName, StringComparison.OrdinalIgnoreCase) && !ActionEndpoints.IsClosed(record);
        }

        private static IEnumerable<JObject> Fields(Tenant tenant, string what)
        {
            return AuditFormEndpoints.Entries(tenant.ActionForms["Fields"], what).OfType<JObject>();
        }

        private static IEnumerable<JObject> States(Tenant tenant)
        {
            return AuditFormEndpoints.Entries(tenant.ActionForms, "States").OfType<JObject>();
        }

        private static JObject State(Tenant tenant, string name)
        {
            return States(tenant).FirstOrDefault(s => ActionEndpoints.Is((string)s["Name"], name));
        }

        /// <summary>
        /// The subtypes of a menu element (and of its children of the same key).
        /// </summary>
        internal static IEnumerable<JToken> SubTypes(Tenant tenant, string elementKey)
        {
            return tenant.Menu?.SelectTokens("$..Elements[?(@.ElementKey == '" + elementKey + "')].SubTypes[*]") ?? Enumerable.Empty<JToken>();
        }

        /// <summary>
        /// A new record id, past every action and finding of the licence.
        /// </summary>
        internal static int NextId(Tenant tenant)
        {
            return tenant.Actions.Concat(tenant.Findings).Select(r => (int?)r["InternalId"] ?? 0).DefaultIfEmpty(0).Max() + 1;
        }

        #endregion
    }
}
