// Stand-in for GrapeCity.Documents.Imaging's flip/rotate, EXIF orientation and TIFF writing (the maker's document
// library is not served): the work is done by System.Drawing (RotateFlip, property item 0x0112) and LibTiff.NET (TIFF pages).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using BitMiracle.LibTiff.Classic;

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
        private readonly List<Bitmap> _frames = new List<Bitmap>();

        public GcTiffWriter(Stream stream, bool leaveOpen, bool bigTiff)
        {
            _stream = stream;
        }

        public TiffFrameSettings DefaultFrameSettings { get; set; } = new TiffFrameSettings();

        public void AppendFrame(GcBitmap bitmap) => _frames.Add(new Bitmap(bitmap.Bitmap));

        public void AppendFrame(BilevelBitmap bitmap) => _frames.Add(new Bitmap(bitmap.Bitmap));

        /// <summary>Encodes the frames, one page directory each (LibTiff.NET: libgdiplus cannot add frames to a TIFF),
        /// as 8-bit RGBA at the bitmaps' resolution. The stream stays open: both callers flush and close it themselves
        /// (the page TIFF generator after this). CCITT compression is for bilevel pages only: these RGBA pages take LZW
        /// instead.</summary>
        public void Dispose()
        {
            if (_frames.Count > 0)
            {
                int compression;
                switch (DefaultFrameSettings.Compression)
                {
                    case TiffCompression.None: compression = (int)BitMiracle.LibTiff.Classic.Compression.NONE; break;
                    case TiffCompression.PackBits: compression = (int)BitMiracle.LibTiff.Classic.Compression.PACKBITS; break;
                    default: compression = (int)BitMiracle.LibTiff.Classic.Compression.LZW; break;
                }
                using (var tiff = BitMiracle.LibTiff.Classic.Tiff.ClientOpen("frames", "w", _stream, new OpenStream()))
                {
                    for (int page = 0; page < _frames.Count; page++)
                        WriteFrame(tiff, _frames[page], page, _frames.Count, compression);
                }
                foreach (var f in _frames)
                    f.Dispose();
                _frames.Clear();
            }
        }

        private static void WriteFrame(BitMiracle.LibTiff.Classic.Tiff tiff, Bitmap frame, int page, int pages, int compression)
        {
            int w = frame.Width, h = frame.Height;
            tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
            tiff.SetField(TiffTag.PAGENUMBER, page, pages);
            tiff.SetField(TiffTag.IMAGEWIDTH, w);
            tiff.SetField(TiffTag.IMAGELENGTH, h);
            tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
            tiff.SetField(TiffTag.SAMPLESPERPIXEL, 4);
            tiff.SetField(TiffTag.EXTRASAMPLES, 1, new short[] { (short)ExtraSample.UNASSALPHA });
            tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
            tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
            tiff.SetField(TiffTag.COMPRESSION, compression);
            tiff.SetField(TiffTag.ROWSPERSTRIP, h);
            tiff.SetField(TiffTag.XRESOLUTION, (double)frame.HorizontalResolution);
            tiff.SetField(TiffTag.YRESOLUTION, (double)frame.VerticalResolution);
            tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
            var data = frame.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                var row = new byte[w * 4];
                for (int y = 0; y < h; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    for (int x = 0; x < row.Length; x += 4)
                    {
                        var b = row[x];
                        row[x] = row[x + 2];
                        row[x + 2] = b;
                    }
                    tiff.WriteScanline(row, y);
                }
            }
            finally
            {
                frame.UnlockBits(data);
            }
            tiff.WriteDirectory();
        }

        /// <summary>LibTiff's stream access that leaves closing the stream to the writer.</summary>
        private sealed class OpenStream : TiffStream
        {
            public override void Close(object clientData) { }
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
