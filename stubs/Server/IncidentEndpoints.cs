// Stand-in for the MSA server: incident capture. SubmitIncident keeps a reported incident (its event type one of the
// licence's event types, a location and the date and time it occurred) and answers its id; submitincident/{id}/file
// keeps each file posted for it (form-data or inline parts).
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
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
                // Each part with a file name, form-data or "inline" (as the background upload posts it; the form reader passes those over).
                MediaTypeHeaderValue.TryParse(context.Request.ContentType, out MediaTypeHeaderValue type);
                string boundary = HeaderUtilities.RemoveQuotes(type?.Boundary ?? default).Value;
                var reader = string.IsNullOrEmpty(boundary) ? null : new MultipartReader(boundary, context.Request.Body);
                int count = 0;
                MultipartSection section;
                while (reader != null && (section = await reader.ReadNextSectionAsync()) != null)
                {
                    ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out ContentDispositionHeaderValue disposition);
                    string fileName = HeaderUtilities.RemoveQuotes(disposition?.FileName ?? default).Value;
                    if (string.IsNullOrEmpty(fileName))
                    {
                        continue;
                    }
                    using (var data = new MemoryStream())
                    {
                        await section.Body.CopyToAsync(data);
                        ((JArray)incident["Files"]).Add(new JObject
                        {
                            ["FileName"] = fileName,
                            ["ContentType"] = section.ContentType,
                            ["Data"] = Convert.ToBase64String(data.ToArray()),
                        });
                        count++;
                    }
                }
                if (count == 0)
                {
                    return Api.Invalid("No file was sent.");
                }
                return Api.Success(new JObject(), count + " file(s) kept with incident " + id + ".");
            })));
        }
    }
}
