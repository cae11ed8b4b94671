// The short start that hands the app to the Device (the stand-in phone): it starts the app as Android would, prints the
// screen after each step and reads the user's commands from standard input.
using System;

namespace SYDALIX.DeviceStart
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var device = new Android.Device(typeof(SYDALIX.App).Assembly, Environment.GetEnvironmentVariable("SYDALIX_DATA"));
            device.Start();
            Console.Write(device.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!device.Run(line))
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("!! " + ex.Message);
                }
                Console.Write(device.Screen());
            }
            return 0;
        }
    }
}
