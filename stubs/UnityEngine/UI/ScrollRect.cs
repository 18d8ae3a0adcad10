// Engine stand-in: UnityEngine.UI.ScrollRect: a drag moves the content; on release it springs back within bounds (no Unity code).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        RectTransform m_Content;
        public RectTransform content { get => m_Content ? m_Content : m_Content = (RectTransform)transform.Find("Viewport/Content"); set => m_Content = value; }
        public Vector2 velocity { get; set; }

        RectTransform View => (RectTransform)content.parent;
        float VerticalRange => content.rect.height - View.rect.height;

        // 1 shows the top of the content, 0 its bottom; 0 when the content fits in the view.
        public float verticalNormalizedPosition
        {
            get => VerticalRange > 0 ? 1 - content.anchoredPosition.y / VerticalRange : 0;
            set => content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * Math.Max(0, VerticalRange));
        }

        // No scene file lays out Viewport/Content, so they get a default scroll view's layout: the viewport
        // fills this rect with its origin top left, the content hangs full width from the viewport's top edge.
        void Awake()
        {
            RectTransform c = content, v = View;
            if (c.pivot == new Vector2(0, 1)) return;
            v.anchorMin = Vector2.zero; v.anchorMax = Vector2.one; v.pivot = new Vector2(0, 1); v.sizeDelta = Vector2.zero; v.anchoredPosition = Vector2.zero;
            c.anchorMin = new Vector2(0, 1); c.anchorMax = Vector2.one; c.pivot = new Vector2(0, 1); c.sizeDelta = new Vector2(0, c.sizeDelta.y); c.anchoredPosition = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) => velocity = Vector2.zero;

        public virtual void OnDrag(PointerEventData eventData)
        {
            content.anchoredPosition += eventData.delta;
            velocity = eventData.delta / Time.deltaTime;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
            Vector2 p = content.anchoredPosition;
            float overX = content.rect.width - View.rect.width;
            content.anchoredPosition = new Vector2(Mathf.Clamp(p.x, Math.Min(0, -overX), 0), Mathf.Clamp(p.y, 0, Math.Max(0, VerticalRange)));
        }
    }
}
