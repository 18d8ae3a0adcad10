// Engine stand-in: UnityEngine.UI.Selectable, the base of Button, Toggle and InputField (no Unity code).
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Image image => GetComponent<Image>();
        protected bool Clickable => isActiveAndEnabled && interactable;
    }
}
