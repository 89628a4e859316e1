// Command-line start of the stand-in for the game's server (see GameServerStandIn.cs).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            GameServerStandIn server = new GameServerStandIn();
            int port = 2333;
            for (int i = 0; i < args.Length; i += 2)
            {
                int value = -1;
                bool ok = i + 1 < args.Length && int.TryParse(args[i + 1], out value);
                if (ok && args[i] == "--port" && value >= 0)
                    port = value;
                else if (ok && args[i] == "--update-type" && value >= 0 && value <= 2)
                    server.UpdateType = value;
                else if (ok && args[i] == "--picture" && value >= 0 && value <= 1)
                    server.Picture = value;
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--port 2333] [--update-type 0|1|2] [--picture 0|1]");
                    return 2;
                }
            }

            server.Start(port);
            Console.WriteLine("game server stand-in on 127.0.0.1:" + server.Port + ", updateType " + server.UpdateType + ", picture " + server.Picture);
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit.Set(); };
            quit.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
