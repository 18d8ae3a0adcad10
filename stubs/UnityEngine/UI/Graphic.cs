// Engine stand-in: UnityEngine.UI.Graphic, the base of Text, Image and RawImage (no Unity code).
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
    }
}
