/*
 * Turns the fan list into a list of followed users. Init sets the request type to 1, the action
 * and source codes sent on remove, and the confirm text. Rows are drawn as in the base class but
 * open the user display with source 2, use the follow-list end texts and give each row's button a
 * sprite picked by the record's type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CircularScrollView;
using UnityEngine.EventSystems;

public class WatchListView : FanListView
{

    [SerializeField] private Sprite[] sprites;

    public override void Init()
    {
        base.Init();

        // typeList goes into every "user/userFans" request, so it must be set before ShowView;
        // butType and fromPage go to SendFollowUser when a remove is confirmed.
        typeList = 1;
        butType = 1;
        fromPage = -2;

        confirmMessage = "是否确认移除好友?";
    }

    protected override void DrawFansLabel(GameObject label, int index)
    {
        Button btnFans = label.transform.Find("NotEnd").GetComponent<Button>();
        btnFans.onClick.RemoveAllListeners();
        btnFans.onClick.AddListener(() =>
        {
            Debug.Log("FansLabel");
            this.gameObject.SetActive(false);
            // Source 2 names the follow list when the display view logs the opening.
            MainSceneManager.GetSingleton().userDisplayView.ShowView(this.gameObject, fansData[index - 1].fanId, 2);
        });

        
        label.GetComponent<RectTransform>().sizeDelta = new Vector2(0, label.GetComponent<RectTransform>().sizeDelta.y);

        if (fansData[index-1].isEnd)
        {
            label.transform.Find("EndText").gameObject.SetActive(true);
            label.transform.Find("NotEnd").gameObject.SetActive(false);
            
            if (index == 1)
            {
                label.transform.Find("EndText").GetComponent<Text>().text = "没有关注";
            }else
            {
                label.transform.Find("EndText").GetComponent<Text>().text = "没有更多关注";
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
            btn.onClick.AddListener(()=> OnBtnFanButtonClick(fansData[index - 1].fanId));
            // type is parsed as the sprite index; a missing type is null, which Convert.ToInt32
            // turns into 0, and the value must fall within sprites.
            tf_fan.Find("NotEnd/Card/BtnFan").GetComponent<Image>().sprite=sprites[Convert.ToInt32(fansData[index-1].type)];
        }

    }

    public override void UpdateList()
    {
        // Same as the base class but with the follow-list title; fansCount is the server total.
        title.text = "关注(" + fansCount + ")";
        uiScrollView.ChangeList(fansData.Count);
    }

    public override void OnBtnFanClick(string fanId)
    {
        Debug.Log(fanId);
    }
}
