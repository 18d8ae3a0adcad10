// Jobs J23 and J24 inside a room: connection lost and back (token login, then the room is joined again), drop line.
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class RoomSessionTests
{
    const string Overlay = "Canvas/UINetReconnect/GameObject", Pop = "Canvas/PopViewCommon/";

    // 小美 (900001) logs in and taps room 1, where she and 阿杰 (900002) sit; steps until both avatars stand.
    static SceneCharacter Avatar(string id) => MapManage.GetInstance()?.m_CharacterManage.GetCharacterOfUID(id);

    [Fact]
    public void J23_InRoomConnectionLostAndBackLogsInAndRejoins()
    {
        Game.EnterRoom();
        SceneCharacter before = Avatar("900001");
        Game.Server.Stop();
        Game.Until(() => Game.Shown(Overlay));
        Assert.DoesNotContain("online", Game.Server.Command("users"));
        Game.Server.Start(Game.Server.TcpPort, Game.Server.HttpPort);
        Game.Until(() => !Game.Shown(Overlay) && Avatar("900001") != null && Avatar("900001") != before && Avatar("900002") != null);
        Assert.Contains("小美 model=frey0 room=1 point=0 online", Game.Server.Command("users"));
        Assert.Equal(2, MapManage.GetInstance().m_CharacterManage.GetAllPlayer().Length);
        Assert.True(Game.Shown("Canvas/ChatRoomPanel") && NetReconnect.IsLogin);
    }

    [Fact]
    public void J24_InRoomDropLineShowsMessageThenPhonePanel()
    {
        Game.EnterRoom();
        using var other = new TcpClient("127.0.0.1", Game.Server.TcpPort);
        string line = "{\"route\":\"login/tokenLogin\",\"args\":[\"13900000001\",\"" + PlayerPrefs.GetString("token") + "\"]}\n";
        other.GetStream().Write(Encoding.UTF8.GetBytes(line));
        Game.Until(() => Game.Shown(Pop));
        Assert.Equal("您的账号已在其他设备登录", Game.Text(Pop + "Txt"));
        Player.Tap(Pop + "Btn");
        Game.Until(() => Game.Shown(Game.View + "LoginView/NumberPanel"));
        Assert.False(Game.Shown(Game.View + "GuidePanel") || Game.Shown(Game.View + "HomeView") || Game.Find("Canvas/ChatRoomPanel") != null);
        Assert.False(NetReconnect.IsLogin); // a later reconnect must not log the kicked client back in
    }

    // A token the server no longer knows (a new server): the reply's message, then scene 0 with the phone panel.
    [Fact]
    public void InRoomReconnect_TokenRejected()
    {
        Game.EnterRoom();
        int tcp = Game.Server.TcpPort, http = Game.Server.HttpPort;
        Game.Server.Stop();
        Game.Server = new GameServer { Log = _ => { } };
        Game.Server.Start(tcp, http);
        Game.Until(() => Game.Shown(Pop));
        Assert.Equal("登录已失效，请重新登录", Game.Text(Pop + "Txt"));
        Assert.False(Game.Shown(Overlay) || NetReconnect.IsLogin);
        Player.Tap(Pop + "Btn");
        Game.Until(() => Game.Shown(Game.View + "LoginView/NumberPanel"));
    }
}
