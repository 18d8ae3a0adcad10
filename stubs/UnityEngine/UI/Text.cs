// Engine stand-in: UnityEngine.UI.Text with a plain width model: a CJK character is fontSize wide, any other fontSize/2, a line fontSize high (no Unity code).
using System;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;

        // Widest line, unwrapped.
        public float preferredWidth
        {
            get
            {
                float max = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float w = 0;
                    foreach (char c in line) w += CharWidth(c, fontSize);
                    max = Math.Max(max, w);
                }
                return max;
            }
        }

        // Height of the text wrapped at the current width.
        public float preferredHeight => Wrap(m_Text, fontSize, rectTransform.rect.width, int.MaxValue, out _) * fontSize;

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { fontSize = fontSize, generationExtents = extents };

        internal static float CharWidth(char c, int fontSize) => c >= 0x2E80 ? fontSize : fontSize / 2f;

        // Breaks s into lines no wider than width (a line holds at least one character); stops after
        // maxLines. Returns the lines used; fitted is the number of characters placed.
        internal static int Wrap(string s, int fontSize, float width, int maxLines, out int fitted)
        {
            int lines = 1;
            float x = 0;
            for (int i = 0; i < s.Length; i++)
            {
                float w = s[i] == '\n' ? 0 : CharWidth(s[i], fontSize);
                if (s[i] == '\n' || x > 0 && x + w > width + 0.001f)
                {
                    if (lines == maxLines) { fitted = i; return lines; }
                    lines++;
                    x = 0;
                }
                x += w;
            }
            fitted = s.Length;
            return lines;
        }
    }
}
