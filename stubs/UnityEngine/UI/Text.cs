// Stand-in for the Unity engine's UI Text and TextGenerator: holds the label's values and lays out lines by a width estimate.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public class TextGenerator
    {
        readonly List<UILineInfo> m_Lines = new List<UILineInfo>();

        public IList<UILineInfo> lines { get { return m_Lines; } }
        public int lineCount { get { return m_Lines.Count; } }

        static bool RichTag(string s, int i, out int end)
        {
            end = s.IndexOf('>', i);
            if (end < 0 || s[i] != '<') return false;
            var tag = s.Substring(i + 1, end - i - 1).TrimStart('/');
            return tag.Length > 0 && char.IsLetter(tag[0]);
        }

        // Splits on '\n' and wraps greedily at spaces when maxWidth > 0; charWidth is the estimated advance of one character.
        internal void Populate(string text, float charWidth, float maxWidth, bool richText)
        {
            m_Lines.Clear();
            text = text ?? "";
            int start = 0, lastSpace = -1;
            float w = 0f, wAtSpace = 0f;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || text[i] == '\n')
                {
                    AddLine(start);
                    start = i + 1; w = 0f; lastSpace = -1;
                    continue;
                }
                int end;
                if (richText && RichTag(text, i, out end)) { i = end; continue; }
                if (maxWidth > 0f && w + charWidth > maxWidth && i > start && text[i] != ' ')
                {
                    if (lastSpace >= start) { AddLine(start); start = lastSpace + 1; w -= wAtSpace + charWidth; }
                    else { AddLine(start); start = i; w = 0f; }
                    lastSpace = -1;
                }
                if (text[i] == ' ') { lastSpace = i; wAtSpace = w; }
                w += charWidth;
            }
        }

        void AddLine(int start)
        {
            m_Lines.Add(new UILineInfo { startCharIdx = start });
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;
        [System.NonSerialized] TextGenerator m_Generator;

        public int fontSize = 14;
        public bool resizeTextForBestFit;
        public int resizeTextMaxSize = 40;
        public bool supportRichText = true;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }

        /// <summary>
        /// Best fit always takes the maximum size here; Unity's Text searches for the largest size,
        /// within its limits, at which the text fits.
        /// </summary>
        float size { get { return resizeTextForBestFit ? resizeTextMaxSize : fontSize; } }

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_Generator == null) m_Generator = new TextGenerator();
                var rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                // Lines come from a fixed advance of half the size per character across the rect's
                // width, rebuilt on every read, not from the font's glyphs as in Unity.
                m_Generator.Populate(m_Text, size * 0.5f, width, supportRichText);
                return m_Generator;
            }
        }
    }
}
