/*
 * Shows a paged list of rooms in a circular scroll view, with pull-up to load the next page and
 * pull-down to reload the first page. Init finds the child objects and registers the drag and cell
 * callbacks, so it must run before any other method. A drag past a threshold sends a room-list
 * request and adds a transparent load indicator. ResetRoomList and AddRoomList take a response
 * table, parse its entries into roomList and resize the scroll view. The flags isUpdateList and
 * isResetList block repeat requests until a response arrives or a 5-second coroutine clears them.
 */
using System.Collections;
using System.Collections.Generic;
using CircularScrollView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HomePanel : MonoBehaviour
{
    /// <summary>
    /// Page size sent with every request; LoadRoomList also uses it to work out the next page
    /// number.
    /// </summary>
    public int pageMax = 20;
    Texture defaultImage;
    UICircularScrollView scrollView;
    [SerializeField]
    Sprite sprite1;
    [SerializeField]
    Sprite sprite2;
    [SerializeField]
    Sprite sprite3;

    GameObject mask;
    /// <summary>
    /// Stays true until the first room label finishes its show animation, and that animation's
    /// callback hides the mask.
    /// </summary>
    bool isFrist = true;
    Transform m_transform;
    [SerializeField]
    bool isDebug;

    

    /// <summary>
    /// Re-read from the content's sizeDelta on every drag, because the list can grow between drags.
    /// </summary>
    float contentHeight;
    float scrollHeight;
    Transform content;
    /// <summary>
    /// Set while a next-page request is pending; AddRoomList clears it, and so does UpdateTime
    /// after updateInterval.
    /// </summary>
    bool isUpdateList;
    /// <summary>
    /// Set while a first-page reload is pending; ResetRoomList clears it, and so does ResetTime
    /// after updateInterval.
    /// </summary>
    bool isResetList;
    /// <summary>
    /// Seconds before a pending request is given up and its indicator is removed.
    /// </summary>
    float updateInterval = 5f;
    List<RoomLabel> roomList = new List<RoomLabel>();
    class RoomLabel
    {
        public bool isEnd;
        public string des;
        public string peopleNumber;
        public string name;
        public string[] iconPath;
        public string friendNumber;
        public string id;
        public string key;
        public string info;
        public string sceneImg;
        public int fps;
    }
    RectTransform loadBoxTop;
    RectTransform loadBoxBottom;
    GameObject loadItemTop;
    GameObject loadItemBottom;
    Coroutine updateTime;
    Coroutine resetTime;
    /// <summary>
    /// Latches so that one continuous pull past a threshold sends only one request; each is cleared
    /// once the content moves back inside its threshold.
    /// </summary>
    bool isOutTop;
    bool isOutBottom;
    ScrollRect scroll;

    public void ClearData(){
    }

    public void Init()
    {
        m_transform = transform;
        mask = m_transform.Find("AnimMask").gameObject;
        scrollView = m_transform.Find("Scroll View").GetComponent<UICircularScrollView>();
        content = m_transform.Find("Scroll View/Viewport/Content");
        scroll = m_transform.Find("Scroll View").GetComponent<ScrollRect>();
        loadBoxBottom = m_transform.Find("LoadBoxBottom") as RectTransform;
        loadBoxTop = m_transform.Find("LoadBoxTop") as RectTransform;


        scrollView.onDragEvent = OnDragEvent;
        scrollView.Init(ScrollViewCallback);

        // The screen height is scaled to a 750-unit-wide reference using integer arithmetic, then
        // the scroll view's sizeDelta.y is added; a 1080x1920 screen gives 1920*750/1080 = 1333
        // plus that height.
        scrollHeight = Screen.height * 750 / Screen.width + (m_transform.Find("Scroll View") as RectTransform).sizeDelta.y;

        // The panel starts hidden until ShowView activates it.
        gameObject.SetActive(false);
    }

    void OnDragEvent(PointerEventData data)
    {
        contentHeight = (content as RectTransform).sizeDelta.y;
        // Crossed when the content is pushed more than 80 units past its end; for example,
        // contentHeight 2000 and scrollHeight 1400 trigger above y = 680.
        if (content.localPosition.y > contentHeight - scrollHeight + 80)
        {
            if (isUpdateList == false)
            {
                if (isOutTop == true)
                {
                    // Returning here also skips the pull-down check below for this event.
                    return;
                }
                isOutTop = true;
                isUpdateList = true;
                if (updateTime != null)
                {
                    StopCoroutine(updateTime);
                    updateTime = null;
                }
                // Any earlier timeout is stopped first, so only one timer can clear the flag.
                updateTime = StartCoroutine(UpdateTime());
  
                // The indicator is tinted fully transparent through its Image color.
                LoadRoomList();                if (loadItemBottom == null)
                {
                    loadItemBottom = MainSceneManager.ShowLoadView(loadBoxBottom);
                    loadItemBottom.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 0);
                }
            }
        }
        else
        {
            isOutTop = false;
        }

        // Pulling the content more than 80 units down past its top reloads page 1.
        if (content.localPosition.y < - 80)
        {
            if (isResetList == false)
            {
                if (isOutBottom == true)
                {
                    return;
                }
                isOutBottom = true;
                isResetList = true;
                if (resetTime != null)
                {
                    StopCoroutine(resetTime);
                    resetTime = null;
                }
               
                resetTime = StartCoroutine(ResetTime());            
                LoadRoomListFirstPage();
                if (loadItemTop == null)
                {
                    loadItemTop = MainSceneManager.ShowLoadView(loadBoxTop);
                    loadItemTop.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 0);
                }
                Debug.Log("刷新");
            }
        }
        else
        {
            isOutBottom = false;
        }
    }


    void LoadRoomListFirstPage()
    {
        Debug.Log("加载第 " + 1 + "页");
        NetMngr.GetSingleton().Send("room/roomList", new object[]{1, pageMax}, null);
    }

    void LoadRoomList()
    {

        // For 40 rooms and pageMax 20 this gives 40/20 + 1 = page 3; for 45 rooms it gives 2 + 2 =
        // page 4.
        int page = roomList.Count / pageMax + (roomList.Count % pageMax == 0 ? 1 : 2);
        Debug.Log("加载第 " + page + "页");
        NetMngr.GetSingleton().Send("room/roomList", new object[]{page, pageMax}, null);
    }

    IEnumerator UpdateTime()
    {
        yield return new WaitForSeconds(updateInterval);
        if (loadItemBottom != null)
        {
            Destroy(loadItemBottom);
            loadItemBottom = null;
        }
        isUpdateList = false;
    }

    IEnumerator ResetTime()
    {
        yield return new WaitForSeconds(updateInterval);
        if (loadItemTop != null)
        {
            Destroy(loadItemTop);
            loadItemTop = null;
        }
        isResetList = false;
    }

    /// <summary>
    /// Fills one recycled cell: cell 1 is emptied, and any other cell n shows roomList[n - 2], so
    /// cell 2 shows the first room.
    /// </summary>
    void ScrollViewCallback(GameObject gameObject, int index)
    {
        HomeLabel homeLabel = gameObject.GetComponent<HomeLabel>();
        homeLabel.Init();
        if (index == 1)
        {
            homeLabel.HideAll();
            return;
        }
        else
        {
            homeLabel.ShowLabel();
            index -= 2;
            homeLabel.SetData(index, roomList[index].iconPath, roomList[index].name, roomList[index].info
            , roomList[index].friendNumber, roomList[index].peopleNumber, roomList[index].id, roomList[index].key,
            roomList[index].sceneImg, roomList[index].fps);
            // The intro animation plays only until the first one completes, which then hides the
            // input mask.
            if (isFrist == true)
            {
                homeLabel.ShowAnim(() =>
                {
                    isFrist = false;
                    mask.SetActive(false);
                });
            }
            
        }
        
    }

    /// <summary>
    /// Replaces the whole list, so AddRoomList rebuilds it from this response only; the top
    /// indicator and its flag are cleared here instead of waiting for ResetTime.
    /// </summary>
    public void ResetRoomList(Hashtable hashtable)
    {
        roomList = new List<RoomLabel>();
        if (loadItemTop != null)
        {
            Destroy(loadItemTop);
            loadItemTop = null;
            isResetList = false;
        }
        
        AddRoomList(hashtable);
    }

    /// <summary>
    /// The bottom indicator and its pending flag are cleared even when the response reports
    /// failure; rooms are parsed only when "success" is true.
    /// </summary>
    public void AddRoomList(Hashtable hashtable)
    {
        if (loadItemBottom != null)
        {
            Destroy(loadItemBottom);
            isUpdateList = false;
            loadItemBottom = null;
        }
        if ((bool)hashtable["success"])
        {
            var result = hashtable["result"] as Hashtable;
            var list = result["roomList"] as ArrayList;
            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i] as Hashtable;
                // A missing or empty "fps" falls back to 24, and "icon" is split on commas into
                // several paths.
                var label = new RoomLabel()
                {
                    isEnd = false,
                    des = item["des"].ToString(),
                    friendNumber = item["friendNumber"].ToString(),
                    name = item["name"].ToString(),
                    iconPath = item["icon"].ToString().Split(','),
                    id = item["id"].ToString(),
                    info = item["info"].ToString(),
                    key = item["key"].ToString(),
                    peopleNumber = item["peopleNumber"].ToString(),
                    sceneImg = item["img"].ToString(),
                    fps = item["fps"] == null || item["fps"].ToString() == "" ? 24 : System.Convert.ToInt32(item["fps"].ToString()),
                };
                roomList.Add(label);
            }
            // Resizes the scroll view once, after all entries are added.
            UpdateRoomList();
        }
    }

    public void UpdateRoomList()
    {
        // The view gets one more cell than there are rooms.
        scrollView.ChangeList(roomList.Count + 1);
    }

    /// <summary>
    /// With animation, the mask blocks input while every existing label plays its show animation,
    /// and each label's completion hides it again; the GIFs on all children start in both cases.
    /// </summary>
    public void ShowView(bool isAnim = true)
    {
        if (isAnim == true)
        {
            var trans = m_transform.Find("Scroll View/Viewport/Content");
            mask.SetActive(true);
            for (int i = 0; i < trans.childCount; i++)
            {
                trans.GetChild(i).GetComponent<HomeLabel>().ShowAnim(() =>
                {
                    mask.SetActive(false);
                });
            }

        }
        gameObject.SetActive(true);
        for (int i = 0; i < content.childCount; i++)
        {
            content.GetChild(i).GetComponent<HomeLabel>().PlayGif();
        }
    }

    public void HideView()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Draws test buttons only when isDebug is set in the inspector; Add and Dec set the cell count
    /// directly to 100 and 50.
    /// </summary>
    void OnGUI()
    {
        if(isDebug == false){
            return;
        }
        if(GUI.Button(new Rect(10, 10, 300, 100), "Anim")){
            ShowView(true);
        }
        if(GUI.Button(new Rect(10, 110, 300, 100), "Add")){
            scrollView.ChangeList(100);
        }
        if(GUI.Button(new Rect(10, 220, 300, 100), "Dec")){
            scrollView.ChangeList(50);
        }
    }
}
