// J31-J37: actions, interaction points, others joining and leaving, a profile from a chat head, leaving the room,
// the room's end and the chat box size; in room 1 as 900001 (小美, point 0) with the seeded 900002 (阿杰, point 1).
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomActionTests
{
    /// <summary>
    /// Motion is the button that opens the action picker.
    /// </summary>
    const string Room = "Canvas/ChatRoomPanel/", Motion = Room + "content/InputField/BtnMotion";
    /// <summary>
    /// Picker holds one toggle and one scroll content per tab: All, One and Two. People is the
    /// content of the person list that a two-person action opens.
    /// </summary>
    const string Picker = Room + "ActionSelect/SelectPanel/", People = "Canvas/SelectPlayer/Scroll View/Viewport/Content";
    const string Pop = "Canvas/PopViewCommon", Profile = "Canvas/UserDisplayView/";

    /// <summary>
    /// Game.EnterRoom returns before the avatars are loaded. The wait for both animator controllers
    /// keeps later checks on poses and points from reading null.
    /// </summary>
    static void EnterRoom()
    {
        Game.EnterRoom();
        Game.Until(() => Anim("900001") != null && Anim("900002") != null);
    }

    /// <summary>
    /// Avatar yields null while MapManage has no instance or the uid has no character, so it can
    /// sit inside Until predicates during loading.
    /// </summary>
    static SceneCharacter Avatar(string id) => MapManage.GetInstance()?.m_CharacterManage.GetCharacterOfUID(id);
    /// <summary>
    /// The animator controller's name serves as the avatar's current pose or action. It is null
    /// while the avatar or its controller is missing.
    /// </summary>
    static string Anim(string id) => Avatar(id)?.GetComponent<Animator>().runtimeAnimatorController?.name;
    /// <summary>
    /// Point(n) is the nth entry of the current map's interaction info, which these tests treat as
    /// the point whose id is n.
    /// </summary>
    static InteractionPos Point(int id) => MapManage.GetInstance().m_NowMap.GetInteractionInfo("")[id];
    /// <summary>
    /// Counts the rows in one tab's content. It is used to wait for the picker to fill and to check
    /// per-tab counts.
    /// </summary>
    static int Actions(string tab) => Game.Find(Picker + "ActionPanel/" + tab + "/Viewport/Content").transform.childCount;
    static Vector3 CameraAt => Camera.main.GetComponent<TouchCameraCtrl>().target.position; // where the camera looks
    /// <summary>
    /// The server's room listing contains uid@point entries; for example, "900001@2" appears after
    /// a move to point 2.
    /// </summary>
    static string Rooms => Game.Server.Command("rooms");

    // Opens the picker on a tab and taps its action at index; a two-person action then waits for the person list.
    static void PickAction(string tab, int index)
    {
        Player.Tap(Motion);
        // The picker fills after it opens, so a tap on a row before any tab has rows would hit
        // nothing.
        Game.Until(() => Actions("All") + Actions("One") + Actions("Two") > 0);
        Player.Tap(Picker + "Toggles/" + tab);
        // Rows are named by their index under the tab's content.
        Player.Tap(Picker + "ActionPanel/" + tab + "/Viewport/Content/" + index);
    }

    /// <summary>
    /// Waits for the home view to show and the room panel to be destroyed, so that checks on server
    /// state run only after leaving.
    /// </summary>
    static void ToHome() => Game.Until(() => Game.Shown(Game.View + "HomeView") && Game.Find(Room) == null);

    [Fact]
    public void J31_ActionPickerTabsAndOneAndTwoPersonActions()
    {
        EnterRoom();
        PickAction("One", 0); // 挥手 (type 0): sent at once, I play it, then my point's animation again
        // The seeded action list has two one-person actions.
        Assert.Equal(2, Actions("One"));
        Game.Until(() => Anim("900001") == "anim_wave");
        // The other avatar keeps its own point's pose while mine waves.
        Assert.Equal("sit", Anim("900002"));
        // When the action ends, my avatar returns to the pose of point 0.
        Game.Until(() => Anim("900001") == "stand");

        // The camera target is recorded so the test can show that a two-person action moves it.
        Vector3 camera = CameraAt;
        PickAction("Two", 0); // 拥抱 (type 1): the person list (everyone but me), then both play it
        Assert.Equal(2, Actions("Two"));
        // The list holds everyone but me, so with two people in the room it has exactly one row.
        Game.Until(() => Game.Shown("Canvas/SelectPlayer") && Game.Find(People).transform.childCount == 1);
        Assert.Equal("阿杰", Game.Text(People + "/0/NotEnd/Card/Text"));
        Player.Tap(People + "/0/NotEnd");
        Game.Until(() => Anim("900001") == "anim_hug_a" && Anim("900002") == "anim_hug_b");
        Game.Until(() => CameraAt != camera);
        // Each avatar returns to its own point's pose: stand at point 0, sit at point 1.
        Game.Until(() => Anim("900001") == "stand" && Anim("900002") == "sit");
        Player.Tap(Motion);
        Player.Tap(Picker + "Toggles/All");
        Assert.Equal(4, Actions("All")); // filled once, though opened three times
    }

    [Fact]
    public void ActionTypesOtherThanOneAndTwoPersonShowOnlyUnderAllAndAskForAPartner()
    {
        EnterRoom();
        // Three models of types 0, 1 and 2, in the Hashtable shape SetData reads under "models",
        // replace the seeded actions.
        var models = new ArrayList();
        foreach (int type in new[] { 0, 1, 2 })
            models.Add(new Hashtable { ["id"] = "t" + type, ["name"] = "t", ["type"] = type, ["icon"] = "i.png", ["key"] = "k" + type });
        ChatSceneManager.GetSingleton().m_ActionPicker.SetData(new Hashtable { ["models"] = models });
        Player.Tap(Motion);
        // Type 0 shows under One and type 1 under Two, while All holds all three, so type 2
        // appears only there.
        foreach (var (tab, count) in new[] { ("Two", 1), ("All", 3), ("One", 1) })
        {
            Player.Tap(Picker + "Toggles/" + tab);
            Assert.Equal(count, Actions(tab));
        }
        // The single One row is type 0, which is sent at once, so no person list appears within
        // half a second.
        Player.Tap(Picker + "ActionPanel/One/Viewport/Content/0");
        Player.Wait(0.5f);
        Assert.False(Game.Shown("Canvas/SelectPlayer"));
        // Index 2 under All is the type 2 model, which opens the person list just as type 1 does.
        PickAction("All", 2);
        Assert.True(Game.Shown("Canvas/SelectPlayer"));
    }

    [Fact]
    public void AnAnimatedIconWhoseFirstFrameFailsStillPlaysTheRest()
    {
        EnterRoom();
        string frame = Game.Server.HttpBase + "/img/action/wave0.png";
        // The icon field is a comma-separated list of frames. Its first entry does not load, and
        // its second is a real frame on the test server's HTTP base.
        var models = new ArrayList { new Hashtable { ["id"] = "a", ["name"] = "a", ["type"] = 0, ["icon"] = "none.png," + frame, ["key"] = "k" } };
        ChatSceneManager.GetSingleton().m_ActionPicker.SetData(new Hashtable { ["models"] = models });
        Player.Tap(Motion);
        Transform icon = Game.Find(Picker + "ActionPanel/All/Viewport/Content").transform.GetChild(0);
        // The mask hides and the RawImage gets a texture only if loading goes on past the failed
        // first frame.
        Game.Until(() => !icon.Find("Mask").gameObject.activeSelf && icon.GetComponent<RawImage>().texture != null);
    }

    [Fact]
    public void J32_TappingAFreePointMovesMyAvatarThereAndTheCameraFollows()
    {
        EnterRoom();
        Player.Tap("Map"); // a touch shows the tips of the free points
        // Each point's tip has its own button under its UICanvas.
        Player.Tap("Map/AllPos/2/UICanvas/Button");
        // PosId is a string. The lean pose shows the avatar took point 2's animation.
        Game.Until(() => Avatar("900001").PosId == "2" && Anim("900001") == "lean");
        // A moved avatar is reparented under the point's transform.
        Assert.Same(Point(2).transform, Avatar("900001").transform.parent);
        Assert.True(Point(2).IsHavePlayer);
        Assert.False(Point(0).IsHavePlayer);
        // The camera target sits m_CameraHeight above the point, and the check allows 0.01 of
        // slack.
        Assert.True(Vector3.Distance(Point(2).transform.position + Vector3.up * Point(2).m_CameraHeight, CameraAt) < 0.01f);
        Assert.Contains("900001@2", Rooms);
    }

    [Fact]
    public void AnothersMoveFreesTheirPointAndLeavesMyCamera()
    {
        EnterRoom();
        Vector3 camera = CameraAt;
        // The server command "as <uid> <route> [args]" sends a route as that user; here 900002
        // moves to point 4.
        Game.Server.Command("as 900002 room/clickInteractive [\"4\"]");
        Game.Until(() => Avatar("900002").PosId == "4");
        Assert.Same(Point(4).transform, Avatar("900002").transform.parent);
        Assert.False(Point(1).IsHavePlayer);
        // Another user's move leaves my camera target where it was.
        Assert.Equal(camera, CameraAt);
    }

    [Fact]
    public void J33_OthersJoinAndLeaveTheMapAndThePersonList()
    {
        EnterRoom();
        // The seeded user 900002 leaves through the server, not the client.
        Game.Server.Command("as 900002 room/quitRoom");
        Game.Until(() => Avatar("900002") == null);
        Assert.False(Point(1).IsHavePlayer);
        PickAction("Two", 0);
        Player.Wait(0.2f);
        // Nothing changes on screen to wait for, so a short wait precedes the check that the
        // person list is empty.
        Assert.Equal(0, Game.Find(People).transform.childCount);
        Player.Tap("Canvas/SelectPlayer/TopBox/BtnBack");

        // The same user joins room 1 again, and his avatar and list row must come back.
        Game.Server.Command("as 900002 room/joinRoom [\"1\"]");
        Game.Until(() => Anim("900002") != null);
        // The name tag is a Text on a canvas under the avatar's Hips bone.
        Assert.Equal("阿杰", Avatar("900002").transform.Find("Armature/Hips/CharactrtUICanvas(Clone)/TxtNick").GetComponent<Text>().text);
        PickAction("Two", 0);
        Game.Until(() => Game.Find(People).transform.childCount == 1);
        Assert.Equal("阿杰", Game.Text(People + "/0/NotEnd/Card/Text"));
    }

    [Fact]
    public void SomeoneWhoLeavesWhileTheMapLoadsIsNotPlaced()
    {
        // Boots and logs in by hand instead of EnterRoom, so the test can act after the user list
        // arrives and before the map is built.
        Game.Boot();
        Game.Login();
        Game.Until(() => Game.Shown(Game.Room1));
        Player.Tap(Game.Room1);
        // Waits for both users to be queued in preloadPlayerDataList.
        Game.Until(() => MapManage.GetInstance()?.preloadPlayerDataList?.Count == 2);
        // 900002 leaves while the map is still loading.
        Game.Server.Command("as 900002 room/quitRoom");
        Game.Until(() => MapManage.GetInstance().m_NowMap != null && Avatar("900001") != null);
        // The one-second wait gives any late placement of the departed user time to happen.
        Player.Wait(1);
        Assert.Null(Avatar("900002"));
    }

    [Fact]
    public void J34_ChatHeadOpensTheProfileWithFollowAndLike()
    {
        EnterRoom();
        // A message from 900002 creates a chat row that carries his head button.
        Game.Server.Command("as 900002 room/sendMsg [\"你好\"]");
        string row = Room + "content/ShowTextField/Viewport/Content/TalkInfo(Clone)";
        Game.Until(() => Game.Find(row) != null);
        Player.Tap(row + "/RIHead/BtnHead");
        // The profile is ready once its model clone exists under ChatSceneModelNode.
        Game.Until(() => Game.Find("ChatSceneModelNode/Knight(Clone)") != null);
        Assert.True(Game.Shown(Profile));
        Assert.False(Game.Shown(Room));
        Player.Tap(Profile + "RightItem/Attention"); // 小美 follows 阿杰 (data): this unfollows
        Player.Tap(Profile + "RightItem/Like");
        // Polls the server's userInfo for 900002 as seen by 900001 until the follow flag is 0 and
        // the like flag is 1, which means both taps reached the server.
        Game.Until(() => Game.Server.Command("as 900001 user/userInfo [\"900002\",1]") is string s && s.Contains("\"isFollow\":0") && s.Contains("\"isGood\":1"));
        Player.Tap(Profile + "BtnBack");
        Assert.True(Game.Shown(Room));
        // Going back hides both the profile and its model node.
        Assert.False(Game.Shown(Profile) || Game.Shown("ChatSceneModelNode"));
    }

    [Fact]
    public void TappingMyOwnChatHeadOpensNothing()
    {
        EnterRoom();
        Player.Type(Room + "content/InputField/InputField", "hi");
        // My own message gives a row whose head is mine.
        Player.Tap(Room + "content/InputField/send");
        Game.Until(() => Game.Find(Room + "content/ShowTextField/Viewport/Content/TalkInfo(Clone)") != null);
        Player.Tap(Room + "content/ShowTextField/Viewport/Content/TalkInfo(Clone)/RIHead/BtnHead");
        Player.Wait(0.5f);
        Assert.False(Game.Shown(Profile));
        Assert.True(Game.Shown(Room));
    }

    [Fact]
    public void J35_ReturnButtonLeavesTheRoomForHome()
    {
        EnterRoom();
        Player.Tap(Room + "BoxTop/BtnReturn");
        // Pulled up before the first page comes: the list asks for page 1.
        Game.Until(() => Game.Shown(Game.View + "HomeView/HomePanel"));
        // A 1000-unit drag on the home list right after it shows must raise no exception.
        Assert.Empty(Game.Exceptions(() => Player.Drag(Game.View + "HomeView/HomePanel/Scroll View", 0, 1000)));
        ToHome();
        // quitRoom is 1 after a normal leave.
        Assert.Equal(1, StaticData.quitRoom);
        // No entry for 900001 at any point remains on the server.
        Assert.DoesNotContain("900001@", Rooms);
    }

    [Fact]
    public void BackKeyClosesTheActionPickerFirstThenLeavesTheRoom()
    {
        EnterRoom();
        Player.Tap(Motion);
        // The first back closes only the picker, so the server still lists me in the room.
        Player.Back();
        Player.Wait(0.5f);
        Assert.False(Game.Shown(Room + "ActionSelect"));
        Assert.Contains("900001@", Rooms);
        Player.Back();
        ToHome();
        Assert.DoesNotContain("900001@", Rooms);
    }

    [Fact]
    public void J36_RoomEndCountdownWarnsThenClosesToHome()
    {
        EnterRoom();
        // EndSeconds sets the countdown the server announces, which here gives the 60-second text.
        Game.Server.EndSeconds = 60;
        // "end 1" targets room 1.
        Game.Server.Command("end 1");
        Game.Until(() => Game.Shown(Pop) && Game.Text(Pop + "/Txt") == "房间将在60秒后关闭");
        Player.Tap(Pop + "/Btn");
        // Dismissing the warning keeps the room open.
        Assert.True(Game.Shown(Room));
        Game.Server.Command("end 1"); // a second "end" closes it now
        Game.Until(() => Game.Shown(Pop) && Game.Text(Pop + "/Txt") == "房间已关闭");
        Player.Tap(Pop + "/Btn");
        ToHome();
        // After the room closes, the client is no longer marked as logged in.
        Assert.False(NetReconnect.IsLogin);
    }

    [Fact]
    public void J37_SwipesStepTheChatBoxAndATapSetsTheMiddleSize()
    {
        EnterRoom();
        string button = Room + "content/ControlBtn";
        RectTransform box = (RectTransform)Game.Find(Room + "content").transform;
        Image arrow = Game.Find(button + "/Img").GetComponent<Image>();
        // This is the tallest box height: screen height scaled to a 750-wide layout, times 0.88.
        // For example, on a 1080 by 1920 screen: 750 / 1080 × 1920 × 0.88 ≈ 1173.3.
        float tall = 750f / Screen.width * Screen.height * 0.88f;
        // A down swipe shrinks the box to 152. Up swipes step it to 537, then to the tall height,
        // and a further up swipe stays tall. The arrow sprite changes with each step.
        foreach (var (dy, height, sprite) in new[] { (-100f, 152f, "button_up"), (100f, 537f, "button_sf"), (100f, tall, "button_down"), (100f, tall, "button_down") })
        {
            Player.Drag(button, 0, dy);
            // The size animates, so each check waits 0.6 seconds.
            Player.Wait(0.6f);
            // The height is compared to one decimal place.
            Assert.Equal(height, box.sizeDelta.y, 1);
            Assert.Equal(sprite, arrow.sprite.name);
        }
        // A tap from the tall size sets the middle height of 537.
        Player.Tap(button);
        Player.Wait(0.6f);
        Assert.Equal(537f, box.sizeDelta.y, 1);
        Assert.Equal("button_sf", arrow.sprite.name);
    }
}
