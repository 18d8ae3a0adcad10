// Engine stand-in: UnityEngine.RectOffset, the padding of a layout group (no Unity code).
namespace UnityEngine
{
    public class RectOffset
    {
        public int left { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}
