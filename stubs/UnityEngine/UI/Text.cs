// Stand-in for UnityEngine.UI.Text (engine stand-in): the string, font settings, and a plain text layout for cachedTextGenerator.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        static Font builtinFont;
        string m_Text = "";
        Font m_Font;
        int m_FontSize = 14;
        FontStyle m_FontStyle;
        TextGenerator m_Generator;

        public virtual string text { get => m_Text; set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetAllDirty(); } }
        public Font font { get => m_Font; set { if (ReferenceEquals(m_Font, value)) return; m_Font = value; SetAllDirty(); } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetAllDirty(); } }
        public FontStyle fontStyle { get => m_FontStyle; set { if (m_FontStyle == value) return; m_FontStyle = value; SetAllDirty(); } }

        // Laid out for the current text in the current rect (wrapped to its width, truncated to its height).
        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_Generator == null) m_Generator = new TextGenerator(m_Text.Length);
                var r = rectTransform.rect;
                m_Generator.Populate(m_Text, GetGenerationSettings(new Vector2(r.width, r.height)));
                return m_Generator;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { font = m_Font, fontSize = m_FontSize, fontStyle = m_FontStyle, generationExtents = extents };

        // The editor gives a new Text its built-in font.
        void Reset()
        {
            if (m_Font == null) m_Font = builtinFont ?? (builtinFont = new Font { name = "Arial" });
        }
    }
}
