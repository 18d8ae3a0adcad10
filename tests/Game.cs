// Boots the scenes through the example's registration against the game-server stand-in, in-process.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public static GameServer Server;

    public static GameServer Boot(bool start = true)
    {
        Player.Reset();
        Server?.Stop();
        Server = new GameServer { Log = _ => { } };
        Server.Start();
        Player.DataPath = Path.Combine(Path.GetTempPath(), "client-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Player.DataPath);
        StaticData.quitRoom = 0;
        Scenes.Register("127.0.0.1", Server.TcpPort, Server.HttpBase);
        if (start) Player.Start();
        return Server;
    }

    public static GameObject Find(string path) => Player.Find(path);
    public static bool Shown(string path) => Player.Find(path) is GameObject g && g.activeInHierarchy;
    public static string Text(string path) => Player.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    public static void Until(Func<bool> cond, float seconds = 10) => Assert.True(Player.StepUntil(cond, seconds));
}
