// Stand-in for UnityEngine.UI.Image and RawImage (engine stand-in; only the members the game calls).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set { if (ReferenceEquals(m_Sprite, value)) return; m_Sprite = value; SetAllDirty(); } }
        public override Texture mainTexture => m_Sprite == null ? null : m_Sprite.texture;
    }

    public class RawImage : Graphic
    {
        Texture m_Texture;

        public Texture texture { get => m_Texture; set { if (ReferenceEquals(m_Texture, value)) return; m_Texture = value; SetAllDirty(); } }
        public override Texture mainTexture => m_Texture;
    }
}
