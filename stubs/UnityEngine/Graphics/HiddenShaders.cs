// Stands in on the CPU for the game's own hidden shaders (Hidden/PaintShader, Hidden/SprayCanShader, Hidden/ClearShader,
// Hidden/CursorShader), whose source isn't in the project: each pass is redrawn from the material properties that the game's
// code sets (BasicBrushTool, SprayBrushTool, CanvasPainter, Painting, MainMenuPainting). Painted pixels take the brush colour
// exactly (no blending, no anti-aliasing). Unknown shaders and passes copy their source.
using System;

namespace UnityEngine
{
    internal static class HiddenShaders
    {
        internal static void Draw(Material mat, Texture source, RenderTexture dest, int pass)
        {
            switch (mat == null || mat.shader == null ? null : mat.shader.name)
            {
                case "Hidden/PaintShader" when pass == 0: Copy(source, dest); Stroke(mat, dest); break;
                case "Hidden/PaintShader" when pass == 3: Copy(source, dest); Dot(mat, dest); break;
                case "Hidden/SprayCanShader" when pass == 0: Copy(source, dest); Spray(mat, dest); break;
                case "Hidden/ClearShader" when pass == 0: Array.Fill(dest.pixels, Color.white); break;
                case "Hidden/ClearShader" when pass == 1 || pass == 2: Composite(mat, source, dest, pass == 2); break;
                default: Copy(source, dest); break; // CursorShader, Standard, other passes
            }
        }

        // Source sampled at each of dest's pixel centres (an exact copy when the sizes match); no source reads as white.
        internal static void Copy(Texture source, RenderTexture dest)
        {
            int W = dest.w, H = dest.h;
            if (source == null) { Array.Fill(dest.pixels, Color.white); return; }
            if (source.w == W && source.h == H) { Array.Copy(source.pixels, dest.pixels, W * H); return; }
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++) dest.pixels[y * W + x] = source.Sample((x + 0.5) / W, (y + 0.5) / H);
        }

        static Color BrushColor(Material mat) => mat.GetVectorOr("_BrushColor", new Vector4(0f, 0f, 0f, 1f));

        // PaintShader pass 0, a line: every pixel within _BrushSize × _PixelSize of the segment _PointA–_PointB. The points live
        // in the canvas's UV space with x stretched by _ScaleRatio (width / height) and both axes scaled by _UVMultiplier, as
        // BasicBrushTool.DrawLine sets them (points and _PixelSize divided by rect height / _UVMultiplier): _BrushSize is pixels.
        static void Stroke(Material mat, RenderTexture dest)
        {
            float ratio = mat.GetFloatOr("_ScaleRatio", (float)dest.w / dest.h), scale = mat.GetFloatOr("_UVMultiplier", 1f);
            float radius = mat.GetFloatOr("_BrushSize", 1f) * mat.GetFloatOr("_PixelSize", scale / dest.h);
            Vector2 a = mat.GetVectorOr("_PointA", Vector4.zero), b = mat.GetVectorOr("_PointB", Vector4.zero);
            Capsule(dest, BrushColor(mat), a, b, radius, (double)ratio * scale / dest.w, (double)scale / dest.h, null);
        }

        // PaintShader pass 3, a dot at _PointA, radius _BrushSize × _PixelSize, in UV space with x stretched by _ScaleRatio
        // (BasicBrushTool.DrawDot sets no _UVMultiplier).
        static void Dot(Material mat, RenderTexture dest)
        {
            float ratio = mat.GetFloatOr("_ScaleRatio", (float)dest.w / dest.h);
            float radius = mat.GetFloatOr("_BrushSize", 1f) * mat.GetFloatOr("_PixelSize", 1f / dest.h);
            Vector2 a = mat.GetVectorOr("_PointA", Vector4.zero);
            Capsule(dest, BrushColor(mat), a, a, radius, (double)ratio / dest.w, 1.0 / dest.h, null);
        }

        // SprayCanShader: around _MousePos (UV; x stretched by _WidthFactor, width / height) within _BrushSize × _PixelSize,
        // each pixel turns _BrushColor with the chance _SprayIntensity × _Delta × 60 (so at 60 frames a second _SprayIntensity
        // of the pixels in reach each frame), picked by a hash of the pixel, _RandomSeed and _SpraySelector.
        static void Spray(Material mat, RenderTexture dest)
        {
            float ratio = mat.GetFloatOr("_WidthFactor", (float)dest.w / dest.h);
            float radius = mat.GetFloatOr("_BrushSize", 1f) * mat.GetFloatOr("_PixelSize", 1f / dest.h);
            double chance = Math.Min(1.0, (double)mat.GetFloatOr("_SprayIntensity", 0f) * mat.GetFloatOr("_Delta", 0f) * 60.0);
            if (!(chance > 0)) return;
            Vector4 m = mat.GetVectorOr("_MousePos", Vector4.zero), s = mat.GetVectorOr("_SpraySelector", new Vector4(1f, 0f, 0f, 0f));
            int seed = BitConverter.SingleToInt32Bits(mat.GetFloatOr("_RandomSeed", 0f));
            int channel = s.y > 0.5f ? 1 : s.z > 0.5f ? 2 : s.w > 0.5f ? 3 : 0;
            var centre = new Vector2(m.x * ratio, m.y);
            Capsule(dest, BrushColor(mat), centre, centre, radius, (double)ratio / dest.w, 1.0 / dest.h,
                (x, y) => Hash(x, y, seed, channel) < chance);
        }

        // ClearShader passes 1 and 2, the canvas as shown on the easel: _PaintTex laid by its alpha over source (the canvas's
        // own texture; white when none), opaque. Pass 2 (a landscape picture on a portrait mesh) turns the paint a quarter clockwise.
        static void Composite(Material mat, Texture source, RenderTexture dest, bool turned)
        {
            var paint = mat.GetTextureOrNull("_PaintTex");
            if (paint is RenderTexture rt) { rt.EnsureCreated(); if (ReferenceEquals(rt, dest)) paint = rt.Snapshot(); }
            Copy(source, dest);
            if (paint == null) return;
            int W = dest.w, H = dest.h;
            bool direct = !turned && paint.w == W && paint.h == H;
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                {
                    double u = (x + 0.5) / W, v = (y + 0.5) / H;
                    Color p = direct ? paint.pixels[y * W + x] : turned ? paint.Sample(1 - v, u) : paint.Sample(u, v), b = dest.pixels[y * W + x];
                    float a = Mathf.Clamp01(p.a);
                    dest.pixels[y * W + x] = a >= 1f ? new Color(p.r, p.g, p.b, 1f)
                        : new Color(b.r + (p.r - b.r) * a, b.g + (p.g - b.g) * a, b.b + (p.b - b.b) * a, 1f);
                }
        }

        // Sets to color each pixel whose centre, at ((x + 0.5) * sx, (y + 0.5) * sy), lies within radius of the segment a–b
        // (and that keep accepts).
        static void Capsule(RenderTexture dest, Color color, Vector2 a, Vector2 b, float radius, double sx, double sy, Func<int, int, bool> keep)
        {
            if (!(sx > 0) || !(sy > 0) || !(radius > 0)) return;
            int W = dest.w, H = dest.h;
            int x0 = Bound(Math.Floor((Math.Min(a.x, b.x) - radius) / sx - 0.5), W - 1), x1 = Bound(Math.Ceiling((Math.Max(a.x, b.x) + radius) / sx - 0.5), W - 1);
            int y0 = Bound(Math.Floor((Math.Min(a.y, b.y) - radius) / sy - 0.5), H - 1), y1 = Bound(Math.Ceiling((Math.Max(a.y, b.y) + radius) / sy - 0.5), H - 1);
            double abx = b.x - a.x, aby = b.y - a.y, len2 = abx * abx + aby * aby, r2 = (double)radius * radius;
            for (int y = y0; y <= y1; y++)
            {
                double py = (y + 0.5) * sy;
                for (int x = x0; x <= x1; x++)
                {
                    double px = (x + 0.5) * sx;
                    double t = len2 > 0 ? Math.Min(1.0, Math.Max(0.0, ((px - a.x) * abx + (py - a.y) * aby) / len2)) : 0.0;
                    double dx = px - (a.x + t * abx), dy = py - (a.y + t * aby);
                    if (dx * dx + dy * dy <= r2 && (keep == null || keep(x, y))) dest.pixels[y * W + x] = color;
                }
            }
        }

        static int Bound(double v, int max) => double.IsNaN(v) || v < 0 ? 0 : v > max ? max : (int)v;

        static double Hash(int x, int y, int seed, int channel)
        {
            uint h = (uint)x * 0x8da6b343u ^ (uint)y * 0xd8163841u ^ (uint)seed * 0xcb1ab31fu ^ (uint)channel * 0x165667b1u;
            h ^= h >> 16; h *= 0x7feb352du; h ^= h >> 15; h *= 0x846ca68bu; h ^= h >> 16;
            return h / 4294967296.0;
        }
    }
}
