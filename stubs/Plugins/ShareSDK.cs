// Stand-in for the ShareSDK service (cn.sharesdk.unity3d): nothing leaves the machine; a share is logged and,
// a frame later, reported through shareHandler (Success when the image file exists, else Fail).
using System.Collections;
using System.IO;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { WeChat = 22, WeChatMoments = 23, QQ = 24 }

    public enum ResponseState { Success = 1, Fail = 2, Cancel = 3 }

    public enum ContentType { Image = 2 }

    public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

    public class ShareContent
    {
        internal readonly Hashtable fields = new Hashtable();

        public void SetImagePath(string imagePath) => fields["imagePath"] = imagePath;

        public void SetShareType(int shareType) => fields["type"] = shareType;
    }

    public class MobSDK : MonoBehaviour
    {
        public void submitPolicyGrantResult(bool granted) => Debug.Log("MobSDK: privacy policy granted = " + granted);
    }

    public class ShareSDK : MonoBehaviour
    {
        static ShareSDK instance;
        int reqID;
        public EventHandler shareHandler;

        public static ShareSDK GetInstance()
        {
            if (instance == null) instance = new GameObject("ShareSDK").AddComponent<ShareSDK>();
            return instance;
        }

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            Debug.Log("ShareSDK: share to " + platform + " " + MiniJSON.jsonEncode(content.fields));
            StartCoroutine(Report(++reqID, platform, content));
            return reqID;
        }

        IEnumerator Report(int id, PlatformType platform, ShareContent content)
        {
            yield return null;
            string path = content.fields["imagePath"] as string;
            if (path == null || File.Exists(path))
                shareHandler?.Invoke(id, ResponseState.Success, platform, content.fields);
            else
                shareHandler?.Invoke(id, ResponseState.Fail, platform, new Hashtable { { "msg", "image not found: " + path }, { "stack", "" } });
        }
    }
}
