// Stand-in for the MSA server: the command-line start.
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// The address comes from --urls, else from the environment variable SYDALIX_SERVER_URL, else http://127.0.0.1:5080.
// An https address is served with a self-signed certificate for 127.0.0.1 that the start makes and writes to a file.
// The app reaches it with SYDALIX_BASE_URI=<address>/msa/ (login goes to <address>/loginuser).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Hosting;

namespace SYDALIX.Server
{
    public static class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static int Main(string[] args)
        {
            string url = Environment.GetEnvironmentVariable("SYDALIX_SERVER_URL");
            string dataDir = null;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--urls")
                {
                    url = args[i + 1];
                }
                else if (args[i] == "--data")
                {
                    dataDir = args[i + 1];
                }
            }
            if (string.IsNullOrWhiteSpace(url))
            {
                url = DefaultUrl;
            }

            ServerHost.LogRequests = true;
            X509Certificate2 certificate = null;
            if (url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
            {
                // An on-premise server is reached by https: a self-signed certificate for 127.0.0.1, written where the
                // app's machine can be told to trust it.
                certificate = ServerHost.LocalCertificate();
                string certificateFile = Path.Combine(Path.GetTempPath(), "sydalix-server-127.0.0.1.pem");
                File.WriteAllText(certificateFile, certificate.ExportCertificatePem());
                Console.WriteLine("Certificate for 127.0.0.1 written to " + certificateFile + "; start the app with SSL_CERT_FILE=" + certificateFile);
            }
            var app = ServerHost.Start(url, dataDir, certificate);
            Console.WriteLine("MSA server stand-in listening on " + string.Join(", ", app.Urls) + " (data: " + ServerHost.GetStore(app).DataDir + ")");
            Console.WriteLine("Point the app at it with SYDALIX_BASE_URI=" + app.Urls.First().TrimEnd('/') + "/msa/");
            app.WaitForShutdown();
            return 0;
        }
    }
}
