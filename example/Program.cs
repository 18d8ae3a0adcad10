// The start: registers the scenes, points NetMngr at the game server, runs the player and turns typed
// commands into the user's input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 7101;
        int httpPort = args.Length > 1 ? int.Parse(args[1]) : 7102;
        Player.DataPath = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "chatroom-client");
        Directory.CreateDirectory(Player.DataPath);
        Scenes.Register("127.0.0.1", port, "http://127.0.0.1:" + httpPort);
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();
        Player.Start();
        Player.Step(); // the first frame builds the first screen (Start) before any command runs
        while (true)
        {
            if (commands.TryTake(out string line, 33))
            {
                if (line.Trim() == "quit") break;
                try { Run(line.Trim()); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
            }
            else Player.Step();
        }
    }

    static void Run(string line)
    {
        string[] p = line.Split(' ', 2);
        string rest = p.Length > 1 ? p[1] : "";
        switch (p[0])
        {
            case "tap": Player.Tap(rest.StartsWith("\"") ? TakePath(rest, out _) : rest); break;
            case "type": Player.Type(TakePath(rest, out string text), text); break;
            case "done": Player.Done(); break;
            case "back": Player.Back(); break;
            case "hold": Player.Hold(Numbers(rest, 1, out float[] h), h[0]); break;
            case "drag": Player.Drag(Numbers(rest, 2, out float[] d), d[0], d[1]); break;
            case "pick": Player.PickedFile = rest == "" ? null : Path.GetFullPath(rest); break;
            case "wait": Player.Wait(float.Parse(rest)); break;
            case "screen": foreach (string s in Player.Screen()) Console.WriteLine(s); break;
            case "": break;
            default: Console.WriteLine("? tap PATH | type PATH TEXT | done | back | hold PATH SECONDS | drag PATH DX DY | pick FILE | wait SECONDS | screen | quit"); break;
        }
    }

    // The first word, or a path in quotes that may hold spaces: "PATH WITH SPACES" TEXT
    static string TakePath(string s, out string after)
    {
        int end = s.StartsWith("\"") ? s.IndexOf('"', 1) : s.IndexOf(' ');
        if (end < 0) end = s.Length;
        string path = s.StartsWith("\"") ? s.Substring(1, end - 1) : s.Substring(0, end);
        after = end + 1 < s.Length ? s.Substring(end + 1).TrimStart() : "";
        return path;
    }

    // A path may hold spaces: the numbers are the last words.
    static string Numbers(string s, int count, out float[] numbers)
    {
        string[] w = s.Split(' ');
        numbers = new float[count];
        for (int i = 0; i < count; i++) numbers[i] = float.Parse(w[w.Length - count + i]);
        return string.Join(" ", w, 0, w.Length - count);
    }
}
