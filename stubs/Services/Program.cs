/*
 * STAND-IN: starts the local stand-in of the sites' web APIs (see README). Port: first argument,
 * else SERVICES_PORT, else 8750.
 */
using System;
using System.Threading;

namespace Services
{
    static class Program
    {
        static void Main(string[] args)
        {
            var port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVICES_PORT") ?? "8750");
            using (var server = new StandInServer(port))
            {
                Console.WriteLine("Stand-in web APIs listening on " + server.BaseUrl);
                Console.WriteLine("Stand-in ZENRATEC device on http://127.0.0.1:" + server.DevicePort + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
