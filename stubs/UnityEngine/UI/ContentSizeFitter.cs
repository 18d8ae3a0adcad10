// Engine stand-in: UnityEngine.UI.ContentSizeFitter: sizes its RectTransform to the preferred size of the Text on the same object (no Unity code).
// Without a scene file to set them, both axes fit the preferred size, as the project's prefabs have it (only the horizontal fit is ever switched off).
namespace UnityEngine.UI
{
    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode { Unconstrained, PreferredSize }
        public FitMode horizontalFit { get; set; } = FitMode.PreferredSize;

        public void SetLayoutHorizontal()
        {
            if (TryGetComponent(out Text t) && horizontalFit == FitMode.PreferredSize) t.rectTransform.sizeDelta = new Vector2(t.preferredWidth, t.rectTransform.sizeDelta.y);
        }

        public void SetLayoutVertical()
        {
            if (TryGetComponent(out Text t)) t.rectTransform.sizeDelta = new Vector2(t.rectTransform.sizeDelta.x, t.preferredHeight);
        }

        void LateUpdate() { SetLayoutHorizontal(); SetLayoutVertical(); }
    }
}
