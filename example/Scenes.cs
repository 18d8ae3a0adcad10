// The host's part of the scenes: the objects at the roots of "Main" and "ChatScene" and the scripts on them.
// Everything below them is made by the scripts' own lookups (see README).
using UnityEngine;

public static class Scenes
{
    public static void Register(string host, int port, string http)
    {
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
            // The head-picture sheet and camera panel are hidden in the scene until the personal centre opens them.
            foreach (string panel in new[] { "SelectPanel", "CameraPanel" })
                canvas.transform.Find("MainUI/ViewPanel/HomeView/" + panel).gameObject.SetActive(false);
        });
        Player.RegisterScene("ChatScene", () =>
        {
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<ChatSceneNetManager>();
            canvas.AddComponent<ChatSceneManager>();
            new GameObject("UINetReconnect").transform.SetParent(canvas.transform, false);
            new GameObject("MapManage").AddComponent<MapManage>();
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<TouchCameraCtrl>();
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
