/*
 * Hosts three panels (home, adorn and personal centre) and switches between them with the toggles
 * in the bottom bar, whose order matches the HomeViewType values. Init wires each toggle to
 * OnPanelChanged, calls each panel's Init and then hides itself. ShowView(GameObject) requests the
 * first page of rooms, and SendRoomListCallback hands the response to the home panel and then
 * hides the view passed in earlier.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HomeView : MonoBehaviour
{
    public HomePanel homePanel{
        get;
        private set;
    }
    public AdornPanel adornPanel{
        get;
        private set;
    }
    public PersonalCenter personalPanel{
        get;
        private set;
    }
    Transform m_transform;
    ToggleGroup toggleGroup;
    Toggle[] toggles;
    /// <summary>
    /// Index of the panel now shown; -1 forces the next toggle event to show a panel even if its
    /// index is unchanged.
    /// </summary>
    int currentIndex;
    GameObject hideView;

    public enum HomeViewType{
        HomePanel,
        AdornPanel,
        MyPanel
    }

    public void ClearData(){
        adornPanel.ClearData();
        homePanel.ClearData();
        personalPanel.ClearData();
    }

    public void Init()
    {
        m_transform = transform;
        homePanel = m_transform.Find("HomePanel").GetComponent<HomePanel>();
        adornPanel = m_transform.Find("AdornPanel").GetComponent<AdornPanel>();
        personalPanel = m_transform.Find("PersonalCenter").GetComponent<PersonalCenter>();

        toggleGroup = m_transform.Find("HomeBorder/BottomBox").GetComponent<ToggleGroup>();
        toggles = m_transform.Find("HomeBorder/BottomBox").GetComponentsInChildren<Toggle>();

        for (int i = 0; i < toggles.Length; i++)
        {
            // A per-iteration copy, so each listener passes its own toggle index rather than the
            // loop's final value.
            var index = i;
            toggles[i].onValueChanged.AddListener((bool isOn) =>{
                OnPanelChanged(isOn, index);
            });
        }

        // Because currentIndex starts at 0, turning toggle 0 on here does not switch panels or
        // record a back view.
        toggles[0].isOn = true;
        homePanel.GetComponent<HomePanel>().Init();
        adornPanel.GetComponent<AdornPanel>().Init();
        personalPanel.GetComponent<PersonalCenter>().Init();

        gameObject.SetActive(false);
    }

    void OnPanelChanged(bool isOn, int index)
    {
        if (isOn == false)
        {
            return;
        }
        if (index == currentIndex)
        {
            return;
        }
        // Records the panel being left so the personal centre can return to it; -1 maps to
        // HomePanel.
        personalPanel.GetComponent<PersonalCenter>().backView = (HomeViewType)(currentIndex < 0 ? 0 : currentIndex);
        currentIndex = index;
        Debug.Log("界面切换 index = " + index);
        ShowView((HomeViewType)index);
    }

    

    public void ShowView()
    {
        gameObject.SetActive(true);
    }

    public void HideView()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置上一个界面
    /// </summary>
    /// <param name="hideView">上一个房间界面</param>
    public void ShowView(GameObject hideView)
    {

        // Setting isOn to a value it already has does not raise onValueChanged, so the handler is
        // called directly in that case.
        if (toggles[0].isOn)
        {
            OnPanelChanged(true, 0);
        }
        else
        {
            toggles[0].isOn = true;
        }
        adornPanel.HideView();
        personalPanel.HidePanel();

        // With no previous view, the home panel shows at once without its animation; otherwise the
        // previous view stays visible until SendRoomListCallback hides it.
        if (hideView == null)
        {
            gameObject.SetActive(true);
            homePanel.ShowView(false);
        }
        this.hideView = hideView;
        // The ROOM_LIST status code is set to 1 before the page-1 request is sent.
        MainSceneNetManager.StatusCode.ROOM_LIST = 1;
        NetMngr.GetSingleton().Send("room/roomList", new object[]{1, homePanel.pageMax}, null);

    }

    public void SendRoomListCallback(Hashtable hashtable)
    {
        homePanel.ResetRoomList(hashtable);
        gameObject.SetActive(true);
        if (hideView != null)
        {
            hideView.SetActive(false);
            hideView = null;
        }
        homePanel.ShowView();
    }

    /// <summary>
    /// Resetting currentIndex to -1 makes sure OnPanelChanged shows the requested panel even when
    /// it is already current.
    /// </summary>
    public void ShowView(HomeViewType type, bool show = true)
    {
        gameObject.SetActive(show);
        currentIndex = -1;
        int index = (int)type;
        if(toggles[index].isOn){
            OnPanelChanged(true, index);
        }else{
            toggles[index].isOn = true;
        }
    }

    void SetShowModel(GameObject modelObject)
    {
        // Every existing child of ChatSceneModelNode is destroyed, then the new model is
        // reparented there with a zero local position and rotation and unit scale.
        var modelNode = GameObject.Find("ChatSceneModelNode").transform;
        for (int i = 0; i < modelNode.childCount; i++)
        {
            Destroy(modelNode.GetChild(i).gameObject);
        }
        var m_tran = modelObject.transform;
        m_tran.SetParent(modelNode);
        m_tran.localPosition = Vector3.zero;
        m_tran.localScale = new Vector3(1, 1, 1);
        m_tran.localEulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Shows exactly one of the three panels and hides the other two.
    /// </summary>
    void ShowView(HomeViewType type)
    {
        gameObject.SetActive(true);
        switch (type)
        {
            case HomeViewType.HomePanel:
                homePanel.ShowView();
                adornPanel.HideView();
                personalPanel.HidePanel();
                break;
            case HomeViewType.AdornPanel:
                homePanel.HideView();
                adornPanel.ShowView();
                personalPanel.HidePanel();
                break;
            case HomeViewType.MyPanel:
                homePanel.HideView();
                adornPanel.HideView();
                personalPanel.ShowPanel();
                break;
        }
    }
}
