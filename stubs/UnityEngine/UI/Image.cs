// Engine stand-in: UnityEngine.UI.Image (no Unity code).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        float m_FillAmount = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public void SetNativeSize()
        {
            // Sets size only; Unity also sets anchorMax to anchorMin.
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }
}
