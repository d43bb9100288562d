/*
 * Builds a spatial color histogram of a texture: a 16 x 16 grid of chunks, each with 8 buckets per
 * RGB channel. It saves histograms as JSON and compares two by their mean normalized bucket
 * difference. Create(Texture2D) builds one and writes it at once under a new GUID file name, and
 * Create(path) loads a saved one. Two evaluators count as equal when their ids match.
 */
using UnityEngine;

public class HistogramEvaluator
{
    [System.Serializable]
    class Histogram
    {
        public HistogramChunk[] chunks;
        public string id = "";

        public int bucketsPerChannel;
        public int pixelsInChunk;

        public Histogram(Texture2D texture, int bucketsPerChannel = 8, int splitBy = 16)
        {
            this.bucketsPerChannel = bucketsPerChannel;

            // Pixels in one full chunk, e.g. 512 x 512 split by 16 gives 32 * 512 / 16 = 1024.
            pixelsInChunk = (texture.width / splitBy) * texture.height / splitBy;

            Color[] pixels = texture.GetPixels();
            int regionCount = splitBy;
            chunks = new HistogramChunk[splitBy * splitBy];

            for (int i = 0; i < chunks.Length; i++)
            {
                chunks[i].r = new int[bucketsPerChannel];
                chunks[i].g = new int[bucketsPerChannel];
                chunks[i].b = new int[bucketsPerChannel];

                for (int x = 0; x < bucketsPerChannel; x++)
                {
                    chunks[i].r[x] = 0;
                    chunks[i].g[x] = 0;
                    chunks[i].b[x] = 0;
                }
            }

            int regionWidth = texture.width / splitBy;
            int regionHeight = texture.height / splitBy;
            for (int y = 0; y < texture.height; y++)
            {
                for (int x = 0; x < texture.width; x++)
                {
                    // Pixels beyond the last full region are clamped into the last chunk row or
                    // column, e.g. width 100 gives regionWidth 6 and x 99 maps to 16, clamped to
                    // 15.
                    int idx = Mathf.Min(x / regionWidth, regionCount - 1) + Mathf.Min(y / regionHeight, regionCount - 1) * regionCount;
                    Color c = pixels[x + y * texture.width];
                    // Bucket is channel * (buckets - 1) truncated; with 8 buckets, 0.5 goes to 3
                    // and only 1.0 reaches 7.
                    chunks[idx].r[(int)(c.r * (bucketsPerChannel - 1))]++;
                    chunks[idx].g[(int)(c.g * (bucketsPerChannel - 1))]++;
                    chunks[idx].b[(int)(c.b * (bucketsPerChannel - 1))]++;
                }
            }

            // A new id for each build; it names the saved file and is serialized, so a loaded copy
            // keeps it.
            id = System.Guid.NewGuid().ToString();
        }
    }

    [System.Serializable]
    struct HistogramChunk
    {
        public int[] r;
        public int[] g;
        public int[] b;
    }

    public static string histSavePath => Application.persistentDataPath + "/phists/";
    public static string defaultHistSavePath => Application.streamingAssetsPath + "/defaultPhists/";

    private Histogram histogram;

    private HistogramEvaluator()
    {
        //Consturcted in factory methods
    }

    public static HistogramEvaluator Create(Texture2D texture)
    {
        HistogramEvaluator eval = new HistogramEvaluator()
        {
            histogram = new Histogram(texture, 8, 16)
        };

        eval.SaveToFile();

        return eval;
    }

    public static HistogramEvaluator Create(string path)
    {
        return new HistogramEvaluator()
        {
            histogram = JsonUtility.FromJson<Histogram>(System.IO.File.ReadAllText(path))
        };
    }

    private void SaveToFile()
    {
        SaveToFile(histSavePath + histogram.id + ".hist");
    }

    public void SaveToFile(string path)
    {
        string json = JsonUtility.ToJson(histogram);
        // Makes sure histSavePath exists before writing.
        System.IO.Directory.CreateDirectory(histSavePath);
        System.IO.File.WriteAllText(path, json);
    }

    static float Compare(HistogramChunk a, HistogramChunk b, int bucketsPerChannel, int pixelsPerBlock)
    {
        Vector3 difference = Vector3.zero;
        for (int c = 0; c < bucketsPerChannel; c++)
        {
            difference.x += Mathf.Abs(a.r[c] - b.r[c]);
            difference.y += Mathf.Abs(a.g[c] - b.g[c]);
            difference.z += Mathf.Abs(a.b[c] - b.b[c]);
        }

        // Each channel's absolute differences total at most twice the pixel count, so for chunks
        // holding exactly pixelsPerBlock pixels the result lies between 0 and 1.
        return (difference.x + difference.y + difference.z) / pixelsPerBlock / 6;
    }


    /// <summary>
    /// Uses a's bucket and pixel counts and walks a's chunks, so b needs at least as many chunks
    /// with the same layout.
    /// </summary>
    static float Compare(Histogram a, Histogram b)
    {
        float difference = 0;
        for (int i = 0; i < a.chunks.Length; i++)
        {
            float diff = Compare(a.chunks[i], b.chunks[i], a.bucketsPerChannel, a.pixelsInChunk);
            difference += diff;
        }

        difference /= a.chunks.Length;

        return difference;
    }

    public float EvaluateSameness(HistogramEvaluator other)
    {
        // Returns 0 for identical histograms, and larger values the more they differ.
        return Compare(this.histogram, other.histogram);
    }

    public bool Equals(HistogramEvaluator obj)
    {
        // Compares ids only, so a histogram loaded from a saved file equals the evaluator that
        // saved it.
        return histogram.id.Equals(obj.histogram.id);
    }
}
