/*
 * Drives the home view after a login: room list paging and refresh, entering a room, the bottom
 * tabs, the adorn model picker, and the My profile with head picture changes. LoginHome and OpenMy
 * bring the game to a known screen. Head and Mask read the profile head image and its review mask.
 * Gallery feeds a file through Player.PickedFile. The server's ReviewSeconds and IconRejectReason
 * settings decide whether an upload stays in review, passes or is refused.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    const string Home = Game.View + "HomeView/";
    /// <summary>
    /// Rows are found by child name, with rooms 1 to 20 on page one.
    /// </summary>
    const string Rows = Home + "HomePanel/Scroll View/Viewport/Content/";
    const string Top = Home + "PersonalCenter/BottomDetails/ImgTop/";
    const string Cells = Home + "AdornPanel/RightBorder/Scroll View/Viewport/Content/";

    // Logs the seeded user 小美 in and waits for page 1 of the room list.
    static void LoginHome()
    {
        Game.Boot();
        Game.Login();
        // Waiting for row 20 means the whole of page one has been built.
        Game.Until(() => Game.Shown(Rows + "20/BG"));
    }

    static void OpenMy()
    {
        LoginHome();
        Player.Tap(Home + "HomeBorder/BottomBox/My");
        // The name and the model load on their own, so both are awaited before a test looks at the
        // profile.
        Game.Until(() => Game.Text(Top + "NameBox/Mask/TxtName") == "小美" && Model() == "Frey(Clone)");
    }

    static string Model()
    {
        Transform node = Game.Find("ChatSceneModelNode").transform;
        // Gives null while there is no model or more than one, so waiting for a name also waits
        // for a replaced model to be removed.
        return node.childCount == 1 ? node.GetChild(0).name : null;
    }

    static Texture Head => Game.Find(Top + "GameObjectHead/ImgHead").GetComponent<RawImage>().texture;
    static bool Mask => Game.Shown(Top + "GameObjectHead/ImgHead/Mask");
    static bool Popup(string text) => Game.Shown(Game.View + "PopViewCommon") && Game.Text(Game.View + "PopViewCommon/Txt") == text;

    static string Image(string name, int width, int height)
    {
        var texture = new Texture2D(width, height);
        string path = Path.Combine(Player.DataPath, name);
        // EndsWith is case-sensitive, so head.gif and head.JPG get JPEG bytes. The gif refusal
        // therefore rests on the file name alone.
        File.WriteAllBytes(path, name.EndsWith(".png") ? texture.EncodeToPNG() : texture.EncodeToJPG());
        return path;
    }

    static void Gallery(string file)
    {
        // PickedFile must be set before the taps, because the gallery button reads it; null stands
        // for a cancelled picker.
        Player.PickedFile = file;
        Player.Tap(Top + "GameObjectHead");
        Player.Tap(Home + "SelectPanel/BG/GalleryBtn");
    }

    /// <summary>
    /// Reads a private WebCamTexture field of the HeadCamPanel on CameraPanel through reflection.
    /// It gives null while the field is unset, which is why callers use ?. before the panel has
    /// opened.
    /// </summary>
    static WebCamTexture Camera(string name) =>
        (WebCamTexture)typeof(HeadCamPanel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Find(Home + "CameraPanel").GetComponent<HeadCamPanel>());

    [Fact]
    public void J12_RoomListShowsPage1LoadsNextPageAndRefreshes()
    {
        LoginHome();
        Assert.Equal("星空咖啡馆", Game.Text(Rows + "1/BG/Title"));
        Assert.Equal("在线好友1人", Game.Text(Rows + "1/BG/Friend"));
        Assert.Equal("<color=#fff>2</color>/6", Game.Text(Rows + "1/BG/NumberOfPeople/Text"));
        // A room with no friends online shows an empty string, not a zero count.
        Assert.Equal("", Game.Text(Rows + "3/BG/Friend"));
        // Long introductions are cut and end with an ellipsis; short ones, like room 2's, are
        // shown whole.
        Assert.EndsWith("…", Game.Text(Rows + "7/BG/Introduce"));
        Assert.Equal("在沙滩上晒太阳、看日落", Game.Text(Rows + "2/BG/Introduce"));
        Game.Until(() => Game.Find(Rows + "1/BG/GIFHead").GetComponent<RawImage>().texture != null);
        Transform content = Game.Find(Rows).transform;
        // Page one gives 21 children under the content.
        Assert.Equal(21, content.childCount);

        // An upward drag of 1000 reaches the bottom and loads page two, which adds one row.
        Player.Drag(Home + "HomePanel/Scroll View", 0, 1000);
        Game.Until(() => content.childCount == 22);
        Assert.Equal("灯塔", Game.Text(Rows + "21/BG/Title"));

        // A downward drag past the top refreshes the list back to page one alone.
        Player.Drag(Home + "HomePanel/Scroll View", 0, -1100);
        Game.Until(() => content.childCount == 21);
        Assert.Equal("星空咖啡馆", Game.Text(Rows + "1/BG/Title"));
    }

    [Fact]
    public void J13_TapRoomSetsStaticDataAndLoadsChatScene()
    {
        LoginHome();
        Player.Tap(Rows + "2/BG");
        Game.Until(() => SceneManager.GetActiveScene().name == "ChatScene");
        Assert.Equal("2", StaticData.chatRoomId);
        Assert.Equal("Beach", StaticData.sceneName);
        Assert.Equal(Game.Server.HttpBase + "/img/room2/scene.png", StaticData.sceneImg);
    }

    [Fact]
    public void J14_BottomTabsSwitchPanels()
    {
        LoginHome();
        Player.Tap(Home + "HomeBorder/BottomBox/Adorn");
        Assert.True(Game.Shown(Home + "AdornPanel") && !Game.Shown(Home + "HomePanel") && !Game.Shown(Home + "PersonalCenter"));
        Player.Tap(Home + "HomeBorder/BottomBox/My");
        Assert.True(Game.Shown(Home + "PersonalCenter") && !Game.Shown(Home + "AdornPanel"));
        Player.Tap(Home + "HomeBorder/BottomBox/Home");
        Assert.True(Game.Shown(Home + "HomePanel") && !Game.Shown(Home + "PersonalCenter"));
    }

    [Fact]
    public void J15_AdornChoosesModelTurnsItAndHidesBar()
    {
        LoginHome();
        Player.Tap(Home + "HomeBorder/BottomBox/Adorn");
        // The adorn tab loads the model saved for the user, here the one in cell 2.
        Game.Until(() => Model() == "Frey(Clone)");
        Assert.Equal(4, Game.Find(Cells).transform.childCount);
        Assert.Equal("芙蕾", Game.Text(Cells + "2/Text"));
        Assert.True(Game.Find(Cells + "2/Toggle").GetComponent<Toggle>().isOn);

        Player.Tap(Cells + "3/Toggle");
        // The swap counts as done only when the scene model has changed and the server's user list
        // shows the new model id.
        Game.Until(() => Model() == "Knight(Clone)" && Game.Server.Command("users").Contains("小美 model=knight0"));
        Assert.Equal("knight0", StaticData.modelId);

        Transform model = Game.Find("ChatSceneModelNode").transform.GetChild(0);
        Player.Drag(Home + "AdornPanel/DragPanel", 100, 50);
        // Adding 360 and taking % 360 folds a negative angle into 0 to 360, so -100 and 260
        // compare equal. The vertical part of the drag must not move the model.
        Assert.Equal(260, (model.localEulerAngles.y + 360) % 360, 2);
        Assert.Equal(0f, model.localPosition.y);

        Transform bar = Game.Find(Home + "AdornPanel/RightBorder").transform;
        float shown = bar.localPosition.x;
        Player.Tap(Home + "AdornPanel/RightBorder/HideButton");
        Player.Wait(0.5f);
        // The hide button slides the bar to the right; a second tap brings it back to where it
        // started.
        Assert.True(bar.localPosition.x > shown);
        Player.Tap(Home + "AdornPanel/RightBorder/HideButton");
        Player.Wait(0.5f);
        Assert.Equal(shown, bar.localPosition.x, 2);
    }

    [Fact]
    public void Adorn_ASavedModelNotInTheListFallsBackToTheFirst()
    {
        LoginHome();
        // An id missing from the model list makes the adorn tab pick the first entry and save it
        // to the server.
        StaticData.modelId = "gone";
        Player.Tap(Home + "HomeBorder/BottomBox/Adorn");
        Game.Until(() => Model() == "defaultMale(Clone)" && Game.Server.Command("users").Contains("小美 model=baseMale0"));
        Assert.Equal(("baseMale0", "defaultMale"), (StaticData.modelId, StaticData.modelKey));
    }

    [Fact]
    public void J16_MyShowsProfileAndReviewMask()
    {
        OpenMy();
        Assert.Equal("1", Game.Text(Top + "TxtAttention"));
        Assert.Equal("2", Game.Text(Top + "TxtFans"));
        Assert.Equal("0", Game.Text(Top + "TxtPraise"));
        Assert.Equal("spriteWuman", Game.Find(Top + "NameBox/ImgSex").GetComponent<Image>().sprite.name);
        Game.Until(() => Head != null);
        Assert.False(Mask);

        // A new picture under review: opening My again shows it under the mask.
        Game.Server.ReviewSeconds = 60;
        Gallery(Image("head.png", 300, 200));
        Game.Until(() => Mask && Head.width == 300);
        Player.Tap(Home + "HomeBorder/BottomBox/Home");
        // Leaving My and opening it again reloads the profile, and the head must still show the
        // picture under review.
        Player.Tap(Home + "HomeBorder/BottomBox/My");
        Game.Until(() => Model() == "Frey(Clone)");
        Assert.True(Mask);
        Assert.Equal(300, Head.width);
    }

    [Fact]
    public void J17_GalleryHeadPictureUploadsAndPassesOrFails()
    {
        OpenMy();
        Gallery(Image("head.png", 800, 600));
        Game.Until(() => Mask);
        // The 800x600 picture comes back 577 wide, so a large picture is scaled before it is
        // shown.
        Assert.Equal(577, Head.width);
        Game.Until(() => !Mask);

        // With a reject reason set, the review fails and its text comes back as the popup, with
        // the mask gone.
        Game.Server.IconRejectReason = "头像不清晰";
        Gallery(Image("head2.png", 40, 40));
        Game.Until(() => Popup("头像不清晰"));
        Assert.False(Mask);
    }

    [Fact]
    public void J18_CameraPanelSwitchesShootsAndCancels()
    {
        OpenMy();
        Player.Tap(Top + "GameObjectHead");
        Player.Tap(Home + "SelectPanel/BG/CamBtn");
        Game.Until(() => Camera("frontTexture")?.isPlaying == true);
        Assert.False(Game.Shown(Home + "SelectPanel"));
        Player.Tap(Home + "CameraPanel/BottomBox/BtnChange");
        // The switch button stops the front camera and starts the back one.
        Assert.True(Camera("backTexture").isPlaying && !Camera("frontTexture").isPlaying);

        Player.Tap(Home + "CameraPanel/BottomBox/BtnShoot");
        Assert.False(Game.Shown(Home + "CameraPanel"));
        Game.Until(() => Mask);
        // The shot is the head's own: the preview draws its frames elsewhere.
        Assert.NotSame(Game.Find(Home + "CameraPanel/ImgContent/RawImage").GetComponent<RawImage>().texture, Head);
        Game.Until(() => !Mask);

        Player.Tap(Top + "GameObjectHead/BtnChangeHead");
        Player.Tap(Home + "SelectPanel/BG/CamBtn");
        // Opening the panel again starts the front camera, even though the back one was in use
        // last time.
        Assert.True(Camera("frontTexture").isPlaying);
        Player.Tap(Home + "CameraPanel/BottomBox/BtnCanel");
        Assert.False(Game.Shown(Home + "CameraPanel") || Camera("frontTexture").isPlaying || Camera("backTexture").isPlaying);
    }

    // The gallery's file rules: cancelled, another type, a small JPG kept at its size, and an upload the server refuses.
    [Fact]
    public void HeadPictureFileRulesAndUploadFailure()
    {
        OpenMy();
        // A null file acts as a cancelled picker: no upload, no mask, no popup.
        Gallery(null);
        Player.Wait(0.5f);
        Assert.False(Mask || Game.Shown(Game.View + "PopViewCommon"));

        Gallery(Image("head.gif", 10, 10));
        Game.Until(() => Popup("不支持gif图片"));
        // The popup is closed so the next upload is not hidden behind it.
        Player.Tap(Game.View + "PopViewCommon/Btn");

        Gallery(Image("head.JPG", 100, 80));
        // An upper-case JPG extension is accepted, and a 100-wide picture keeps its width.
        Game.Until(() => Mask && Head.width == 100);

        // An id the server does not know makes the upload fail, and the server's message shows as
        // a popup.
        StaticData.userId = "1";
        Gallery(Image("head3.png", 20, 20));
        Game.Until(() => Popup("用户不存在"));
    }
}
