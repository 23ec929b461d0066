/*
 * Reads just enough of an image stream to report its format, pixel size and horizontal and
 * vertical resolution, without decoding any pixels. GetImageFormatInfo matches the leading bytes
 * against a marker table and leaves the reader just past the matched marker. GetDimensions then
 * hands that same reader to the matched entry's decoder, which parses the rest of the header from
 * that position. BMP, GIF, PNG, JPEG and TIFF headers are parsed by hand, while EMF and WMF go
 * through System.Drawing by reflection on Windows and through separate header readers elsewhere.
 * Missing or zero resolutions fall back to 96 dpi, or to 72 for TIFF.
 */
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Core.Document.Support;
using System.Reflection;

namespace GrapeCity.ActiveReports.Core.Document.Utility
{
    /// <summary>
    /// All members are static; the per-format decoders are private except the two cross-platform
    /// metafile readers, and the rest are reached only through the marker table.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Immutable header summary: pixel width and height (for JPEG already exchanged when the
        /// EXIF orientation needs it) plus horizontal and vertical dots per inch.
        /// </summary>
        public struct DecodeImageResult
        {
            public int Width { get; }

            public int Height { get; }

            public float DpiX { get; }

            public float DpiY { get; }

            public ImageFormat RawFormat { get; }

            public DecodeImageResult(ImageFormat rawFormat, int width, int height, float dpiX, float dpiY)
            {
                RawFormat = rawFormat;
                Width = width;
                Height = height;
                DpiX = dpiX;
                DpiY = dpiY;
            }
        }

        /// <summary>
        /// One row of the marker table; a null Decoder means the format can be recognised but not
        /// measured.
        /// </summary>
        internal class ImageFormatInfo
        {
            public byte[] Marker { get; }

            public Func<BinaryReader, DecodeImageResult> Decoder { get; }

            public ImageFormat ImageFormat { get; }

            public ImageFormatInfo(byte[] marker, ImageFormat imageFormat,
                Func<BinaryReader, DecodeImageResult> decoder)
            {
                Marker = marker;
                ImageFormat = imageFormat;
                Decoder = decoder;
            }
        }

        /// <summary>
        /// Values follow the numbering of the EXIF orientation tag (274); only values 5 to 8 change
        /// the result, by exchanging width and height.
        /// </summary>
        internal enum JpegExifOrientation
        {
            Normal = 1,
            Mirrored = 2,
            Rotated180 = 3,
            Rotated180Mirrored = 4,
            Rotated90 = 5,
            Rotated90Mirrored = 6,
            Rotated270 = 7,
            Rotated270Mirrored = 8
        }

        /// <summary>
        /// Dividing pixels per meter by this gives dots per inch, e.g. 3780 / 39.37008 ≈ 96.01,
        /// which rounds to 96.
        /// </summary>
        private const float InchesPerMeter = 39.37008f;

        /// <summary>
        /// Each field stays null when its tag was absent or could not be read; Units is already
        /// shifted to the JFIF unit numbering used by DecodeJpeg.
        /// </summary>
        private class ExifResult
        {
            public int? XDensity;

            public int? YDensity;

            public int? Units;

            public int? Orientation;
        }

        /// <summary>
        /// Order matters: GetImageFormatInfo checks markers after each byte read, so a shorter
        /// marker wins over a longer one, and among markers of equal length the first listed wins.
        /// The SVG rows carry no decoder.
        /// </summary>
        private static readonly IList<ImageFormatInfo> ImageFormatInfoStore = new List<ImageFormatInfo>()
        {
            new ImageFormatInfo(new byte[] {0x42, 0x4D}, ImageFormat.Bmp, DecodeBitmap),
            new ImageFormatInfo(new byte[] {0x47, 0x49, 0x46, 0x38, 0x37, 0x61}, ImageFormat.Gif, DecodeGif),
            new ImageFormatInfo(new byte[] {0x47, 0x49, 0x46, 0x38, 0x39, 0x61}, ImageFormat.Gif, DecodeGif),
            new ImageFormatInfo(new byte[] {0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A}, ImageFormat.Png, DecodePng),
            new ImageFormatInfo(new byte[] {0xFF, 0xD8}, ImageFormat.Jpeg, DecodeJpeg),
            new ImageFormatInfo(new byte[] {0x49, 0x49, 0x2A, 0}, ImageFormat.Tiff, DecodeTiffIIMode),
            new ImageFormatInfo(new byte[] {0x4D, 0x4D, 0, 0x2A}, ImageFormat.Tiff, DecodeTiffMMMode),
            new ImageFormatInfo(new byte[] {0x01, 0x00, 0x09, 0x00}, ImageFormat.Wmf, DecodeWmf),
            new ImageFormatInfo(new byte[] {0x02, 0x00, 0x09, 0x00}, ImageFormat.Wmf, DecodeWmf),
            new ImageFormatInfo(new byte[] {0xD7, 0xCD, 0xC6, 0x9A}, ImageFormat.Wmf, DecodeWmf),
            new ImageFormatInfo(new byte[] {1, 0, 0, 0}, ImageFormat.Emf, DecodeEmf),
            new ImageFormatInfo(new byte[] {0x3c, 0x3f, 0x78, 0x6d, 0x6c}, ImageFormat.Svg, null),
            new ImageFormatInfo(new byte[] {0xef, 0xbb, 0xbf, 0x3c, 0x3f, 0x78, 0x6d, 0x6c}, ImageFormat.Svg, null),
            new ImageFormatInfo(new byte[] {0x3c, 0x73, 0x76, 0x67}, ImageFormat.Svg, null),
            new ImageFormatInfo(new byte[] {0xef, 0xbb, 0xbf, 0x3c, 0x73, 0x76, 0x67}, ImageFormat.Svg, null)
        };

        /// <summary>
        /// Equals the longest marker in the table (eight bytes), so input that matches nothing
        /// after eight bytes is reported as unknown.
        /// </summary>
        private const int MaxHeaderLength = 8;

        internal const int DefaultDpi = 96;

        /// <summary>
        /// Reads one byte at a time and, after byte i+1, tests only markers exactly i+1 bytes long,
        /// so every compared byte has been read. A match returns at once with the reader just past
        /// the marker; a stream that ends before a match throws EndOfStreamException from ReadByte.
        /// </summary>
        internal static ImageFormatInfo GetImageFormatInfo(BinaryReader binaryReader)
        {
            byte[] imageFirstBytes = new byte[MaxHeaderLength];
            for (int i = 0; i < MaxHeaderLength; i++)
            {
                imageFirstBytes[i] = binaryReader.ReadByte();
                foreach (var marker in ImageFormatInfoStore)
                {
                    if (i + 1 == marker.Marker.Length && StartsWith(imageFirstBytes, marker.Marker))
                    {
                        return marker;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Consumes the marker bytes, so calling GetDimensions afterwards on the same reader
        /// without rewinding would start matching mid-stream.
        /// </summary>
        public static ImageFormat GetImageFormat(BinaryReader binaryReader)
        {
            // Bytes that match no marker give a format of an empty Guid, equal to none of the known ones.
            return GetImageFormatInfo(binaryReader)?.ImageFormat ?? new ImageFormat(Guid.Empty);
        }

        /// <summary>
        /// Throws NotSupportedException both for unrecognised bytes and for formats listed without
        /// a decoder, such as SVG.
        /// </summary>
        public static DecodeImageResult GetDimensions(BinaryReader reader)
        {
            var decoder = GetImageFormatInfo(reader);
            if (decoder == null || decoder.Decoder == null)
            {
                throw new NotSupportedException();
            }

            return decoder.Decoder(reader);
        }

        /// <summary>
        /// The reader sits at offset 2 after the marker; skipping 16 bytes reaches the width at
        /// offset 18, followed by the height, then 12 more bytes (planes, bit count, compression,
        /// image size) lead to the two pixels-per-meter fields.
        /// </summary>
        private static DecodeImageResult DecodeBitmap(BinaryReader binaryReader)
        {
            binaryReader.ReadBytes(16);
            double width = binaryReader.ReadInt32();
            double height = binaryReader.ReadInt32();
            binaryReader.ReadBytes(12);

            int resolutionX = binaryReader.ReadInt32();
            int resolutionY = binaryReader.ReadInt32();
            // A zero pixels-per-meter value means the resolution is unspecified and becomes 96
            // dpi.
            double dpiX = resolutionX != 0
                ? Math.Round(resolutionX / InchesPerMeter, MidpointRounding.AwayFromZero)
                : DefaultDpi;

            double dpiY = resolutionY != 0
                ? Math.Round(resolutionY / InchesPerMeter, MidpointRounding.AwayFromZero)
                : DefaultDpi;

            // The height keeps its sign, so a bitmap stored top-down reports a negative height.
            return new DecodeImageResult(ImageFormat.Bmp, (int)width, (int)height, (float)dpiX, (float)dpiY);
        }

        /// <summary>
        /// The reader sits right after the six-byte signature, where the logical screen width and
        /// height are 16-bit little-endian values, the byte order BinaryReader uses; GIF carries no
        /// resolution, so 96 dpi is returned.
        /// </summary>
        private static DecodeImageResult DecodeGif(BinaryReader binaryReader)
        {
            short width = binaryReader.ReadInt16();
            short height = binaryReader.ReadInt16();
            return new DecodeImageResult(ImageFormat.Gif, width, height, DefaultDpi, DefaultDpi);
        }

        private static DecodeImageResult DecodePng(BinaryReader binaryReader)
        {
            // PNG stores lengths big-endian; for the IHDR chunk this is 13.
            int ihdrLength = ReadLittleEndianInt32(binaryReader);

            // A length running past the end of the stream is rejected before any skip is
            // attempted.
            if (ihdrLength > binaryReader.BaseStream.Length - binaryReader.BaseStream.Position)
            {
                throw new InvalidDataException();
            }

            binaryReader.ReadBytes(4); // read IHDR word
            int width = ReadLittleEndianInt32(binaryReader);
            int height = ReadLittleEndianInt32(binaryReader);

            // With IHDR length 13, 13 - 4 = 9 bytes remain: the 5 IHDR bytes after width and
            // height plus the 4-byte CRC.
            binaryReader.ReadBytes(ihdrLength - 4); // ignore other chunk IHDR data and CRC

            // Walks the remaining chunks until the first pHYs chunk or the end of the stream;
            // reaching the end returns 96 dpi.
            while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length)
            {
                int chunkLength = ReadLittleEndianInt32(binaryReader);

                if (chunkLength > binaryReader.BaseStream.Length - binaryReader.BaseStream.Position)
                {
                    throw new InvalidDataException();
                }

                // The four-byte type is consumed here, which is why the skip for other chunks is
                // only chunkLength plus the CRC.
                if (ReadLittleEndianInt32(binaryReader) == 0x70485973) //expected type for resolution chunk = pHYs
                {
                    int dpiWidthInPixel = ReadLittleEndianInt32(binaryReader);  //Reading the X resolution.
                    int dpiHeightInPixel = ReadLittleEndianInt32(binaryReader);  //Reading the Y resolution.
                    byte unit = binaryReader.ReadByte();
                    float dpiX = DefaultDpi;
                    float dpiY = DefaultDpi;
                    switch (unit)
                    {
                        // Unit 0 gives only an aspect ratio: X 2 and Y 1 double a 100-pixel width
                        // to 200, while both resolutions stay at 96.
                        case 0:
                            // Calculate the ration between the given width and height
                            // and use it to determine the size with correct proportions.
                            float ratio = (float)dpiWidthInPixel / dpiHeightInPixel;
                            width = (int)(width * ratio);
                            break;
                        // Unit 1 is pixels per meter: 11811 / 39.37008 ≈ 299.99, which rounds to
                        // 300.
                        case 1:
                            // Convert DPI
                            dpiX = (float)(Math.Round(dpiWidthInPixel / InchesPerMeter, MidpointRounding.AwayFromZero));
                            dpiY = (float)(Math.Round(dpiHeightInPixel / InchesPerMeter, MidpointRounding.AwayFromZero));
                            break;
                    }

                    // Returns at the first pHYs chunk; units other than 0 and 1 keep 96 dpi.
                    return new DecodeImageResult(ImageFormat.Png, width, height, dpiX, dpiY);
                }

                binaryReader.ReadBytes(chunkLength + 4); //  4 byte CRC
            }

            return new DecodeImageResult(ImageFormat.Png, width, height, DefaultDpi, DefaultDpi);
        }

        /// <summary>
        /// Walks the JPEG segments after the start marker, taking resolution from the first JFIF or
        /// EXIF segment that supplies it, size from the first start-of-frame segment, and
        /// orientation from EXIF. Units are then normalised to dots per inch and width and height
        /// are exchanged for rotated orientations.
        /// </summary>
        private static DecodeImageResult DecodeJpeg(BinaryReader binaryReader)
        {
            int width = 0;
            int height = 0;
            int units = 0;
            float dpiX = DefaultDpi;
            float dpiY = DefaultDpi;
            bool resolutionIsSet = false;
            bool sizeIsSet = false;
            JpegExifOrientation? orientation = null;

            // 0.39370078 inches per centimeter, so 118 dots per cm gives about 299.7 dpi.
            float dpc2dpi(float dpc) => dpc / 0.39370078f;

            // Each segment starts with 0xFF, a marker byte and a big-endian length that counts its
            // own two bytes; the loop ends as soon as the byte at a segment boundary is not 0xFF.
            while (binaryReader.ReadByte() == 0xff)
            {
                byte marker = binaryReader.ReadByte();
                ushort chunkLen = ReadLittleEndianUInt16(binaryReader);

                if (!resolutionIsSet && marker == 0xe0)
                {
                    //JFIF segment.
                    //Markers like, e.g. 'CminENGrayscaleSTDLEG_V2023.jpg' doesn't contains EXIF segment, so look for resolution here.
                    //Resolution contained in JFIF segment is anyway much more rare in photos, than EXIF.
                    binaryReader.ReadBytes(5);
                    binaryReader.ReadByte();//Major revision
                    binaryReader.ReadByte();//Minor revision
                    units = binaryReader.ReadByte();
                    dpiX = ReadLittleEndianUInt16(binaryReader);
                    dpiY = ReadLittleEndianUInt16(binaryReader);
                    // Identifier 5, version 2, units 1 and densities 4 make 12 bytes, plus the
                    // 2-byte length gives the 14 already consumed.
                    binaryReader.ReadBytes(chunkLen - 14);
                    // Only a pair of positive densities counts, so a JFIF segment with zeros still
                    // lets a later EXIF segment supply the resolution.
                    resolutionIsSet = dpiX > 0 && dpiY > 0;
                    continue;
                }
                else if (marker == 0xE1)
                {
                    // Counts bytes consumed from the start of the TIFF block inside the EXIF
                    // segment so the rest of the segment can be skipped exactly.
                    int intOffset = 0;
                    binaryReader.ReadBytes(6); // "EXIF\0\0"

                    ExifResult result = TryDecodeExif(binaryReader, ref intOffset);

                    if (result != null)
                    {
                        if (!resolutionIsSet)
                        {
                            if (result.XDensity.HasValue)
                            {
                                dpiX = result.XDensity.Value;
                            }

                            if (result.YDensity.HasValue)
                            {
                                dpiY = result.YDensity.Value;
                            }

                            if (result.Units.HasValue)
                            {
                                units = result.Units.Value;
                            }
                            // The first source to set resolution wins; an EXIF block that parsed
                            // counts even without density tags, which leaves the defaults in
                            // place.
                            resolutionIsSet |= true;
                        }
                        // Orientation is taken from every EXIF segment that parses, so the last
                        // one wins.
                        if (result.Orientation.HasValue)
                        {
                            orientation = (JpegExifOrientation)result.Orientation.Value;
                        }
                    }

                    // E.g. chunkLen 100 with 60 bytes read by TryDecodeExif skips 100 - 2 - 6 - 60
                    // = 32 bytes.
                    binaryReader.ReadBytes(chunkLen - 2 - 6 - intOffset); // 2(chunkLen) - 6 readed - intOffset(readed)

                    continue;
                }
                else if (!sizeIsSet && (marker == 0xC0 || marker == 0xC1 || marker == 0xC2 || marker == 0xC3 ||
                                        marker == 0xC5 || marker == 0xC6 || marker == 0xC7 || marker == 0xC9 ||
                                        marker == 0xCA || marker == 0xCB || marker == 0xCD || marker == 0xCE ||
                                        marker == 0xCF))
                {
                    // Start-of-frame data begins with a one-byte precision, then height before
                    // width; with the 2-byte length that is 7 bytes consumed.
                    binaryReader.ReadByte();
                    height = ReadLittleEndianUInt16(binaryReader);
                    width = ReadLittleEndianUInt16(binaryReader);
                    binaryReader.ReadBytes(chunkLen - 7);
                    sizeIsSet = true;
                    continue;
                }

                // Reached only for segments the branches above did not take, because each of those
                // continues; scanning therefore stops at the first other segment once size and
                // resolution are both known.
                if (sizeIsSet && resolutionIsSet)
                {
                    break;
                }

                // The length includes its own two bytes, which were already read.
                binaryReader.ReadBytes(chunkLen - 2);
            }

            // Without a frame header the size is reported as 0 by 0 with 96 dpi.
            if (!sizeIsSet)
            {
                //the stream terminated without reading the size info,
                //the only reason we are here today is that we couldn't read EXIF, so DPI defained as default
                return new DecodeImageResult(ImageFormat.Jpeg, 0, 0, DefaultDpi, DefaultDpi);
            }

            // Unit 1 is dots per inch and is kept, 2 is dots per centimeter and is converted, and
            // anything else, including 0 for an aspect ratio only, falls back to 96.
            switch (units)
            {
                case 1:
                    break;
                case 2:
                    dpiX = dpc2dpi(dpiX);
                    dpiY = dpc2dpi(dpiY);
                    break;
                default:
                    dpiX = DefaultDpi;
                    dpiY = DefaultDpi;
                    break;
            }


            //Check EXIF Orientation
            if (orientation.HasValue && (orientation == JpegExifOrientation.Rotated90 ||
                                         orientation == JpegExifOrientation.Rotated90Mirrored ||
                                         orientation == JpegExifOrientation.Rotated270 ||
                                         orientation == JpegExifOrientation.Rotated270Mirrored))
            {
                // E.g. a 4000 by 3000 frame with orientation 6 is reported as 3000 by 4000.
                int wt = width;
                width = height;
                height = wt;
            }

            // A zero density, such as an EXIF rational that divides down to 0, becomes 96.
            return new DecodeImageResult(ImageFormat.Jpeg, width, height,
                dpiX == 0 ? DefaultDpi : dpiX,
                dpiY == 0 ? DefaultDpi : dpiY);
        }

        /// <summary>
        /// Parses the TIFF header embedded in an EXIF segment, reading strictly forward and adding
        /// every consumed byte to intOffset. Returns null when the magic number is wrong or the
        /// first directory offset lies beyond the stream; otherwise it returns orientation and, if
        /// all three tags were found, units and densities.
        /// </summary>
        private static ExifResult TryDecodeExif(BinaryReader binaryReader, ref int intOffset)
        {
            // The flag is true when the byte-order mark is two 0x4D bytes, and then the
            // byte-reversing readers are used; otherwise bytes are converted in host order.
            var isLittleEndian = binaryReader.ReadLittleEndianInt16() == 0x4D4D;
            intOffset += 2;

            if (binaryReader.ReadInt16(isLittleEndian, ref intOffset) != 0x002a)
            {
                return null;
            }

            // The offset is relative to the TIFF block; 8 bytes have been read at this point, so
            // the usual offset of 8 skips nothing.
            int offset = binaryReader.ReadInt32(isLittleEndian, ref intOffset);

            // Compared against the length of the whole stream, not the segment.
            if (offset > binaryReader.BaseStream.Length)
            {
                return null;
            }

            binaryReader.ReadBytes(offset - intOffset, ref intOffset);

            short tiffDirEntryCount = binaryReader.ReadInt16(isLittleEndian, ref intOffset);

            int? xDensityOffset = null;
            int? yDensityOffset = null;
            int? resolutionUnits = null;
            int? orientation = null;

            // Each entry is 12 bytes: tag, type, count and a 4-byte value; the loop stops early
            // once all four wanted tags are found.
            for (int i = 0; i < tiffDirEntryCount; i++)
            {
                if (xDensityOffset != null && yDensityOffset != null && resolutionUnits != null &&
                    orientation != null)
                {
                    break;
                }

                switch (binaryReader.ReadInt16(isLittleEndian, ref intOffset))
                {
                    // For the density tags the value field holds the offset of a rational, read
                    // later by ReadDensity.
                    case 282:
                        binaryReader.ReadInt16(isLittleEndian,ref intOffset);
                        binaryReader.ReadInt32(isLittleEndian, ref intOffset);
                        xDensityOffset = binaryReader.ReadInt32(isLittleEndian, ref intOffset);
                        break;
                    case 283:
                        binaryReader.ReadInt16(isLittleEndian,ref intOffset);
                        binaryReader.ReadInt32(isLittleEndian, ref intOffset);
                        yDensityOffset = binaryReader.ReadInt32(isLittleEndian, ref intOffset);
                        break;
                    // These tags hold a short value in the first two bytes of the value field,
                    // followed by two padding bytes that are skipped.
                    case 296:
                        binaryReader.ReadInt16(isLittleEndian,ref intOffset);
                        binaryReader.ReadInt32(isLittleEndian, ref intOffset);
                        resolutionUnits = binaryReader.ReadInt16(isLittleEndian, ref intOffset);
                        binaryReader.ReadBytes(2, ref intOffset);
                        break;
                    case 274:
                        binaryReader.ReadInt16(isLittleEndian,ref intOffset);
                        binaryReader.ReadInt32(isLittleEndian, ref intOffset);
                        orientation = binaryReader.ReadInt16(isLittleEndian, ref intOffset);
                        binaryReader.ReadBytes(2, ref intOffset);
                        break;
                    default:
                        // Ten bytes are the rest of a 12-byte entry after its tag.
                        binaryReader.ReadBytes(10, ref intOffset);
                        break;
                }
            }

            var decodedResult = new ExifResult()
            {
                Orientation = orientation
            };
            // Without both density offsets and the unit, only the orientation is returned.
            if (xDensityOffset == null || yDensityOffset == null || resolutionUnits == null)
            {
                return decodedResult;
            }
            // Subtracting 1 maps the EXIF inch code 2 to 1 and the centimeter code 3 to 2, the
            // JFIF codes DecodeJpeg expects.
            decodedResult.Units = resolutionUnits == null ? (int?)null : resolutionUnits - 1;
            // ReadDensity can only move forward, so the value at the lower offset is read first and
            // the two results are assigned back to X and Y; a shared offset is read once.
            var shouldSwapXYResolution = xDensityOffset < yDensityOffset;
            var firstResolution = binaryReader.ReadDensity(shouldSwapXYResolution ? xDensityOffset.Value : yDensityOffset.Value, ref intOffset, isLittleEndian);
            var secondResolution = xDensityOffset == yDensityOffset
                ? firstResolution
                : binaryReader.ReadDensity(shouldSwapXYResolution ? yDensityOffset.Value : xDensityOffset.Value, ref intOffset, isLittleEndian);
            decodedResult.XDensity = shouldSwapXYResolution ? firstResolution : secondResolution;
            decodedResult.YDensity = shouldSwapXYResolution ? secondResolution : firstResolution;
            return decodedResult;
        }

        /// <summary>
        /// Skips forward to the rational and returns numerator / denominator with integer division,
        /// e.g. 72/1 gives 72 and 1/3 gives 0, which DecodeJpeg later turns into 96. An offset
        /// behind the current position or past the stream gives 96, and a zero denominator throws
        /// DivideByZeroException.
        /// </summary>
        private static int ReadDensity(this BinaryReader binaryReader, int densityOffset, ref int offset,
            bool littleEndian)
        {
            var diffDensityOffset = densityOffset - offset;
            if (densityOffset > binaryReader.BaseStream.Length || diffDensityOffset < 0)
            {
                return DefaultDpi;
            }

            binaryReader.ReadBytes(diffDensityOffset, ref offset);

            // Numerator
            int num = binaryReader.ReadInt32(littleEndian, ref offset);

            // Denominator
            int den = binaryReader.ReadInt32(littleEndian, ref offset);
            return (num / den);
        }

        /// <summary>
        /// Windows NT platforms use System.Drawing through reflection; all others use the header
        /// reader.
        /// </summary>
        private static DecodeImageResult DecodeEmf(BinaryReader binaryReader)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return CrossPlatformDecodeEmf(binaryReader);
            }
            return WindowsDecodeEmfAndWmf(binaryReader, ImageFormat.Emf);
        }

        /// <summary>
        /// Measures an EMF from its header bounds and the device-to-millimeter ratio, without
        /// System.Drawing.
        /// </summary>
        internal static DecodeImageResult CrossPlatformDecodeEmf(BinaryReader binaryReader)
        {
            var emfPlusHeader = EmfPlusHeaderReader.ReadEMFPlusHeader(binaryReader);
            // Any negative bound gives a size of 0 by 0 with both resolutions also 0.
            if (emfPlusHeader.BaseHeader.Bounds.Right < 0 ||
                emfPlusHeader.BaseHeader.Bounds.Left < 0 ||
                emfPlusHeader.BaseHeader.Bounds.Bottom < 0 ||
                emfPlusHeader.BaseHeader.Bounds.Top < 0)
            {
                return new DecodeImageResult(ImageFormat.Emf, 0, 0, 0, 0);
            }

            int width = emfPlusHeader.BaseHeader.Bounds.Right - emfPlusHeader.BaseHeader.Bounds.Left;
            int height = emfPlusHeader.BaseHeader.Bounds.Bottom - emfPlusHeader.BaseHeader.Bounds.Top;
            // Device pixels times 25.4 over millimeters gives dpi, e.g. 1920 pixels over 508 mm
            // gives 96; a zero or near-zero millimeter size gives 96.
            float dpix = emfPlusHeader.BaseHeader.Millimeters.Width > float.Epsilon
                ? emfPlusHeader.BaseHeader.Device.Width * 25.4F / emfPlusHeader.BaseHeader.Millimeters.Width
                : (float)DefaultDpi;
            float dpiy = emfPlusHeader.BaseHeader.Millimeters.Height > float.Epsilon
                ? emfPlusHeader.BaseHeader.Device.Height * 25.4F / emfPlusHeader.BaseHeader.Millimeters.Height
                : (float)DefaultDpi;
            // Bounds are inclusive, so Left 0 and Right 99 give a width of 100; a resolution below
            // float.Epsilon becomes 96.
            return new DecodeImageResult(ImageFormat.Emf, width + 1, height + 1, dpix < float.Epsilon ? 96 : dpix,
                dpiy < float.Epsilon ? 96 : dpiy);
        }


        /// <summary>
        /// Loads the Metafile type by reflection, falling back to the header readers when the type
        /// cannot be found, and reads size and resolution from the loaded metafile.
        /// </summary>
        private static DecodeImageResult WindowsDecodeEmfAndWmf(BinaryReader binaryReader, ImageFormat imageFormat)
        {
            Type _metafileType = null;

            // Accepts either the full System.Drawing name or System.Drawing.Common carrying the
            // given public key token.
            Assembly _dlassembly = GetAssembly("System.Drawing, Version=4.0.0.0, Culture=neutral, " +
                                         "PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Common",
                "cc7b13ffcd2ddd51");

            if (_dlassembly != null)
            {
                try
                {
                    _metafileType = _dlassembly.GetType("System.Drawing.Imaging.Metafile", false);
                }
                catch
                {
                }
            }

            if (_metafileType == null && imageFormat == ImageFormat.Emf)
                return CrossPlatformDecodeEmf(binaryReader);
            if (_metafileType == null && imageFormat == ImageFormat.Wmf)
                return CrossPlatformDecodeWmf(binaryReader);
            if (_metafileType == null)
                throw new NotSupportedException("Metafile type not found in System.Drawing.Common assembly.");
            // The lookup includes non-public static methods and needs exactly a Stream, bool, bool
            // parameter list; otherwise NotSupportedException is thrown.
            var method = _metafileType.GetMethod("FromStream",
                BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public |
                BindingFlags.NonPublic, null, new Type[] { typeof(Stream), typeof(bool), typeof(bool) },
                null);
            if (method == null)
            {
                throw new NotSupportedException("Metafile.FromStream method not found.");
            }
            
            // Format detection consumed the marker bytes, so the stream is rewound; this assumes
            // the stream is seekable and the image starts at position 0.
            binaryReader.BaseStream.Position = 0;
            // The metafile is disposed after its four properties are read by name through
            // reflection.
            using (var metafile = (IDisposable)method.Invoke(null, new object [] { binaryReader.BaseStream, false, false }))
            {
                var widthValue = (int)_metafileType.GetProperty("Width").GetValue(metafile);
                var heightValue = (int)_metafileType.GetProperty("Height").GetValue(metafile);
                var dpiXValue = (float)_metafileType.GetProperty("HorizontalResolution").GetValue(metafile);
                var dpiYValue = (float)_metafileType.GetProperty("VerticalResolution").GetValue(metafile);
                // Resolutions below float.Epsilon become 96.
                var dpiX = dpiXValue < float.Epsilon ? 96 : dpiXValue;
                var dpiY = dpiYValue < float.Epsilon ? 96 : dpiYValue;

                return new DecodeImageResult(imageFormat, widthValue, heightValue, dpiX,
                    dpiY);
            }
        }

        /// <summary>
        /// Splits between platforms the same way DecodeEmf does.
        /// </summary>
        private static DecodeImageResult DecodeWmf(BinaryReader binaryReader)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return CrossPlatformDecodeWmf(binaryReader);
            }
            return WindowsDecodeEmfAndWmf(binaryReader, ImageFormat.Wmf);
        }

        /// <summary>
        /// Sizes from WmfDimensionReader pass through unchanged; resolutions below float.Epsilon
        /// become 96.
        /// </summary>
        internal static DecodeImageResult CrossPlatformDecodeWmf(BinaryReader binaryReader)
        {
            var emfPlusHeader = WmfDimensionReader.GetWmfDimensions(binaryReader);
            var dpix = emfPlusHeader.DpiX;
            var dpiy = emfPlusHeader.DpiY;
            return new DecodeImageResult(ImageFormat.Wmf, emfPlusHeader.Width, emfPlusHeader.Height, dpix < float.Epsilon ? 96 : dpix, dpiy < float.Epsilon ? 96 : dpiy);
        }

        /// <summary>
        /// IFD and value offsets are absolute stream positions, so the stream must begin at the
        /// start of the file; the reader is just past the four-byte header.
        /// </summary>
        private static DecodeImageResult DecodeTiffIIMode(BinaryReader binaryReader)
        {
            int ifdOffset = binaryReader.ReadInt32();
            binaryReader.BaseStream.Position = ifdOffset;
            short numberOfIFDEntries = binaryReader.ReadInt16();
            int width = 0, height = 0;
            // Unit 2 (inches) is assumed when tag 296 is absent, and -1 marks a resolution that
            // was not found.
            int resolutionUnit = 2;
            double dpix = -1, dpiy = -1;

            for (int i = 0; i < numberOfIFDEntries; i++)
            {
                // For known tags the 2-byte type and 4-byte count are skipped and the 4-byte value
                // field is read; other tags skip the 10 bytes after the tag.
                var tagnumber = binaryReader.ReadInt16();
                switch (tagnumber)
                {
                    case 257:
                        binaryReader.ReadBytes(6);
                        height = binaryReader.ReadInt32(); // Image Height
                        break;
                    case 256:
                        binaryReader.ReadBytes(6);
                        width = binaryReader.ReadInt32(); // Image Width
                        break;
                    case 296:
                        binaryReader.ReadBytes(6);
                        resolutionUnit = binaryReader.ReadInt32();
                        break;
                    case 283:
                        // Y-Axis dpi
                        binaryReader.ReadBytes(6);
                        dpiy = ReadDoubleFromTiffIIMode(binaryReader);
                        break;
                    case 282:
                        // X-Axis dpi
                        binaryReader.ReadBytes(6);
                        dpix = ReadDoubleFromTiffIIMode(binaryReader);
                        break;
                    default:
                        binaryReader.ReadBytes(10);
                        break;
                }

                // TIFF directory entries are sorted by tag, so none of the wanted tags can follow
                // tag 296.
                if (tagnumber >= 296)
                {
                    break;
                }
            }

            // Set file pointer to subsequent IFD
            binaryReader.BaseStream.Position = ifdOffset + 2 + (numberOfIFDEntries * 12);

            // Calculate resolutions
            if (dpix > 0 && dpiy > 0)
            {
                // Both rationals must be found and positive; unit 2 is inches, so the values are
                // used as read.
                if (resolutionUnit == 2)
                {
                    return new DecodeImageResult(ImageFormat.Tiff, width, height, (float)dpix, (float)dpiy);
                }

                // Unit 3 is centimeters, e.g. 118.11 / 0.3937 ≈ 300 dpi.
                if (resolutionUnit == 3)
                {
                    double xdpi = dpix / (double)0.3937007784843445;
                    double ydpi = dpiy / (double)0.3937007784843445;
                    return new DecodeImageResult(ImageFormat.Tiff, width, height, (float)xdpi, (float)ydpi);
                }
            }

            // Missing or non-positive resolutions, or any unit other than 2 or 3, report 72 dpi.
            return new DecodeImageResult(ImageFormat.Tiff, width, height, 72, 72);
        }

        /// <summary>
        /// Same flow as DecodeTiffIIMode, but every multi-byte value is read with the
        /// byte-reversing readers.
        /// </summary>
        private static DecodeImageResult DecodeTiffMMMode(BinaryReader binaryReader)
        {
            int ifdOffset = binaryReader.ReadLittleEndianInt32();
            binaryReader.BaseStream.Position = ifdOffset;
            short numberOfIFDEntries = binaryReader.ReadLittleEndianInt16();
            int width = 0, height = 0;
            int resolutionUnit = 2;
            double dpix = -1, dpiy = -1;

            for (int i = 0; i < numberOfIFDEntries; i++)
            {
                var tagnumber = binaryReader.ReadLittleEndianInt16();
                switch (tagnumber)
                {
                    case 257:
                        // Consumes the type, count and value fields, the 10 bytes left in the
                        // entry after its tag.
                        height = binaryReader.ReadIntegerFromTiffMMMode(); // Image Height
                        break;
                    case 256:
                        width = binaryReader.ReadIntegerFromTiffMMMode(); // Image Width
                        break;
                    case 296:
                        resolutionUnit = binaryReader.ReadIntegerFromTiffMMMode();
                        break;
                    case 283:
                        // Y-Axis dpi
                        binaryReader.ReadBytes(6);
                        dpiy = ReadDoubleFromTiffMMMode(binaryReader);
                        break;
                    case 282:
                        // X-Axis dpi
                        binaryReader.ReadBytes(6);
                        dpix = ReadDoubleFromTiffMMMode(binaryReader);
                        break;
                    default:
                        binaryReader.ReadBytes(10);
                        break;
                }

                if (tagnumber >= 296)
                {
                    break;
                }
            }

            // Set file pointer to subsequent IFD
            binaryReader.BaseStream.Position = ifdOffset + 2 + (numberOfIFDEntries * 12);

            // Calculate resolutions
            if (dpix > 0 && dpiy > 0)
            {
                if (resolutionUnit == 2)
                {
                    return new DecodeImageResult(ImageFormat.Tiff, width, height, (float)dpix, (float)dpiy);
                }

                if (resolutionUnit == 3)
                {
                    double xdpi = dpix / (double)0.3937007784843445;
                    double ydpi = dpiy / (double)0.3937007784843445;
                    return new DecodeImageResult(ImageFormat.Tiff, width, height, (float)xdpi, (float)ydpi);
                }
            }

            return new DecodeImageResult(ImageFormat.Tiff, width, height, 72, 72);
        }

        /// <summary>
        /// Reads the offset of a rational, jumps there, divides numerator by denominator as floats
        /// (300/1 gives 300) and restores the position so the next directory entry is read from the
        /// right place.
        /// </summary>
        private static float ReadDoubleFromTiffIIMode(BinaryReader binaryReader)
        {
            int offset = binaryReader.ReadInt32(); //Offset of x resolution value
            var currentPosition = binaryReader.BaseStream.Position;
            binaryReader.BaseStream.Position = offset;
            float numerator = binaryReader.ReadInt32();
            float denominator = binaryReader.ReadInt32();

            binaryReader.BaseStream.Position = currentPosition;
            return numerator / denominator;
        }

        /// <summary>
        /// Same as ReadDoubleFromTiffIIMode with byte-reversed reads.
        /// </summary>
        private static float ReadDoubleFromTiffMMMode(BinaryReader binaryReader)
        {
            int offset = binaryReader.ReadLittleEndianInt32(); //Offset of x resolution value
            var currentPosition = binaryReader.BaseStream.Position;
            binaryReader.BaseStream.Position = offset;
            float numerator = binaryReader.ReadLittleEndianInt32();
            float denominator = binaryReader.ReadLittleEndianInt32();

            binaryReader.BaseStream.Position = currentPosition;
            return numerator / denominator;
        }

        /// <summary>
        /// Reads an entry's type, skips its count and reads the value, which sits at the start of
        /// the 4-byte field: one byte then 3 skipped, two bytes then 2 skipped, or all four; 10
        /// bytes are consumed for these types, and any other type returns 0.
        /// </summary>
        private static int ReadIntegerFromTiffMMMode(this BinaryReader binaryReader)
        {
            short fieldType = binaryReader.ReadLittleEndianInt16();
            binaryReader.BaseStream.Position += 4;  //Dismiss count copy
            int resultInt = 0;
            switch (fieldType)
            {
                case 1: //Byte
                    resultInt = binaryReader.ReadByte();
                    binaryReader.BaseStream.Position += 3;
                    break;
                case 3: //Short
                    resultInt = binaryReader.ReadLittleEndianInt16();
                    binaryReader.BaseStream.Position += 2;
                    break;
                case 4: //Long
                    resultInt = binaryReader.ReadLittleEndianInt32();
                    break;
            }

            return resultInt;
        }

        /// <summary>
        /// Searches the loaded assemblies first and then tries Assembly.Load by simple name; every
        /// exception is swallowed and null is returned when nothing suitable is found.
        /// </summary>
        private static Assembly GetAssembly(string fullName, string fallbackShortName, string fallbackToken)
        {
            Assembly assembly = null;
            try
            {
                Assembly fallbackAssembly = null;
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (fullName.Equals(asm.FullName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        assembly = asm;
                        break;
                    }
                    
                    // The scan stops at the first assembly with a matching simple name whether or
                    // not its token matches, so a full-name match listed after it is not seen.
                    if (asm.FullName.Split(',')[0].Equals(fallbackShortName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var tkn = BitConverter.ToString(asm.GetName().GetPublicKeyToken()).Replace("-", string.Empty);
                        if (!fallbackToken.Equals(tkn, StringComparison.InvariantCultureIgnoreCase))
                            break;
                        fallbackAssembly = asm;
                        break;
                    }
                }

                if (assembly == null)
                {
                    assembly = fallbackAssembly;
                }

                // A loaded assembly whose public key token differs is discarded.
                if (assembly == null)
                {
                    try
                    {
                        assembly = Assembly.Load(fallbackShortName);
                        var tkn = BitConverter.ToString(assembly.GetName().GetPublicKeyToken()).Replace("-", string.Empty);
                        if (!fallbackToken.Equals(tkn, StringComparison.InvariantCultureIgnoreCase))
                            assembly = null;
                    }
                    catch
                    {
                    }
                }

            }
            catch
            {
            }
            return assembly;
        }

        /// <summary>
        /// Compares only as many bytes as the second array holds, so the first must be at least
        /// that long, which the eight-byte buffer guarantees for every marker.
        /// </summary>
        private static bool StartsWith(this byte[] thisBytes, byte[] thatBytes)
        {
            for (var i = 0; i < thatBytes.Length; i++)
                if (thisBytes[i] != thatBytes[i])
                    return false;

            return true;
        }

        /// <summary>
        /// With the flag false the bytes are converted in host order; with it true the
        /// byte-reversing reader is used.
        /// </summary>
        private static short ReadInt16(this BinaryReader binaryReader, bool littleEndian)
        {
            if (!littleEndian)
            {
                return BitConverter.ToInt16(binaryReader.ReadBytes(2), 0);
            }

            return binaryReader.ReadLittleEndianInt16();
        }

        /// <summary>
        /// Adds the byte count to offset before reading, keeping the caller's count of consumed
        /// bytes in step.
        /// </summary>
        private static short ReadInt16(this BinaryReader binaryReader, bool littleEndian, ref int offset)
        {
            offset += 2;
            return binaryReader.ReadInt16(littleEndian);
        }

        private static int ReadInt32(this BinaryReader binaryReader, bool littleEndian)
        {
            if (!littleEndian)
            {
                return BitConverter.ToInt32(binaryReader.ReadBytes(4), 0);
            }

            return binaryReader.ReadLittleEndianInt32();
        }

        private static int ReadInt32(this BinaryReader binaryReader, bool littleEndian, ref int offset)
        {
            offset += 4;
            return binaryReader.ReadInt32(littleEndian);
        }

        private static byte[] ReadBytes(this BinaryReader binaryReader, int count, ref int offset)
        {
            offset += count;
            return binaryReader.ReadBytes(count);
        }

        /// <summary>
        /// Stores the first byte read in the last array slot, so on a little-endian host the first
        /// byte becomes the most significant, e.g. 0x00 0x0D gives 13.
        /// </summary>
        private static short ReadLittleEndianInt16(this BinaryReader binaryReader)
        {
            byte[] bytes = new byte[sizeof(short)];
            for (int i = 0; i < sizeof(short); i++)
            {
                bytes[sizeof(short) - 1 - i] = binaryReader.ReadByte();
            }

            return BitConverter.ToInt16(bytes, 0);
        }

        /// <summary>
        /// Same byte reversal as ReadLittleEndianInt16, giving an unsigned result, e.g. 0x01 0x00
        /// gives 256 on a little-endian host.
        /// </summary>
        private static ushort ReadLittleEndianUInt16(this BinaryReader binaryReader)
        {
            byte[] bytes = new byte[sizeof(ushort)];
            for (int i = 0; i < sizeof(ushort); i++)
            {
                bytes[sizeof(ushort) - 1 - i] = binaryReader.ReadByte();
            }

            return BitConverter.ToUInt16(bytes, 0);
        }

        /// <summary>
        /// Same byte reversal over four bytes, e.g. 0x00 0x00 0x00 0x0D gives 13 on a little-endian
        /// host.
        /// </summary>
        private static int ReadLittleEndianInt32(this BinaryReader binaryReader)
        {
            byte[] bytes = new byte[sizeof(int)];
            for (int i = 0; i < sizeof(int); i++)
            {
                bytes[sizeof(int) - 1 - i] = binaryReader.ReadByte();
            }

            return BitConverter.ToInt32(bytes, 0);
        }
    }
}
