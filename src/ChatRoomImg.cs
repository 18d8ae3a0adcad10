using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Banner carousel whose Init is triggered from an OnGUI button at (0, 200).
/// </summary>
public class ChatRoomImg : MonoBehaviour
{
    /// <summary>
    /// 图片容器
    /// </summary>
    private Transform content;
    /// <summary>
    /// 下方小圆点
    /// </summary>
    private Transform scrollPoint;
    /// <summary>
    /// 图片单元
    /// </summary>
    private Transform[] imageCell;
    /// <summary>
    /// 点单元
    /// </summary>
    private Transform[] pointCell;
    public Sprite[] sprites;
    int index = 0;
    private void OnGUI()
    {
        if (GUI.Button(new Rect(0, 200, 80, 35), "轮播图动画"))
        {
            Init();
        }
    }
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        content = transform.Find("View/Content");
        scrollPoint = transform.Find("View/ScrollPoint");
        // GetComponentsInChildren includes the parent's own Transform at element 0, so
        // pointCell[1] is the first dot.
        imageCell = content.GetComponentsInChildren<Transform>(true);
        pointCell = scrollPoint.GetComponentsInChildren<Transform>(true);
        // The first move happens after 2 s, then every 5 s; a second Init restarts it.
        CancelInvoke("MoveRight");
        InvokeRepeating("MoveRight", 2, 5);
    }

    /// <summary>
    /// 向左移动
    /// </summary>
    private void MoveRight()
    {
            // Each step tweens content over 2 s to 668 further left per index. For example, index
            // 2 targets x = -1336.
            content.DOLocalMove(new Vector2(-668 * index, 0), 2);
        // After the last banner the index wraps to 0, whose dot takes over from the last one.
        int last = index == 0 ? pointCell.Length - 1 : index;
        pointCell[last].GetComponent<Image>().sprite = sprites[0];
        pointCell[last].GetComponent<Image>().SetNativeSize();
        pointCell[index + 1].GetComponent<Image>().sprite = sprites[1];
        pointCell[index + 1].GetComponent<Image>().SetNativeSize();
        index = (index + 1) % (pointCell.Length - 1);
    }
}
