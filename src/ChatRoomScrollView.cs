using UnityEngine;
using DG.Tweening;
using CircularScrollView;

/// <summary>
/// Banner list of the room details that turns to the next banner every moveInterval seconds once
/// StartMove has been called, and back to the first after the last.
/// </summary>
public class ChatRoomScrollView : UICircularScrollView
{
    //轮播间隔（秒）
    public float moveInterval = 3f;
    private bool isMove;
    private float moveTime;
    private int page;

    /// <summary>
    /// Restarts the carousel from the first banner; ShowList has just put the list back there.
    /// </summary>
    public void StartMove()
    {
        isMove = true;
        moveTime = 0;
        page = 0;
    }

    private void Update()
    {
        if (!isMove || m_Cells.Count < 2)
        {
            return;
        }
        moveTime += Time.deltaTime;
        if (moveTime < moveInterval)
        {
            return;
        }
        moveTime = 0;
        page = (page + 1) % m_Cells.Count;
        // The content moves so that the banner's cell sits where the first one started.
        m_Content.DOAnchorPos(-((RectTransform)m_Cells[page].transform).anchoredPosition, 0.5f);
    }
}
