// Part of the stand-in for SQL Server (used only for tests and the example).
// Runs the stand-in as a program: port from App.config (key "Port") or the first argument.
using System;
using System.Configuration;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 14330;
            if (args.Length > 0) port = int.Parse(args[0]);
            else if (int.TryParse(ConfigurationManager.AppSettings["Port"], out var p)) port = p;
            using (var server = new StandInServer())
            {
                server.Start(port);
                Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
