/*
 * Shows the download state of one skin entry. After Awake all overlays are hidden. LoadInit shows
 * a download button when the size is non-zero, StartDownload and LoadProgress show a dark mask and
 * a radial fill, and DownloadComplete hides everything. isLoad turns later start and progress
 * calls into no-ops, and isLoading stops LoadInit from resetting an item mid-download.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 需求
/// 1.如果size为0 不显示进度圈和下载按钮 否则 显示下载按钮
/// 2.item 加载成功之后 没有下载进度圈和下载按钮
/// </summary>
public class SkinItem : MonoBehaviour
{
    GameObject blackMask;
    GameObject load;
    GameObject download;
    Image mask;
    bool isLoad;// 已存在于本地
    bool isLoading;//下载中
    void Awake()
    {
        blackMask = transform.Find("Toggle/BlackMask").gameObject;
        load = transform.Find("Toggle/Load").gameObject;
        download = transform.Find("Toggle/Download").gameObject;
        mask = transform.Find("Toggle/Load/Mask").GetComponent<Image>();
        blackMask.SetActive(false);
        load.SetActive(false);
        download.SetActive(false);
    }
    public void LoadInit(long size)
    {
        if (isLoading) return;
        // A size of zero means there is nothing to fetch, so the item goes straight to the loaded
        // state.
        if (size == 0) { DownloadComplete(); return; }
        blackMask.SetActive(false);
        load.SetActive(false);
        download.SetActive(true);
    }
    public void StartDownload()
    {
        if (isLoad) return;
        isLoading = true;
        blackMask.SetActive(true);
        load.SetActive(true);
        download.SetActive(false);
        mask.fillAmount = 0;
    }
    public void LoadProgress(float r)
    {
        if (isLoad) return;
        // r is written directly to fillAmount, which Unity clamps to the range 0 to 1.
        mask.fillAmount = r;
    }
    public void DownloadComplete()
    {
        isLoad = true;
        blackMask.SetActive(false);
        load.SetActive(false);
        download.SetActive(false);
    }
    public void LoadTexture(string url)
    {
        // The manager fetches the image and passes it to SetTexture as a callback.
        MainSceneManager.GetSingleton().LoadTextureToUrl(url, SetTexture);
    }
    void SetTexture(Texture2D t2d)
    {
        transform.Find("Toggle/Background/RawImage").GetComponent<RawImage>().texture = t2d;
    }

}
