// Engine stand-in: UnityEngine.UI.RawImage (no Unity code).
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
