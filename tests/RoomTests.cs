/*
 * Drives the chat room as a third seeded user (uid 900003), joining room 1 alongside 900001 and
 * 900002. The tests cover the map with its points and avatars, the details panel, text and voice
 * messages, recalls, system rows, the row limit and a failed join. Most tests call Enter. Tests
 * that must act before or during the join boot and log in by hand. Other users act through the
 * server's "as <uid> <route> [args]" command. Checks wait with Game.Until on UI paths or server
 * replies, then read the chat rows under Rows by sibling index.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomTests
{
    const string Panel = "Canvas/ChatRoomPanel/";
    const string Input = Panel + "content/InputField/";
    /// <summary>
    /// Rows is the content that holds one child per chat row, in display order.
    /// </summary>
    const string Rows = Panel + "content/ShowTextField/Viewport/Content";

    // Lily (room 2) joins 小美 (900001) and 阿杰 (900002) in room 1.
    static void Enter() => Game.EnterRoom("13900000003", 3);

    /// <summary>
    /// Indexes by sibling order, so a trimmed or replaced row changes what Row(i) returns.
    /// </summary>
    static Transform Row(int i) => Game.Find(Rows).transform.GetChild(i);
    static int RowCount => Game.Find(Rows).transform.childCount;
    // A lookup that makes nothing (Transform.Find makes what it misses).
    static Transform Child(Transform t, string name) => t.Cast<Transform>().FirstOrDefault(c => c.name == name);

    [Fact]
    public void J25_JoinOpensMapWithPointsAvatarsNameTagsAndFollowingHead()
    {
        Enter();
        // chatRoomId is kept as a string.
        Assert.Equal("1", StaticData.chatRoomId);
        Assert.False(Game.Shown(Panel + "BoxTop/ProgressBar"));
        // After loading, the progress bar is hidden but its image is left full.
        Assert.Equal(1f, Game.Find(Panel + "BoxTop/ProgressBar/Image").GetComponent<Image>().fillAmount);
        // The map has six interaction points under AllPos.
        Assert.Equal(6, Game.Find("Map/AllPos").transform.childCount);
        var avatars = MapManage.GetInstance().m_CharacterManage.GetAllPlayer();
        // Name tags follow the order in which users joined.
        Assert.Equal(new[] { "小美", "阿杰", "Lily" }, avatars.Select(a => a.transform.Find("Armature/Hips/CharactrtUICanvas(Clone)/TxtNick").GetComponent<Text>().text));
        // Each avatar's parent is a point, and that point's parent is AllPos.
        Assert.All(avatars, a => Assert.Equal("AllPos", a.transform.parent.parent.name));
        Game.Until(() => Game.Shown("Canvas/ScnenFollow/PlayerIconFollow/Player"));
        Transform icon = Game.Find("Canvas/ScnenFollow/PlayerIconFollow/Player").transform;
        // The head icon's position before the move lets the test show that it follows the avatar.
        Vector3 at = icon.localPosition;
        Player.Tap("Map");
        Player.Tap("Map/AllPos/4/UICanvas/Button");
        // 900003 is this test's own user.
        Game.Until(() => MapManage.GetInstance().m_CharacterManage.GetCharacterOfUID("900003").PosId == "4");
        Player.Wait(1);
        Assert.NotEqual(at, icon.localPosition);
        // The camera orbits the new point from 3.5 in front of it.
        var orbit = Camera.main.GetComponent<TouchCameraCtrl>();
        // The distance is compared to two decimal places.
        Assert.Equal(3.5f, Vector3.Distance(orbit.transform.position, orbit.target.position), 2);
        // No Canvas/BG exists. The background loads into ChatSceneManager's bg RawImage instead.
        Assert.Null(Game.Find("Canvas/BG"));
        Game.Until(() => ChatSceneManager.GetSingleton().bg.texture != null);
    }

    [Fact]
    public void J26_DetailsShowRoomBannersThatTurnAndMemberHeadsThatOpenProfiles()
    {
        Enter();
        const string Details = "Canvas/ChatRoomDetailsPanel/", Banners = Details + "BottomDetails/ScrollView/Content";
        Player.Tap(Panel + "BoxTop/BtnMore");
        // Waits for the member count, the background and three banners, including the third
        // banner's image.
        Game.Until(() => Game.Text(Details + "BottomDetails/RoomNumberCount") == "3" && Game.Find(Details + "ImgBG").GetComponent<RawImage>().texture != null
            && Game.Find(Banners)?.transform.childCount == 3 && Game.Find(Banners).transform.GetChild(2).Find("RawImage").GetComponent<RawImage>().texture != null);
        Assert.Equal("星空咖啡馆", Game.Text(Details + "BottomDetails/ChatRoomName"));
        Assert.Equal("来喝杯咖啡，聊聊今天的故事吧", Game.Text(Details + "BottomDetails/IntroductionContent"));
        Assert.Equal("3", Game.Text(Details + "BottomDetails/RoomNumberCount"));
        Assert.Equal("星空咖啡馆", Game.Text(Panel + "BoxTop/Title"));
        var content = Game.Find(Banners).GetComponent<RectTransform>();
        Game.Until(() => content.anchoredPosition == Vector2.zero); // the first banner
        // One banner turn has passed after 3.6 seconds.
        Player.Wait(3.6f);
        // Each turn puts the next banner where the first one started; after the last, the first comes back.
        Assert.Equal(-((RectTransform)content.GetChild(1)).anchoredPosition, content.anchoredPosition);
        Player.Wait(6f);
        Assert.Equal(Vector2.zero, content.anchoredPosition);
        Transform heads = Game.Find(Details + "BottomDetails/HeadPanel/View/PeopleInformation").transform;
        Assert.Equal(new[] { "小美", "阿杰", "Lily" }, Enumerable.Range(0, 3).Select(i => heads.GetChild(i).Find("TxtName").GetComponent<Text>().text));
        // Head 1 is the second member, 900002.
        Player.Tap(Details + "BottomDetails/HeadPanel/View/PeopleInformation/1/ImgHead");
        Game.Until(() => Game.Find("ChatSceneModelNode/Knight(Clone)") != null);
        Assert.True(Game.Shown("Canvas/UserDisplayView"));
        Assert.False(Game.Shown("Canvas/ChatRoomDetailsPanel"));
    }

    [Fact]
    public void J27_TextFromSendOrDoneMakesMirroredOwnRowsAndAFadingBubble()
    {
        Enter();
        Player.Type(Input + "InputField", "你好");
        Player.Tap(Input + "send");
        Game.Until(() => RowCount == 1);
        Player.Type(Input + "InputField", "大家好");
        // Done on the keyboard sends just as the send button does.
        Player.Done();
        Game.Until(() => RowCount == 2);
        Assert.Equal(new[] { "你好", "大家好" }, new[] { 0, 1 }.Select(i => Row(i).Find("TextAndBG/Text").GetComponent<Text>().text));
        // Own rows are mirrored with an x scale of -1.
        Assert.Equal(-1, Row(1).localScale.x);
        // The input field is cleared after each send.
        Assert.Equal("", Game.Find(Input + "InputField").GetComponent<InputField>().text);
        // The bubble's parent is the name-tag canvas on my own avatar.
        Transform tag = MapManage.GetInstance().m_CharacterManage.GetPlayerofIndex(StaticData.userId).transform.Find("Armature/Hips/CharactrtUICanvas(Clone)");
        // Waits until the 3D bubble shows the latest message, not the first.
        Game.Until(() => Child(tag, "TalkInfo3D(Clone)")?.Find("TextAndBG/Text").GetComponent<Text>().text == "大家好");
        var bubble = Child(tag, "TalkInfo3D(Clone)").GetComponent<CanvasGroup>();
        // After 3.5 seconds, the row's head image has loaded and the bubble is partway through
        // fading.
        Player.Wait(3.5f);
        Assert.NotNull(Row(1).GetComponent<CreateChatInfo>().pic.texture);
        Assert.InRange(bubble.alpha, 0.1f, 0.9f);
        // The bubble is removed once it fades.
        Game.Until(() => Child(tag, "TalkInfo3D(Clone)") == null);
    }

    [Fact]
    public void J28_HoldingTheVoiceButtonSendsAVoiceRowThatPlays()
    {
        Enter();
        // A 2.5-second hold gives a row labelled 2''.
        Player.Hold(Input + "TogVoice/BtnVoice", 2.5f);
        Game.Until(() => RowCount == 1);
        Assert.Equal("2''", Row(0).GetComponent<CreateChatInfo>().voiceText.text);
        // Tapping the row's text background plays its voice clip.
        Player.Tap(Rows + "/0/TextAndBG/TextBG");
        Assert.True(Row(0).GetComponent<AudioSource>().isPlaying);
    }

    [Theory]
    [InlineData(0.5f, 0, "正在录音:0 S")]
    [InlineData(40f, 1, "正在录音:30 S")]
    public void Voice_RecordsAtLeastOneAndAtMostThirtySeconds(float seconds, int rows, string shown)
    {
        Enter();
        Player.Hold(Input + "TogVoice/BtnVoice", seconds);
        // The recording label keeps its last text after release, though its image is hidden.
        Assert.Equal(shown, Game.Text(Input + "InputField/Image/Text"));
        Assert.False(Game.Shown(Input + "InputField/Image"));
        Player.Wait(1);
        Assert.Equal(rows, RowCount);
        Assert.Equal(0, Microphone.GetPosition(null)); // the microphone is off
    }

    [Fact]
    public void J29_LongPressOnOwnRowRecallsItInPlace()
    {
        Enter();
        Player.Type(Input + "InputField", "说错了");
        Player.Tap(Input + "send");
        Game.Until(() => RowCount == 1);
        // A message from another user follows my own.
        Game.Server.Command("as 900001 room/sendMsg [\"后面\"]");
        Game.Until(() => RowCount == 2);
        // Another user's row is not mirrored and can't be recalled.
        Assert.Equal(1, Row(1).localScale.x);
        // Holding another user's row opens no confirm.
        Player.Hold(Rows + "/1/TextAndBG/TextBG", 2);
        Assert.False(Game.Shown("Canvas/PopViewConfirm"));
        Player.Hold(Rows + "/0/TextAndBG/TextBG", 2);
        Assert.Equal("确定撤回选中的消息？", Game.Text("Canvas/PopViewConfirm/Txt"));
        Player.Tap("Canvas/PopViewConfirm/BtnSure");
        Game.Until(() => Row(0).name == "WithDrawMessage(Clone)");
        // The recall row names the user who recalled the message.
        Assert.Equal("Lily 撤回了一条消息", Row(0).Find("Text").GetComponent<Text>().text);
        // The recalled row is replaced in place, so the row count stays at 2.
        Assert.Equal(2, RowCount);
    }

    [Fact]
    public void J30_SystemMessageMakesASystemRow()
    {
        Enter();
        Game.Server.Command("system 1 欢迎光临");
        Game.Until(() => RowCount == 1);
        // System rows are prefixed with the system-message label.
        Assert.Equal("系统消息 欢迎光临", Row(0).Find("Text").GetComponent<Text>().text);
    }

    [Fact]
    public void ChatList_KeepsTheLatest100MessagesButEverySystemRow()
    {
        Enter();
        Game.Server.Command("system 1 开场");
        // One system row plus 101 messages makes 102 rows. Keeping the latest 100 messages plus
        // the system row leaves 101: the system row at 0, m1 at 1 and m100 at 100, with m0
        // dropped.
        for (int i = 0; i < 101; i++) Game.Server.Command("as 900001 room/sendMsg [\"m" + i + "\"]");
        Game.Until(() => RowCount == 101 && Row(100).Find("TextAndBG/Text").GetComponent<Text>().text == "m100");
        // One more frame shows that the count holds after trimming.
        Player.Step();
        Assert.Equal(101, RowCount);
        // The system row uses the WithDrawMessage prefab and stays first.
        Assert.Equal("WithDrawMessage(Clone)", Row(0).name);
        Assert.Equal("m1", Row(1).Find("TextAndBG/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void Recall_ReplacesOnlyTheRowWithThatMsgId()
    {
        Enter();
        foreach (string text in new[] { "一", "二", "三" }) Game.Server.Command("as 900001 room/sendMsg [\"" + text + "\"]");
        Game.Until(() => RowCount == 3);
        // Recalls the middle row by its messageId, read from CreateChatInfo.
        Game.Server.Command("as 900001 room/withdrawMsg [\"" + Row(1).GetComponent<CreateChatInfo>().messageId + "\"]");
        Game.Until(() => Row(1).name == "WithDrawMessage(Clone)");
        Assert.Equal("小美 撤回了一条消息", Row(1).Find("Text").GetComponent<Text>().text);
        Assert.Equal(new[] { "一", "三" }, new[] { 0, 2 }.Select(i => Row(i).Find("TextAndBG/Text").GetComponent<Text>().text));
    }

    [Fact]
    public void Recall_OfAMessageSentBeforeIJoinedChangesNothing()
    {
        Game.Boot();
        Game.Login("13900000003");
        // The message is sent before this user joins, and its msgId is taken from the server
        // reply's result.
        string msgId = (string)Newtonsoft.Json.Linq.JObject.Parse(Game.Server.Command("as 900001 room/sendMsg [\"早\"]"))["result"]["msgId"];
        Game.Until(() => Game.Shown(Game.Room1));
        Player.Tap(Game.Room1);
        Game.Until(() => MapManage.GetInstance()?.m_NowMap != null);
        // Recalling a message this client never received must throw nothing and add no row.
        Assert.Empty(Game.Exceptions(() =>
        {
            Game.Server.Command("as 900001 room/withdrawMsg [\"" + msgId + "\"]");
            Player.Wait(0.5f);
        }));
        Assert.Equal(0, RowCount);
    }

    [Fact]
    public void J25_FailedJoinGoesBackHome()
    {
        Game.Boot();
        Game.Login("13900000003");
        // Room 1 is ended before the tap, so the join fails.
        Game.Server.Command("end 1");
        Game.Until(() => Game.Shown(Game.Room1));
        Player.Tap(Game.Room1);
        // A failed join sets quitRoom to 1 and shows the home room list again.
        Game.Until(() => StaticData.quitRoom == 1 && Game.Shown(Game.Room1));
        Assert.Null(Player.Find("Canvas/ChatRoomPanel"));
        Assert.False(Game.Shown(Game.View + "GuidePanel"));
    }
}
