/*
 * Shows a list of the other users in the room to choose from. SetData builds a dictionary of users
 * keyed by id from a server Hashtable. AddData and RemData keep it current. ShowView rebuilds one
 * cell per user other than the current one. Clicking a cell passes that user's id to the callback
 * and closes the list. SetData must run before ShowView, because ShowView reads the dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectPlayer : MonoBehaviour
{
    /// <summary>
    /// Keyed by user id, so a repeated id replaces the earlier entry.
    /// </summary>
    private Dictionary<string, RoomUser> roomUseList;

    private class RoomUser
    {
        public string id;
        public int position;
        public string name;
        public string icon;
        public string modelKey;
        public int sex;
    }
    [SerializeField] private GameObject cellObject;
    private Transform content;
    private Button btnBack;
    private GameObject[] labelList;

    public void Init()
    {
        content = this.transform.Find("Scroll View/Viewport/Content");
        btnBack = transform.Find("TopBox/BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(HideView);
        gameObject.SetActive(false);
    }

    public void ShowView(System.Action<string> callback)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < content.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop. The old cells are still present while new ones are added.
            Destroy(content.GetChild(i).gameObject);
        }

        // Dictionary order is not guaranteed, so the cell order may not match the server's list.
        foreach (RoomUser user in roomUseList.Values)
        {
            if (user.id == StaticData.userId)
                continue;

            // Each cell is a new copy of cellObject.
            Transform trans = Instantiate(cellObject).transform;
            trans.SetParent(content);
            // Scale is reset to 1 after reparenting, because SetParent keeps the world scale.
            trans.localScale = new Vector3(1, 1, 1);
            trans.Find("NotEnd/Card/Text").GetComponent<Text>().text = user.name;
            LoadTexture(user.icon, trans.Find("NotEnd/Card/HeadImg").GetComponent<RawImage>());

            trans.Find("NotEnd").GetComponent<Button>().onClick.AddListener(() =>
            {
                // Each handler captures its own user, so every cell returns its own id.
                callback?.Invoke(user.id);
                HideView();
            });
        }
    }

    public void HideView()
    {
        for (int i = 0; i < content.childCount; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }

        gameObject.SetActive(false);
    }

    private void LoadTexture(string path, RawImage image)
    {
        // The image is set when the download finishes, which may be after the view has closed.
        NetMngr.GetSingleton().LoadTextureToUrl(path, delegate (Texture2D t2d)
        {
            SetTexture(t2d, image);
        });
    }

    private void SetTexture(Texture2D t2d, RawImage image)
    {
        if (image == null) return; // the cell was destroyed by HideView
        Debug.Log(image);
        Debug.Log(image.name);
        image.texture = t2d;
    }

    public void SetData(Hashtable hashtable)
    {
        // Replaces the whole list. A non-numeric position or sex makes Convert.ToInt32 throw a
        // FormatException partway through the loop.
        roomUseList = new Dictionary<string, RoomUser>();
        ArrayList users = hashtable["users"] as ArrayList;
        for (int i = 0; i < users.Count; i++)
        {
            RoomUser user = new RoomUser();
            Hashtable table = users[i] as Hashtable;
            user.id = table["id"].ToString();
            user.position = System.Convert.ToInt32(table["position"].ToString());
            user.name = table["name"].ToString();
            user.icon = table["icon"].ToString();
            user.modelKey = table["modelKey"].ToString();
            user.sex = System.Convert.ToInt32(table["sex"].ToString());
            roomUseList[user.id] = user;
        }
    }

    public void AddData(Hashtable table)
    {
        // Parses the same fields as SetData. An id already present is overwritten.
        RoomUser user = new RoomUser();
        user.id = table["id"].ToString();
        user.position = System.Convert.ToInt32(table["position"].ToString());
        user.name = table["name"].ToString();
        user.icon = table["icon"].ToString();
        user.modelKey = table["modelKey"].ToString();
        user.sex = System.Convert.ToInt32(table["sex"].ToString());
        roomUseList[user.id] = user;
    }

    public void RemData(Hashtable table)
    {
        // An id that is not in the list is ignored.
        if (roomUseList.ContainsKey(table["id"].ToString()))
        {
            roomUseList.Remove(table["id"].ToString());
        }
    }

    public void ViewBackKey()
    {
        // The back key closes the list just as the back button does.
        HideView();
    }
}
