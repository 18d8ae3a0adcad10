// Jobs J19-J24: fan and follow lists, another user's profile, QQ group and version popups, log out, reconnect, drop line.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SessionTests
{
    const string My = Game.View + "HomeView/PersonalCenter/BottomDetails/";
    const string Fans = Game.View + "FanListView/", Watch = Game.View + "WatchListView/", Display = Game.View + "UserDisplayView/";
    const string Rows = "Scroll View/Viewport/Content/";
    const string Overlay = "Canvas/UINetReconnect/GameObject";

    // Logs 小美 (900001: fans 阿杰 and Lily, follows 阿杰) in and opens My; extraFans more seeded users follow her.
    static void LoginToMy(int extraFans = 0)
    {
        // The default boot runs only with no extra fans. Otherwise the seed data.json gets users
        // 910001 through 910000+n, each following 900001. For example, i = 7 gives id 910007 and
        // phone 13910000007. The file is written to DataPath, and the server restarts from it.
        Game.Boot(extraFans == 0);
        if (extraFans > 0)
        {
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            for (int i = 1; i <= extraFans; i++)
                ((JArray)data["users"]).Add(new JObject { ["id"] = (910000 + i).ToString(), ["phone"] = "139100" + i.ToString("D5"), ["name"] = "粉丝" + i, ["follows"] = new JArray("900001") });
            string file = Path.Combine(Player.DataPath, "data.json");
            File.WriteAllText(file, data.ToString());
            // The ports are kept so the new server listens where the client connects.
            int tcp = Game.Server.TcpPort, http = Game.Server.HttpPort;
            Game.Server.Stop();
            Game.Server = new GameServer(file) { Log = _ => { } };
            Game.Server.Start(tcp, http);
            // Player restarts after the server is replaced.
            Player.Start();
        }
        Game.Login();
        Game.Until(() => Game.Shown(Game.View + "HomeView/HomePanel"));
        Player.Tap(Game.View + "HomeView/HomeBorder/BottomBox/My");
        Game.Until(() => Game.Text(My + "ImgTop/NameBox/Mask/TxtName") == "小美");
    }

    /// <summary>
    /// The end row shows EndText, while other rows show the card's name text.
    /// </summary>
    static string Row(string list, int i) => Game.Shown(list + Rows + i + "/EndText") ? Game.Text(list + Rows + i + "/EndText") : Game.Text(list + Rows + i + "/NotEnd/Card/Text");
    static int RowCount(string list) => Game.Find(list + Rows).transform.childCount;
    /// <summary>
    /// The sprite names encode state: _1 is off, _2 is on.
    /// </summary>
    static string Sprite(string button) => Game.Find(Display + "RightItem/" + button).GetComponent<Image>().sprite.name;
    static string Users() => Game.Server.Command("users");

    [Fact]
    public void J19_FanAndFollowListsPageAndRemoveAfterConfirm()
    {
        // 25 extra fans plus 2 seeded ones give 27. The first page holds 20 rows, with the newest
        // fan first.
        LoginToMy(25);
        Player.Tap(My + "ImgTop/TxtFans");
        Game.Until(() => RowCount(Fans) == 20 && Game.Text(Fans + "TopBox/Title") == "粉丝(27)");
        Assert.Equal("粉丝25", Row(Fans, 0));
        // A long drag loads the next page, which holds the last 7 rows.
        Player.Drag(Fans + "Scroll View", 0, 5000);
        Game.Until(() => RowCount(Fans) == 27);
        Assert.Equal("阿杰", Row(Fans, 26));

        Player.Tap(Fans + Rows + "0/NotEnd/Card/BtnFan");
        Assert.Equal("是否确认移除粉丝?", Game.Text(Game.View + "PopViewConfirm/Txt"));
        Player.Tap(Game.View + "PopViewConfirm/BtnSure");
        // After the removal there are 26 fans at rows 0 to 25, and the end row sits at 26.
        Game.Until(() => Game.Text(Fans + "TopBox/Title") == "粉丝(26)" && Row(Fans, 26) == "没有更多粉丝");
        Assert.Equal("粉丝24", Row(Fans, 0));
        // The server's fan list for 900001 no longer holds 910025.
        Assert.DoesNotContain("910025", Game.Server.Command("as 900001 user/userFans [0,1,50]"));

        Player.Tap(Fans + "TopBox/BtnBack");
        Player.Tap(My + "ImgTop/TxtAttention");
        Game.Until(() => Game.Shown(Watch + Rows + "0/NotEnd") && Row(Watch, 0) == "阿杰");
        Player.Tap(Watch + Rows + "0/NotEnd/Card/BtnFan");
        Assert.Equal("是否确认移除好友?", Game.Text(Game.View + "PopViewConfirm/Txt"));
        Player.Tap(Game.View + "PopViewConfirm/BtnSure");
        // With the only follow removed, the list shows its empty row and a count of 0.
        Game.Until(() => Row(Watch, 0) == "没有关注" && Game.Text(Watch + "TopBox/Title") == "关注(0)");
    }

    [Fact]
    public void J20_AnotherUsersProfileFollowLikeAndBack()
    {
        LoginToMy();
        Player.Tap(My + "ImgTop/TxtFans");
        // Waits for row 1 as well, so the list is complete before row 0 is tapped.
        Game.Until(() => Game.Shown(Fans + Rows + "1/NotEnd") && Row(Fans, 0) == "Lily");
        Player.Tap(Fans + Rows + "0/NotEnd");
        Assert.False(Game.Shown(Game.View + "FanListView"));
        // The profile loads exactly one model under ChatSceneModelNode.
        Game.Until(() => Game.Find("ChatSceneModelNode").transform.childCount == 1 && Game.Find("ChatSceneModelNode").transform.GetChild(0).name.StartsWith("defaultFemale"));
        // 900003 starts neither followed nor liked.
        Assert.Equal(("watchSprite_1", "likeSprite_1"), (Sprite("Attention"), Sprite("Like")));

        Player.Tap(Display + "RightItem/Attention");
        Game.Until(() => Sprite("Attention") == "watchSprite_2");
        Player.Tap(Display + "RightItem/Like");
        Game.Until(() => Sprite("Like") == "likeSprite_2");
        // isFans is 1 because 900003 follows 900001.
        Assert.Contains("\"isFollow\":1,\"isFans\":1,\"isGood\":1", Game.Server.Command("as 900001 user/userInfo [\"900003\",1]"));
        Player.Tap(Display + "RightItem/Like");
        Game.Until(() => Sprite("Like") == "likeSprite_1");
        Player.Tap(Display + "RightItem/Attention");
        Game.Until(() => Sprite("Attention") == "watchSprite_1");
        // Undoing both taps clears the follow and like flags on the server, while isFans stays 1.
        Assert.Contains("\"isFollow\":0,\"isFans\":1,\"isGood\":0", Game.Server.Command("as 900001 user/userInfo [\"900003\",1]"));

        Player.Tap(Display + "BtnBack");
        Assert.True(Game.Shown(Game.View + "FanListView") && !Game.Shown(Game.View + "UserDisplayView"));
        // From the follow list (from 2) the state comes from the server: 小美 follows 阿杰.
        Player.Tap(Fans + "TopBox/BtnBack");
        Player.Tap(My + "ImgTop/TxtAttention");
        Game.Until(() => Game.Shown(Watch + Rows + "0/NotEnd"));
        Player.Tap(Watch + Rows + "0/NotEnd");
        // The followed state is shown as on.
        Game.Until(() => Sprite("Attention") == "watchSprite_2");
    }

    [Fact]
    public void J21_QQGroupCopyAndVersionPopup()
    {
        LoginToMy();
        string pop = Game.View + "PopViewQQFeedback/";
        Player.Tap(My + "ImgBottom/QQFeedback");
        Assert.True(Game.Shown(pop));
        Assert.Equal("官方2群 : 987654321", Game.Text(pop + "Window/" + Rows + "1/QQCode/Text"));
        // Only the first group row shows the icon.
        Assert.True(Game.Shown(pop + "Window/" + Rows + "0/QQCode/icon") && !Game.Shown(pop + "Window/" + Rows + "1/QQCode/icon"));
        Player.Tap(pop + "Window/" + Rows + "1/BtnCopy");
        // Copy puts only the group number on the system clipboard.
        Assert.Equal("987654321", GUIUtility.systemCopyBuffer);
        // The copy toast is fully visible at once and faded out after 1.5 seconds.
        Assert.Equal(1f, Game.Find(pop + "CopySuccess").GetComponent<CanvasGroup>().alpha);
        Player.Wait(1.5f);
        Assert.Equal(0f, Game.Find(pop + "CopySuccess").GetComponent<CanvasGroup>().alpha);
        Player.Tap(pop + "Window/BtnBack");
        Assert.False(Game.Shown(pop));

        Player.Tap(My + "ImgBottom/VersionInformation");
        Assert.True(Game.Shown(Game.View + "PopViewVersionInformation"));
        Player.Tap(Game.View + "PopViewVersionInformation/TopDetails/BtnBack");
        Assert.False(Game.Shown(Game.View + "PopViewVersionInformation"));

        // J10 from My: the policy pages, each closed with the back key.
        foreach (var (button, page) in new[] { ("PrivacyPolicy", "PopViewPrivacyPolicy"), ("UserAgreement ", "PopViewUserAgreement") })
        {
            Player.Tap(My + "ImgBottom/" + button);
            Assert.True(Game.Shown(Game.View + page));
            Player.Back();
            Assert.False(Game.Shown(Game.View + page));
            Assert.True(Game.Shown(My + "ImgBottom"));
        }
    }

    [Fact]
    public void J22_LogOutAfterConfirm()
    {
        LoginToMy();
        Player.Tap(My + "ImgBottom/Quit");
        Assert.Equal("是否退出账号?", Game.Text(Game.View + "PopViewConfirm/Txt"));
        // Cancel keeps the token and the home view.
        Player.Tap(Game.View + "PopViewConfirm/BtnCanel");
        Assert.True(PlayerPrefs.HasKey("token") && Game.Shown(Game.View + "HomeView"));
        Player.Tap(My + "ImgBottom/Quit");
        Player.Tap(Game.View + "PopViewConfirm/BtnSure");
        // Logging out clears the saved token and phone, the static user data and the login flag.
        Assert.False(PlayerPrefs.HasKey("token") || PlayerPrefs.HasKey("userPhone"));
        Assert.Equal(("", "", false), (StaticData.userId, StaticData.modelKey, NetReconnect.IsLogin));
        Assert.True(Game.Shown(Game.View + "LoginView/NumberPanel") && !Game.Shown(Game.View + "HomeView"));
        // The server drops the session afterwards, not at once.
        Game.Until(() => !Users().Contains("online"));
    }

    [Fact]
    public void J23_ConnectionLostAndBackLogsInAgainWithSavedToken()
    {
        Game.Boot();
        Game.Login();
        // The token is kept to show that the reconnect reuses it.
        string token = StaticData.token;
        Game.Server.Stop();
        Game.Until(() => Game.Shown(Overlay));
        // The server restarts on the same ports, so the client can reconnect.
        Game.Server.Start(Game.Server.TcpPort, Game.Server.HttpPort);
        Game.Until(() => !Game.Shown(Overlay) && Users().Contains("小美 model=frey0 online"));
        Assert.Equal((token, "900001"), (PlayerPrefs.GetString("token"), StaticData.userId));
        Assert.True(Game.Shown(Game.View + "HomeView") && NetReconnect.IsLogin);
    }

    [Fact]
    public void J24_DropLineShowsMessageThenPhonePanel()
    {
        Game.Boot();
        Game.Login();
        // A second client logs in over raw TCP with the same phone and token, sent as one
        // newline-ended JSON line, which makes the server drop the first client.
        using var other = new TcpClient("127.0.0.1", Game.Server.TcpPort);
        var line = new JObject { ["route"] = "login/tokenLogin", ["args"] = new JArray(PlayerPrefs.GetString("userPhone"), PlayerPrefs.GetString("token")) };
        other.GetStream().Write(Encoding.UTF8.GetBytes(line.ToString(Newtonsoft.Json.Formatting.None) + "\n"));
        Game.Until(() => Game.Shown(Game.View + "PopViewCommon"));
        Assert.Equal("您的账号已在其他设备登录", Game.Text(Game.View + "PopViewCommon/Txt"));
        Player.Tap(Game.View + "PopViewCommon/Btn");
        Game.Until(() => Game.Shown(Game.View + "LoginView/NumberPanel"));
        Assert.False(Game.Shown(Game.View + "GuidePanel") || Game.Shown(Game.View + "HomeView") || NetReconnect.IsLogin);
    }

    // NetReconnect: before login a reconnect only hides the overlay; a token the server no longer knows ends on the phone panel.
    [Fact]
    public void Reconnect_NotLoggedInOrTokenRejected()
    {
        Game.Boot();
        // Before login, the overlay object exists but is hidden.
        Game.Until(() => Game.Shown(Game.View + "GuidePanel") && Game.Find(Overlay) != null && !Game.Shown(Overlay));
        Game.Server.Stop();
        Game.Until(() => Game.Shown(Overlay));
        Game.Server.Start(Game.Server.TcpPort, Game.Server.HttpPort);
        Game.Until(() => !Game.Shown(Overlay));
        Player.Wait(1);
        // A reconnect before login logs no one in.
        Assert.True(Game.Shown(Game.View + "GuidePanel") && !Users().Contains("online"));

        Game.Login();
        int tcp = Game.Server.TcpPort, http = Game.Server.HttpPort;
        Game.Server.Stop();
        // A fresh GameServer does not know the old token, so the token login is rejected.
        Game.Server = new GameServer { Log = _ => { } };
        Game.Server.Start(tcp, http);
        Game.Until(() => Game.Shown(Game.View + "PopViewCommon"));
        Assert.Equal("登录已失效，请重新登录", Game.Text(Game.View + "PopViewCommon/Txt"));
        Assert.True(Game.Shown(Game.View + "LoginView/NumberPanel") && !Game.Shown(Game.View + "HomeView") && !Game.Shown(Overlay));
        Assert.False(NetReconnect.IsLogin);
    }

    // MainSceneManager's back key: the profile goes back to its list, the list to My; nothing while a popup is open.
    [Fact]
    public void BackKey_ProfileThenListButNotUnderAPopup()
    {
        LoginToMy();
        Player.Tap(My + "ImgTop/TxtFans");
        Game.Until(() => Game.Shown(Fans + Rows + "0/NotEnd"));
        Player.Tap(Fans + Rows + "0/NotEnd");
        // Back from the profile returns to the fan list.
        Player.Back();
        Assert.True(Game.Shown(Game.View + "FanListView") && !Game.Shown(Game.View + "UserDisplayView"));
        Player.Tap(Fans + Rows + "0/NotEnd/Card/BtnFan");
        // Back does nothing while the confirm popup is open.
        Player.Back();
        Assert.True(Game.Shown(Game.View + "PopViewConfirm") && Game.Shown(Game.View + "FanListView"));
        Player.Tap(Game.View + "PopViewConfirm/BtnCanel");
        Player.Back();
        Game.Until(() => Game.Shown(My) && !Game.Shown(Game.View + "FanListView"));
        // Counting "id" fields in the server reply shows both fans remain after the cancelled
        // removal.
        Assert.Equal(2, Game.Server.Command("as 900001 user/userFans [0,1,20]").Split("\"id\"").Length - 1);
    }
}
