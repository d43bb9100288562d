/*
 * Measures how much of each given palette color a texture contains. EvaluteColors works on a full
 * copy of the texture's pixels: it flood-fills connected regions of near-equal color, adds each
 * region's size to the palette color it matches, and counts regions over 24 pixels as islands.
 * CountColorAreas instead downsamples the source once into a render texture, reads it back,
 * assigns each pixel to its nearest palette color by RGB distance and scales the counts by the
 * pixelation factor. Create must be used, as it fills both sample and source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorEvaluator
{
    /// <summary>
    /// Each value is the downscale divisor per axis used by CountColorAreas; the counts are divided
    /// by its square.
    /// </summary>
    public enum PixelationFactor
    {
        None = 1,
        Low = 2,
        Medium = 4,
        High = 8,
        Extreme = 16,
        Ultra = 32,
        UltraPlus = 64,
        Insane = 128,
        WhyEvenBother = 256
    }

    struct ImageSample
    {
        public Color[] colors;
        public int width;
    }
    ImageSample sample;

    RenderTexture lowres;
    Texture source;
    private PixelationFactor pixelation = PixelationFactor.None;

    private Color GetSamplePixel(int x, int y)
    {
        // Row-major lookup, e.g. x 3, y 2 in a 10-wide sample reads index 23.
        return sample.colors[y * sample.width + x];
    }

    public static ColorEvaluator Create(Texture2D texture)
    {
        return new ColorEvaluator()
        {
            sample = CreateSample(texture, 1),
            source = texture
        };
    }
    private static ImageSample CreateSample(Texture2D texture, int stepSize = 4)
    {
        ImageSample sample = new ImageSample();
        // Takes every stepSize-th pixel in flat order; with the step of 1 used by Create it is a
        // full copy.
        sample.width = texture.width / stepSize;

        Color[] samples = texture.GetPixels();
        sample.colors = new Color[samples.Length / stepSize];
        for (int i = 0; i < sample.colors.Length; i++)
        {
            sample.colors[i] = samples[i * stepSize];
        }

        return sample;
    }

    public EvaluationResult EvaluteColors(Color[] colors)
    {
        int colorIslandsCount = 0;
        // One total per palette color, indexed like colors.
        int[] colorAmounts = new int[colors.Length];

        FloodFillArray array = new FloodFillArray();
        array.width = sample.width;
        int height = sample.colors.Length / sample.width;
        array.map = new int[sample.colors.Length];
        // Map values: -1 unvisited, -2 queued in the current fill, 0 or more filled with that
        // palette index.
        for (int i = 0; i < array.map.Length; i++) array.map[i] = -1;

        int count = 0;
        // Row-major scan that stops after 1600 fills have been started.
        for (int y = 0; y < height && count < 1600; y++)
        {
            for (int x = 0; x < array.width && count < 1600; x++)
            {
                if (array.map[y * array.width + x] < 0)
                {
                    ColorResult result = FillFromPoint(ref array, x, y, colors);
                    // An index equal to colors.Length means no palette color matched, so the
                    // region adds to no total.
                    if (result.colorIndex < colors.Length)
                        colorAmounts[result.colorIndex] += result.count;
                    if (result.count > 24)
                    {
                        colorIslandsCount += 1;
                    }
                    count++;
                }
            }
        }

        return new EvaluationResult()
        {
            colorIslands = colorIslandsCount,
            colorQuantity = colorAmounts
        };
    }

    public struct EvaluationResult
    {
        public int colorIslands;
        public int[] colorQuantity;
    }

    struct ColorResult
    {
        public int colorIndex;
        public int count;
    }

    struct Point
    {
        public int x;
        public int y;

        public Point(int x = 0, int y = 0)
        {
            this.x = x;
            this.y = y;
        }

        public static Point operator +(Point a, Point b) { return new Point(a.x + b.x, a.y + b.y); }
    }

    struct FloodFillArray
    {
        public int[] map;
        public int width;
    }
    private ColorResult FillFromPoint(ref FloodFillArray array, int x, int y, Color[] colors)
    {
        // An explicit stack avoids deep recursion on large regions.
        Stack<Point> fillStack = new Stack<Point>(new Point[] { new Point(x, y) });
        Point[] offSets = new Point[]{
            new Point(0, 1),
            new Point(1, 1),
            new Point(1, 0),
            new Point(1, -1),
            new Point(0, -1),
            new Point(-1, -1),
            new Point(-1, 0),
            new Point(-1, 1)
        };

        // Every pixel is compared with this seed color, not with its neighbour, so slow gradients
        // do not spread the region.
        Color color = GetSamplePixel(x, y);
        int colorIndex = 0;
        for(;colorIndex < colors.Length; colorIndex++)
        {
            if (NearEquals(colors[colorIndex], color)) break;
        }

        ColorResult result = new ColorResult()
        {
            colorIndex = colorIndex,
            count = 0
        };

        while (fillStack.Count > 0)
        {
            Point coord = fillStack.Pop();
            // Queued pixels that fail the test keep -2 and are reset after the fill, so a later
            // fill can claim them.
            if (NearEquals(GetSamplePixel(coord.x, coord.y), color))
            {
                array.map[coord.x + coord.y * array.width] = colorIndex;
                result.count++;

                for (int i = 0; i < offSets.Length; i++)
                {
                    Point sampleCord = offSets[i] + coord;
                    if (sampleCord.x >= 0 && array.width > sampleCord.x && sampleCord.y >= 0 && array.map.Length / array.width > sampleCord.y)
                    {
                        int sampleIndex = sampleCord.x + sampleCord.y * array.width;
                        if (array.map[sampleIndex] == -1)
                        {
                            fillStack.Push(sampleCord);
                            // Marking as queued stops a pixel being pushed again by another
                            // neighbour.
                            array.map[sampleIndex] = -2;
                        }
                    }
                }
            }
        }

        for(int i = 0; i < array.map.Length; i++)
        {
            if (array.map[i] == -2) array.map[i] = -1;
        }
        return result;
    }

    /// <summary>
    /// Alpha is ignored and each RGB channel must differ by under 0.05, e.g. red 0.50 matches 0.54
    /// but not 0.56.
    /// </summary>
    static bool NearEquals(Color a, Color b)
    {
        const float tolerance = 0.05f;
        return Mathf.Abs(a.r - b.r) < tolerance &&
            Mathf.Abs(a.g - b.g) < tolerance &&
            Mathf.Abs(a.b - b.b) < tolerance;
    }

    public int[] CountColorAreas(Color[] colors)
    {
        int colorCount = colors.Length;

        int pixelationFactor = (int)pixelation;

        int[] counts = new int[colorCount];

        Texture2D lowresTexture = new Texture2D(source.width, source.height);

        // The downsampled render texture is built once, and later calls reuse it.
        if (lowres == null)
        {
            lowres = CreateLowresTexture(source, pixelation);
            Graphics.Blit(source, lowres);
        }

        RenderTexture oldRT = RenderTexture.active;

        RenderTexture.active = lowres;
        lowresTexture.ReadPixels(new Rect(0, 0, lowres.width, lowres.height), 0, 0);
        lowresTexture.Apply();

        RenderTexture.active = oldRT;

        for (int y = 0; y < lowresTexture.height; y++)
            for (int x = 0; x < lowresTexture.width; x++)
            {
                Color pixel = lowresTexture.GetPixel(x, y);

                int idx;
                // Every pixel is assigned to exactly one palette color.
                colorRound(colors, pixel, out idx);

                counts[idx]++;
            }

        for (int i = 0; i < colorCount; i++)
            counts[i] /= pixelationFactor * pixelationFactor;

        Object.Destroy(lowresTexture);
        return counts;
    }

    static RenderTexture CreateLowresTexture(Texture source, PixelationFactor pixelation)
    {
        int pixelationFactor = (int)pixelation;
        RenderTexture lowres = new RenderTexture(source.width / pixelationFactor, source.height / pixelationFactor, 24, RenderTextureFormat.ARGB32);

        // Point filtering makes the downscale pick single texels instead of blending neighbours.
        lowres.filterMode = FilterMode.Point;
        lowres.autoGenerateMips = false;
        lowres.antiAliasing = 1;
        lowres.anisoLevel = 1;
        lowres.wrapMode = TextureWrapMode.Repeat;
        lowres.mipMapBias = 0;

        if (!lowres.IsCreated())
            lowres.Create();

        return lowres;
    }


    /// <summary>
    /// Simple dictionary of color names
    /// </summary>
    string ColorName(int idx)
    {
        switch(idx)
        {
            case 0: return "White";
            case 1: return "Black";
            case 2: return "Red";
            case 3: return "Green";
            case 4: return "Blue";
        }
        return "White";
    }

    /// <summary>
    ///  Finds the closest color by RGB euclidean distance.
    /// </summary>
    Color colorRound(Color[] colors, Color c, out int idx)
    {
        // Larger than any RGB distance (at most the square root of 3), so the first color always
        // sets it; colors must not be empty.
        float leastDist = 99999;
        Color closest = colors[0];
        float Roffset, Goffset, Boffset;
        float totalOffset;

        idx = 0;

        for (int i = 0; i < colors.Length; i++)
        {
            Color color = colors[i];

            Roffset = c.r - color.r;
            Goffset = c.g - color.g;
            Boffset = c.b - color.b;

            totalOffset = Mathf.Sqrt(Roffset * Roffset + Goffset * Goffset + Boffset * Boffset);

            // Strict comparison keeps the earlier index on a tie.
            if (totalOffset < leastDist)
            {
                closest = color;
                leastDist = totalOffset;
                idx = i;
            }
        }

        return closest;
    }

}
