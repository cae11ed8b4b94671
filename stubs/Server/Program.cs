// Stand-in for the MSA server: the command-line start.
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// The address comes from --urls, else from the environment variable SYDALIX_SERVER_URL, else http://127.0.0.1:5080.
// The app reaches it with SYDALIX_BASE_URI=<address>/msa/ (login goes to <address>/loginuser).
using System;
using System.Linq;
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
            var app = ServerHost.Start(url, dataDir);
            Console.WriteLine("MSA server stand-in listening on " + string.Join(", ", app.Urls) + " (data: " + ServerHost.GetStore(app).DataDir + ")");
            Console.WriteLine("Point the app at it with SYDALIX_BASE_URI=" + app.Urls.First().TrimEnd('/') + "/msa/");
            app.WaitForShutdown();
            return 0;
        }
    }
}
