using QRCoder;
using UnityEngine;

namespace IxsaBex
{
    // Draws a QR code (with its quiet zone) as black and white pixels for Texture2D.SetPixels32.
    public static class QRCode
    {
        public static Color32[] Encode(string text, int width, int height)
        {
            var black = new Color32(0, 0, 0, 255);
            var white = new Color32(255, 255, 255, 255);
            var pixels = new Color32[width * height];

            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
            {
                var modules = data.ModuleMatrix;
                int count = modules.Count;
                for (int y = 0; y < height; y++)
                {
                    // Texture rows run bottom to top, the matrix rows top to bottom.
                    var row = modules[(height - 1 - y) * count / height];
                    for (int x = 0; x < width; x++)
                    {
                        pixels[y * width + x] = row[x * count / width] ? black : white;
                    }
                }
            }
            return pixels;
        }
    }
}
