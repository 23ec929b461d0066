// Stand-in for GrapeCity.Documents.Imaging.BilevelBitmap (the maker's document library is not served): a one bit
// per pixel image, here read from a bitmap file's bytes (a GDI mask bitmap) through System.Drawing.
using System;
using System.Drawing;
using System.IO;

namespace GrapeCity.Documents.Imaging
{
    public sealed class BilevelBitmap : IDisposable
    {
        private readonly bool[,] _bits;

        /// <summary>
        /// The image of <paramref name="data"/> (a bitmap file) at the given size; a pixel is set where the image is
        /// light. <paramref name="inverted"/> swaps set and clear; the stand-in does not use the other two flags.
        /// </summary>
        public BilevelBitmap(byte[] data, int pixelWidth, int pixelHeight, bool inverted, bool lowestBitFirst, bool topDown, float dpiX, float dpiY)
        {
            PixelWidth = Math.Max(1, pixelWidth);
            PixelHeight = Math.Max(1, pixelHeight);
            DpiX = dpiX;
            DpiY = dpiY;
            _bits = new bool[PixelWidth, PixelHeight];
            using (var source = new Bitmap(new MemoryStream(data)))
            using (var sized = new Bitmap(source, PixelWidth, PixelHeight))
            {
                for (int y = 0; y < PixelHeight; y++)
                    for (int x = 0; x < PixelWidth; x++)
                        _bits[x, y] = (sized.GetPixel(x, y).GetBrightness() >= 0.5f) != inverted;
            }
        }

        public int PixelWidth { get; }
        public int PixelHeight { get; }
        public float DpiX { get; }
        public float DpiY { get; }

        public bool this[int x, int y] => _bits[x, y];

        /// <summary>The stand-in has no licensing of its own: the key is kept and not checked.</summary>
        public void ApplyLicenseKey(string key) => LicenseKey = key;
        public string LicenseKey { get; private set; }

        public void Dispose()
        {
        }
    }
}
