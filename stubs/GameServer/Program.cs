// Stands in for the game server's process (no real server code is available): runs GameServer on loopback ports and
// turns console lines into operator commands.
using System;
using System.Linq;
using System.Threading;

static class GameServerProgram
{
    static void Main(string[] args)
    {
        var rest = args.Where(a => a != "-v").ToArray();
        var server = new GameServer(rest.Length > 2 ? rest[2] : null) { Verbose = args.Contains("-v") };
        server.Start(rest.Length > 0 ? int.Parse(rest[0]) : 7101, rest.Length > 1 ? int.Parse(rest[1]) : 7102);
        Console.WriteLine("listening tcp 127.0.0.1:" + server.TcpPort + " http " + server.HttpBase);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try { server.Command(line); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
        }
        // Without a console (stdin closed) the server keeps running until it is killed.
        if (line == null) Thread.Sleep(Timeout.Infinite);
        server.Stop();
    }
}
