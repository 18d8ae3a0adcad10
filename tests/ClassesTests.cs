/*
 * Drives three client classes through the running game: NetMngr's per-route listeners,
 * MainSceneManager's texture cache, and TimeSelectBox's date wheels. Each test starts from
 * Game.Boot or Player.Reset, so static state left by an earlier test is cleared first. Time passes
 * only through Player steps and Game.Until polling, which fails the test after ten seconds. The
 * cache test prepares its index file before the player starts, because the trim runs on start.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClassesTests
{
    // Each scene's Init adds its handlers again: a route keeps only the newest.
    [Fact]
    public void NetMngr_ASecondListenerOnARouteReplacesTheFirst()
    {
        // Boot and Login come first so that a connection and a token exist before the route is
        // used.
        Game.Boot();
        Game.Login();
        Hashtable first = null, second = null;
        NetMngr.GetSingleton().AddListener("user/userInfo", h => first = h);
        NetMngr.GetSingleton().AddListener("user/userInfo", h => second = h);
        NetMngr.GetSingleton().Send("user/userInfo", new object[] { "900002", 1 });
        // Only the second handler is awaited; waiting on the first would time out and fail,
        // because a replaced listener never runs.
        Game.Until(() => second != null);
        Assert.Null(first);
        Assert.Equal(true, second["success"]);
    }

    // The cache of MainSceneManager: the index trimmed on start, then memory, disk and network.
    [Fact]
    public void J41_TextureCacheTrimsIndexThenServesMemoryDiskNetwork()
    {
        // With start: false the index and the picture files can be written before MainSceneManager
        // starts and trims them.
        Game.Boot(start: false);
        string dir = Player.DataPath + "/Temp/Texture/", index = dir + "index.log";
        Directory.CreateDirectory(dir);
        // Every indexed entry shares this 2x3 picture, so a disk hit can be told by its size from
        // the 4x5 picture fetched later.
        byte[] png = new Texture2D(2, 3).EncodeToPNG();
        // WriteAllLines enumerates the lazy Select, so each picture file is written just before
        // its index line, for entries p0 to p104.
        File.WriteAllLines(index, Enumerable.Range(0, 105).Select(i =>
        {
            File.WriteAllBytes(dir + i + ".png", png);
            return "{\"url\":\"http://127.0.0.1:1/p" + i + "\",\"localPath\":\"" + dir + i + ".png\"}";
        }));
        Player.Start();
        Game.Until(() => MainSceneManager.GetSingleton() != null);
        // 105 entries: the trim removes 105 - 80 + 2, the first ones in the file, with their files.
        Assert.Equal(78, File.ReadAllLines(index).Length);
        // With 27 removed, entries 0 to 26 are gone and 27 is the first kept, which is the
        // boundary these two asserts check.
        Assert.False(File.Exists(dir + "26.png"));
        Assert.True(File.Exists(dir + "27.png"));
        Assert.Equal(dir + "27.png", ((Hashtable)MiniJSON.jsonDecode(File.ReadAllLines(index)[0]))["localPath"]);

        var cache = MainSceneManager.GetSingleton();
        Texture2D fromDisk = null, again = null, fromNet = null;
        // p104 survived the trim and the port refuses connections, so the texture can only come
        // from disk.
        cache.LoadTextureToUrl("http://127.0.0.1:1/p104", t => fromDisk = t); // nothing listens on port 1
        Game.Until(() => fromDisk != null);
        Assert.Equal((2, 3), (fromDisk.width, fromDisk.height));
        cache.LoadTextureToUrl("http://127.0.0.1:1/p104", t => again = t);
        // This is asserted without waiting, so the second request is answered at once from memory
        // with the same instance.
        Assert.Same(fromDisk, again);

        File.Delete(dir + "50.png");
        bool called = false;
        cache.LoadTextureToUrl("http://127.0.0.1:1/p50", t => called = true); // no file, no server
        // The entry whose file is gone drops from the index at once, from 78 to 77, and its
        // callback must never run.
        Assert.Equal(77, File.ReadAllLines(index).Length);

        bool missing = false;
        cache.LoadTextureToUrl(Game.Server.HttpBase + "/img/none.png", t => missing = true); // an HTTP 404
        string url = Picture(4, 5);
        cache.LoadTextureToUrl(url, t => fromNet = t);
        Game.Until(() => fromNet != null);
        // The extra second lets any late callback from the missing-file or 404 requests run before
        // they are checked.
        Player.Wait(1);
        Assert.False(called || missing);
        // The index is back to 78: the 77 left after the drop plus the one new download.
        Assert.Equal(78, File.ReadAllLines(index).Length);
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

    // J8: the wheels start at 2021.1.1; the day wheel follows the month and leap years.
    [Theory]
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
        // The day is dragged before the year and month, so the month change must shorten an
        // already chosen day. For example, row two: a year drag of -100 gives 2020, a month drag
        // of 100 gives February, and the day ends on the 29th.
        Player.Drag("TimeBox/Day", 0, dayDrag);
        Player.Drag("TimeBox/Year", 0, yearDrag);
        Player.Drag("TimeBox/Month", 0, monthDrag);
        Player.Wait(1);
        Assert.Equal(date, box.GetDate());
        // The day wheel holds one Text per day of the month: 28 for February 1900, a century year
        // not divisible by 400, and 29 for February 2000.
        Assert.Equal(days, Game.Find("TimeBox/Day/Viewport/Content").GetComponentsInChildren<Text>().Length);
    }
}
