// Stand-in for the CircularScrollView plugin's UICircularScrollView: a vertical list of cells made from a cell prefab.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CircularScrollView
{
    public class UICircularScrollView : MonoBehaviour, IDragHandler
    {
        public GameObject m_CellGameObject;
        public Action<PointerEventData> onDragEvent;
        protected RectTransform m_Content;
        protected Action<GameObject, int> m_FuncCallBack;
        protected readonly List<GameObject> m_Cells = new List<GameObject>();
        protected float m_CellHeight;

        public void Init(Action<GameObject, int> callBack)
        {
            m_FuncCallBack = callBack;
            m_Content = GetComponent<ScrollRect>().content;
            m_CellHeight = ((RectTransform)m_CellGameObject.transform).sizeDelta.y;
        }

        public virtual void ShowList(int num)
        {
            m_Content.anchoredPosition = Vector2.zero;
            ChangeList(num);
        }

        public virtual void ChangeList(int num)
        {
            while (m_Cells.Count > num)
            {
                Destroy(m_Cells[m_Cells.Count - 1]);
                m_Cells.RemoveAt(m_Cells.Count - 1);
            }
            m_Content.sizeDelta = new Vector2(m_Content.sizeDelta.x, num * m_CellHeight);
            for (int i = 0; i < num; i++)
            {
                if (i == m_Cells.Count)
                {
                    var cell = Instantiate(m_CellGameObject, m_Content);
                    cell.name = i.ToString();
                    var rt = (RectTransform)cell.transform;
                    rt.anchorMin = new Vector2(0, 1);
                    rt.anchorMax = Vector2.one;
                    rt.pivot = new Vector2(0.5f, 1);
                    rt.sizeDelta = new Vector2(0, m_CellHeight);
                    rt.anchoredPosition = new Vector2(0, -i * m_CellHeight);
                    m_Cells.Add(cell);
                }
                m_FuncCallBack(m_Cells[i], i + 1);
            }
        }

        // Reported after this frame's drag handlers ran, so the ScrollRect has already moved the content.
        PointerEventData m_Drag;

        public virtual void OnDrag(PointerEventData eventData) => m_Drag = eventData;

        void LateUpdate()
        {
            if (m_Drag == null) return;
            var data = m_Drag;
            m_Drag = null;
            onDragEvent?.Invoke(data);
        }
    }
}
