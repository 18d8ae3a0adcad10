// Engine stand-in: UnityEngine.Canvas and RenderMode (settings only; nothing is rendered; no Unity code).
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceCamera }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }
}
