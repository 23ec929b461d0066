/*
 * Wraps an ImageInfo whose Stream holds the encoded image, and reports its size or decodes it when
 * asked. Size reads the dimensions from the stream and then rewinds it, so later readers such as
 * GetImage start at offset zero. Clone shares the same ImageInfo and does not copy the stream.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class ImageInfoEx : Drawing.ImageEx
    {
        private SizeF _size = SizeF.Empty;

        public ImageInfoEx(ImageInfo image)
        {
            Image = image;
        }

        public ImageInfo Image { get; private set; }

        /// <inheritdoc />
        public override SizeF Size
        {
            get
            {
                if (!_size.IsEmpty)
                    return _size;

                // An unsupported format gives SizeF.Empty instead of an exception. In that case
                // the stream position is not reset.
                try
                {
                    var size = Rendering.Image.ImageHelper.GetDimensions(Image.Stream);
                    Image.Stream.Position = 0;
                    return size;
                }
                catch (NotSupportedException)
                {
                    // ignore, unsupported image format
                }

                return SizeF.Empty;
            }
        }

        /// <inheritdoc />
        public override object Clone()
        {
            return new ImageInfoEx(Image);
        }

        public Document.Drawing.Image GetImage()
        {
            return Document.Drawing.Image.FromStream(Image.Stream);
        }

        private static byte[] GetBytes(Stream stream)
        {
            var bytes = new BinaryReader(stream, Encoding.ASCII, true).ReadBytes((int)stream.Length);
            stream.Position = 0;
            return bytes;
        }

    }
}
