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
            // The agreement and policy pages and the guide are hidden in the scene; only their ShowPanel/ShowView opens them.
            canvas.transform.Find("MainUI/ViewPanel/GuidePanel").gameObject.SetActive(false);
            canvas.transform.Find("MainUI/ViewPanel/PopViewUserAgreement").gameObject.SetActive(false);
            canvas.transform.Find("MainUI/ViewPanel/PopViewPrivacyPolicy").gameObject.SetActive(false);
        });
        Player.RegisterScene("ChatScene", () =>
        {
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<ChatSceneNetManager>();
            canvas.AddComponent<ChatSceneManager>();
            var overlay = new GameObject("UINetReconnect");
            overlay.transform.SetParent(canvas.transform, false);
            overlay.transform.GetChild(0).gameObject.SetActive(false); // the reconnect overlay starts hidden
            new GameObject("MapManage").AddComponent<MapManage>();
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<TouchCameraCtrl>().target = null; // no orbit target in the scene: the script makes one
            canvas.transform.Find("ChatRoomPanel/content/InputField").gameObject.AddComponent<SendTextBox>();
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
