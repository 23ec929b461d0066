// Stand-in for GrapeCity.Documents.Imaging (the maker's document library is not served): a bitmap held in a
// System.Drawing.Bitmap (GDI+, libgdiplus under Mono), loaded and saved through it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.Documents.Imaging
{
    public class GcBitmap : IImage
    {
        internal Bitmap Bitmap;

        public GcBitmap() { }

        public GcBitmap(int width, int height, bool opaque, float dpiX = 96, float dpiY = 96)
        {
            Bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height), opaque ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
            Bitmap.SetResolution(dpiX, dpiY);
        }

        public int PixelWidth => Bitmap.Width;
        public int PixelHeight => Bitmap.Height;
        public int Width => Bitmap.Width;
        public int Height => Bitmap.Height;
        public float DpiX => Bitmap.HorizontalResolution;
        public float DpiY => Bitmap.VerticalResolution;
        public float HorizontalResolution => Bitmap.HorizontalResolution;
        public float VerticalResolution => Bitmap.VerticalResolution;

        public void Load(Stream stream)
        {
            Bitmap?.Dispose();
            using (var image = Image.FromStream(stream))
                Bitmap = new Bitmap(image);
        }

        public void Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                Load(stream);
        }

        public GcBitmapGraphics CreateGraphics(Color? backColor = null)
        {
            var g = new GcBitmapGraphics(this);
            if (backColor.HasValue)
                g.Clear(backColor.Value);
            return g;
        }

        public void SaveAsPng(Stream stream) => Bitmap.Save(stream, ImageFormat.Png);
        public void SaveAsJpeg(Stream stream) => Bitmap.Save(stream, ImageFormat.Jpeg);
        public void SaveAsBmp(Stream stream) => Bitmap.Save(stream, ImageFormat.Bmp);
        public void SaveAsGif(Stream stream) => Bitmap.Save(stream, ImageFormat.Gif);
        public void SaveAsTiff(Stream stream) => Bitmap.Save(stream, ImageFormat.Tiff);
        public void SaveAsPng(string fileName) => Bitmap.Save(fileName, ImageFormat.Png);

        public Color GetPixel(int x, int y) => Bitmap.GetPixel(x, y);

        public void Dispose()
        {
            Bitmap?.Dispose();
            Bitmap = null;
        }
    }
}
