/*
 * Shows the taken photo with a row of filter choices and, on save, renders the filtered photo into
 * a new texture for the share panel. Init loads every material from the FliterMat resources
 * folder, puts an empty slot in front for no filter, and builds one toggle per slot in a shared
 * toggle group. Turning a toggle on sets its material on the photo image and sends tracking
 * events. Saving renders a copy of the photo through a throwaway camera and canvas, reads the
 * pixels a frame later, hands the result to the share panel, and switches panels once the photo
 * has grown back.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 虚拟相机照片滤镜
/// </summary>
public class PhotoFilter : MonoBehaviour
{
    Transform photoFilter;
    Transform imgPhoto;
    Button btnBack;
    Button btnSave;
    [SerializeField]
    GameObject cell;
    ToggleGroup toggleGroup;
    Transform content;

    Toggle[] toggles;
    Material[] materials;
    Image photoImg;
    public Image GetPhotoImage()
    {
        return transform.Find("ImgPhoto").GetComponent<Image>();
    }
    public void Init()
    {
        photoFilter = transform;
        content = photoFilter.Find("BottomDetails/View/Group");
        toggleGroup = content.GetComponent<ToggleGroup>();
        imgPhoto = photoFilter.Find("ImgPhoto");
        photoImg = imgPhoto.GetComponent<Image>();
        btnBack = photoFilter.Find("TopDetails/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(HidePanel);
        btnSave = photoFilter.Find("TopDetails/BtnSave").GetComponent<Button>();
        btnSave.onClick.AddListener(OnClickBtnSave);

        Material[] copyMaterials = Resources.LoadAll<Material>("FliterMat");
        // Slot 0 stays null and stands for no filter. With three materials loaded, the array holds
        // four entries and four toggles are built.
        materials = new Material[copyMaterials.Length + 1];
        for (int index = 0; index < copyMaterials.Length; index++)
        {
            materials[index + 1] = copyMaterials[index];
        }

        toggles = new Toggle[materials.Length];
        for (int index = 0; index < materials.Length; index++)
        {
            Transform tran = Instantiate(cell).transform;
            tran.SetParent(content);
            tran.localScale = new Vector3(1, 1, 1);
            Toggle toggle = tran.GetComponent<Toggle>();
            // The loop variable is copied so that each listener keeps its own index instead of
            // sharing the final one.
            int i = index;
            toggle.onValueChanged.AddListener((isOn) =>
            {
                OnMaterialChanged(isOn, i);
            });
            toggle.group = toggleGroup;
            toggles[index] = toggle;
            tran.Find("ImgPhoto").GetComponent<Image>().material = materials[index];
            tran.Find("TxtName").GetComponent<Text>().text = (materials[index] == null) ? "无滤镜" : materials[index].name;
        }
        gameObject.SetActive(false);
    }

    //图片素材保存和分享
    void GetResult()
    {
        Screenshot(null);
    }

    void Screenshot(Action callback)
    {
        GameObject go = new GameObject();
        go.name = "UICamera";
        //背景之外的的照片相机
        Camera cm = go.AddComponent<Camera>();
        // The temporary camera sits away from the scene, and the canvas is bound to it in camera
        // space so the copied photo is drawn in front of it.
        cm.transform.position = new Vector3(-1000, 0, 0);

        GameObject canvasGo = new GameObject();
        canvasGo.name = "Canvas";
        Canvas canvas = canvasGo.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = cm;

        RectTransform rect = (Instantiate(photoImg.gameObject)).GetComponent<RectTransform>();
        rect.transform.SetParent(canvasGo.transform);
        rect.localScale = new Vector3(1, 1, 1);
        // The copy is sized to the sprite texture's pixel size, so the output has the texture's
        // resolution rather than the on-screen size. The top-left pivot and the offset below
        // center the copy on the canvas.
        rect.sizeDelta = new Vector2((photoImg.sprite.texture).width, (photoImg.sprite.texture).height);
        rect.pivot = new Vector2(0, 1);
        rect.localPosition = new Vector3(-rect.rect.width / 2, rect.rect.height / 2, 0);
        Debug.Log(rect.rect);
        Rect r = rect.rect;
        r.x = 0;
        r.y = 0;
        r.height = rect.rect.height;
        r.width = rect.rect.width;
        // The render target and the read rectangle both use that size, and the read starts at 0,0.
        RenderTexture rt = new RenderTexture((int)r.width, (int)r.height, -1);
        cm.targetTexture = rt;
        cm.Render();
        // The temporary objects and the render texture are handed to the coroutine, which destroys
        // them after reading.
        StartCoroutine(ScreenshotTool(cm, rt, r, new GameObject[] { go, rect.gameObject, canvasGo }, callback));
    }

    IEnumerator ScreenshotTool(Camera camera, RenderTexture rt, Rect r, GameObject[] destroys, Action callback)
    {
        // The read waits one frame after Render.
        yield return 0;
        // ReadPixels copies from the active render texture, so rt is made active first. Apply
        // pushes the pixels into the texture before it becomes a sprite.
        RenderTexture.active = rt;
        Texture2D temp = new Texture2D((int)r.width, (int)r.height, TextureFormat.RGB24, false);
        Debug.Log("图片大小：" + temp.width + "x" + temp.height);
        temp.ReadPixels(r, 0, 0);
        temp.Apply();
        //释放资源
        for (int i = 0; i < destroys.Length; i++)
        {
            Destroy(destroys[i]);
        }

        RenderTexture.active = null;
        Destroy(rt);
        ChatSceneManager.GetSingleton().m_SharePhotosPanel.GetPhotoImg().sprite = Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), new Vector2(0.5f, 0.5f));
        // The photo grows back to 750x1334 before the panels switch; ShowPanel shrinks it to
        // 489x869.
        imgPhoto.GetComponent<RectTransform>().DOSizeDelta(new Vector2(750, 1334), 0.3f).OnComplete(HidePanelAndShowPanel);
        if (callback != null)
        {
            callback();
        }
    }

    //打开panel
    public void ShowPanel()
    {
        gameObject.SetActive(true);
        // Setting isOn to true when it is already true does not raise onValueChanged, so that case
        // calls OnMaterialChanged directly. Either way the photo opens with no filter and a filter
        // event is sent.
        if (toggles[0].isOn)
        {
            OnMaterialChanged(true, 0);
        }
        else
        {
            toggles[0].isOn = true;
        }
        imgPhoto.GetComponent<RectTransform>().DOSizeDelta(new Vector2(489, 869), 0.3f);
    }

    //滤镜选择回调
    void OnMaterialChanged(bool isOn, int index)
    {
        //不是选中不执行任何东西
        if (!isOn)
            return;

        Dictionary<string, object> dic = new Dictionary<string, object>();
        // A null slot is logged under the no-filter label, matching the toggle text.
        dic.Add("滤镜名", materials[index] == null ? "无滤镜" : materials[index].name);
        TalkingDataPlugin.TrackEventWithParameters("使用滤镜", "滤镜页面", dic);
        Hashtable dataArr = new Hashtable();
        dataArr.Add("filterKey", materials[index] == null ? "无滤镜" : materials[index].name);
        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_photo_filter.ToString(), dataArr.toJson() }, null);
        // With a null material, the Image draws with its default material.
        photoImg.material=materials[index];
    }

    //隐藏panel
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    public void OnClickBtnSave()
    {
        Debug.Log("点击保存");
        GetResult();
    }

    /// <summary>
    /// This runs when the size tween ends, so the share panel appears only after the photo has
    /// grown back.
    /// </summary>
    void HidePanelAndShowPanel()
    {
        ChatSceneManager.GetSingleton().m_PhotoFilter.HidePanel();
        ChatSceneManager.GetSingleton().m_SharePhotosPanel.ShowPanel();
    }

    //引导关闭后调用
    public void ViewBackKey()
    {
        this.HidePanel();
    }
}
