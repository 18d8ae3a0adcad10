// The host's part of the scenes: the objects at the roots of "Main" and "ChatScene" and the scripts on them.
// Everything below them is made by the scripts' own lookups (see README).
using UnityEngine;

public static class Scenes
{
    public static void Register(string host, int port, string http)
    {
        // The action clips (the server's "actions") end with the animation event AnimEnd.
        foreach (string clip in new[] { "anim_wave", "anim_dance", "anim_hug_a", "anim_hug_b", "anim_highfive_a", "anim_highfive_b" })
            Player.AnimationEvents[clip] = (2f, "AnimEnd");
        // The profile's model node is left empty in ChatScene: the script finds it by name.
        Player.EmptyFields.Add("ChatUserDisplayView.player");
        Player.RegisterScene("Main", () =>
        {
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<MainSceneNetManager>();
            new GameObject("UINetReconnect").transform.SetParent(canvas.transform, false);
            var ui = new GameObject("MainUI");
            ui.transform.SetParent(canvas.transform, false);
            ui.AddComponent<MainSceneManager>();
            var net = new GameObject("NetMager");
            var mngr = net.AddComponent<NetMngr>();
            mngr.host = host;
            mngr.port = port;
            mngr.http = http;
            net.AddComponent<NetReconnect>();
            new GameObject("SexObject").AddComponent<SexModel>();
            new GameObject("ChatSceneModelNode");
            Toggles(canvas.transform.Find("MainUI/ViewPanel/HomeView/HomeBorder/BottomBox"), "Home", "Adorn", "My");
            // Panels the scene holds hidden until the scripts open them (MainSceneManager.Init shows the guide on a plain start).
            foreach (string panel in new[] { "PopViewUserAgreement", "PopViewPrivacyPolicy", "GuidePanel", "HomeView/SelectPanel", "HomeView/CameraPanel" })
                canvas.transform.Find("MainUI/ViewPanel/" + panel).gameObject.SetActive(false);
        });
        Player.RegisterScene("ChatScene", () =>
        {
            // The camera is in the scene before the scripts' Awake looks for it.
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<TouchCameraCtrl>().target = null; // no orbit target in the scene: the script makes one
            var canvas = new GameObject("Canvas");
            // A screen-space canvas: centred on the screen, scaled to the 750-wide reference.
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            canvas.transform.localScale = Vector3.one * (Screen.width / 750f);
            canvas.AddComponent<ChatSceneNetManager>();
            var reconnect = new GameObject("UINetReconnect").transform;
            reconnect.SetParent(canvas.transform, false);
            reconnect.GetChild(0).gameObject.SetActive(false); // its overlay, hidden until the connection drops
            canvas.AddComponent<ChatSceneManager>();
            new GameObject("MapManage").AddComponent<MapManage>();
            canvas.transform.Find("ChatRoomPanel/content/InputField").gameObject.AddComponent<SendTextBox>();
            // The banner list's cells sit under "ScrollView/Content", where ChatRoomDetailsPanel looks for them.
            var banners = canvas.transform.Find("ChatRoomDetailsPanel/BottomDetails/ScrollView");
            var bannerContent = (RectTransform)banners.Find("Content");
            bannerContent.pivot = new Vector2(0, 1); // laid out by the scene, from its top left
            banners.gameObject.AddComponent<UnityEngine.UI.ScrollRect>().content = bannerContent;
            Toggles(canvas.transform.Find("ChatRoomPanel/ActionSelect/SelectPanel/Toggles"), "All", "One", "Two");
        });
    }

    // A tab bar of the scene: toggles of one group, the first on.
    static void Toggles(Transform bar, params string[] names)
    {
        var group = bar.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
        foreach (string name in names)
        {
            var toggle = new GameObject(name);
            toggle.transform.SetParent(bar, false);
            toggle.AddComponent<UnityEngine.UI.Toggle>().group = group;
        }
    }
}
