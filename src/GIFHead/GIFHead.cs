/*
 * Loads web images into a RawImage, either as one still picture or as a frame sequence played in a
 * loop. GIFHead asks the LoadTexture singleton for each URL; LoadTexture downloads through
 * UnityWebRequest, keeps each texture in a dictionary keyed by URL and answers cached URLs at
 * once. For an animation, GIFHead shows the first frame, then loads every entry one after another
 * in a coroutine, drops failures, hides the mask and cycles the rest at the given rate. Downloads
 * run on LoadTexture, so stopping GIFHead's coroutines does not cancel them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
namespace GIFHead
{
    public class GIFHead : MonoBehaviour
    {
        [SerializeField] private RawImage m_RIHead;
        [SerializeField] private GameObject m_LoadMask;
        /// <summary>
        /// Index of the frame IEPlayGIF last showed; serialized, so it can be watched in the
        /// Inspector.
        /// </summary>
        [SerializeField] private int m_HeadIndex;
        /// <summary>
        /// These three hold the last SetInfo arguments so the public PlayGif can repeat the
        /// request. headArr is also compared by reference to drop callbacks from an older call.
        /// </summary>
        private bool isGif;
        string[] headArr;
        int fps;

        public void Init()
        {
            // Needs a RawImage on this object and a child named Mask; otherwise Find returns null
            // and reading gameObject throws.
            m_RIHead = this.gameObject.GetComponent<RawImage>();
            m_LoadMask = transform.Find("Mask").gameObject;
        }
        /// <summary>
        /// 设置GIF信息
        /// </summary>
        /// <param name="isGif">是否是GIF</param>
        /// <param name="headArr"></param>
        public void SetInfo(bool isGif, string[] headArr, int fps = 24)
        {
            this.isGif = isGif;
            this.headArr = headArr;
            this.fps = fps;
            // Stops loading and playback coroutines on this component only; requests already
            // handed to LoadTexture keep running and are filtered by the reference checks below.
            StopAllCoroutines();
            m_RIHead.texture = null;
            // The mask stays up until the still image arrives or the whole frame list has loaded.
            m_LoadMask.SetActive(true);
            if (isGif)
            {
                // The first frame is shown on its own first, so something appears while the rest
                // load; a failed first frame still loads the rest. A newer SetInfo drops it.
                System.Action<Texture> showFirst = (t2d) =>
                {
                    if (this.headArr != headArr) return;
                    m_RIHead.texture = t2d;
                    // The list starts with headArr[0] again, which is a cache hit when the first
                    // load succeeded.
                    LoadArrHead(headArr, (arrTexture) =>
                    {
                        m_LoadMask.SetActive(false);
                        PlayGif(arrTexture, fps);
                    });
                };
                // headArr must hold at least one entry, since headArr[0] is read without a length
                // check.
                LoadTexture.GetSingleton().LoadWWWTextureInDic(headArr[0], showFirst, (errMsg) => showFirst(null));
            }
            else
            {
                LoadTexture.GetSingleton().LoadWWWTextureInDic(headArr[0], (t2d) =>
                {
                    if (this.headArr != headArr) return;
                    m_RIHead.texture = t2d;
                    m_LoadMask.SetActive(false);
                });
            }
        }

        private void LoadArrHead(string[] headArr, System.Action<Texture[]> overAct)
        {
            // Keeps at most one list load running on this component.
            StopAllCoroutines();
            StartCoroutine(IELoadArrHead(headArr, overAct));
        }
        private IEnumerator IELoadArrHead(string[] headArr, System.Action<Texture[]> overAct)
        {
            List<Texture> arrHead = new List<Texture>();
            for (int i = 0; i < headArr.Length; i++)
            {
                int index = i;
                Texture head = null;
                bool isErr = false;
                // A cache hit calls back before this call returns, so the wait loop is skipped;
                // otherwise the loop polls once per frame until the texture or an error arrives.
                LoadTexture.GetSingleton().LoadWWWTextureInDic(headArr[index], (t2d) =>
                {
                    head = t2d;
                },(errMsg)=> 
                {
                    isErr = true;
                });
                while (head == null && !isErr)
                {
                    yield return 0;
                }
                // Failed entries are left out, so the result keeps the order of the successful
                // URLs. For example, six URLs with two failures give four frames.
                if (head != null)
                {
                    Debug.Log($"成功 加载GIF [{index},{headArr[i]}]");
                    arrHead.Add(head);
                }
                else
                {
                    Debug.Log($"<color=#FF0000>失败</color> 加载GIF [{index},{headArr[i]}]");
                }
            }
            // Runs once every entry has settled; if all failed, the array is empty.
            overAct?.Invoke(arrHead.ToArray());
        }

        public void PlayGif()
        {
            // Nothing to repeat before the first SetInfo.
            if (headArr == null)
            {
                return;
            }
            // Repeats the last request; cached URLs return at once, so no new downloads happen
            // unless the cache was cleared.
            SetInfo(isGif, headArr, fps);
        }
        private void PlayGif(Texture[] arrTexture, int fps)
        {
            // With no frames the mask is already hidden and the image keeps the first-frame
            // result.
            if (arrTexture.Length == 0)
            {
                Debug.LogError("未加载到GIF图片");
                return;
            }
            StopAllCoroutines();
            StartCoroutine(IEPlayGIF(arrTexture, fps));
        }

        private IEnumerator IEPlayGIF(Texture[] arrTexture, int fps)
        {
            // The image already holds the first-frame result, so the loop waits one interval
            // before each step. With 3 frames at 24 fps it shows indices 1, 2, 0, 1 and so on, 1 /
            // 24f ≈ 0.042 s apart.
            m_HeadIndex = 0;
            while (true)
            {
                yield return new WaitForSeconds(1 / (float)fps);
                m_HeadIndex += 1;
                if (m_HeadIndex >= arrTexture.Length)
                {
                    m_HeadIndex = 0;
                }
                m_RIHead.texture = arrTexture[m_HeadIndex];
            }
        }
    }

    public class LoadTexture : MonoBehaviour
    {
        /// <summary>
        /// Keyed by the exact URL string as passed, untrimmed; entries stay until ClearHeadOfAll or
        /// ClearHeadOfArr destroys them.
        /// </summary>
        private Dictionary<string, Texture> m_DicHeadBuff = new Dictionary<string, Texture>();

        private static LoadTexture m_loadtexture;
        public static LoadTexture GetSingleton()
        {
            if (m_loadtexture == null)
            {
                // AddComponent on this new, active object runs Awake at once, which registers the
                // instance, so the following Init finds it already set. DontDestroyOnLoad keeps
                // the cache across scene loads.
                GameObject go = new GameObject("LoadTexture");
                go.AddComponent<LoadTexture>();
                DontDestroyOnLoad(go);
                go.GetComponent<LoadTexture>().Init();
            }
            return m_loadtexture;
        }
        private void Awake()
        {
            Init();
        }
        private void Init()
        {
            // A later instance, such as one placed in a scene, does not replace the registered
            // one.
            if (m_loadtexture == null)
            {
                m_loadtexture = this;
            }
        }
        /// <summary>
        /// 下载网络图片，如存在于字典则返回
        /// </summary>
        /// <param name="weburl"></param>
        /// <param name="callbackAct"></param>
        /// <param name="errAct"></param>
        /// <param name="isReload">是否重新加载</param>
        public void LoadWWWTextureInDic(string weburl, System.Action<Texture> callbackAct, System.Action<string> errAct = null, bool isReload = false)
        {
            // Whitespace-only URLs fail here too because they are trimmed first; errAct gets the
            // message and callbackAct is never called.
            if (string.IsNullOrEmpty(weburl.Trim()))
            {
                Debug.LogError($"Url为空或Null");
                errAct?.Invoke("Url为空或Null");
                return;
            }
            // A cache hit calls back before this method returns, while a download calls back in a
            // later frame; isReload forces a new download.
            if (m_DicHeadBuff.ContainsKey(weburl) && !isReload)
            {
                callbackAct?.Invoke(m_DicHeadBuff[weburl]);
                return;
            }
            StartCoroutine(IELoadImg(weburl, (webTexture) =>
            {
                // The key may already exist after isReload or when two requests for one URL
                // overlapped, and Add would throw on a duplicate key.
                if (m_DicHeadBuff.ContainsKey(weburl))
                {
                    m_DicHeadBuff[weburl] = webTexture;
                }
                else
                {
                    m_DicHeadBuff.Add(weburl, webTexture);
                }
                callbackAct?.Invoke(m_DicHeadBuff[weburl]);
            },(errMsg)=> 
            {
                errAct?.Invoke(errMsg);
                Debug.LogError($"加载图片出错:{errMsg}");
            }));
        }
        private IEnumerator IELoadImg(string weburl, System.Action<Texture> callbackAct, System.Action<string> errAct)
        {
            UnityWebRequest webRequestTexture = UnityWebRequestTexture.GetTexture(weburl);
            yield return webRequestTexture.SendWebRequest();
            // HTTP error statuses and network failures both go to errAct; in either branch the
            // request is disposed after its callback has run.
            if (webRequestTexture.isHttpError || webRequestTexture.isNetworkError)
            {
                errAct?.Invoke(webRequestTexture.error);
                webRequestTexture.Dispose();
            }
            else
            {
                Texture webTexture = (webRequestTexture.downloadHandler as DownloadHandlerTexture).texture;
                callbackAct?.Invoke(webTexture);
                webRequestTexture.Dispose();
            }
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        public void ClearHeadOfAll()
        {
            // Textures still shown by a RawImage or held in a playing frame array are destroyed
            // too.
            Texture[] arrHead = new Texture[m_DicHeadBuff.Count];
            m_DicHeadBuff.Values.CopyTo(arrHead, 0);
            for (int i = 0; i < arrHead.Length; i++)
            {
                Destroy(arrHead[i]);
            }
            m_DicHeadBuff.Clear();
        }
        /// <summary>
        /// 清除缓存中指定对象
        /// </summary>
        /// <param name="arrHead"></param>
        public void ClearHeadOfArr(string[] arrHead)
        {
            for (int i = 0; i < arrHead.Length; i++)
            {
                // URLs not in the cache are skipped, as are repeats whose entry was removed
                // earlier in the same array.
                if (m_DicHeadBuff.ContainsKey(arrHead[i]))
                {
                    Destroy(m_DicHeadBuff[arrHead[i]]);
                    m_DicHeadBuff.Remove(arrHead[i]);
                }
            }
        }
    }
}
