// Stand-in for GrapeCity.Documents.Drawing.Image and ImageAlign (the maker's document library is not served): an
// encoded image (PNG, JPEG, BMP, GIF, TIFF) decoded by System.Drawing when it is drawn.
using System;
using System.Drawing;
using System.IO;

namespace GrapeCity.Documents.Drawing
{
    public class Image : IImage
    {
        private System.Drawing.Bitmap _bitmap;

        private Image(byte[] data) { Data = data; }

        public byte[] Data { get; }

        public static Image FromBytes(byte[] data) => new Image(data ?? throw new ArgumentNullException(nameof(data)));
        public static Image FromStream(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return new Image(ms.ToArray());
            }
        }
        /// <summary>The stand-in always copies the stream's data, whatever the second argument asks.</summary>
        public static Image FromStream(Stream stream, bool copyData) => FromStream(stream);
        public static Image FromFile(string path) => new Image(File.ReadAllBytes(path));

        internal System.Drawing.Bitmap Bitmap
        {
            get
            {
                if (_bitmap == null)
                    using (var ms = new MemoryStream(Data))
                    using (var decoded = System.Drawing.Image.FromStream(ms))
                        _bitmap = new System.Drawing.Bitmap(decoded);
                return _bitmap;
            }
        }

        public int Width => Bitmap.Width;
        public int Height => Bitmap.Height;
        public float HorizontalResolution => Bitmap.HorizontalResolution;
        public float VerticalResolution => Bitmap.VerticalResolution;

        public void Dispose()
        {
            _bitmap?.Dispose();
            _bitmap = null;
        }
    }

    /// <summary>How an image is placed in its bounds: stretched to fill them, or scaled keeping its aspect ratio.</summary>
    public sealed class ImageAlign
    {
        private readonly ImageAlignKind _kind;
        private ImageAlign(ImageAlignKind kind) { _kind = kind; }
        /// <summary>A placement by its horizontal and vertical alignment; BestFit scales keeping the aspect ratio.</summary>
        public ImageAlign() { }
        public ImageAlignKind Kind => BestFit ? ImageAlignKind.ScaleImage : _kind;
        public ImageAlignHorz AlignHorz { get; set; }
        public ImageAlignVert AlignVert { get; set; }
        public bool BestFit { get; set; }
        public static readonly ImageAlign Default = new ImageAlign(ImageAlignKind.Default);
        public static readonly ImageAlign StretchImage = new ImageAlign(ImageAlignKind.StretchImage);
        public static readonly ImageAlign ScaleImage = new ImageAlign(ImageAlignKind.ScaleImage);
    }
}
