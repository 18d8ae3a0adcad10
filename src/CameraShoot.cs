/*
 * Puts a camera view over the chat scene and turns the main camera's current frame into a photo
 * for the filter panel. ShowView hides the scene-follow object and the chat room content, and
 * strips the 3DUI and UI layers from the main camera and its PointerCamera child; HideView
 * reverses each of these. A shoot click renders the main camera without those layers, crops the
 * frame to the shape of the filter panel's photo image, and sets the crop on that image as a
 * sprite before opening the filter panel. Init must run before either view method, since both use
 * the scene-follow object it looks up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class CameraShoot : MonoBehaviour
{
    Button btnShoot;
    Button btnCanel;
    Button btnBack;
    GameObject scnenFollw;

    /// <summary>
    /// Saved culling masks, written by ShowView and put back by HideView. Init calls HideView
    /// first; masks are put back only once ShowView has saved them.
    /// </summary>
    int camCullingMask = 0;
    int camCullingMask1 = 0;
    bool masksSaved;
    public void Init()
    {
        btnShoot = transform.Find("BottomBox/BtnShoot").GetComponent<Button>();
        btnBack = transform.Find("Top/BtnBack").GetComponent<Button>();
        btnCanel = transform.Find("BottomBox/BtnCanel").GetComponent<Button>();
        scnenFollw = GameObject.Find("Canvas/ScnenFollow");
        // Both close buttons send the same tracking event and close the view the same way.
        btnBack.onClick.AddListener(() =>
        {
            TalkingDataPlugin.TrackEvent("关闭虚拟相机");
            NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_photo_cancel_button.ToString() }, null);
            ViewBackKey();
        });

        btnCanel.onClick.AddListener(() =>
        {
            TalkingDataPlugin.TrackEvent("关闭虚拟相机");
            NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_photo_cancel_button.ToString() }, null);
            ViewBackKey();
        });

        btnShoot.onClick.AddListener(OnBtnShootClick);

        HideView();
    }

    //完善相机截图
    public void ShowView()
    {
        Camera mainCamera = Camera.main;
        scnenFollw.SetActive(false);
        if (mainCamera != null)
        {
            camCullingMask = mainCamera.cullingMask;
            masksSaved = true;
            // The mask was saved just above, so HideView can undo these bit clears exactly.
            mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("3DUI"));
            mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("UI"));
            Transform pointerCamera = mainCamera.transform.Find("PointerCamera");
            if (pointerCamera != null)
            {
                // The pointer camera's mask is saved on its own because HideView puts it back to
                // its own value, not to the main camera's.
                camCullingMask1 = pointerCamera.GetComponent<Camera>().cullingMask;
                pointerCamera.GetComponent<Camera>().cullingMask &= ~(1 << LayerMask.NameToLayer("3DUI"));
                pointerCamera.GetComponent<Camera>().cullingMask &= ~(1 << LayerMask.NameToLayer("UI"));
            }
        }
        ChatSceneManager.GetSingleton().m_ChatRoomPanel.transform.Find("content").gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
    //隐藏
    public void HideView()
    {
        Camera mainCamera = Camera.main;
        scnenFollw.SetActive(true);
        if (mainCamera != null && masksSaved)
        {
            mainCamera.cullingMask = camCullingMask;
            Transform pointerCamera = mainCamera.transform.Find("PointerCamera");
            if (pointerCamera != null)
            {
                pointerCamera.GetComponent<Camera>().cullingMask = camCullingMask1;
            }
        }
        ChatSceneManager.GetSingleton().m_ChatRoomPanel.transform.Find("content").gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    //引导关闭后调用
    public void ViewBackKey()
    {
        this.HideView();
    }

    //拍照
    void Shoot()
    {
        RenderTexture tempRT = new RenderTexture(Screen.width, Screen.height, 0);
        tempRT.depth = 32;
        Camera captureCamera = Camera.main;
        captureCamera.targetTexture = tempRT;
        // The camera renders once into an off-screen texture of screen size. ReadPixels copies
        // from whichever render texture is active, so that texture is made active before the read.
        captureCamera.Render();
        RenderTexture.active = tempRT;
        Texture2D image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
        image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // Clearing targetTexture and the active texture afterwards sends the main camera back to
        // drawing on screen.
        captureCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(tempRT);
        Image photoImage = ChatSceneManager.GetSingleton().m_PhotoFilter.GetPhotoImage();
        // The full-screen capture is only an intermediate step: it is cropped and then destroyed,
        // and only the crop stays on the sprite.
        var newTexture = GetTexture(photoImage, image);
        Destroy(image);
        photoImage.sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
    }

    
    //截取多余部分
    static Texture2D GetTexture(Image target, Texture2D img)
    {
        if (target == null || img == null)
        {
            return null;
        }
        // The crop keeps the largest centered region with the photo image's aspect ratio. For a
        // 1080x1920 capture (ratio 0.5625) and a 600x800 target (0.75), the first branch gives w
        // 1080, h 1440, x 0, y 240. For a target ratio of 0.5, the second branch gives h 1920, w
        // 960, x 60, y 0.
        float targetRatio = target.rectTransform.rect.width / target.rectTransform.rect.height;
        float imgRatio = img.width / (float)img.height;
        int x, y, w, h;
        if (targetRatio > imgRatio)
        {
            w = img.width;
            h = (int)(w / targetRatio);
            x = 0;
            y = (int)(img.height / 2.0f - h / 2.0f);
        }
        else
        {
            h = img.height;
            w = (int)(h * targetRatio);
            x = (int)(img.width / 2.0f - w / 2.0f);
            y = 0;
        }

        // RGB24 drops the alpha channel of the RGBA32 capture.
        Texture2D texture = new Texture2D(w, h, TextureFormat.RGB24, false);
        texture.SetPixels(img.GetPixels(x, y, w, h));
        texture.Apply();
        return texture;
    }

    void OnBtnShootClick()
    {
        TalkingDataPlugin.TrackEvent("虚拟相机拍照");
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_photo_button.ToString() }, null);
        // Shoot runs first so the filter panel opens with the new sprite already on its photo
        // image.
        Shoot();
        ChatSceneManager.GetSingleton().m_PhotoFilter.ShowPanel();
    }
}
