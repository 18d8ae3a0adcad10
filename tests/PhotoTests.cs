/*
 * Drives the in-room camera: the camera panel and the layers it hides, the shot and its filters,
 * and the share panel with its share and save buttons. Each test enters room 1 through
 * Game.EnterRoom. Points reads the tracking events the server recorded, filters them by their
 * first argument and returns each one's second argument, or "" when there is none. Shoot and
 * ToShare move from the room to the filter panel and then on to the share panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhotoTests
{
    /// <summary>
    /// The underscore keeps the constant apart from UnityEngine.Camera, which J38 uses as a type.
    /// </summary>
    const string Camera_ = "Canvas/CameraPanel/", Filter = "Canvas/PhotoFilter/", Share = "Canvas/SharePhotosPanel/";
    const string Buttons = Share + "BottomDetails/FourGameObject/";

    // Home -> the first room -> ChatScene with its map open.
    static List<string> Points(string name) =>
        Game.Server.BuriedPoints.Select(p => p["args"]).Where(a => (string)a[0] == name).Select(a => a.Count() > 1 ? (string)a[1] : "").ToList();

    static void Shoot()
    {
        Player.Tap("Canvas/ChatRoomPanel/BoxTop/BtnCamera");
        Player.Tap(Camera_ + "BottomBox/BtnShoot");
        // The half second lets the filter panel open with the shot before anything reads it.
        Player.Wait(0.5f);
    }

    static void ToShare()
    {
        Player.Tap(Filter + "TopDetails/BtnSave");
        Game.Until(() => Game.Shown("Canvas/SharePhotosPanel"));
        // The extra 1.2 seconds pass before the share panel's buttons are tapped.
        Player.Wait(1.2f);
    }

    [Fact]
    public void J38_CameraPanelHidesUiLayersAndClosesByBackCancelAndBackKey()
    {
        Game.EnterRoom();
        Camera main = Camera.main;
        Camera pointer = main.transform.Find("PointerCamera").GetComponent<Camera>();
        int before = main.cullingMask, beforePointer = pointer.cullingMask;
        Assert.Equal((-1, -1), (before, beforePointer)); // as the scene set them: the closed panel leaves them alone
        // The bits of the UI and 3DUI layers; while the panel is open, both cameras must leave
        // them out.
        int ui = 1 << LayerMask.NameToLayer("UI") | 1 << LayerMask.NameToLayer("3DUI");
        // Each of the three ways to close is tried once, and each must restore the masks and the
        // hidden UI.
        Action[] closes = { () => Player.Tap(Camera_ + "Top/BtnBack"), () => Player.Tap(Camera_ + "BottomBox/BtnCanel"), Player.Back };
        foreach (Action close in closes)
        {
            Player.Tap("Canvas/ChatRoomPanel/BoxTop/BtnCamera");
            Assert.True(Game.Shown("Canvas/CameraPanel"));
            Assert.False(Game.Shown("Canvas/ScnenFollow"));
            Assert.False(Game.Shown("Canvas/ChatRoomPanel/content"));
            Assert.Equal(before & ~ui, main.cullingMask);
            Assert.Equal(beforePointer & ~ui, pointer.cullingMask);
            close();
            Assert.False(Game.Shown("Canvas/CameraPanel"));
            Assert.True(Game.Shown("Canvas/ScnenFollow"));
            Assert.True(Game.Shown("Canvas/ChatRoomPanel/content"));
            Assert.Equal(before, main.cullingMask);
            Assert.Equal(beforePointer, pointer.cullingMask);
        }
        // Three opens and three cancels are each recorded as tracking events.
        Game.Until(() => Points("room_photo_cancel_button").Count == 3 && Points("room_room_photo_button").Count == 3);
        Assert.Equal("ChatScene", UnityEngine.SceneManagement.SceneManager.GetSceneAt(0).name);
    }

    [Fact]
    public void J39_ShootCropsThePhotoAndTheFiltersSetTheirMaterial()
    {
        Game.EnterRoom();
        Image photo = Game.Find(Filter + "ImgPhoto").GetComponent<Image>();
        // The frame is read before shooting, because the shot's height comes from its proportions.
        Rect frame = photo.rectTransform.rect;
        Shoot();
        Game.Until(() => Points("room_photo_button").Count == 1);
        Assert.True(Game.Shown("Canvas/PhotoFilter"));
        Texture2D shot = photo.sprite.texture;
        // The shot is screen-wide with the frame's height to width ratio. For example, a 1080-wide
        // screen and a 900x1200 frame give a 1080x1440 texture.
        Assert.Equal((Screen.width, (int)(Screen.width * frame.height / frame.width)), (shot.width, shot.height));
        Transform group = Game.Find(Filter + "BottomDetails/View/Group").transform;
        string[] names = Enumerable.Range(0, group.childCount).Select(i => Game.Text(Filter + "BottomDetails/View/Group/" + i + "/TxtName")).ToArray();
        // The first entry, the no-filter one, is followed by the names of every material under
        // FliterMat, in load order.
        Assert.Equal(new[] { "无滤镜" }.Concat(Resources.LoadAll<Material>("FliterMat").Select(m => m.name)), names);
        Assert.Null(photo.material);
        Player.Tap(Filter + "BottomDetails/View/Group/2");
        Assert.Equal(names[2], photo.material.name);
        Player.Tap(Filter + "BottomDetails/View/Group/0");
        Assert.Null(photo.material);
        Game.Until(() => Points("room_photo_filter").Count == 3);
        // Each tap records a filterKey event, the no-filter entry included.
        Assert.Equal(new[] { "无滤镜", names[2], "无滤镜" }.Select(n => "{\"filterKey\":\"" + n + "\"}"), Points("room_photo_filter"));
    }

    [Fact]
    public void J40_SaveSharesTheFilteredPhotoLocallyAndToWeChatMomentsAndQQ()
    {
        Game.EnterRoom();
        var log = new List<string>();
        // Log lines are captured so the share results can be checked; the finally block puts
        // Console.WriteLine back.
        Player.Log = log.Add;
        try
        {
            Shoot();
            Player.Tap(Filter + "BottomDetails/View/Group/1");
            Texture2D shot = Game.Find(Filter + "ImgPhoto").GetComponent<Image>().sprite.texture;
            ToShare();
            Assert.False(Game.Shown("Canvas/PhotoFilter"));
            Texture2D shared = Game.Find(Share + "PhotoImg").GetComponent<Image>().sprite.texture;
            // The share photo keeps the shot's size.
            Assert.Equal((shot.width, shot.height), (shared.width, shared.height));

            string shareFile = Path.Combine(Application.persistentDataPath, "screenshot.jpg");
            // Each name is used as it appears in the hierarchy, trailing space included.
            foreach (string button in new[] { "ImgWeChat", "ImgCircleOfFriends ", "ImgQQ" })
            {
                // Deleting the file first proves each tap writes it again.
                File.Delete(shareFile);
                Player.Tap(Buttons + button);
                Player.Step(2);
                Texture2D written = new Texture2D(1, 1);
                Assert.True(written.LoadImage(File.ReadAllBytes(shareFile)));
                Assert.Equal((shared.width, shared.height), (written.width, written.height));
            }
            Assert.Equal(3, log.Count(l => l == "share result :"));
            foreach (string platform in new[] { "WeChat", "WeChatMoments", "QQ" })
                Assert.Contains(log, l => l.StartsWith("ShareSDK: share to " + platform + " {") && l.Contains("\"imagePath\":\"" + shareFile + "\""));
            Game.Until(() => Points("room_photo_save_wechat_button").Count == 1 && Points("room_photo_save_wechat_moments_button").Count == 1
                && Points("room_photo_save_qq_button").Count == 1);

            // The background goes back to the filter panel.
            Player.Tap(Share + "Bg");
            Player.Wait(1);
            Assert.False(Game.Shown("Canvas/SharePhotosPanel"));
            Assert.True(Game.Shown("Canvas/PhotoFilter"));
            // Returning to the filter panel resets it to no filter.
            Assert.Null(Game.Find(Filter + "ImgPhoto").GetComponent<Image>().material);

            // Save locally: confirm, a PNG of the share photo, the message; its button closes the camera.
            ToShare();
            const string gallery = "/storage/emulated/0/DCIM/Galsatec/";
            // Existing files are listed first so Single can pick out the one the save adds.
            string[] old = Directory.Exists(gallery) ? Directory.GetFiles(gallery) : new string[0];
            Player.Tap(Buttons + "ImgSaveTheLocal");
            Assert.Equal("是否保存照片?", Game.Text("Canvas/PopViewConfirm/Txt"));
            Player.Tap("Canvas/PopViewConfirm/BtnSure");
            string saved = Assert.Single(Directory.GetFiles(gallery).Except(old));
            Texture2D png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(saved)));
            // The file is removed as soon as it is read, so later asserts do not leave it behind.
            File.Delete(saved);
            Assert.EndsWith(".png", saved);
            Assert.Equal((shared.width, shared.height), (png.width, png.height));
            Assert.Equal("已保存到/DCIM/Galsatec/", Game.Text("Canvas/PopViewCommon/Txt"));
            // Closing the message also closes the share and camera panels and returns to the room
            // UI.
            Player.Tap("Canvas/PopViewCommon/Btn");
            Assert.False(Game.Shown("Canvas/SharePhotosPanel"));
            Assert.False(Game.Shown("Canvas/CameraPanel"));
            Assert.True(Game.Shown("Canvas/ChatRoomPanel/content"));
            Game.Until(() => Points("room_photo_save_local_button").Count == 1);
        }
        finally { Player.Log = Console.WriteLine; }
    }
}
