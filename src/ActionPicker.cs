/*
 * Builds a scrollable picker of action buttons from a hashtable of models and files them under
 * three tab panels. The panels are All, type-0 actions and type-1 actions. Init must run first: it
 * caches the panel transforms that SetData fills and wires the first three toggles to
 * OnToggleChanged. A click reports analytics and sends the action. Type-0 actions are sent at
 * once; others wait for a target picked in the player selection view. ShowActionPicker and
 * HideActionPicker slide the SelectPanel 600 units up or down over 0.3 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ActionPicker : MonoBehaviour
{
    /// <summary>
    /// 所有动作，指定动作，交互动作
    /// </summary>
    enum ActionType
    {
        one, two
    }

    [SerializeField] private GameObject actionObject;

    /// <summary>
    /// Filled once by SetData; each entry's position matches the index its button passes to
    /// OnClickAction.
    /// </summary>
    private ActionData[] actionList;

    private ToggleGroup toggleGroup;
    private Toggle[] toggles;

    private Transform allContent;
    private Transform oneContent;
    private Transform twoContent;

    private Transform m_transform;

    private GameObject all;
    private GameObject one;
    private GameObject two;

    private Button btnBack;

    public void SetData(Hashtable hashtable)
    {
        // Only the first call builds buttons; later calls return here, so the list never changes
        // after that.
        if (isHaveData) return;
        isHaveData = true;
        Debug.Log("SetData");
        ArrayList dataList = hashtable["models"] as ArrayList;
        actionList = new ActionData[dataList.Count];

        IEnumerator er = dataList.GetEnumerator();
        int i = 0;
        while (er.MoveNext())
        {
            ActionData data = new ActionData();
            Hashtable info = er.Current as Hashtable;

            data.id = info["id"].ToString();
            data.name = info["name"].ToString();
            data.keyTwo = info["keyTwo"] != null ? info["keyTwo"].ToString() : null;
            data.type = Convert.ToInt32(info["type"].ToString());
            // The icon field is a comma-separated list of paths. GIFHead.SetInfo gets a flag that
            // is true only when there is more than one path.
            data.iconPath = info["icon"].ToString().Split(',');
            data.key = info["key"].ToString();

            // Falls back to 24 when fps is missing or empty. For example "" gives 24 and "12"
            // gives 12.
            data.fps = info["fps"] != null && info["fps"].ToString() != "" ? Convert.ToInt32(info["fps"].ToString()) : 24;

            actionList[i] = data;
            i++;
        }

        for (int j = 0; j < actionList.Length; j++)
        {
            Transform action = Instantiate(actionObject).transform;
            // New buttons all start under the All tab's content, matching the All panel that Init
            // leaves active.
            action.SetParent(allContent);
            action.localScale = new Vector3(1, 1, 1);
            action.GetComponent<GIFHead.GIFHead>().Init();

            action.GetComponent<GIFHead.GIFHead>().SetInfo(actionList[j].iconPath.Length > 1, actionList[j].iconPath, actionList[j].fps);
            // Copies j so each listener keeps its own value; a lambda capturing the shared loop
            // variable would see actionList.Length on every click.
            int index = j;
            action.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClickAction(index);
            });
            actionList[j].actionTrans = action;
        }
    }

    bool isHaveData = false;

    /// <summary>
    /// 执行动作
    /// </summary>
    /// <param name="index"></param>
    private void OnClickAction(int index)
    {
        Debug.Log("动作 " + index);
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("动作Id", actionList[index].id);

        Hashtable hashtable = new Hashtable();
        hashtable.Add("modelKey", actionList[index].id);


        NetMngr.GetSingleton().Send("other/buriedPoint", new object[] { BuriedPointEnum.room_room_action_do.ToString(), actionList[index].id });

        //选择动作
        TalkingDataPlugin.TrackEventWithParameters("选择具体动作", "选择动作页面", dictionary);



        // Type 0 sends the action with an empty target and hides the picker at once. Any other
        // type opens the player selection view and sends only when that view returns a target id.
        if (actionList[index].type == 0)
        {
            ChatSceneNetManager.GetInstance().SendDoAction(actionList[index].id, "");
            HideActionPicker();
        }
        else
        {
            ChatSceneManager.GetSingleton().m_SelectPlayer.ShowView((string targetId) =>
            {
                ChatSceneNetManager.GetInstance().SendDoAction(actionList[index].id, targetId);
                HideActionPicker();
            });
        }
    }

    /// <summary>
    /// Downloads the texture from the URL and, in the callback, assigns the same Texture2D to both
    /// images.
    /// </summary>
    private void LoadTexture(string path, RawImage image, RawImage image2)
    {
        NetMngr.GetSingleton().LoadTextureToUrl(path, (Texture2D t2d) =>
        {
            SetTexture(t2d, image, image2);
        });
    }

    private void SetTexture(Texture2D t2d, RawImage image, RawImage image2)
    {
        image.texture = t2d;
        image2.texture = t2d;
    }

    /// <summary>
    /// 页面切换
    /// </summary>
    /// <param name="isOn"></param>
    /// <param name="gameObject"></param>
    private void OnToggleChanged(bool isOn, GameObject gameObject)
    {
        // The group also fires onValueChanged for the toggle turning off; skipping that call means
        // only the newly selected tab rebuilds.
        if (isOn == false)
            return;

        all.SetActive(false);
        one.SetActive(false);
        two.SetActive(false);

        for (int i = 0; i < actionList.Length; i++)
        {
            // Detaching every button first means each one ends up under at most one content.
            // Buttons whose type is neither 0 nor 1 stay detached on the One and Two tabs.
            actionList[i].actionTrans.SetParent(null);
        }

        Debug.Log(gameObject.name);
        // The tab is chosen by the panel's GameObject name: "All", "One", and anything else is
        // treated as Two.
        if (gameObject.name == "All")
        {
            for (int i = 0; i < actionList.Length; i++)
            {
                actionList[i].actionTrans.SetParent(allContent);
            }
        }
        else if (gameObject.name == "One")
        {
            for (int i = 0; i < actionList.Length; i++)
            {
                if (actionList[i].type == 0)
                    actionList[i].actionTrans.SetParent(oneContent);
            }
        }
        else
        {
            for (int i = 0; i < actionList.Length; i++)
            {
                if (actionList[i].type == 1)
                    actionList[i].actionTrans.SetParent(twoContent);
            }
        }

        gameObject.SetActive(true);

        PlayGif();
    }


    /// <summary>
    /// Restarts animation on every button currently parented under any of the three contents, so
    /// detached buttons are skipped.
    /// </summary>
    private void PlayGif()
    {
        for (int i = 0; i < allContent.childCount; i++)
        {
            allContent.GetChild(i).GetComponent<GIFHead.GIFHead>().PlayGif();
        }
        for (int i = 0; i < oneContent.childCount; i++)
        {
            oneContent.GetChild(i).GetComponent<GIFHead.GIFHead>().PlayGif();
        }
        for (int i = 0; i < twoContent.childCount; i++)
        {
            twoContent.GetChild(i).GetComponent<GIFHead.GIFHead>().PlayGif();
        }
    }



    /// <summary>
    /// Needs the exact SelectPanel hierarchy and at least three toggles under Toggles. Toggle order
    /// maps to All, One and Two.
    /// </summary>
    public void Init()
    {
        m_transform = transform;

        btnBack = GetComponent<Button>();
        btnBack.onClick.AddListener(HideActionPicker);

        toggleGroup = m_transform.Find("SelectPanel/Toggles").GetComponent<ToggleGroup>();
        toggles = new Toggle[toggleGroup.transform.childCount];

        allContent = m_transform.Find("SelectPanel/ActionPanel/All/Viewport/Content");
        oneContent = m_transform.Find("SelectPanel/ActionPanel/One/Viewport/Content");
        twoContent = m_transform.Find("SelectPanel/ActionPanel/Two/Viewport/Content");

        all = m_transform.Find("SelectPanel/ActionPanel/All").gameObject;
        one = m_transform.Find("SelectPanel/ActionPanel/One").gameObject;
        two = m_transform.Find("SelectPanel/ActionPanel/Two").gameObject;

        all.SetActive(true);
        one.SetActive(false);
        two.SetActive(false);

        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i] = toggleGroup.transform.GetChild(i).GetComponent<Toggle>();
            toggles[i].group = toggleGroup;
        }

        toggles[0].onValueChanged.AddListener((bool isOn) =>
        {
            OnToggleChanged(isOn, all);
        });
        toggles[1].onValueChanged.AddListener((bool isOn) =>
        {
            OnToggleChanged(isOn, one);
        });
        toggles[2].onValueChanged.AddListener((bool isOn) =>
        {
            OnToggleChanged(isOn, two);
        });

        // The picker starts hidden with the All panel selected; ShowActionPicker activates it.
        gameObject.SetActive(false);
    }



    /// <summary>
    /// Resets the panel to 600 units below its rest position and slides it up in 0.3 seconds.
    /// </summary>
    public void ShowActionPicker()
    {
        (transform.Find("SelectPanel") as RectTransform).DOKill(); // a slide-down still running
        (transform.Find("SelectPanel") as RectTransform).anchoredPosition = new Vector2(0, -600f);
        (transform.Find("SelectPanel") as RectTransform).DOAnchorPos(new Vector2(0, 0), .3f);
        gameObject.SetActive(true);
        PlayGif();
    }

    public void HideActionPicker()
    {
        (transform.Find("SelectPanel") as RectTransform).DOAnchorPos(new Vector2(0, -600f), .3f).OnComplete(() =>
        {
            // Runs only if the slide finishes. A ShowActionPicker call during the slide kills the
            // tween without completing it, so the reopened picker is not deactivated.
            gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// One parsed model entry plus the button transform created for it.
    /// </summary>
    class ActionData
    {
        public string id;
        public string key;
        public string keyTwo;
        public string[] iconPath;
        public int type;
        public string name;
        public int fps;
        public Transform actionTrans;
    }

    /// <summary>
    /// The back key closes the picker the same way as the background button.
    /// </summary>
    public void ViewBackKey() { HideActionPicker(); }
}
