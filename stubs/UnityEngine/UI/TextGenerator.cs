// Engine stand-in: UnityEngine.TextGenerator and TextGenerationSettings, measuring with Text's width model (no Unity code).
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        public int characterCountVisible { get; private set; }

        // As many characters as fit in the extents: lines of the extents' width, as many lines as its height holds (at least one).
        public bool Populate(string str, TextGenerationSettings settings)
        {
            int size = settings.fontSize;
            int lines = size > 0 ? System.Math.Max(1, (int)(settings.generationExtents.y / size)) : 1;
            UI.Text.Wrap(str, size, settings.generationExtents.x, lines, out int fitted);
            characterCountVisible = fitted;
            return true;
        }
    }
}
