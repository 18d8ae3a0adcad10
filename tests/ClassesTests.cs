using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClassesTests
{
    [Fact]
    public void NetMngr_RoutesRepliesAndPushesOnTheMainThreadAndReportsNetDown()
    {
        Player.Reset();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var net = new GameObject("NetMager").AddComponent<NetMngr>();
        net.host = "127.0.0.1";
        net.port = ((IPEndPoint)listener.LocalEndpoint).Port;
        int connects = 0, downs = 0;
        net.OnConnect += () => connects++;
        net.OnNetDown += () => downs++;
        var accept = listener.AcceptTcpClientAsync();
        Game.Until(() => connects == 1);
        using var peer = accept.Result;
        var reader = new StreamReader(peer.GetStream(), new UTF8Encoding(false));
        var writer = new StreamWriter(peer.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };

        Hashtable first = null, reply = null, push = null;
        int thread = -1;
        NetMngr.GetSingleton().AddListener("room/sendVoice", h => first = h);
        NetMngr.GetSingleton().AddListener("room/sendVoice", h => { reply = h; thread = Environment.CurrentManagedThreadId; });
        NetMngr.GetSingleton().AddListener("<chatMsgPush>", h => push = h);
        NetMngr.GetSingleton().RemoveListener("no/such/route");
        net.Send("room/sendVoice", new object[] { "1", 3 }, new byte[] { 1, 2, 3 });
        var sent = (Hashtable)MiniJSON.jsonDecode(reader.ReadLine());
        Assert.Equal("room/sendVoice", sent["route"]);
        Assert.Equal(new object[] { "1", 3.0 }, ((ArrayList)sent["args"]).ToArray());
        Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), sent["data"]);

        writer.WriteLine("{\"route\":\"room/sendVoice\",\"success\":true,\"code\":200,\"message\":\"ok\",\"result\":{}}");
        writer.WriteLine("{\"route\":\"<chatMsgPush>\",\"success\":true,\"result\":{\"type\":2},\"byteData\":\"" + Convert.ToBase64String(new byte[] { 9, 8, 7 }) + "\"}");
        Thread.Sleep(200);
        Assert.Null(reply); // nothing runs on the reading thread
        Game.Until(() => reply != null && push != null);
        Assert.Equal(Environment.CurrentManagedThreadId, thread);
        Assert.Null(first);
        Assert.Equal(true, reply["success"]);
        Assert.Equal(new byte[] { 9, 8, 7 }, push["byteData"]);

        peer.Close();
        Game.Until(() => downs == 1);
        listener.Stop();
    }

    // The cache of MainSceneManager: the index trimmed on start, then memory, disk and network.
    [Fact]
    public void J41_TextureCacheTrimsIndexThenServesMemoryDiskNetwork()
    {
        Game.Boot(start: false);
        string dir = Player.DataPath + "/Temp/Texture/", index = dir + "index.log";
        Directory.CreateDirectory(dir);
        byte[] png = new Texture2D(2, 3).EncodeToPNG();
        File.WriteAllLines(index, Enumerable.Range(0, 105).Select(i =>
        {
            File.WriteAllBytes(dir + i + ".png", png);
            return "{\"url\":\"http://127.0.0.1:1/p" + i + "\",\"localPath\":\"" + dir + i + ".png\"}";
        }));
        Player.Start();
        Game.Until(() => MainSceneManager.GetSingleton() != null);
        // 105 entries: the trim removes 105 - 80 + 2, the first ones in the file, with their files.
        Assert.Equal(78, File.ReadAllLines(index).Length);
        Assert.False(File.Exists(dir + "26.png"));
        Assert.True(File.Exists(dir + "27.png"));
        Assert.Equal(dir + "27.png", ((Hashtable)MiniJSON.jsonDecode(File.ReadAllLines(index)[0]))["localPath"]);

        var cache = MainSceneManager.GetSingleton();
        Texture2D fromDisk = null, again = null, fromNet = null;
        cache.LoadTextureToUrl("http://127.0.0.1:1/p104", t => fromDisk = t); // nothing listens on port 1
        Game.Until(() => fromDisk != null);
        Assert.Equal((2, 3), (fromDisk.width, fromDisk.height));
        cache.LoadTextureToUrl("http://127.0.0.1:1/p104", t => again = t);
        Assert.Same(fromDisk, again);

        File.Delete(dir + "50.png");
        cache.LoadTextureToUrl("http://127.0.0.1:1/p50", t => throw new Exception("no file, no server"));
        Assert.Equal(77, File.ReadAllLines(index).Length);

        string url = Picture(4, 5);
        cache.LoadTextureToUrl(url, t => fromNet = t);
        Game.Until(() => fromNet != null);
        var entry = File.ReadAllLines(index).Select(l => (Hashtable)MiniJSON.jsonDecode(l)).Single(h => (string)h["url"] == url);
        Assert.True(File.Exists((string)entry["localPath"]));
        Assert.Equal((4, 5), (fromNet.width, fromNet.height));
    }

    static string Picture(int width, int height)
    {
        string path = Path.Combine(Path.GetTempPath(), "client-tests", Guid.NewGuid().ToString("N") + ".png");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
        return "file://" + path;
    }

    [Fact]
    public void Tools_LoadWWWTextureInDicCachesUntilReloadOrClear()
    {
        Player.Reset();
        string url = Picture(3, 2);
        Texture first = null, got = null;
        Tools.GetSingleton().LoadWWWTextureInDic(url, t => first = t);
        Game.Until(() => first != null);
        Tools.GetSingleton().LoadWWWTextureInDic(url, t => got = t);
        Assert.Same(first, got);
        got = null;
        Tools.GetSingleton().LoadWWWTextureInDic(url, t => got = t, true);
        Assert.Null(got);
        Game.Until(() => got != null);
        Assert.NotSame(first, got);
        Tools.GetSingleton().ClearWWWTextureBuff();
        Texture cleared = got;
        got = null;
        Tools.GetSingleton().LoadWWWTexture(url, t => got = t);
        Assert.Null(got);
        Game.Until(() => got != null);
        Assert.False(cleared);
    }

    [Fact]
    public void MicroPhoneInput_RecordedBytesBecomeAClipOfTheSameLength()
    {
        Player.Reset();
        var mic = new GameObject("ChatRoomPanel").AddComponent<MicroPhoneInput>();
        Assert.Null(MicroPhoneInput.GetSingleton().StopRecord());
        mic.StartRecord();
        Player.Wait(1.5f);
        byte[] bytes = mic.StopRecord();
        Assert.InRange(bytes.Length, 2 * 8000 * 1.4, 2 * 8000 * 1.6);
        AudioClip clip = mic.micInputNotice(bytes);
        Assert.Equal(bytes.Length / 2, clip.samples);
        Assert.Equal(8000, clip.frequency);
        Assert.Equal(bytes.Length / 16000f, clip.length, 3);
    }

    // J8: the wheels start at 2021.1.1; the day wheel follows the month and leap years.
    [Theory]
    [InlineData(0, 100, 0, "2021.2.1", 28)]
    [InlineData(0, 100, 2800, "2021.2.28", 28)]
    [InlineData(-100, 100, 2800, "2020.2.29", 29)]
    [InlineData(-2100, 100, 2800, "2000.2.29", 29)]
    [InlineData(-20000, 100, 2800, "1900.2.28", 28)]
    [InlineData(0, 300, 0, "2021.4.1", 30)]
    public void J8_DateWheelsFitDaysToMonthAndLeapYear(float yearDrag, float monthDrag, float dayDrag, string date, int days)
    {
        Player.Reset();
        var box = new GameObject("TimeBox").AddComponent<TimeSelectBox>();
        box.Init();
        box.Forbidden(); // as the info panel does while the picker slides in
        Player.Wait(0.5f);
        box.StartUsing();
        Assert.Equal("2021.1.1", box.GetDate());
        Player.Drag("TimeBox/Day", 0, dayDrag);
        Player.Drag("TimeBox/Year", 0, yearDrag);
        Player.Drag("TimeBox/Month", 0, monthDrag);
        Player.Wait(1);
        Assert.Equal(date, box.GetDate());
        Assert.Equal(days, Game.Find("TimeBox/Day/Viewport/Content").GetComponentsInChildren<Text>().Length);
    }
}
