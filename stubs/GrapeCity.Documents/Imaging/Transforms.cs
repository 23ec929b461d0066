// Stand-in for GrapeCity.Documents.Imaging's flip/rotate, EXIF orientation and TIFF writing (the maker's document
// library is not served): the work is done by System.Drawing (RotateFlip, property item 0x0112, the TIFF encoder).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace GrapeCity.Documents.Imaging
{
    /// <summary>The eight flips and rotations of an image, under every name the report library's versions use;
    /// each value is the matching System.Drawing.RotateFlipType.</summary>
    public enum FlipRotateAction
    {
        None = RotateFlipType.RotateNoneFlipNone, NoTransform = None, Rotate0 = None, RotateNone_FlipNone = None,
        Rotate90 = RotateFlipType.Rotate90FlipNone, RotateCW = Rotate90, Rotate90FlipNone = Rotate90, Rotate90_FlipNone = Rotate90,
        TransposeThenFlipHorizontally = Rotate90,
        Rotate180 = RotateFlipType.Rotate180FlipNone, Flip180 = Rotate180, Rotate180_FlipNone = Rotate180,
        Rotate270 = RotateFlipType.Rotate270FlipNone, RotateCCW = Rotate270, Rotate270FlipNone = Rotate270, Rotate270_FlipNone = Rotate270,
        TransposeThenFlipVertically = Rotate270,
        FlipHorizontal = RotateFlipType.RotateNoneFlipX, FlipHorizontally = FlipHorizontal, FlipX = FlipHorizontal, Rotate180_FlipV = FlipHorizontal,
        FlipVertical = RotateFlipType.RotateNoneFlipY, FlipVertically = FlipVertical, FlipY = FlipVertical, RotateNone_FlipV = FlipVertical,
        Transpose = RotateFlipType.Rotate90FlipX, Rotate90FlipX = Transpose, FlipHorizontalRotate90 = Transpose,
        Rotate270FlipVertical = Transpose, Rotate270_FlipV = Transpose,
        Transverse = RotateFlipType.Rotate270FlipX, Rotate270FlipX = Transverse, FlipHorizontalRotate270 = Transverse,
        Rotate90FlipVertical = Transverse, Rotate90_FlipV = Transverse
    }

    public enum TiffCompression { None, CcittGroup3, CcittGroup4, Lzw, PackBits }

    public class TiffFrameSettings
    {
        public TiffCompression Compression { get; set; }
    }

    /// <summary>Writes bitmaps as the frames of one TIFF file.</summary>
    public class GcTiffWriter : IDisposable
    {
        private readonly Stream _stream;
        private readonly bool _leaveOpen;
        private readonly List<Bitmap> _frames = new List<Bitmap>();

        public GcTiffWriter(Stream stream, bool leaveOpen, bool bigTiff)
        {
            _stream = stream;
            _leaveOpen = leaveOpen;
        }

        public TiffFrameSettings DefaultFrameSettings { get; set; } = new TiffFrameSettings();

        public void AppendFrame(GcBitmap bitmap) => _frames.Add(new Bitmap(bitmap.Bitmap));

        public void AppendFrame(BilevelBitmap bitmap) => _frames.Add(new Bitmap(bitmap.Bitmap));

        /// <summary>Encodes the frames (System.Drawing's TIFF encoder, multi-frame) and closes the stream unless left open.</summary>
        public void Dispose()
        {
            if (_frames.Count > 0)
            {
                var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Tiff.Guid);
                EncoderValue compression;
                switch (DefaultFrameSettings.Compression)
                {
                    case TiffCompression.CcittGroup3: compression = EncoderValue.CompressionCCITT3; break;
                    case TiffCompression.CcittGroup4: compression = EncoderValue.CompressionCCITT4; break;
                    case TiffCompression.PackBits: compression = EncoderValue.CompressionRle; break;
                    case TiffCompression.None: compression = EncoderValue.CompressionNone; break;
                    default: compression = EncoderValue.CompressionLZW; break;
                }
                var first = _frames[0];
                using (var p = new EncoderParameters(2))
                {
                    p.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)compression);
                    p.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                    first.Save(_stream, codec, p);
                    for (int i = 1; i < _frames.Count; i++)
                    {
                        p.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                        first.SaveAdd(_frames[i], p);
                    }
                    if (_frames.Count > 1)
                    {
                        p.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.Flush);
                        first.SaveAdd(p);
                    }
                }
                foreach (var f in _frames)
                    f.Dispose();
                _frames.Clear();
            }
            if (!_leaveOpen)
                _stream.Dispose();
        }
    }
}

namespace GrapeCity.Documents.Imaging.Exif
{
    /// <summary>The EXIF orientation tag's values: where the stored image's first row and column lie.</summary>
    public enum ExifOrientation
    {
        Unspecified = 0, TopLeft = 1, TopRight = 2, BottomRight = 3, BottomLeft = 4, LeftTop = 5, RightTop = 6, RightBottom = 7, LeftBottom = 8
    }

    /// <summary>The EXIF data of a loaded image; only the orientation is kept.</summary>
    public class ExifProfile
    {
        public ExifOrientation Orientation { get; set; } = ExifOrientation.TopLeft;
    }
}
