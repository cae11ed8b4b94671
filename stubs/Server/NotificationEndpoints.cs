// Stand-in for the MSA server: push notification registration of a device (pushnotification/registerforpn and
// pushnotification/unregisterforpn), kept per licence so that a test can see what the app registered.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class NotificationEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // NotificationModel (PNRegistrationId, UserName, Platform); the app posts it as a JSON string.
            app.MapPost("/msa/pushnotification/registerforpn", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject body = await Api.ReadJson(context);
                string deviceToken = Api.Field(body, "PNRegistrationId");
                string platform = Api.Field(body, "Platform") ?? "android";
                if (string.IsNullOrWhiteSpace(deviceToken))
                {
                    return Api.Invalid("The device's registration id (PNRegistrationId) is required.");
                }
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                tenant.PushRegistrations.RemoveAll(r => (string)r["PNRegistrationId"] == deviceToken);
                tenant.PushRegistrations.Add(new JObject
                {
                    ["PNRegistrationId"] = deviceToken,
                    ["UserName"] = session.UserName,
                    ["Platform"] = platform,
                    ["RegisteredUtc"] = DateTime.UtcNow.ToString("o"),
                });
                return Api.Success(new JObject(), "The " + platform + " device of " + session.UserName + " is registered for notifications.");
            })));

            app.MapMethods("/msa/pushnotification/unregisterforpn", new[] { "PUT", "POST" }, Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject body = await Api.ReadJson(context);
                string deviceToken = Api.Field(body, "PNRegistrationId");
                Tenant tenant = store.GetTenant(session.CustomerLicenseId);
                int removed = tenant.PushRegistrations.RemoveAll(r => (string)r["PNRegistrationId"] == deviceToken
                    && string.Equals((string)r["UserName"], session.UserName, StringComparison.OrdinalIgnoreCase));
                if (removed == 0)
                {
                    return Api.Invalid("This device is not registered for notifications.");
                }
                return Api.Success(new JObject(), "The device of " + session.UserName + " no longer gets notifications.");
            })));
        }
    }
}
