// Stand-in for GrapeCity.Documents.Imaging.Windows and GrapeCity.Documents.DX.Direct2D (the maker's document library is
// not served): the bitmaps, TIFF writer and Direct2D render target over the Windows Imaging Component, which exists on
// Windows only. Here GcWicBitmap.IsSupported is false, so the report library's image export takes its GcBitmap path
// (System.Drawing) and never creates these; each member that would need WIC throws PlatformNotSupportedException.
using System;
using System.Drawing;
using System.IO;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.Documents.Imaging.Windows
{
    public sealed class GcWicBitmap : IImage
    {
        public static bool IsSupported => false;

        public static bool GraphicsSupported => false;

        public GcWicBitmap(int width, int height, bool opaque, float dpiX, float dpiY) => throw NotHere();

        public GcWicBitmap(Stream stream) => throw NotHere();

        public int Width => throw NotHere();
        public int Height => throw NotHere();
        public float HorizontalResolution => throw NotHere();
        public float VerticalResolution => throw NotHere();
        public GcWicBitmapGraphics Graphics => throw NotHere();

        public void ApplyLicenseKey(string key) => throw NotHere();
        public GcWicBitmapGraphics CreateGraphics(Color backColor) => throw NotHere();
        public GcWicBitmap Transform(FormatConverter converter) => throw NotHere();
        public void SaveAsGif(Stream stream) => throw NotHere();
        public void SaveAsPng(Stream stream) => throw NotHere();
        public void SaveAsBmp(Stream stream) => throw NotHere();
        public void SaveAsJpeg(Stream stream, JpegOptions options) => throw NotHere();
        public void Dispose() { }

        internal static PlatformNotSupportedException NotHere()
            => new PlatformNotSupportedException("The Windows Imaging Component is not available on this platform.");
    }

    public sealed class GcWicBitmapGraphics : GcBitmapGraphics
    {
        private GcWicBitmapGraphics() : base(new GcBitmap(1, 1)) { }

        public DX.Direct2D.RenderTarget RenderTarget => throw GcWicBitmap.NotHere();
    }

    public sealed class GcWicTiffWriter : IDisposable
    {
        public GcWicTiffWriter(Stream stream) => throw GcWicBitmap.NotHere();
        public float CompressionLevel { get; set; }
        public WicTiffCompression CompressionMethod { get; set; }
        public void ApplyLicenseKey(string key) => throw GcWicBitmap.NotHere();
        public void AppendFrame(GcWicBitmap bitmap) => throw GcWicBitmap.NotHere();
        public void Dispose() { }
    }

    public sealed class FormatConverter
    {
        public FormatConverter(WicPixelFormat format) { Format = format; }
        public WicPixelFormat Format { get; }
        public WicDitherType DitherType { get; set; }
    }

    public sealed class JpegOptions
    {
        public float ImageQuality { get; set; }
    }

    public enum WicPixelFormat { Format1bppIndexed, Format8bppIndexed }

    public enum WicDitherType { None, Ordered4x4 }

    public enum WicTiffCompression { None, Ccitt3, Ccitt4, Lzw, Rle }
}

namespace GrapeCity.Documents.DX.Direct2D
{
    public enum AntialiasMode { PerPrimitive, Aliased }

    public sealed class RenderTarget
    {
        public void SetAntialiasMode(AntialiasMode mode) => throw Imaging.Windows.GcWicBitmap.NotHere();
    }
}
