// Stand-in for the MSA server's audit work endpoints: create an audit from the create form's fields (audit/create), move
// it along the transitions of the state table (Audit/Transit), keep the header fields and answers posted from the detail
// screen (audit/save), the short-form preview of an audit (preview) and submit it (audit/submit), which is refused while a
// mandatory question is unanswered. Each reads and changes the licence's audits, checked against auditforms.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class AuditWorkEndpoints
    {
        /// <summary>
        /// The StatusCode (the app's AuditStatus.Completed) of the state a submitted audit takes.
        /// </summary>
        private const int CompletedStatusCode = 3;

        public static void Map(WebApplication app, Store store)
        {
            // AuditDetailFormResponse: a new audit of type SubTypeId from the posted fields ([{name, value}] as RecordSaveFields
            // are posted), in the first state, assigned to and created by the user; answered with the form filled in.
            app.MapPost("/msa/audit/create", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                string key = Api.Query(context, "SubTypeId");
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject form = AuditFormEndpoints.Form(tenant, key);
                JObject initial = AuditFormEndpoints.Entries(tenant.AuditForms, "States").OfType<JObject>().FirstOrDefault();
                if (form == null || initial == null)
                {
                    return Api.Invalid("There is no audit type " + key + ".");
                }
                var posted = Posted(await Api.ReadJsonToken(context) as JArray, "name", "value");
                int id = tenant.Audits.Select(a => (int?)a["InternalId"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                var audit = new JObject
                {
                    ["InternalId"] = id,
                    ["StartDate"] = DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    ["SubType"] = key,
                    ["AssignedTo"] = session.UserName,
                    ["CreatedBy"] = session.UserName,
                    ["ManagementSystemCategories"] = new JArray(),
                    ["PersonsInvolved"] = new JArray(),
                };
                List<string> errors = ApplyFields(tenant, form, audit, posted, true);
                if (errors.Count > 0)
                {
                    return Refuse(errors);
                }
                SetState(audit, initial, session);
                audit["IsOverdue"] = audit["DueDate"] != null && string.CompareOrdinal((string)audit["DueDate"], (string)audit["StartDate"]) < 0;
                tenant.Audits.Add(audit);
                var entity = AuditFormEndpoints.FormEntity(tenant, key, audit, session);
                return Api.Success(new JObject { ["Entity"] = entity }, "Audit " + id + " created.");
            })));

            // AuditDetailResponse: the audit moved to ?state=, one of the transitions audit/{id} offers (the completed state
            // only with every mandatory question answered).
            app.MapMethods("/msa/audit/Transit/{id:int}", new[] { "PUT", "POST" }, Api.Handler(context => Api.WithSession(context, store, session =>
            {
                return Change(context, store, session, null, "moved to {0}", (tenant, form, audit) =>
                {
                    string destination = Api.Query(context, "state");
                    JObject current = AuditFormEndpoints.State(tenant, (string)audit.SelectToken("Status.name"));
                    JToken transition = (current?["Transitions"] ?? new JArray())
                        .FirstOrDefault(t => string.Equals((string)t["DestinationState"], destination, StringComparison.OrdinalIgnoreCase));
                    if (transition == null)
                    {
                        var offered = (current?["Transitions"] ?? new JArray()).Select(t => (string)t["DestinationState"]).ToList();
                        return new List<string> { "Audit " + audit["InternalId"] + " cannot go from " + audit.SelectToken("Status.name") + " to "
                            + (destination ?? "no state") + (offered.Count > 0 ? "; it can go to " + string.Join(", ", offered) + "." : ".") };
                    }
                    return MoveTo(tenant, form, audit, AuditFormEndpoints.State(tenant, (string)transition["DestinationState"]), session);
                });
            })));

            // AuditDetailResponse: the posted audit model (AuditDetailModel, sent as a JSON string) kept: its header data fields
            // and its questions' answers (under Answers, by question id).
            app.MapMethods("/msa/audit/save/{id:int}", new[] { "PUT", "POST" }, Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject model = await Api.ReadJsonToken(context) as JObject;
                if (model == null)
                {
                    return Api.Invalid("The audit to save was not sent.");
                }
                return Change(context, store, session, model, "saved ({0})", (tenant, form, audit) => new List<string>());
            })));

            // AuditDetailResponse: the posted audit model kept as a save does, then the audit moved to the completed state;
            // refused, and nothing kept, while a mandatory question is unanswered.
            app.MapMethods("/msa/audit/submit/{id:int}", new[] { "PUT", "POST" }, Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject model = await Api.ReadJsonToken(context) as JObject;
                return Change(context, store, session, model, "submitted: {0}", (tenant, form, audit) =>
                {
                    JObject completed = AuditFormEndpoints.Entries(tenant.AuditForms, "States").OfType<JObject>().FirstOrDefault(s => (int?)s["StatusCode"] == CompletedStatusCode);
                    return MoveTo(tenant, form, audit, completed, session);
                });
            })));

            // RecordPreviewDetailResponse: the audit's short form: type, title, state and header fields, the count of answered,
            // unanswered and unanswered mandatory questions, then each section and question with its answer; all read-only.
            app.MapGet("/msa/preview/{id:int}", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string id = (string)context.Request.RouteValues["id"];
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                JObject audit = AuditFormEndpoints.FindRecord(tenant.Audits, id);
                JObject form = audit == null ? null : AuditFormEndpoints.Form(tenant, (string)audit["SubType"]);
                if (form == null)
                {
                    return Api.NotFound("There is no record " + id + ".");
                }
                JToken status = audit["Status"];
                JObject state = AuditFormEndpoints.State(tenant, (string)status?["name"]);
                var fields = new JArray
                {
                    PreviewField("RecordType", "Type", "DataFieldString", AuditEndpoints.SubTypeName(tenant, (string)audit["SubType"])),
                    PreviewField("State", "State", "DataFieldDisplayState",
                        new JObject { ["Id"] = status?["id"], ["Name"] = status?["name"], ["StatusCode"] = state?["StatusCode"] }),
                };
                foreach (JObject field in AuditFormEndpoints.Entries(form, "Fields"))
                {
                    JToken value = AuditFormEndpoints.DetailValue(field, audit[(string)field["Record"]]);
                    fields.Add(PreviewField((string)field["Name"], (string)field["DisplayName"], (string)field["FieldType"], value, (bool?)field["Mandatory"] == true));
                }
                var questions = Questions(form).ToList();
                int answered = questions.Count(q => IsAnswered(Answer(audit, q)));
                fields.Add(PreviewField("QuestionsAnswered", "Questions answered", "DataFieldString", answered + " of " + questions.Count));
                fields.Add(PreviewField("QuestionsUnanswered", "Questions unanswered", "DataFieldString", (questions.Count - answered).ToString(CultureInfo.InvariantCulture)));
                List<string> missing = MissingMandatory(form, audit);
                fields.Add(PreviewField("MandatoryUnanswered", "Mandatory questions unanswered", "DataFieldString",
                    missing.Count == 0 ? "None" : string.Join("; ", missing)));
                foreach (JObject section in AuditFormEndpoints.Entries(form, "Sections"))
                {
                    var sectionQuestions = AuditFormEndpoints.Entries(section, "Questions").OfType<JObject>().ToList();
                    int sectionAnswered = sectionQuestions.Count(q => IsAnswered(Answer(audit, q)));
                    fields.Add(PreviewField("Section" + section["InternalId"], (string)section["Title"], "DataFieldString",
                        sectionAnswered + " of " + sectionQuestions.Count + " answered"));
                    foreach (JObject question in sectionQuestions)
                    {
                        fields.Add(PreviewField("Question" + question["InternalId"], (string)question["Title"], "DataFieldString",
                            AnswerText(Answer(audit, question)), (bool?)question["Mandatory"] == true));
                    }
                }
                var entity = new JObject
                {
                    ["Fields"] = fields,
                    ["Transitions"] = AuditFormEndpoints.IsEditable(audit, session) ? AuditFormEndpoints.Entries(state, "Transitions").DeepClone() : new JArray(),
                };
                return Api.Success(new JObject { ["Entity"] = entity }, "Preview of audit " + id + ".");
            })));
        }

        /// <summary>
        /// Changes an audit the user may change (assigned to them, not closed) on a copy: the posted model kept (when sent),
        /// then the change made; the copy replaces the record only when neither gave errors. Answers AuditDetailResponse.
        /// </summary>
        private static IResult Change(HttpContext context, Store store, Session session, JObject model, string done,
            Func<Tenant, JObject, JObject, List<string>> change)
        {
            string id = (string)context.Request.RouteValues["id"];
            Tenant tenant = store.GetTenant(session.CustomerLicenseId);
            JObject audit = AuditFormEndpoints.FindRecord(tenant.Audits, id);
            JObject form = audit == null ? null : AuditFormEndpoints.Form(tenant, (string)audit["SubType"]);
            if (form == null)
            {
                return Api.NotFound("There is no audit " + id + ".");
            }
            if (!string.Equals((string)audit["AssignedTo"], session.UserName, StringComparison.OrdinalIgnoreCase))
            {
                return Api.Invalid("Audit " + id + " is assigned to " + audit["AssignedTo"] + ", not to " + session.UserName + ".");
            }
            if (!AuditFormEndpoints.IsEditable(audit, session))
            {
                return Api.Invalid("Audit " + id + " is " + audit.SelectToken("Status.name") + " and can no longer be changed.");
            }
            var copy = (JObject)audit.DeepClone();
            var errors = new List<string>();
            if (model != null)
            {
                errors.AddRange(ApplyFields(tenant, form, copy, Posted(model["DataFields"] as JArray, "FieldName", "Value"), false));
                errors.AddRange(ApplyAnswers(form, copy, model));
            }
            if (errors.Count == 0)
            {
                errors.AddRange(change(tenant, form, copy));
            }
            if (errors.Count > 0)
            {
                return Refuse(errors);
            }
            copy["LastUpdated"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            copy["LastUpdatedBy"] = session.UserName;
            audit.ReplaceAll(copy.Properties().ToList());
            var answer = new JObject { ["AuditModel"] = AuditFormEndpoints.DetailModel(tenant, audit, session) };
            return Api.Success(answer, "Audit " + id + " " + string.Format(done, audit.SelectToken("Status.name")) + ".");
        }

        /// <summary>
        /// Moves the audit to a state; into the completed state only with every mandatory question answered.
        /// </summary>
        private static List<string> MoveTo(Tenant tenant, JObject form, JObject audit, JObject state, Session session)
        {
            if (state == null)
            {
                return new List<string> { "The state table has no such state." };
            }
            if ((int?)state["StatusCode"] == CompletedStatusCode)
            {
                List<string> missing = MissingMandatory(form, audit);
                if (missing.Count > 0)
                {
                    return missing.Select(title => "Mandatory question not answered: " + title).ToList();
                }
            }
            SetState(audit, state, session);
            return new List<string>();
        }

        private static void SetState(JObject audit, JObject state, Session session)
        {
            audit["Status"] = new JObject { ["id"] = state["Id"], ["type"] = "State", ["name"] = state["Name"] };
            audit["SuperStatus"] = state["SuperStatus"];
            audit["LastUpdated"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            audit["LastUpdatedBy"] = session.UserName;
        }

        #region Header fields

        /// <summary>
        /// Sets the form's header fields on the record from the posted values (by field name). A whole form (create) takes
        /// a field not posted as empty; a save leaves it as it is. An empty mandatory field is an error.
        /// </summary>
        private static List<string> ApplyFields(Tenant tenant, JObject form, JObject audit, Dictionary<string, JToken> posted, bool whole)
        {
            var errors = new List<string>();
            foreach (JObject field in AuditFormEndpoints.Entries(form, "Fields"))
            {
                if (!posted.TryGetValue((string)field["Name"], out JToken value) && !whole)
                {
                    continue;
                }
                string error = RecordValue(tenant, field, value, out JToken recordValue);
                if (error != null)
                {
                    errors.Add(error);
                }
                else
                {
                    audit[(string)field["Record"]] = recordValue;
                }
            }
            return errors;
        }

        /// <summary>
        /// The record's value of a header field from the value posted in AuditDatafieldConverter's shapes (a text, a date
        /// "yyyy-MM-dd HH:mm:ss", a location, category or management system list [{Id, Value}], a pick-list choice {Id, Value});
        /// else an error message.
        /// </summary>
        private static string RecordValue(Tenant tenant, JObject field, JToken posted, out JToken value)
        {
            value = null;
            string label = (string)field["DisplayName"];
            if (IsEmpty(posted))
            {
                return (bool?)field["Mandatory"] == true ? label + " is required." : null;
            }
            switch ((string)field["FieldType"])
            {
                case "DataFieldOrganisationUnit":
                    var locations = new JArray();
                    foreach (JToken item in posted is JArray list ? list : new JArray { posted })
                    {
                        JObject node = tenant.Tree.Descendants().OfType<JObject>()
                            .FirstOrDefault(n => n["id"] != null && (int?)n["id"] == Id(item) && (bool?)n["selectable"] == true);
                        if (node == null)
                        {
                            return label + ": there is no location " + (Text(item) ?? Id(item)?.ToString()) + ".";
                        }
                        locations.Add(new JObject { ["id"] = node["id"], ["type"] = node["nodeType"], ["name"] = node["name"] });
                    }
                    if (locations.Count > 1 && (bool?)field["AllowMultiple"] != true)
                    {
                        return label + " takes one location.";
                    }
                    value = locations;
                    return null;
                case "DataFieldCategory":
                case "DataFieldManagementSystemCategory":
                    // Categories from the licence's category tree; management systems from the field's options.
                    var known = (string)field["FieldType"] == "DataFieldCategory"
                        ? tenant.Categories.Descendants().OfType<JObject>().Where(c => c["Id"] != null).Select(c => (Id: (int?)c["Id"], Name: (string)c["Name"]))
                        : AuditFormEndpoints.Entries(field, "Options").Select(o => (Id: (int?)o["Id"], Name: (string)o["Value"]));
                    var chosen = new JArray();
                    foreach (JToken item in posted is JArray items ? items : new JArray { posted })
                    {
                        var match = known.FirstOrDefault(k => k.Id == Id(item));
                        if (match.Name == null)
                        {
                            return label + ": there is no choice " + (Text(item) ?? Id(item)?.ToString()) + ".";
                        }
                        chosen.Add(new JObject { ["id"] = match.Id, ["name"] = match.Name });
                    }
                    value = chosen;
                    return null;
                case "DataFieldPickList":
                    JToken option = AuditFormEndpoints.Entries(field, "Options").FirstOrDefault(o => (Id(posted) != null && (int?)o["Id"] == Id(posted))
                        || (Id(posted) == null && string.Equals((string)o["Value"], Text(posted), StringComparison.OrdinalIgnoreCase)));
                    if (option == null)
                    {
                        return label + ": there is no option " + Text(posted) + ".";
                    }
                    value = option["Value"];
                    return null;
                case "DataFieldDateTime":
                    if (!DateTime.TryParse(Text(posted), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime date))
                    {
                        return label + ": '" + Text(posted) + "' is not a date.";
                    }
                    value = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return null;
                default:
                    value = Text(posted)?.Trim();
                    return value == null ? label + " takes a text." : null;
            }
        }

        /// <summary>
        /// The posted fields by name (any case): [{name, value}] from the create form, [{FieldName, Value}] from a model.
        /// </summary>
        private static Dictionary<string, JToken> Posted(JArray list, string nameKey, string valueKey)
        {
            var result = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
            foreach (JObject item in (list ?? new JArray()).OfType<JObject>())
            {
                string name = Api.Field(item, nameKey);
                if (name != null)
                {
                    result[name] = item.GetValue(valueKey, StringComparison.OrdinalIgnoreCase);
                }
            }
            return result;
        }

        #endregion

        #region Answers

        /// <summary>
        /// Keeps the answers of the posted protocol's questions (elements with an Answer) under the record's Answers by
        /// question id, as {Value, NotApplicable, Remarks}; an unanswered question without remarks is dropped.
        /// </summary>
        private static List<string> ApplyAnswers(JObject form, JObject audit, JObject model)
        {
            var errors = new List<string>();
            var questions = Questions(form).ToDictionary(q => (string)q["InternalId"]);
            var answers = audit["Answers"] as JObject ?? new JObject();
            var elements = (model["Protocol"] as JObject ?? new JObject()).Descendants().OfType<JObject>().Where(e => e["Answer"] is JObject);
            foreach (JObject element in elements)
            {
                string id = (string)element["InternalId"];
                if (id == null || !questions.TryGetValue(id, out JObject question))
                {
                    errors.Add("There is no question " + id + " in " + form.SelectToken("Protocol.Title") + ".");
                    continue;
                }
                var posted = (JObject)element["Answer"];
                JToken saved = answers[id];
                JToken value;
                if (posted["Value"] is JObject empty && !empty.HasValues)
                {
                    // The app's AuditAnswer.Value has no converter: it posts any value as {}. Keep the one kept before.
                    value = saved?["Value"];
                }
                else
                {
                    string error = AnswerValue(question, posted["Value"], out value);
                    if (error != null)
                    {
                        errors.Add(error);
                        continue;
                    }
                }
                bool notApplicable = (bool?)posted["NotApplicable"] == true;
                if (notApplicable && (bool?)question["NotApplicableEnabled"] != true)
                {
                    errors.Add((string)question["Title"] + ": this question cannot be answered as not applicable.");
                    continue;
                }
                string remarks = string.IsNullOrWhiteSpace((string)posted["Remarks"]) ? null : (string)posted["Remarks"];
                if (value == null && !notApplicable && remarks == null)
                {
                    answers.Remove(id);
                }
                else
                {
                    answers[id] = new JObject { ["Value"] = value, ["NotApplicable"] = notApplicable, ["Remarks"] = remarks };
                }
            }
            audit["Answers"] = answers;
            return errors;
        }

        /// <summary>
        /// The kept value of an answer: for a question with options, the chosen option as {Id, Value} (posted as {Id, Value},
        /// its id or its text; a list for several), for a numeric one a number, else the text. Else an error message.
        /// </summary>
        private static string AnswerValue(JObject question, JToken posted, out JToken value)
        {
            value = null;
            string title = (string)question["Title"];
            if (IsEmpty(posted))
            {
                return null;
            }
            var options = AuditFormEndpoints.Entries(question, "QuestionOptions");
            if (options.Count > 0)
            {
                var chosen = new JArray();
                foreach (JToken item in posted is JArray list ? list : new JArray { posted })
                {
                    JToken option = options.FirstOrDefault(o => (Id(item) != null && (int?)o["InternalId"] == Id(item))
                        || (Id(item) == null && string.Equals((string)o["Text"], Text(item), StringComparison.OrdinalIgnoreCase)));
                    if (option == null)
                    {
                        return title + ": there is no choice " + (Text(item) ?? Id(item)?.ToString()) + ".";
                    }
                    chosen.Add(new JObject { ["Id"] = option["InternalId"], ["Value"] = option["Text"] });
                }
                value = posted is JArray ? chosen : chosen[0];
                return null;
            }
            string text = Text(posted)?.Trim();
            if (text == null)
            {
                return title + ": the answer is not a choice, a number or a text.";
            }
            if ((string)question["QuestionType"] == "Numeric")
            {
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long whole))
                {
                    value = whole;
                }
                else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    value = number;
                }
                else
                {
                    return title + ": '" + text + "' is not a number.";
                }
                return null;
            }
            int? max = (bool?)question["MaxCharacterEnabled"] == true ? (int?)question["MaxLenght"] : null;
            if (max != null && text.Length > max)
            {
                return title + ": at most " + max + " characters.";
            }
            value = text;
            return null;
        }

        /// <summary>
        /// The titles of the form's mandatory questions that the audit has not answered.
        /// </summary>
        private static List<string> MissingMandatory(JObject form, JObject audit)
        {
            return Questions(form).Where(q => (bool?)q["Mandatory"] == true && !IsAnswered(Answer(audit, q))).Select(q => (string)q["Title"]).ToList();
        }

        private static IEnumerable<JObject> Questions(JObject form)
        {
            return AuditFormEndpoints.Entries(form, "Sections").SelectMany(s => s["Questions"] ?? new JArray()).OfType<JObject>();
        }

        private static JToken Answer(JObject audit, JObject question)
        {
            return audit["Answers"]?[(string)question["InternalId"]];
        }

        private static bool IsAnswered(JToken answer)
        {
            return answer != null && ((bool?)answer["NotApplicable"] == true || !IsEmpty(answer["Value"]));
        }

        /// <summary>
        /// An answer as the preview shows it: the choice, number or text ("Not applicable"), then its remarks in brackets.
        /// </summary>
        private static string AnswerText(JToken answer)
        {
            if (!IsAnswered(answer) && string.IsNullOrEmpty((string)answer?["Remarks"]))
            {
                return null;
            }
            JToken value = answer["Value"];
            string text = (bool?)answer["NotApplicable"] == true ? "Not applicable"
                : value is JArray list ? string.Join(", ", list.Select(Text))
                : Text(value);
            string remarks = (string)answer["Remarks"];
            return string.IsNullOrEmpty(remarks) ? text : (text == null ? "(" + remarks + ")" : text + " (" + remarks + ")");
        }

        #endregion

        #region Helpers

        private static JObject PreviewField(string name, string label, string type, JToken value, bool mandatory = false)
        {
            return new JObject
            {
                ["Name"] = name,
                ["DisplayName"] = label,
                ["FieldType"] = type,
                ["Mandatory"] = mandatory,
                ["ReadOnly"] = true,
                ["Value"] = value,
                ["PlainValue"] = value is JValue ? value : null,
            };
        }

        /// <summary>
        /// A refusal the app shows: a ValidationError with one entry in Errors for each message.
        /// </summary>
        private static IResult Refuse(List<string> messages)
        {
            return Api.Json(new JObject
            {
                ["ResultType"] = "ValidationError",
                ["Message"] = string.Join(" ", messages),
                ["Errors"] = new JArray(messages.Select(m => new JObject { ["Code"] = "ValidationError", ["Message"] = m })),
            }, 400);
        }

        /// <summary>
        /// The id of a posted choice: {Id, Value} or a whole number.
        /// </summary>
        private static int? Id(JToken item)
        {
            JToken id = item is JObject choice ? choice.GetValue("Id", StringComparison.OrdinalIgnoreCase) : item;
            return id != null && id.Type == JTokenType.Integer ? (int?)id : null;
        }

        /// <summary>
        /// The text of a posted value: a scalar as it is, a choice {Id, Value} or {DisplayValue} by its text.
        /// </summary>
        private static string Text(JToken value)
        {
            if (value is JObject choice)
            {
                return Api.Field(choice, "Value") ?? Api.Field(choice, "DisplayValue");
            }
            return value is JValue scalar && scalar.Value != null ? Convert.ToString(scalar.Value, CultureInfo.InvariantCulture) : null;
        }

        private static bool IsEmpty(JToken value)
        {
            return value == null || value.Type == JTokenType.Null || (value.Type == JTokenType.String && string.IsNullOrWhiteSpace((string)value))
                || (value is JContainer container && !container.HasValues);
        }

        #endregion
    }
}
