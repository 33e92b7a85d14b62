// Stand-in for the LorreTra cloud data server and its sign-in server, run by hand:
//   mono CloudServer.exe [--port N] [--user NAME] [--password PWD] [APPID=VERSION ...]
// It listens on 127.0.0.1 only and keeps what it is sent in memory until it stops (Ctrl+C).
using System;
using System.Threading;

namespace CloudServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string user = StandInCloudServer.DefaultUser, password = StandInCloudServer.DefaultPassword;
            var updates = new System.Collections.Generic.Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--user" && i + 1 < args.Length) user = args[++i];
                else if (args[i] == "--password" && i + 1 < args.Length) password = args[++i];
                else if (args[i].Contains("=")) updates[args[i].Substring(0, args[i].IndexOf('='))] = args[i].Substring(args[i].IndexOf('=') + 1);
                else { Console.Error.WriteLine("usage: CloudServer.exe [--port N] [--user NAME] [--password PWD] [APPID=VERSION ...]"); return 2; }
            }

            using (var server = new StandInCloudServer(user, password, port))
            {
                foreach (var u in updates) server.SoftwareUpdates[u.Key] = u.Value;
                server.Start();
                Console.WriteLine($"Stand-in cloud server at {server.BaseUri}");
                Console.WriteLine($"  sign in as {user} / {password}; team {server.TeamName} ({server.TeamId}), region {server.RegionCode}");
                Console.WriteLine($"  client location: type CustomerWebService, Server {server.BaseUri}");
                Console.WriteLine($"  setting ApiConfigUri = {server.ConfigUri}");
                Console.WriteLine("Ctrl+C stops it.");
                var done = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
                done.WaitOne();
            }
            return 0;
        }
    }
}
