// Stand-in for the game's backend server: `dotnet run --project stubs/ParseServer [-- --port N]` serves the cloud
// functions and the song files on 127.0.0.1 (port 1337 by default, as in the game's RemoteConfig.json) until Ctrl+C.
// A line "end-challenge" on standard input ends the current challenge season, as the season's end time would.
using System;
using System.Threading;

namespace ParseServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 1337;
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            var server = new Server { Log = Console.Out };
            server.Start(port);
            Console.WriteLine("ParseServer: serving " + server.ParseUrl + " (Ctrl+C stops it)");
            string line;
            while ((line = Console.ReadLine()) != null)
                if (line.Trim() == "end-challenge") server.EndChallenge();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
