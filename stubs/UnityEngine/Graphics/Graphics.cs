// Stand-in for UnityEngine.Graphics (engine stand-in; only the members the game calls): Blit on the CPU.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null, -1);

        // Draws source into dest through the material's shader pass (see HiddenShaders), or copies it, scaling to dest's size.
        // As in Unity, the material's _MainTex becomes source and dest becomes the active render texture.
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            if (dest == null) return; // the screen: nothing here shows it
            dest.EnsureCreated();
            if (source is RenderTexture rt) rt.EnsureCreated();
            if (!source) source = null; // a destroyed texture reads as none
            if (mat != null) mat.SetTexture("_MainTex", source);
            if (ReferenceEquals(source, dest)) source = dest.Snapshot();
            RenderTexture.active = dest;
            HiddenShaders.Draw(mat, source, dest, pass < 0 ? 0 : pass);
        }
    }
}
