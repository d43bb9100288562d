// Stand-in for UnityEngine.Sprite (engine stand-in; only the members the game calls): a rectangle of a texture.
namespace UnityEngine
{
    public class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new System.ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
