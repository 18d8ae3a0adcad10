/*
 * Drives a vertically scrolling number picker built on a ScrollRect. SetSelectRange fills the
 * content with one cloned text for each integer, and ChangeSelectRange grows or trims that list.
 * After either one, a coroutine measures the layout and pads it so the end items can reach the
 * middle of the box. Every frame UpdateShow finds the item nearest the box centre, enlarges and
 * tints it, and stores its index. When no pointer is over the box, scrolling has slowed and no
 * lock is set, the content is tweened to centre that item. Init must run before any range is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class SelectBox : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    [SerializeField] private GameObject text;
    [SerializeField] private float offset = 100;
    private Transform m_transform;
    Text[] items;
    bool isDrag;
    bool isRow;
    bool isRowLater;
    public bool isAnim;
    int currentIndex;
    public int CurrentIndex => currentIndex;
    Transform content;
    Vector3 backPos;
    float contentHeight;
    float itemHeight;
    float boxHeight;
    ScrollRect scrollRect;
    VerticalLayoutGroup vLG;
    public void Init()
    {
        m_transform = transform; content = m_transform.Find("Viewport/Content"); vLG = content.GetComponent<VerticalLayoutGroup>(); scrollRect = GetComponent<ScrollRect>();
    }
    public void OnBeginDrag(PointerEventData eventData) { isDrag = true; isRowLater = false; }
    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
    }
    /// <summary>
    /// Moves the content by whole item heights with no tween, so index 3 with 40-unit items puts it
    /// at y 120. itemHeight stays zero until UpdateSize has run once, so an earlier call leaves the
    /// content at y 0.
    /// </summary>
    public void SetSelectIndex(int index)
    {
        currentIndex = index;
        var y = index * itemHeight;
        content.localPosition = new Vector3(content.localPosition.x, y, content.localPosition.z);
    }
    /// <summary>
    /// Reuses existing labels and only destroys or clones the difference, so kept labels keep their
    /// old text and only new ones get min-based numbers. With 31 items and a range of 1 to 28, the
    /// labels at indices 28 to 30 are destroyed.
    /// </summary>
    public void ChangeSelectRange(int min, int max)
    {
        var size = max - min + 1;
        if (size == items.Length)
            return;
        var newItems = new Text[size];
        if (size < items.Length)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (i < newItems.Length)
                    newItems[i] = items[i];
                else { Destroy(items[i].gameObject); }
            }
        }
        else
        {
            for (int i = 0; i < newItems.Length; i++)
            {
                if (i < items.Length)
                    newItems[i] = items[i];
                else
                {
                    var r = Instantiate(text);
                    r.transform.SetParent(content);
                    r.transform.localScale = new Vector3(1, 1, 1);
                    newItems[i] = r.GetComponent<Text>();
                    r.GetComponent<Text>().text = (i + min).ToString();
                }
            }
        }
        items = newItems;
        StartCoroutine(UpdateSize());
    }
    /// <summary>
    /// Rebuilds the list from scratch: every Text under the content is destroyed, then one clone is
    /// added for each value from min to max, so 1 to 12 gives 12 labels reading 1 to 12.
    /// </summary>
    public void SetSelectRange(int min, int max)
    {
        var children = content.GetComponentsInChildren<Text>();
        foreach (var item in children) { Destroy(item.gameObject); }
        items = new Text[max - min + 1];
        for (int i = 0; i < items.Length; i++)
        {
            var tem = Instantiate(text);
            tem.transform.SetParent(content);
            tem.transform.localScale = new Vector3(1, 1, 1);
            items[i] = tem.GetComponent<Text>();
            tem.GetComponent<Text>().text = (i + min).ToString();
        }
        backPos = content.localPosition;
        StartCoroutine(UpdateSize());
    }
    IEnumerator UpdateSize()
    {
        // Waits one frame so the layout has sized the new labels before their heights are read.
        yield return null;
        itemHeight = items[0].GetComponent<RectTransform>().sizeDelta.y;
        contentHeight = ((RectTransform)content).sizeDelta.y;
        boxHeight = ((RectTransform)m_transform).sizeDelta.y;
        // Half of the leftover box height is used as top and bottom padding so the first and last
        // items can sit at the centre; a 300-high box with 40-high items gives 130.
        int paddingSize = Math.Abs(Mathf.RoundToInt((boxHeight - itemHeight) / 2));
        vLG.padding.bottom = paddingSize;
        vLG.padding.top = paddingSize;
    }

    void Update()
    {
        UpdateShow();
    }
    void UpdateShow()
    {
        // Adding this to an item's local position gives its offset from the box centre, that is
        // the content y plus half the box height.
        var index = 0; var locaPos = content.localPosition + new Vector3(0, boxHeight / 2, 0);
        var tem = Math.Abs((items[0].transform.localPosition + locaPos).y);
        for (int i = 0; i < items.Length; i++)
        {
            var d = Math.Abs((items[i].transform.localPosition + locaPos).y);
            if (d < tem) { tem = d; index = i; }
            // Within offset of the centre, the font grows linearly from 36 to 72 at the centre; d
            // 50 with offset 100 gives 36 × 1.5 = 54.
            if (d < offset)
                items[i].fontSize = (int)(36 * (2f - d / offset));
            else
                items[i].fontSize = 36;
            if (d < 30)
                items[index].color = new Color(1f, 0.705f, 0.82f);
            else
                items[i].color = new Color(0.76f, 0.76f, 0.76f);
        }
        currentIndex = index;
        items[index].color = new Color(1f, 0.705f, 0.82f);
        // A vertical speed of 20 or more counts as inertia scrolling and blocks snapping.
        if (Math.Abs(scrollRect.velocity.y) < 20) { isRow = false; }
        else { isRow = true; }
        // Snapping waits while a pointer is over the box, inertia is running, a snap tween is
        // active, or a caller has set isAnim.
        if (isDrag || isRow || isRowLater || isAnim) { return; }
        var clickTo = items[index].transform.localPosition.y;
        // The content y that puts the chosen item's centre at the middle of the box.
        clickTo = -clickTo - boxHeight / 2;
        if (Math.Abs(content.localPosition.y - clickTo) < 0.0001)
            return;
        // Blocks new snaps until the tween is killed; by default DOTween kills a tween when it
        // completes, so OnKill clears the flag in both cases.
        isRowLater = true;
        scrollRect.velocity = Vector2.zero;
        content.DOLocalMoveY(clickTo, 0.2f).OnKill(() =>
        {
            isRowLater = false;
        });
    }
    /// <summary>
    /// Entering the box stops any running snap, and isDrag stays set until the pointer leaves, so
    /// the content is not pulled back while the user drags.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) { isDrag = true; Debug.Log("Dokill"); content.DOKill(); }
    public void OnPointerExit(PointerEventData eventData) { isDrag = false; }

}
