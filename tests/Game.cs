// Boots the scenes through the example's registration against the game-server stand-in, in-process.
using System;
using System.Collections.Generic;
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
        NetReconnect.IsLogin = false; // a static: a login of an earlier boot would log in again on connect
        StaticData.token = StaticData.userId = null;
        Scenes.Register("127.0.0.1", Server.TcpPort, Server.HttpBase);
        if (start) Player.Start();
        return Server;
    }

    public const string View = "Canvas/MainUI/ViewPanel/";

    // The user's way in: guide, phone number, SMS code. A seeded number (data.json) lands on home.
    public static void Login(string phone = "13900000001")
    {
        Until(() => Shown(View + "GuidePanel"));
        Player.Tap(View + "GuidePanel/BtnJoin");
        Player.Type(View + "LoginView/NumberPanel/InputField", phone);
        Player.Tap(View + "LoginView/NumberPanel/UserAgreement/Explain/Toggle");
        Player.Tap(View + "LoginView/NumberPanel/BtnNext");
        Until(() => Server.LastSmsCode(phone) != null);
        Player.Type(View + "LoginView/VerificationPanel/InputField", Server.LastSmsCode(phone));
        Player.Tap(View + "LoginView/VerificationPanel/BtnNext");
        Until(() => StaticData.token != null && PlayerPrefs.GetString("token") == StaticData.token);
    }

    public const string Room1 = View + "HomeView/HomePanel/Scroll View/Viewport/Content/1/BG";

    // Logged in, taps room 1 on home and waits for the map and the people in it.
    public static void EnterRoom(string phone = "13900000001", int people = 2)
    {
        Boot();
        Login(phone);
        Until(() => Shown(Room1));
        Player.Tap(Room1);
        Until(() => MapManage.GetInstance()?.m_NowMap != null && MapManage.GetInstance().m_CharacterManage.GetAllPlayer().Length == people);
    }

    public static GameObject Find(string path) => Player.Find(path);
    public static bool Shown(string path) => Player.Find(path) is GameObject g && g.activeInHierarchy;
    public static string Text(string path) => Player.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    public static void Until(Func<bool> cond, float seconds = 10) => Assert.True(Player.StepUntil(cond, seconds));

    // The exceptions the scripts log while the steps run.
    public static List<string> Exceptions(Action steps)
    {
        var log = new List<string>();
        Player.Log = line => { if (line.StartsWith("[exception]")) log.Add(line); };
        try { steps(); }
        finally { Player.Log = Console.WriteLine; }
        return log;
    }
}
