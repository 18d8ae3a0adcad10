// Engine stand-in: UnityEngine.UI.VerticalLayoutGroup: stacks the active children from the top, upper left aligned, and sizes its rect to them (no Unity code).
// The height fit stands in for the ContentSizeFitter the project's scroll contents carry.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; } = new RectOffset();

        void LateUpdate()
        {
            var rt = (RectTransform)transform;
            float h = padding.top + padding.bottom;
            foreach (Transform t in transform) if (t.gameObject.activeSelf) h += ((RectTransform)t).rect.height;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, h - (rt.rect.height - rt.sizeDelta.y));
            Rect r = rt.rect;
            float y = r.y + r.height - padding.top;
            foreach (Transform t in transform)
            {
                if (!t.gameObject.activeSelf) continue;
                var c = (RectTransform)t;
                Rect cr = c.rect;
                c.localPosition = new Vector3(r.x + padding.left + c.pivot.x * cr.width, y - (1 - c.pivot.y) * cr.height, c.localPosition.z);
                y -= cr.height;
            }
        }
    }
}
