// Starts the checklist server replacement (CheckListServer) on the given prefix, by default the
// address that the plug-in's App.config names, with the data of data.json beside the program.
using System;
using System.IO;

namespace MelvaRaServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://localhost:8088/";
            var data = ServerData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));

            using (var server = new CheckListServer(data))
            {
                server.Start(prefix);
                Console.WriteLine("Checklist server replacement listening on " + prefix + "; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
