// Stand-in for the MSA server: builds and starts the minimal API. Used by Program (command line) and in-process by tests:
//   WebApplication app = ServerHost.Start("http://127.0.0.1:0");   // port 0: a free port, read back from app.Urls
//   ... SYDALIX_BASE_URI = app.Urls.First() + "/msa/" ...
//   app.StopAsync().Wait();
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SYDALIX.Server
{
    public static class ServerHost
    {
        /// <summary>
        /// Whether each request is written to the console (the command-line start turns it on).
        /// </summary>
        public static bool LogRequests { get; set; }

        /// <summary>
        /// Starts the server on the address given (e.g. "http://127.0.0.1:5080"; port 0 takes a free port) with the records
        /// seeded from dataDir (by default the data folder beside the binary) and returns the running app. An https address
        /// is served with the certificate given (an on-premise server is reached by https).
        /// </summary>
        public static WebApplication Start(string url, string dataDir = null, X509Certificate2 certificate = null)
        {
            if (string.IsNullOrWhiteSpace(dataDir))
            {
                dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            }
            var store = new Store(dataDir);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                ContentRootPath = AppContext.BaseDirectory,
                Args = Array.Empty<string>(),
            });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton(store);
            builder.WebHost.UseUrls(url);
            if (certificate != null)
            {
                builder.WebHost.UseKestrelHttpsConfiguration();
                builder.WebHost.ConfigureKestrel(options => options.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate));
            }

            var app = builder.Build();
            var gate = new SemaphoreSlim(1, 1);
            app.Use(async (context, next) =>
            {
                // One request at a time: the records are plain lists.
                await gate.WaitAsync();
                try
                {
                    await next(context);
                }
                finally
                {
                    gate.Release();
                }
                if (LogRequests)
                {
                    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
                }
            });

            AccountEndpoints.Map(app, store);
            SessionEndpoints.Map(app, store);
            ReferenceEndpoints.Map(app, store);
            ReferenceRecordEndpoints.Map(app, store);
            HomeEndpoints.Map(app, store);
            AuditEndpoints.Map(app, store);
            AuditFormEndpoints.Map(app, store);
            AuditWorkEndpoints.Map(app, store);
            NotificationEndpoints.Map(app, store);
            IncidentEndpoints.Map(app, store);
            ProfileEndpoints.Map(app, store);
            ActionEndpoints.Map(app, store);
            ActionFormEndpoints.Map(app, store);
            UnifiedAuditEndpoints.Map(app, store);
            CapEndpoints.Map(app, store);

            app.MapFallback((HttpContext context) =>
            {
                string message = $"The MSA server stand-in has no endpoint {context.Request.Method} {context.Request.Path}.";
                Console.Error.WriteLine(message);
                return Api.NotFound(message);
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>
        /// A self-signed certificate for 127.0.0.1 (an on-premise server is reached by https).
        /// </summary>
        public static X509Certificate2 LocalCertificate()
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
                return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
            }
        }

        /// <summary>
        /// The records of a running server (for tests that check what the app posted).
        /// </summary>
        public static Store GetStore(WebApplication app)
        {
            return app.Services.GetRequiredService<Store>();
        }
    }
}
