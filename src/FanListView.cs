/*
 * Shows a paged, scrollable list of fans fetched over the "user/userFans" route, with one row per
 * fan and an end marker row once a page comes back empty. ShowView registers ResetFansList and
 * asks for page 1. Dragging past the bottom calls LoadFansList, and removing a fan calls
 * OnRemoveFan; both register AddFansList for the next reply. AddFansList removes the route
 * listener, merges the records into fansData, gives the scroll view the new count and asks for
 * each row's icon. DrawFansLabel reads fansData by a 1-based index, and SetTexture fills in icons
 * as they arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CircularScrollView;
using UnityEngine.EventSystems;
using DG.Tweening;

public class FanListView : MonoBehaviour
{
    /// <summary>
    /// One list row; rows with isEnd set are the end marker, have only that field set and are drawn
    /// as text.
    /// </summary>
    protected class FanData
    {
        public bool isEnd;
        public string name;
        public string fanId;
        public Texture icon;
        public string iconPath;
        public string type;
    }

    [SerializeField]
    bool isDebug;

    /// <summary>
    /// First argument of every "user/userFans" request; left at 0 here, while WatchListView sets 1.
    /// </summary>
    protected int typeList;
    protected List<FanData> fansData;
    Transform m_transform;
    protected UICircularScrollView uiScrollView;
    Transform content;
    Button btnBack;
    GameObject animMask;
    /// <summary>
    /// Page size sent with list requests and used by LoadFansList to work out the next page number.
    /// </summary>
    int pageMax = 20;
    /// <summary>
    /// Total count reported by the server and shown in the title; it can differ from
    /// fansData.Count, which holds only loaded rows plus any end marker.
    /// </summary>
    protected int fansCount;

    // 滚动列表数据
    float contentHeight;
    float scrollHeight;
    /// <summary>
    /// Seconds that UpdateTime and ResetTime keep their flags set, so a drag past an edge triggers
    /// at most once in that span.
    /// </summary>
    float updateInterval = 5;
    bool isUpdateList = false;
    bool isResetList = false;

    protected int fromPage = -1; // 打开其他人信息页面的来源

    /// <summary>
    /// Passed to SendFollowUser as the action code when a remove is confirmed; WatchListView sets
    /// 1.
    /// </summary>
    protected int butType = 2;

    protected string confirmMessage = "是否确认移除粉丝?";

    protected Text title;

    public virtual void Init()
    {
        m_transform = transform;

        uiScrollView = m_transform.Find("Scroll View").GetComponent<UICircularScrollView>();
        uiScrollView.Init(DrawFansLabel);
        uiScrollView.onDragEvent = OnDragEvent;
        content = m_transform.Find("Scroll View/Viewport/Content");


        btnBack = m_transform.Find("TopBox/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(OnBtnBackClick);

        animMask = m_transform.Find("AnimMask").gameObject;
        title = m_transform.Find("TopBox/Title").GetComponent<Text>();

        // Integer arithmetic truncates the division before the scroll view height is added, e.g. a
        // 1080 by 1920 screen gives 1920 * 750 / 1080 = 1333.
        scrollHeight = Screen.height * 750 / Screen.width + (m_transform.Find("Scroll View") as RectTransform).sizeDelta.y;

        // The view starts hidden; ShowView activates it and loads the first page.
        gameObject.SetActive(false);

    }

    protected virtual void OnBtnBackClick()
    {
        Debug.Log("Back");

        HideView();
        MainSceneManager.GetSingleton().homeView.ShowView(HomeView.HomeViewType.MyPanel, true);
    }

    protected virtual void DrawFansLabel(GameObject label, int index)
    {
        // A sizeDelta.x of 0 makes the label exactly as wide as its anchors span.
        label.GetComponent<RectTransform>().sizeDelta = new Vector2(0, label.GetComponent<RectTransform>().sizeDelta.y);

        Button btnFans = label.transform.Find("NotEnd").GetComponent<Button>();
        // A label can be drawn more than once, so old handlers are removed to keep one per button.
        btnFans.onClick.RemoveAllListeners();
        // The lambda reads fansData at click time and passes this view so the display view can
        // reactivate it on back; source 1 names the fan list.
        btnFans.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            MainSceneManager.GetSingleton().userDisplayView.ShowView(gameObject, fansData[index - 1].fanId, 1);
        });
        

        // The end marker shows text only; at index 1 it is the sole row, so the no-fans text is
        // used instead of the no-more text.
        if (fansData[index-1].isEnd)
        {
            label.transform.Find("EndText").gameObject.SetActive(true);
            label.transform.Find("NotEnd").gameObject.SetActive(false);

            if (index == 1)
            {
                label.transform.Find("EndText").GetComponent<Text>().text = "没有粉丝";
            }else
            {
                label.transform.Find("EndText").GetComponent<Text>().text = "没有更多粉丝";
            }


        }
        else
        {
            Transform tf_fan = label.transform;
            tf_fan.Find("EndText").gameObject.SetActive(false);
            tf_fan.Find("NotEnd").gameObject.SetActive(true);
            tf_fan.Find("NotEnd/Card/HeadImg").GetComponent<RawImage>().texture = fansData[index - 1].icon;
            tf_fan.Find("NotEnd/Card/Text").GetComponent<Text>().text = fansData[index - 1].name;
            Button btn = tf_fan.Find("NotEnd/Card/BtnFan").GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(()=> OnBtnFanButtonClick(fansData[index-1].fanId));
        }

    }


    protected virtual void OnBtnFanButtonClick(string id)
    {
        Debug.Log(id);

        

        // fansData is not touched here; OnRemoveFan removes the row by id.
        MainSceneManager.GetSingleton().popViewConfirm.ShowPopup(confirmMessage, () =>{
            MainSceneNetManager.GetInstance().SendFollowUser(id, butType, fromPage, 0);
        });
    }

    public virtual void OnRemoveFan(Hashtable hashtable)
    {
        int index = GetFansDataIndex(hashtable["targetUserId"].ToString());
        // An id no longer in the list (removed already, or the list reloaded) changes nothing.
        if (index == -1) return;
        fansData.RemoveAt(index);

        // One record is requested, page fansData.Count + 1 with size 1, the record right after
        // those still held: with 20 rows, removing one leaves 19 and asks for page 20. AddFansList
        // appends it, or adds the end marker when none comes back.
        NetMngr.GetSingleton().AddListener("user/userFans", AddFansList);

        NetMngr.GetSingleton().Send("user/userFans", new object[] { typeList, fansData.Count + 1, 1 }, null);
    }

    private int GetFansDataIndex(string id)
    {
        // Linear scan that returns the first match, or -1 when the id is absent.
        for (int i = 0; i < fansData.Count; i++)
        {
            if (fansData[i].fanId == id)
            {
                return i;
            }
        }

        return -1;
    }

    public void PlayAnim()
    {
        // The mask stays on for 1.25 seconds, the span StopAnim waits, while each child's card
        // animation plays.
        animMask.SetActive(true);

        StartCoroutine(StopAnim());

        for (int i = 0; i < content.childCount; i++)
        {
            content.GetChild(i).Find("NotEnd/Card").GetComponent<Animation>().Play();
        }
    }

    IEnumerator StopAnim()
    {
        yield return new WaitForSeconds(1.25f);
        animMask.SetActive(false);
    }

    public virtual void OnBtnFanClick(string fanId)
    {
        Debug.Log(fanId);
    }


    public virtual void UpdateList()
    {
        // The title shows the server total, while the scroll view gets fansData.Count, which
        // includes any end marker row.
        title.text = "粉丝(" + fansCount + ")";
        uiScrollView.ChangeList(fansData.Count);

    }

    public void ShowView()
    {
        // Clearing both flags lets the first drag after opening act at once, even if a timer from
        // an earlier opening is still running.
        isUpdateList = false;
        isResetList = false;
        gameObject.SetActive(true);

        // ResetFansList replaces the list with page 1; AddFansList removes this listener again.
        NetMngr.GetSingleton().AddListener("user/userFans", ResetFansList);
        NetMngr.GetSingleton().Send("user/userFans", new object[] { typeList, 1, pageMax }, null);
    }

    void ResetFansList(Hashtable hashtable)
    {
        // The list is created on first use and cleared on later openings, so old rows never mix
        // with the new page 1.
        if (fansData == null)
            fansData = new List<FanData>();
        else
        {
            fansData.Clear();
            System.GC.Collect();
        }
        AddFansList(hashtable);
        PlayAnim();
    }

    void AddFansList(Hashtable hashtable)
    {

        // The listener is removed first, also on failure, so the next reply on this route reaches
        // only the handler its own request registers.
        NetMngr.GetSingleton().RemoveListener("user/userFans");
        // A failed reply leaves fansData as it is and skips UpdateList and icon loading.
        if (!(bool)hashtable["success"])
            return;

        Hashtable result = hashtable["result"] as Hashtable;
        fansCount = Convert.ToInt32(result["total"].ToString());
        ArrayList datas = result["records"] as ArrayList;

        // null 或者没有数据情况添加没有更多好友
        if (datas == null || datas.Count == 0)
        {
            // An empty page adds one end marker unless the last row already is one, so repeated
            // loads at the bottom do not stack markers; on a fresh list it becomes the single
            // no-fans row.
            if (fansData.Count == 0 || (fansData.Count != 0 && !fansData[fansData.Count - 1].isEnd))
            {
                FanData fansData_ = new FanData();
                fansData_.isEnd = true;
                fansData.Add(fansData_);
            }

        }
        else
        {
            // A non-empty page first drops a trailing end marker so the new rows follow the real
            // ones; no marker is added after them.
            if (fansData.Count != 0 && fansData[fansData.Count - 1].isEnd)
                fansData.RemoveAt(fansData.Count - 1);

            for (int i = 0; i < datas.Count; i++)
            {
                FanData fansData_ = new FanData();
                Hashtable data = datas[i] as Hashtable;

                fansData_.isEnd = false;
                fansData_.iconPath = data["icon"].ToString();
                fansData_.fanId = data["id"].ToString();
                fansData_.name = data["name"].ToString();
                
                // type is optional and stays null when missing.
                if(data["type"]!= null)
                {
                    fansData_.type = data["type"].ToString();
                }

                fansData.Add(fansData_);
            }
        }

        UpdateList();

        // Icons are requested for every fan row, including rows loaded on earlier pages.
        for(int i = 0; i < fansData.Count; i++)
        {
            if (!fansData[i].isEnd)
            {
                MainSceneManager.GetSingleton().LoadTextureToUrl(fansData[i].iconPath, SetTexture, fansData[i].fanId);
            }
        }

    }

    public void HideView()
    {
        gameObject.SetActive(false);
    }

    void OnDragEvent(PointerEventData data)
    {
        contentHeight = (content as RectTransform).sizeDelta.y;

        // Fires when the content is dragged more than 80 units past the bottom: with contentHeight
        // 2000 and scrollHeight 1333, that means localPosition.y above 747.
        if (content.localPosition.y > (contentHeight - scrollHeight + 80) && !isUpdateList)
        {
            isUpdateList = true;

            StartCoroutine(UpdateTime());

            LoadFansList();
        }

        // Pulling more than 80 units past the top sets its own flag and timer and logs, without
        // sending a request.
        if (content.localPosition.y < -80 && !isResetList)
        {
            isResetList = true;
            StartCoroutine(ResetTime());
            Debug.Log("刷新");
        }
    }

    void LoadFansList()
    {
        // Page size 20: 40 rows gives page 3. 45 rows gives 45/20 + 2 = 4. The end marker is not
        // a row, and a short last page jumps one page further.
        int rows = fansData.Count - (fansData.Count > 0 && fansData[fansData.Count - 1].isEnd ? 1 : 0);
        int pageIndex = rows / pageMax + (rows % pageMax == 0 ? 1 : 2);
        Debug.Log("加载第 " + pageIndex + "页");

        // Registering AddFansList makes the page append to the list instead of replacing it.
        NetMngr.GetSingleton().AddListener("user/userFans", AddFansList);
        NetMngr.GetSingleton().Send("user/userFans", new object[] { typeList, pageIndex, pageMax }, null);
    }


    IEnumerator UpdateTime()
    {
        yield return new WaitForSeconds(updateInterval);

        isUpdateList = false;
    }

    IEnumerator ResetTime()
    {
        yield return new WaitForSeconds(updateInterval);

        isResetList = false;
    }


    void SetTexture(Texture texture, string id)
    {
        // Every row with this fanId gets the texture, and the row keeps it so DrawFansLabel can
        // use it on later redraws.
        for(int i = 0; i < fansData.Count; i++)
        {
            if (fansData[i] != null && fansData[i].fanId == id)
            {
                fansData[i].icon = texture;

                SetListTexture(texture, i);
            }
        }
  
    }

    void SetListTexture(Texture texture, int index)
    {
        // Visible items are matched by GameObject name against the data index i; items not in
        // content get the texture only through fansData when next drawn.
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i).name == index.ToString())
            {
                content.GetChild(i).Find("NotEnd/Card/HeadImg").GetComponent<RawImage>().texture = texture;
            }
        }
    }

    public virtual void ViewBackKey()
    {
        OnBtnBackClick();
    }

    private void OnGUI()
    {
        // The debug buttons are drawn only when isDebug is set in the Inspector.
        if (!isDebug)
            return;

        GUI.Button(new Rect(10, 10, 400, 100), "AddFansData");

        if (GUI.Button(new Rect(10, 110, 400, 100), "PlayAnim"))
        {
            PlayAnim();
        }
    }
}
