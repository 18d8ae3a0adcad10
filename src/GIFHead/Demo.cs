/*
 * Drives one GIFHead from IMGUI buttons. Awake wires up its image and mask. Three buttons feed it
 * a single still image, a six-image animation at 24 fps, or a list with blank and incomplete
 * entries at 2 fps. A fourth button empties the shared texture cache.
 */
using UnityEngine;
namespace GIFHead
{
    public class Demo : MonoBehaviour
    {
        public GIFHead m_GIFManage;

        private void Awake()
        {
            // Init fills the RawImage and mask references that SetInfo uses, so it has to run
            // before the first button press; Awake runs before any OnGUI call.
            m_GIFManage.Init();
        }

        private void OnGUI()
        {
            if (GUILayout.Button("Load GIF 1"))
            {
                string[] singleUrls = new string[]
                {
                    "https://bkimg.cdn.bcebos.com/pic/f9dcd100baa1cd11c4ee4f4fbe12c8fcc3ce2d00?x-bce-process=image/resize,m_lfit,w_536,limit_1/format,f_jpg"
                };
                // With isGif false only headArr[0] is loaded and shown, so the fps argument has no
                // effect here.
                m_GIFManage.SetInfo(false, singleUrls, 24);
            }
            if (GUILayout.Button("Load GIF 2"))
            {
                string[] gifUrls = new string[]
                {
                    "https://bkimg.cdn.bcebos.com/pic/4610b912c8fcc3ce15f219609d45d688d43f20b7?x-bce-process=image/resize,m_lfit,w_310,limit_1/format,f_auto",
                    "https://bkimg.cdn.bcebos.com/pic/f9dcd100baa1cd11c4ee4f4fbe12c8fcc3ce2d00?x-bce-process=image/resize,m_lfit,w_536,limit_1/format,f_jpg",
                    "https://bkimg.cdn.bcebos.com/pic/3c6d55fbb2fb43166c3c68282fa4462309f7d344?x-bce-process=image/resize,m_lfit,w_311,limit_1/format,f_auto",
                    "https://bkimg.cdn.bcebos.com/pic/d8f9d72a6059252dcf8d0f563b9b033b5ab5b9cd?x-bce-process=image/resize,m_lfit,w_314,limit_1/format,f_auto",
                    "https://bkimg.cdn.bcebos.com/pic/21a4462309f790529c9e586c03f3d7ca7acbd5da?x-bce-process=image/resize,m_lfit,w_313,limit_1/format,f_auto",
                    "https://bkimg.cdn.bcebos.com/pic/c9fcc3cec3fdfc0304ecf1eadb3f8794a5c226cf?x-bce-process=image/resize,m_lfit,w_310,limit_1/format,f_auto"
                };
                m_GIFManage.SetInfo(true, gifUrls, 24);
            }
            if (GUILayout.Button("Load GIF 3"))
            {
                string[] brokenUrls = new string[]
                {
                    "https://bkimg.cdn.bcebos.com/pic/f9dcd100baa1cd11c4ee4f4fbe12c8fcc3ce2d00?x-bce-process=image/resize,m_lfit,w_536,limit_1/format,f_jpg",
                    "  ",
                    "https://bki3344uto",
                    "htt,f_auto",
                    "",
                    "https://bkimg.cdn.bcebos.com/pic/c9fcc3cec3fdfc0304ecf1eadb3f8794a5c226cf?x-bce-process=image/resize,m_lfit,w_310,limit_1/format,f_auto"
                };
                // The empty and whitespace entries fail the trim check in LoadWWWTextureInDic and
                // are skipped as failed frames. Only entries whose download succeeds are animated,
                // and 2 fps gives 1 / 2f = 0.5 seconds per frame.
                m_GIFManage.SetInfo(true, brokenUrls, 2);
            }
            if (GUILayout.Button("Clear All"))
            {
                // Destroys every cached texture, including ones a GIFHead is still showing or
                // cycling through.
                LoadTexture.GetSingleton().ClearHeadOfAll();
            }
        }
    }
}
