// Stand-in for GrapeCity.Documents.Imaging (the maker's document library is not served): a bitmap held in a
// System.Drawing.Bitmap (GDI+, libgdiplus under Mono), loaded and saved through it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.Documents.Imaging
{
    public enum ColorChannel { Red, Green, Blue, Alpha, Gray }

    public enum DitheringMethod { None, FloydSteinberg }

    public static class ImageExtensions
    {
        /// <summary>The image as a GcBitmap: itself, or a new copy that the caller disposes (isTemporary).</summary>
        public static GcBitmap ToGcBitmap(this IImage image, out bool isTemporary)
        {
            if (image is GcBitmap bitmap)
            {
                isTemporary = false;
                return bitmap;
            }
            isTemporary = true;
            var copy = new GcBitmap();
            copy.Bitmap = new Bitmap(((Drawing.Image)image).Bitmap);
            return copy;
        }
    }

    public class GcBitmap : IImage
    {
        internal Bitmap Bitmap;

        public GcBitmap() { }

        public GcBitmap(int width, int height, bool opaque = false, float dpiX = 96, float dpiY = 96)
        {
            Bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height), opaque ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
            Opaque = opaque;
            Bitmap.SetResolution(dpiX, dpiY);
        }

        /// <summary>A bitmap over memory the caller owns (32 bits a pixel, premultiplied alpha, rows of width * 4 bytes).</summary>
        public GcBitmap(IntPtr pixels, int width, int height, bool opaque, bool copyPixels, float dpiX = 96, float dpiY = 96)
        {
            var shared = new Bitmap(width, height, width * 4, PixelFormat.Format32bppPArgb, pixels);
            Bitmap = copyPixels ? new Bitmap(shared) : shared;
            Bitmap.SetResolution(dpiX, dpiY);
            Opaque = opaque;
        }

        public GcBitmap(int width, int height, bool opaque, float dpiX, float dpiY, bool premultiplied)
            : this(width, height, opaque, dpiX, dpiY)
        {
        }

        public bool Opaque { get; private set; }

        /// <summary>The stand-in has no licensing of its own: the key is kept and not checked.</summary>
        public void ApplyLicenseKey(string key) => LicenseKey = key;
        public string LicenseKey { get; private set; }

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
            using (var image = System.Drawing.Image.FromStream(stream))
            {
                Bitmap = new Bitmap(image);
                Bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                // EXIF tag 0x0112 is the orientation (a 16-bit value).
                var item = Array.IndexOf(image.PropertyIdList, 0x0112) >= 0 ? image.GetPropertyItem(0x0112) : null;
                ExifProfile = item == null || item.Value.Length < 2 ? null
                    : new Exif.ExifProfile { Orientation = (Exif.ExifOrientation)BitConverter.ToUInt16(item.Value, 0) };
            }
        }

        public void Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                Load(stream);
        }

        /// <summary>The EXIF data of the loaded image, null when it had none.</summary>
        public Exif.ExifProfile ExifProfile { get; set; }

        /// <summary>A flipped and/or rotated copy.</summary>
        public GcBitmap FlipRotate(FlipRotateAction action)
        {
            var copy = new Bitmap(Bitmap);
            copy.SetResolution(Bitmap.HorizontalResolution, Bitmap.VerticalResolution);
            copy.RotateFlip((RotateFlipType)action);
            return new GcBitmap { Bitmap = copy, Opaque = Opaque, ExifProfile = ExifProfile };
        }

        public GcBitmap Clone()
        {
            var copy = new Bitmap(Bitmap);
            copy.SetResolution(Bitmap.HorizontalResolution, Bitmap.VerticalResolution);
            return new GcBitmap { Bitmap = copy, Opaque = Opaque, ExifProfile = ExifProfile };
        }

        public void SetDpi(float dpi) => Bitmap.SetResolution(dpi, dpi);

        /// <summary>A copy scaled to the given pixel size (nearest neighbour or bicubic/bilinear through GDI+).</summary>
        public GcBitmap Resize(int width, int height, GrapeCity.Documents.Drawing.InterpolationMode mode)
        {
            var copy = new Bitmap(Math.Max(1, width), Math.Max(1, height), Bitmap.PixelFormat == PixelFormat.Format24bppRgb ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
            copy.SetResolution(Bitmap.HorizontalResolution, Bitmap.VerticalResolution);
            using (var g = Graphics.FromImage(copy))
            {
                g.InterpolationMode = mode == GrapeCity.Documents.Drawing.InterpolationMode.NearestNeighbor ? System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor
                    : mode == GrapeCity.Documents.Drawing.InterpolationMode.Linear ? System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear
                    : System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(Bitmap, new Rectangle(0, 0, copy.Width, copy.Height));
            }
            return new GcBitmap { Bitmap = copy, Opaque = Opaque, ExifProfile = ExifProfile };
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
        /// <summary>The callers pass no metadata (null).</summary>
        public void SaveAsPng(Stream stream, object metadata) => SaveAsPng(stream);
        public void SaveAsIco(Stream stream) => Bitmap.Save(stream, ImageFormat.Icon);

        /// <summary>Saves as JPEG at the given quality (0-100); the callers pass no metadata (null).</summary>
        public void SaveAsJpeg(Stream stream, object metadata, int quality)
        {
            var codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (var parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                Bitmap.Save(stream, codec, parameters);
            }
        }

        public void Load(byte[] data) => Load(new MemoryStream(data));

        /// <summary>Draws the bitmap over a background colour, leaving it opaque.</summary>
        public void ConvertToOpaque(Color backColor)
        {
            var opaque = new Bitmap(Bitmap.Width, Bitmap.Height, PixelFormat.Format24bppRgb);
            opaque.SetResolution(Bitmap.HorizontalResolution, Bitmap.VerticalResolution);
            using (var g = Graphics.FromImage(opaque))
            {
                g.Clear(backColor);
                g.DrawImage(Bitmap, 0, 0, Bitmap.Width, Bitmap.Height);
            }
            Bitmap.Dispose();
            Bitmap = opaque;
            Opaque = true;
        }

        /// <summary>Whether every pixel is opaque pure black or pure white.</summary>
        public bool IsBlackAndWhite()
        {
            for (int y = 0; y < Bitmap.Height; y++)
                for (int x = 0; x < Bitmap.Width; x++)
                {
                    var c = Bitmap.GetPixel(x, y);
                    if (c.A != 255 || c.R != c.G || c.G != c.B || (c.R != 0 && c.R != 255))
                        return false;
                }
            return true;
        }

        private static int Gray(Color c) => (c.R * 299 + c.G * 587 + c.B * 114) / 1000;

        /// <summary>
        /// Reduces the pixels to 2^bitsPerPixel gray levels (one bit: black or white), the error of each pixel spread
        /// to its neighbours with Floyd-Steinberg dithering.
        /// </summary>
        public void ShrinkARGBFormat(int bitsPerPixel, DitheringMethod dithering)
        {
            int w = Bitmap.Width, h = Bitmap.Height, step = 255 / ((1 << bitsPerPixel) - 1);
            var gray = new float[w, h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    gray[x, y] = Gray(Bitmap.GetPixel(x, y));
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var old = gray[x, y];
                    var level = Math.Max(0, Math.Min(255, (int)Math.Round(old / step) * step));
                    Bitmap.SetPixel(x, y, Color.FromArgb(255, level, level, level));
                    if (dithering != DitheringMethod.FloydSteinberg)
                        continue;
                    var err = old - level;
                    if (x + 1 < w) gray[x + 1, y] += err * 7 / 16;
                    if (y + 1 < h)
                    {
                        if (x > 0) gray[x - 1, y + 1] += err * 3 / 16;
                        gray[x, y + 1] += err * 5 / 16;
                        if (x + 1 < w) gray[x + 1, y + 1] += err / 16;
                    }
                }
        }

        /// <summary>A one bit per pixel copy: a pixel is set where the channel is at least half (inverted: below half).</summary>
        public BilevelBitmap ToBilevelBitmap(ColorChannel channel, bool inverted, bool dithering)
        {
            var bits = new bool[Bitmap.Width, Bitmap.Height];
            for (int y = 0; y < Bitmap.Height; y++)
                for (int x = 0; x < Bitmap.Width; x++)
                {
                    var c = Bitmap.GetPixel(x, y);
                    int v = channel == ColorChannel.Red ? c.R : channel == ColorChannel.Green ? c.G : channel == ColorChannel.Blue ? c.B : channel == ColorChannel.Gray ? Gray(c) : c.A;
                    bits[x, y] = (v >= 128) != inverted;
                }
            return new BilevelBitmap(bits, Bitmap.HorizontalResolution, Bitmap.VerticalResolution);
        }

        /// <summary>Makes the pixels transparent where the mask is set (white in a GDI mask bitmap).</summary>
        public void ApplyTransparencyMask(BilevelBitmap mask)
        {
            if (Bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                var argb = new Bitmap(Bitmap.Width, Bitmap.Height, PixelFormat.Format32bppArgb);
                argb.SetResolution(Bitmap.HorizontalResolution, Bitmap.VerticalResolution);
                using (var g = Graphics.FromImage(argb))
                    g.DrawImage(Bitmap, 0, 0, Bitmap.Width, Bitmap.Height);
                Bitmap.Dispose();
                Bitmap = argb;
                Opaque = false;
            }
            for (int y = 0; y < Bitmap.Height && y < mask.PixelHeight; y++)
                for (int x = 0; x < Bitmap.Width && x < mask.PixelWidth; x++)
                    if (mask[x, y])
                        Bitmap.SetPixel(x, y, Color.Transparent);
        }

        public Color GetPixel(int x, int y) => Bitmap.GetPixel(x, y);

        public void Dispose()
        {
            Bitmap?.Dispose();
            Bitmap = null;
        }
    }
}
