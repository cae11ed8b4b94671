// Stand-in for the MSA server: incident capture. SubmitIncident keeps a reported incident (its event type one of the
// licence's event types, a location and the date and time it occurred) and answers its id; submitincident/{id}/file
// keeps each file posted for it.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class IncidentEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // IncidentResponseModel: the posted SubmitIncidentViewModel (camel-cased) kept as an incident of the user.
            app.MapPost("/msa/SubmitIncident", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject body = await Api.ReadJson(context);
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                string eventType = Api.Field(body, "eventTypeKey");
                if (!tenant.EventTypes.Any(e => (string)e["Key"] == eventType))
                {
                    return Api.Invalid("There is no event type " + eventType + ".");
                }
                var locations = body.GetValue("locations", StringComparison.OrdinalIgnoreCase) as JArray ?? new JArray();
                if (!locations.Any(l => !string.IsNullOrWhiteSpace(Api.Field((JObject)l, "name"))))
                {
                    return Api.Invalid("The location of the incident is required.");
                }
                if (string.IsNullOrWhiteSpace(Api.Field(body, "occurrenceDateTime")))
                {
                    return Api.Invalid("The date and time of the incident are required.");
                }
                int id = tenant.Incidents.Select(i => (int)i["Id"]).DefaultIfEmpty(0).Max() + 1;
                var incident = new JObject
                {
                    ["Id"] = id,
                    ["UserName"] = session.UserName,
                    ["EventTypeKey"] = eventType,
                    ["Description"] = Api.Field(body, "description"),
                    ["OccurrenceDateTime"] = Api.Field(body, "occurrenceDateTime"),
                    ["Locations"] = locations,
                    ["PeopleInvolved"] = new JArray(((body.GetValue("peopleInvolved", StringComparison.OrdinalIgnoreCase) as JObject)?
                        .GetValue("outOrgStructure", StringComparison.OrdinalIgnoreCase) ?? new JArray()).Select(p => Api.Field((JObject)p, "fullName"))),
                    ["GeoData"] = body.GetValue("geoData", StringComparison.OrdinalIgnoreCase),
                    ["Files"] = new JArray(),
                };
                tenant.Incidents.Add(incident);
                return Api.Success(new JObject { ["IncidentDetails"] = new JObject { ["Id"] = id } }, "Incident " + id + " is reported.");
            })));

            // ResponseModel: each file of the multipart form kept with the user's incident.
            app.MapPost("/msa/submitincident/{id:int}/file", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                int id = int.Parse((string)context.Request.RouteValues["id"]);
                JObject incident = store.GetTenant(session.CustomerLicenseId).Incidents
                    .FirstOrDefault(i => (int)i["Id"] == id && string.Equals((string)i["UserName"], session.UserName, StringComparison.OrdinalIgnoreCase));
                if (incident == null)
                {
                    return Api.NotFound("There is no incident " + id + ".");
                }
                var files = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files : null;
                if (files == null || files.Count == 0)
                {
                    return Api.Invalid("No file was sent.");
                }
                foreach (IFormFile file in files)
                {
                    using (var data = new MemoryStream())
                    {
                        await file.CopyToAsync(data);
                        ((JArray)incident["Files"]).Add(new JObject
                        {
                            ["FileName"] = file.FileName,
                            ["ContentType"] = file.ContentType,
                            ["Data"] = Convert.ToBase64String(data.ToArray()),
                        });
                    }
                }
                return Api.Success(new JObject(), files.Count + " file(s) kept with incident " + id + ".");
            })));
        }
    }
}
