/*
 * Builds a selectable list of model skins from a server response, loads the chosen model into the
 * scene, and slides the side list out of view and back. Init must run first: it caches child
 * objects, detaches a template cell, works out the shown and hidden x positions, and deactivates
 * the panel. ShowView either loads the saved model, when list data exists, or requests the list.
 * The list callback fills skinDatas and calls ShowList, which rebuilds the toggles and selects
 * one. The toggle handler OnChangeSkin then loads that model and, after the first selection,
 * writes it to StaticData.modelId/modelKey and to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class AdornPanel : MonoBehaviour
{
    /// <summary>
    /// One entry parsed from the list response; id is compared with StaticData.modelId, and key is
    /// passed to model loading and to the download-size query.
    /// </summary>
    private class SkinData
    {
        public string name;
        public string icon;
        public string key;
        public string id;
    }

    [SerializeField] private bool isDebug;
    [SerializeField] private Sprite spriteArrowsL;
    [SerializeField] private Sprite spriteArrowsR;
    [SerializeField] private float offsetPosX;

    private Button btnHide;
    private GameObject bottomMask;

    private Transform rightBorder;
    /// <summary>
    /// True while the side list is slid out; SetModelPos and OnBtnHideClick read it to choose the
    /// model's x.
    /// </summary>
    private bool isHide;

    private Transform m_transform;

    /// <summary>
    /// Local x targets for rightBorder; showPos is its position at Init.
    /// </summary>
    private float hidePos;
    private float showPos;

    [SerializeField] private Vector3 modelPos = Vector3.zero;

    [SerializeField] private Ease hideAnim = Ease.InQuad;

    /// <summary>
    /// Model x for each state: showModelPosX = modelPos.x - offsetPosX, so modelPos.x 0 with
    /// offsetPosX 1.5 gives -1.5 when the list is shown and 0 when hidden.
    /// </summary>
    private float hideModelPosX;
    private float showModelPosX;

    [SerializeField] private Sprite bgImage;

    [SerializeField] private GameObject cell;

    private Transform content;
    /// <summary>
    /// Index of the selected toggle, or -1 right after ShowList, so the first selection there is
    /// not treated as a user change.
    /// </summary>
    private int currentIndex;

    private Image arrows;
    private Toggle[] toggles;
    private ToggleGroup toggleGroup;

    /// <summary>
    /// Set by the list callback and cleared by ClearData; ShowView uses it to choose between
    /// loading the model and requesting the list.
    /// </summary>
    public bool isHaveData;

    public Transform modelTrans;

    private HomeModelDrag modelDray;

    private SkinData[] skinDatas;

    public void ClearData()
    {
        isHaveData = false;
    }

    public void Init()
    {
        m_transform = transform;
        modelDray = m_transform.Find("DragPanel").GetComponent<HomeModelDrag>();

        content = m_transform.Find("RightBorder/Scroll View/Viewport/Content");
        toggleGroup = content.GetComponent<ToggleGroup>();

        // With no template assigned, the first existing child becomes the template and is
        // detached, so ShowList clearing content does not destroy it.
        if (cell == null)
        {
            cell = content.GetChild(0).gameObject;
            cell.transform.SetParent(null);
        }

        rightBorder = m_transform.Find("RightBorder");

        bottomMask = rightBorder.Find("BottonMask").gameObject;
        bottomMask.SetActive(false);

        btnHide = m_transform.Find("RightBorder/HideButton").GetComponent<Button>();
        btnHide.onClick.AddListener(OnBtnHideClick);
        isHide = false;

        arrows = m_transform.Find("RightBorder/Arrows").GetComponent<Image>();

        showPos = m_transform.Find("RightBorder").localPosition.x;
        // The hidden position adds the border's width and the scroll view's width, e.g. showPos
        // 300 with widths 40 and 200 gives 540.
        hidePos = showPos + rightBorder.GetComponent<RectTransform>().sizeDelta.x +
                  rightBorder.Find("Scroll View").GetComponent<RectTransform>().sizeDelta.x;

        hideModelPosX = modelPos.x;
        showModelPosX = hideModelPosX - offsetPosX;
        gameObject.SetActive(false);
    }

    //查看模型
    public void ShowView()
    {
        //清除所有展示的模型变量
        MainSceneManager.ClearModel();

        gameObject.SetActive(true);

        Debug.Log("ModelKey: " + StaticData.modelKey);

        //保证modelKey不为空和""
        if (StaticData.modelKey != null && StaticData.modelKey != "" && isHaveData)
        {
            Debug.Log("StaticData.modelkey");
            int index = FindModelIndexToId(StaticData.modelId);
            // An id missing from the list falls back to the first entry, both locally and through
            // the same update call that ShowList and OnChangeSkin use.
            if (index == -1)
            {
                Debug.Log("没有发现对应模型，重制模型");
                StaticData.modelId = skinDatas[0].id;
                StaticData.modelKey = skinDatas[0].key;
                MainSceneNetManager.GetInstance().SendUpdateUser(4, skinDatas[0].id);
                index = 0;
            }

            // The SkinItem sits on the toggle's parent and shows the download state through
            // StartDownload, LoadProgress and DownloadComplete.
            SkinItem skinItem = toggles[index].transform.parent.GetComponent<SkinItem>();
            skinItem.StartDownload();
            //转入显示缓存加载的function
            MainSceneManager.GetSingleton().LoadModel(StaticData.modelKey, "AdornPanel", (GameObject modelObj) =>
            {
                //形象拖动以及位置
                SetModelPos(modelObj);
                skinItem.DownloadComplete();
            }, skinItem.LoadProgress);
            // currentIndex is set before the toggle is switched on, so the onValueChanged call
            // that follows returns early in OnChangeSkin instead of loading the model a second
            // time.
            currentIndex = index;
            if (!toggles[index].isOn)
            {
                toggles[index].isOn = true;
            }
        }

        // Without data only the list request goes out; its callback runs ShowList, which does the
        // selection and loading.
        if (!isHaveData)
        {
            MainSceneNetManager.GetInstance().SendModelList(0, 2);
        }
    }

    //返回模型Id对应的Toggle index
    public int FindModelIndexToId(string id)
    {
        // Linear scan: the first matching id wins, and -1 means no match; skinDatas must already
        // be filled by the list callback.
        for (int i = 0; i < skinDatas.Length; i++)
        {
            if (skinDatas[i].id == id)
            {
                return i;
            }
        }

        return -1;
    }

    //获取模型列表的回调
    public void SendModeListCallback(Hashtable hashtable)
    {
        // On failure the previous skinDatas and isHaveData are left as they were.
        if (!(bool)hashtable["success"])
        {
            return;
        }

        // Expects result.models as an ArrayList of hashtables whose id, key, icon and name fields
        // are each turned into a string.
        ArrayList results = ((Hashtable)hashtable["result"])["models"] as ArrayList;
        skinDatas = new SkinData[results.Count];
        Debug.Log("ModelList长度 " + results.Count);
        for (int i = 0; i < results.Count; i++)
        {
            SkinData skinData = new SkinData();
            Hashtable h = results[i] as Hashtable;
            skinData.id = h["id"].ToString();
            skinData.key = h["key"].ToString();
            skinData.icon = h["icon"].ToString();
            skinData.name = h["name"].ToString();

            skinDatas[i] = skinData;
        }

        isHaveData = true;
        ShowList();
    }

    public void HideView()
    {
        gameObject.SetActive(false);
    }

    //生成列表
    public void ShowList()
    {
        // Destroy takes effect at the end of the frame, so the count taken first stays valid while
        // the loop runs and the new items are added.
        int childNum = content.childCount;
        for (int i = 0; i < childNum; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }

        toggles = new Toggle[skinDatas.Length];

        int index = 0;
        bool isFind = false;

        for (int i = 0; i < skinDatas.Length; i++)
        {
            GameObject itemTmp = Instantiate(cell);
            Transform itemTrans = itemTmp.transform;
            itemTrans.SetParent(content);
            // Scale is reset after reparenting, because SetParent keeps the world transform and
            // would otherwise leave a scaled local value.
            itemTrans.localScale = new Vector3(1, 1, 1);
            SkinItem skinItem = itemTrans.GetComponent<SkinItem>();
            skinItem.LoadTexture(skinDatas[i].icon);
            GetAssetFromAAS.GetDownloadSize(skinDatas[i].key, skinItem.LoadInit);
            itemTrans.Find("Text").GetComponent<Text>().text = skinDatas[i].name;

            // A per-iteration copy, so each listener keeps its own index rather than the loop's
            // final value.
            int Index = i;

            itemTmp.transform.Find("Toggle").GetComponent<Toggle>().onValueChanged
                .AddListener(isOn => OnChangeSkin(isOn, Index));
            // If two entries share an id, the later one wins, since index is overwritten.
            if (skinDatas[i].id == StaticData.modelId)
            {
                index = i;
                StaticData.modelKey = skinDatas[i].key;
                isFind = true;
            }

            Toggle toggle = itemTmp.transform.Find("Toggle").GetComponent<Toggle>();
            toggle.group = toggleGroup;
            toggles[i] = toggle;
        }

        // When no entry matches the saved id, index stays 0 and the first model becomes the choice,
        // here and on the server; an empty list would throw here.
        if (!isFind)
        {
            StaticData.modelId = skinDatas[index].id;
            StaticData.modelKey = skinDatas[index].key;
            MainSceneNetManager.GetInstance().SendUpdateUser(4, skinDatas[index].id);
        }

        // -1 lets the selection below load the model while OnChangeSkin leaves isSet false.
        currentIndex = -1;
        Debug.Log(toggles[index].isOn);
        // Setting isOn to the value it already has raises no onValueChanged event, so an
        // already-on toggle gets OnChangeSkin called directly.
        if (!toggles[index].isOn)
        {
            toggles[index].isOn = true;
        }
        else
        {
            OnChangeSkin(true, index);
        }
    }

    /// <summary>
    /// Within the toggle group, switching raises false for the old toggle, which greys its label,
    /// and true for the new one, which highlights its label and loads its model.
    /// </summary>
    private void OnChangeSkin(bool isOn, int index)
    {
        if (!isOn)
        {
            toggles[index].transform.parent.Find("Text").GetComponent<Text>().color = new Color(0.51f, 0.51f, 0.51f);
            return;
        }

        // Selecting the index already shown does nothing.
        if (index == currentIndex)
        {
            return;
        }

        bool isSet = false;

        if (currentIndex != -1)
        {
            //只有切换的时候设置，第一次不设置，避免ChatScene加载的时候修改，加载的时候直接切换的时候跳转ChatScene会导致人物显示出两个
            isSet = true;
        }

        currentIndex = index;

        Debug.Log("Skin index = " + index);

        toggles[index].transform.parent.Find("Text").GetComponent<Text>().color = new Color(1, 0.51f, 0.72f);

        SkinItem skinItem = toggles[index].transform.parent.GetComponent<SkinItem>();
        skinItem.StartDownload();
        // The key is read before the asynchronous load, so the callback records the entry that was
        // chosen.
        string key = skinDatas[index].key;
        MainSceneManager.GetSingleton().LoadModel(key, "AdornPanel", (modelObject) =>
        {
            //形象拖动以及位置
            SetModelPos(modelObject);
            skinItem.DownloadComplete();
            Debug.Log(isSet);
            Debug.Log(modelObject);
            Debug.Log(gameObject.activeSelf);
            //isSet防止第一次加载模型的时候相应到这里
            if (isSet)
            {
                //如果模型销毁或Panel已经关闭，说明切换已不影响新的了，即调出后或者已经关闭Panel选择新模型了，设置了后会导致异步消失问题
                if (modelObject == null || gameObject.activeSelf == false)
                {
                    return;
                }

                Debug.Log("设置新的形象");

                //修改记录
                StaticData.modelKey = key;
                StaticData.modelId = skinDatas[index].id;

                //词典 形象ID
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("选择形象Id", skinDatas[index].id);
                TalkingDataPlugin.TrackEventWithParameters("选择形象", "主页形象选择页面", data);
                NetMngr.GetSingleton().Send("other/buriedPoint",
                    new object[] {BuriedPointEnum.login_choose_model.ToString()});

                //可修改模型为服务器更新
                MainSceneNetManager.GetInstance().SendUpdateUser(4, skinDatas[index].id);
            }
        }, skinItem.LoadProgress);
    }

    private Vector3 cachePos;

    /// <summary>
    /// Hands the model to the drag handler, stores it in modelTrans, and places it at z 0 with the
    /// x that matches isHide; y is kept.
    /// </summary>
    private void SetModelPos(GameObject modelObject)
    {
        if (modelObject==null)
        {
            return;
        }
        modelDray.SetModel(modelObject.transform);
        Transform trans = modelObject.transform;
        modelTrans = trans;

        Vector3 posModel = trans.localPosition;
        posModel.z = 0;
        if (isHide)
        {
            posModel.x = hideModelPosX;
        }
        else
        {
            posModel.x = showModelPosX;
        }

        trans.localPosition = posModel;
    }

    //作为消息显示的时候，直接SetParent
    private void SetShowModel(GameObject modelObject, int index)
    {
        SkinItem skinItem = toggles[index].transform.parent.GetComponent<SkinItem>();
        skinItem.DownloadComplete();
        Transform root = GameObject.Find("ChatSceneModelNode").transform;
        int count = root.childCount;
        for (int i = 0; i < count; i++)
        {
            Destroy(root.GetChild(i).gameObject);
        }

        Transform trans = modelObject.transform;

        trans.SetParent(root);
        trans.localPosition = Vector3.zero;
        trans.localScale = new Vector3(1, 1, 1);
        trans.localEulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Toggles isHide and tweens both the list and the model over 0.3 s; bottomMask stays on until
    /// the list tween completes.
    /// </summary>
    private void OnBtnHideClick()
    {
        bottomMask.SetActive(true);

        float target = hidePos;

        // Starts from the model's current position, so only x changes; this local variable hides
        // the serialized field of the same name.
        Vector3 modelPos = Vector3.zero;

        if (modelTrans != null)
        {
            modelPos = modelTrans.localPosition;
        }

        //词典 类型
        Dictionary<string, object> data = new Dictionary<string, object>();
        // isHide still holds the old state here, so the event records the action being taken:
        // shown when it was hidden.
        data.Add("类型", isHide ? "显示" : "隐藏");
        TalkingDataPlugin.TrackEventWithParameters("隐藏形象选择栏键", "主页形象选择页面", data);
        NetMngr.GetSingleton().Send("other/buriedPoint",
            new object[] {BuriedPointEnum.user_info_model_hide_button.ToString()});

        if (isHide)
        {
            isHide = false;
            target = showPos;
            modelPos.x = showModelPosX;
        }
        else
        {
            isHide = true;
            target = hidePos;
            modelPos.x = hideModelPosX;
        }

        rightBorder.DOLocalMoveX(target, 0.3f)
            .SetEase(hideAnim)
            .OnComplete(() =>
            {
                bottomMask.SetActive(false);
                // Once the list is hidden, the left arrow is shown.
                arrows.sprite = isHide ? spriteArrowsL : spriteArrowsR;
            });

        if (modelTrans != null)
        {
            modelTrans.DOLocalMove(modelPos, 0.3f).SetEase(hideAnim);
        }
    }

    private void OnGUI()
    {
        // The debug buttons are drawn only when isDebug is on; the second one calls ShowView.
        if (!isDebug) return;
        GUI.Button(new Rect(10, 10, 200, 50), "SetData");

        if (GUI.Button(new Rect(10, 55, 200, 50), "ShowView"))
        {
            ShowView();
        }
    }
}
