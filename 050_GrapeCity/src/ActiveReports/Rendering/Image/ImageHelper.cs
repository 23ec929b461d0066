/*
 * Matches an image's leading bytes against a table of format markers to pick a MIME type, and for
 * supported raster and metafile formats reads just enough header data to report the image's size
 * in twips (1440 per inch). GetImageFormat consumes the marker and leaves the reader right after
 * it, so each decoder in ImageFormatInfoStore starts reading from that position; GetDimensions and
 * GetExifOrientation both go through this path. Decoders convert pixel counts using the resolution
 * stored in the file and fall back to 96 dpi (72 for TIFF) when none is usable. JPEG decoding also
 * parses Exif tags for density and orientation, and EMF/WMF use System.Drawing's Metafile through
 * reflection on Windows NT or header readers elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using JpegOrientation = GrapeCity.ActiveReports.Rendering.Image.ImageHelper.JpegExifOrientation;

namespace GrapeCity.ActiveReports.Rendering.Image
{
    /// <summary>
    /// Checks image's header and retrieves 
    /// rectangular boundaries for image.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Turns pixels-per-meter densities into dots per inch; 3780 / 39.37008 rounds to 96.
        /// </summary>
        private const float InchesPerMeter = 39.37008f;
        /// <summary>
        /// Every decoder returns twips as pixels * 1440 / dpi, so 96 pixels at 96 dpi give 1440.
        /// </summary>
        private const int TwipsPerInch = 1440;
        /// <summary>
        /// Fallback dots per inch used by most decoders when the file gives no usable resolution.
        /// </summary>
        private const int DefaultDpi = 96;

        /// <summary>
        /// MIME strings reported by GetMimeType; the JPEG one also gates GetExifOrientation.
        /// </summary>
        private const string MimeBitmap = "image/bmp";
        private const string MimeGif = "image/gif";
        private const string MimePng = "image/png";
        private const string MimeJpeg = "image/jpeg";
        private const string MimeTiff = "image/tiff";
        private const string MimeWmf = "image/wmf";
        private const string MimeEmf = "image/emf";
        private const string MimeSvg = "image/svg+xml";

        /// <summary>
        /// Exif orientation of a jpeg image.
        /// </summary>
        public enum JpegExifOrientation
        {
            /// <summary>
            /// Numeric values match the orientation tag value read from Exif, which DecodeJpeg
            /// casts directly; values 5 through 8 make DecodeJpeg swap width and height.
            /// </summary>
            Normal = 1,
            Mirrored = 2,
            Rotated180 = 3,
            Rotated180Mirrored = 4,
            Rotated90 = 5,
            Rotated90Mirrored = 6,
            Rotated270 = 7,
            Rotated270Mirrored = 8,
        }

        /// <summary>
        /// Decoder output: width and height in twips, plus the Exif orientation for JPEG input; the
        /// other decoders leave it null.
        /// </summary>
        private struct DecodeImageResult
        {
            public float Width { get; private set; }
            public float Height { get; private set; }

            public JpegOrientation? EXIFOrientation { get; private set; }

            public DecodeImageResult(float width, float height, JpegOrientation? exifOrientation = null)
            {
                Width = width;
                Height = height;
                EXIFOrientation = exifOrientation;
            }

            public SizeF ToSizeF()
            {
                return new SizeF(Width, Height);
            }

            /// <summary>
            /// Zero size, returned when a JPEG has no frame header or an EMF has a negative bound.
            /// </summary>
            public static readonly DecodeImageResult Empty = new DecodeImageResult(0, 0);
        }

        /// <summary>
        /// One row of the format table: the leading byte sequence, the MIME type it implies, and
        /// the decoder to run once the reader sits just past that sequence. A null decoder means
        /// the format can be recognised but its size cannot be read.
        /// </summary>
        private class ImageFormatInfo
        {
            public byte[] Marker { get; private set; }
            public string MIMEType { get; private set; }
            public Func<BinaryReader, DecodeImageResult> Decoder { get; private set; }

            public ImageFormatInfo(byte[] marker, string mimeType, Func<BinaryReader, DecodeImageResult> decoder)
            {
                Marker = marker;
                MIMEType = mimeType;
                Decoder = decoder;
            }
        }

        /// <summary>
        /// Values found in an Exif block. XDensity and YDensity are whole dots per unit, and Units
        /// is already shifted down by one so it matches the codes DecodeJpeg switches on (1 inch, 2
        /// centimetre); any field stays null when it was not found.
        /// </summary>
        private class ExifResult
        {
            public int? XDensity;
            public int? YDensity;
            public int? Units;
            public int? Orientation;
        }

        /// <summary>
        /// Searched in list order by GetMimeType and by marker length in GetImageFormat; several
        /// formats have more than one marker, and the entries with a null decoder can be identified
        /// but not measured.
        /// </summary>
        private static readonly IList<ImageFormatInfo> ImageFormatInfoStore = new List<ImageFormatInfo>
        {
            new ImageFormatInfo(new byte[] { 0x42, 0x4D }, MimeBitmap, DecodeBitmap ),
            new ImageFormatInfo(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x37, 0x61 }, MimeGif, DecodeGif),
            new ImageFormatInfo(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 }, MimeGif, DecodeGif),
            new ImageFormatInfo(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, MimePng, DecodePng),
            new ImageFormatInfo(new byte[] { 0xFF, 0xD8 }, MimeJpeg, DecodeJpeg),
            new ImageFormatInfo(new byte[] { 0x49, 0x49, 0x2A, 0x00 }, MimeTiff, DecodeTiffIIMode),
            new ImageFormatInfo(new byte[] { 0x4D, 0x4D, 0x00, 0x2A }, MimeTiff, DecodeTiffMMMode),
            new ImageFormatInfo(new byte[] { 0x01, 0x00, 0x09, 0x00 }, MimeWmf, DecodeWmf),
            new ImageFormatInfo(new byte[] { 0x02, 0x00, 0x09, 0x00 }, MimeWmf, DecodeWmf),
            new ImageFormatInfo(new byte[] { 0xd7, 0xcd, 0xc6, 0x9a }, MimeWmf, DecodeWmf),
            new ImageFormatInfo(new byte[] { 0x01, 0x00, 0x00, 0x00 }, MimeEmf, DecodeEmf),
            new ImageFormatInfo(new byte[] { 0x3c, 0x3f, 0x78, 0x6D, 0x6C }, MimeSvg, null),
            new ImageFormatInfo(new byte[] { 0xEF, 0xBB, 0xBF, 0x3c, 0x3f, 0x78, 0x6D, 0x6C }, MimeSvg, null),
            new ImageFormatInfo(new byte[] { 0x3c, 0x73, 0x76, 0x67 }, MimeSvg, null),
            new ImageFormatInfo(new byte[] { 0xEF, 0xBB, 0xBF, 0x3c, 0x73, 0x76, 0x67 }, MimeSvg, null),
        };

        /// <summary>
        /// Length of the longest marker in ImageFormatInfoStore; GetImageFormat gives up after
        /// reading this many bytes.
        /// </summary>
        private const int MaxHeaderLength = 8;

        /// <summary>
        /// Resolves mime type of the image data
        /// </summary>
        /// <param name="imageData">Image binary data</param>
        /// <returns>Image mime type</returns>
        public static string GetMimeType(Stream imageData)
        {
            // Buffer is sized to the longest marker so every entry can be compared against it.
            int maxLength = ImageFormatInfoStore.Select(store => store.Marker.Length).Max();
            var imageBytes = new byte[maxLength];
            // The stream is left advanced by the bytes read, and Read may return fewer than asked;
            // any unfilled slots stay zero.
            imageData.Read(imageBytes, 0, maxLength);
            return GetMimeType(imageBytes);
        }

        /// <summary>
        /// Resolves mime type of the image data
        /// </summary>
        /// <param name="imageData">Image binary data</param>
        /// <returns>Image mime type</returns>
        public static string GetMimeType(byte[] imageData)
        {
            // The first matching entry wins. StartsWith indexes imageData up to each marker's
            // length, so an array shorter than a marker whose leading bytes it matches makes the
            // comparison index past its end.
            foreach (var imageInfo in ImageFormatInfoStore)
            {
                if (StartsWith(imageData, imageInfo.Marker)) return imageInfo.MIMEType;
            }

            // Empty string, not null, when no marker matches.
            return string.Empty;
        }

        /// <summary>
        /// Reads one byte at a time and, after each byte, tests only markers of exactly that
        /// length, so the reader stops right after the shortest matching marker; every decoder
        /// depends on that position. With no match in MaxHeaderLength bytes it returns null with
        /// eight bytes consumed, and a shorter stream makes ReadByte throw EndOfStreamException.
        /// </summary>
        private static ImageFormatInfo GetImageFormat(BinaryReader binaryReader)
        {
            byte[] data = new byte[MaxHeaderLength];

            for (int intOffset = 0; intOffset < MaxHeaderLength; intOffset++)
            {
                data[intOffset] = binaryReader.ReadByte();

                foreach (ImageFormatInfo info in ImageFormatInfoStore)
                {
                    // Example: the two-byte bitmap marker matches when intOffset is 1, before a
                    // third byte is read.
                    if (intOffset + 1 == info.Marker.Length && StartsWith(data, info.Marker)) return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets Exif orientation for jpeg image.
        /// </summary>
        /// <param name="stream">Image stream.</param>
        /// <returns><see cref="JpegOrientation"/>.</returns>
        public static JpegOrientation? GetExifOrientation(Stream stream)
        {
            // leaveOpen is true so the caller's stream is not disposed with the reader.
            using var binaryReader = new BinaryReader(stream, Encoding.Default, true);
            var info = GetImageFormat(binaryReader);

            // Unrecognised or non-JPEG input gives null rather than an exception.
            if (info == null || info.MIMEType != MimeJpeg)
                return null;

            // The full JPEG decode runs, so sizes are computed and discarded; null also results
            // when no Exif orientation tag is present.
            var result = DecodeJpeg(binaryReader);
            return result.EXIFOrientation;
        }

        /// <summary>
        /// Gets Image Dimensions
        /// </summary>
        /// <param name="image">Stream containing image</param>
        /// <returns>Size of the image</returns>
        public static SizeF GetDimensions(Stream image)
        {
            // leaveOpen keeps the caller's stream usable; reading starts at the stream's current
            // position.
            using (BinaryReader binaryReader = new BinaryReader(image, Encoding.Default, true))
            {
                return GetDimensions(binaryReader);
            }
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "<Pending>")]
        private static SizeF GetDimensions(BinaryReader binaryReader)
        {
            var format = GetImageFormat(binaryReader);
            // Unrecognised data and formats without a decoder both throw NotSupportedException.
            if (format == null || format.Decoder == null) throw new NotSupportedException();
            return format.Decoder(binaryReader).ToSizeF();
        }

        /// <summary>
        /// Runs with the reader two bytes in, so the 16-byte skip lands on offset 18, where width
        /// and height are read as 32-bit little-endian values; a further 12-byte skip reaches the
        /// horizontal and vertical resolution in pixels per meter at offset 38.
        /// </summary>
        private static DecodeImageResult DecodeBitmap(BinaryReader binaryReader)
        {
            binaryReader.ReadBytes(16);
            var width = (double)binaryReader.ReadInt32();
            var height = (double)binaryReader.ReadInt32();
            binaryReader.ReadBytes(12);

            var xRes = binaryReader.ReadInt32();
            var yRes = binaryReader.ReadInt32();

            // Zero resolution falls back to 96 dpi; otherwise 3780 / 39.37008 = 96.0 rounds to 96,
            // and a width of 100 then gives 100 * 1440 / 96 = 1500 twips.
            var dpiX = (xRes != 0) ? Math.Round(xRes / InchesPerMeter, MidpointRounding.AwayFromZero) : DefaultDpi;
            var dpiY = (yRes != 0) ? Math.Round(yRes / InchesPerMeter, MidpointRounding.AwayFromZero) : DefaultDpi;

            width = width * TwipsPerInch / dpiX;
            height = height * TwipsPerInch / dpiY;

            return new DecodeImageResult((float)width, (float)height);
        }

        /// <summary>
        /// Reads the two 16-bit little-endian values right after the six-byte marker and always
        /// assumes 96 dpi, so 100 pixels give 1500 twips.
        /// </summary>
        private static DecodeImageResult DecodeGif(BinaryReader binaryReader)
        {
            var intWidth = binaryReader.ReadInt16() * TwipsPerInch / DefaultDpi;
            var intHeight = binaryReader.ReadInt16() * TwipsPerInch / DefaultDpi;
            return new DecodeImageResult(intWidth, intHeight);
        }

        /// <summary>
        /// Marker variant read with BinaryReader's little-endian integer reads.
        /// </summary>
        private static DecodeImageResult DecodeTiffIIMode(BinaryReader binaryReader)
        {
            return DecodeTiff(binaryReader, true);
        }

        /// <summary>
        /// Marker variant read with the byte-reversing helpers, that is, most significant byte
        /// first on a little-endian host.
        /// </summary>
        private static DecodeImageResult DecodeTiffMMMode(BinaryReader binaryReader)
        {
            return DecodeTiff(binaryReader, false);
        }

        /// <summary>
        /// Walks the first image file directory: reads its offset, jumps there, then scans 12-byte
        /// entries for tags 256 and 257 (pixel width and height), 282 and 283 (resolution as a
        /// numerator/denominator pair stored elsewhere) and 296 (resolution unit). Each reader
        /// consumes the 10 bytes after the tag so the next entry lines up.
        /// </summary>
        private static DecodeImageResult DecodeTiff(BinaryReader binaryReader, bool isIIMode)
        {
            // The flag picks little-endian reads for one marker variant and byte-reversed reads
            // for the other; every later read goes through these delegates.
            var readShort = isIIMode ? (Func<short>)binaryReader.ReadInt16 : binaryReader.ReadLittleEndianInt16;
            var readInt = isIIMode ? (Func<int>)binaryReader.ReadInt32 : binaryReader.ReadLittleEndianInt32;
            // In little-endian mode the 4-byte value field is read as an int after skipping type
            // and count, which gives a 16-bit value when the two bytes after it are zero; the
            // other mode reads according to the field type.
            var readIntFromUShort = isIIMode ? (Func<int>)
                (() => { binaryReader.ReadBytes(6); return binaryReader.ReadInt32(); })
                : (() => { return ReadIntegerFromTiffMMMode(binaryReader); });
            // Skips type and count, then follows the 4-byte offset to a rational value.
            var readDoubleFormat = isIIMode ? (Func<BinaryReader, float>)
                (r => { r.ReadBytes(6); return ReadDoubleFromTiffIIMode(r); })
                : (r => { r.ReadBytes(6); return ReadDoubleFromTiffMMMode(r); });

            // The directory offset sits just after the marker; offsets outside the stream throw
            // InvalidDataException.
            var intOffset = readInt();
            if (intOffset < 0 || intOffset > binaryReader.BaseStream.Length)
                throw new InvalidDataException();
            binaryReader.BaseStream.Position = intOffset;
            var count = readShort();

            var width = 0;
            var height = 0;
            // Unit code defaults to 2 (inch) when tag 296 is absent; resolutions start at -1 to
            // mean not found.
            var posibleFormat = 2;
            double resoultionX = -1;
            double resoultionY = -1;

            for (int i = 0; i < count; i++)
            {
                var width_or_height = readShort();
                switch (width_or_height)
                {
                    case 256: width = readIntFromUShort(); break;
                    case 257: height = readIntFromUShort(); break;
                    case 296: posibleFormat = readIntFromUShort(); break;
                    case 282: resoultionX = readDoubleFormat(binaryReader); break;
                    case 283: resoultionY = readDoubleFormat(binaryReader); break;

                    default: binaryReader.ReadBytes(10); break;
                }
                // Once tag 296 or any higher tag is read the scan ends, so entries after it are
                // never examined.
                if (width_or_height >= 296)
                    break;
            }
            // Places the stream just past the whole directory, 2 count bytes plus 12 per entry,
            // whatever the loop read.
            binaryReader.BaseStream.Position = intOffset + 2 + count * 12;

            // Stored resolution is used only when both resolutions and both sizes are positive and
            // the unit is 2 or 3; otherwise the size falls through to 72 dpi.
            if (resoultionX > 0 && resoultionY > 0 && width > 0 && height > 0)
            {
                if (posibleFormat == 2) // Inch
                    return new DecodeImageResult((float)(width * TwipsPerInch / resoultionX),
                                                 (float)(height * TwipsPerInch / resoultionY));
                else if (posibleFormat == 3) // Centimeter
                {
                    // Per-centimetre resolution times 100 / 39.37008, that is 2.54, gives dpi: 118
                    // per cm becomes about 299.7 dpi.
                    var dpiX = resoultionX * 100 / InchesPerMeter;
                    var dpiY = resoultionY * 100 / InchesPerMeter;
                    return new DecodeImageResult((float)(width * TwipsPerInch / dpiX),
                                                 (float)(height * TwipsPerInch / dpiY));
                }
            }

            // Fallback assumes 72 dpi: 720 pixels give 720 * 1440 / 72 = 14400 twips.
            var intWidth = width * TwipsPerInch / 72f;
            var intHeight = height * TwipsPerInch / 72f;
            return new DecodeImageResult(intWidth, intHeight);

            // Reads the offset field, jumps to the eight-byte rational there, divides numerator by
            // denominator and restores the position so the directory scan continues at the next
            // entry.
            static float ReadDoubleFromTiffIIMode(BinaryReader binaryReader)
            {
                var offset = binaryReader.ReadInt32();
                if (offset < 0 || offset > binaryReader.BaseStream.Length)
                    throw new InvalidDataException();
                var oldPosition = binaryReader.BaseStream.Position;
                binaryReader.BaseStream.Position = offset;
                var numerator = binaryReader.ReadInt32();
                var denominator = binaryReader.ReadInt32();
                binaryReader.BaseStream.Position = oldPosition;

                return (float)numerator / (float)(denominator);
            }

            // Same as the little-endian reader but with byte-reversed reads.
            static float ReadDoubleFromTiffMMMode(BinaryReader binaryReader)
            {
                var offset = ReadLittleEndianInt32(binaryReader);
                if (offset < 0 || offset > binaryReader.BaseStream.Length)
                    throw new InvalidDataException();
                var oldPosition = binaryReader.BaseStream.Position;
                binaryReader.BaseStream.Position = offset;
                var numerator = ReadLittleEndianInt32(binaryReader);
                var denominator = ReadLittleEndianInt32(binaryReader);
                binaryReader.BaseStream.Position = oldPosition;

                return (float)numerator / (float)(denominator);
            }

        }

        /// <summary>
        /// Reads an entry's value after the tag for the byte-reversed variant: the type, a skipped
        /// 4-byte count, then a BYTE (1), SHORT (3) or LONG (4) with padding skipped so 10 bytes
        /// are consumed. Any other type returns 0 after consuming 6 bytes.
        /// </summary>
        private static int ReadIntegerFromTiffMMMode(BinaryReader binaryReader)
        {
            var type = ReadLittleEndianInt16(binaryReader);
            binaryReader.BaseStream.Position += 4;
            var value = 0;
            switch (type)
            {
                // BYTE
                case 1:
                    value = binaryReader.ReadByte();
                    binaryReader.BaseStream.Position += 3;
                    break;
                case 3:
                    value = ReadLittleEndianInt16(binaryReader);
                    binaryReader.BaseStream.Position += 2;
                    break;
                case 4:
                    value = ReadLittleEndianInt32(binaryReader);
                    break;
            }
            return value;
        }

        /// <summary>
        /// Runs with the reader just past the 8-byte signature, so the first chunk is read first;
        /// lengths and sizes are read most significant byte first through the byte-reversing
        /// helper. The first chunk's width and height are taken as pixels, then later chunks are
        /// scanned for the physical-density chunk.
        /// </summary>
        private static DecodeImageResult DecodePng(BinaryReader binaryReader)
        {
            var length = ReadLittleEndianInt32(binaryReader);

            // A first chunk longer than the remaining stream throws InvalidDataException.
            if (length > binaryReader.BaseStream.Length - binaryReader.BaseStream.Position)
                throw new InvalidDataException();

            // read the "IHDR"
            binaryReader.ReadBytes(4);

            // After the 4-byte type, width and height are the first 8 data bytes; the following
            // skip of length - 4 covers the rest of the data plus the 4-byte CRC, e.g. 9 bytes for
            // a 13-byte chunk.
            var width = (double)ReadLittleEndianInt32(binaryReader);
            var height = (double)ReadLittleEndianInt32(binaryReader);

            // skip bytes until chunk "pHYs"
            binaryReader.ReadBytes(length - 4);

            // Stops when fewer than 4 bytes remain; each pass reads a length, a type and either
            // the density data or the rest of the chunk.
            while (binaryReader.BaseStream.Length - binaryReader.BaseStream.Position >= 4)
            {
                var chunkLength = ReadLittleEndianInt32(binaryReader);

                // Only a zero-length chunk of type IEND ends the scan cleanly; any other zero or
                // negative length throws.
                if (chunkLength <= 0)
                {
                    // Chunk "IEND" end of PNG
                    if (ReadLittleEndianInt32(binaryReader) == 0x49454E44)
                        break;
                    throw new InvalidDataException();
                }

                // A chunk longer than the remaining stream throws InvalidDataException.
                if (chunkLength > binaryReader.BaseStream.Length - binaryReader.BaseStream.Position)
                    throw new InvalidDataException();

                // Chunk "pHYs" - holds pixel size/aspect information
                if (ReadLittleEndianInt32(binaryReader) == 0x70485973)
                {
                    // Densities are pixels per unit, read as signed 32-bit values.
                    int intXDensity = ReadLittleEndianInt32(binaryReader); // x pixels per unit
                    int intYDensity = ReadLittleEndianInt32(binaryReader); // y pixels per unit
                    byte bytUnits = binaryReader.ReadByte(); // unit specifier

                    // Unit values other than 0 and 1 match no case, so the pixel counts are
                    // returned without conversion to twips.
                    switch(bytUnits)
                    {
                        // Unit is unknow
                        case 0x00:
                            {
                                // With no unit only the aspect ratio is applied: height at 96 dpi
                                // and width scaled by X/Y. E.g. 100 x 100 pixels with densities 2
                                // and 1 give aspect 2, width 3000 and height 1500 twips.
                                var aspect = (float)intXDensity / intYDensity;

                                height *= 1440 / 96d;
                                width = width * aspect * 1440 / 96d;
                                break;
                            }

                        // Unit is meters
                        case 0x01:
                            {
                                // Meters: density / 39.37008 rounded to whole dpi; 3780 per meter
                                // gives 96, so 100 pixels become 1500 twips.
                                height = height * 1440 / Math.Round(intYDensity / InchesPerMeter, MidpointRounding.AwayFromZero);
                                width = width * 1440 / Math.Round(intXDensity / InchesPerMeter, MidpointRounding.AwayFromZero);
                                break;
                            }
                    }

                    // Returns at the first density chunk; the rest of the file is not read.
                    return new DecodeImageResult((float)width, (float)height);
                }

                // Skips the chunk data and its 4-byte CRC; the type was already read.
                binaryReader.ReadBytes(chunkLength + 4);
            }

            // if the unit is not provided - use 96 dpi

            height *= 1440d / 96;
            // Reached when no density chunk appears before IEND or the end of the stream.
            width *= 1440d / 96;

            return new DecodeImageResult((float)width, (float)height);
        }

        /// <summary>
        /// Walks segments from just after the two-byte start marker. Each segment is 0xFF, a code
        /// byte and a length read most significant byte first that counts its own two bytes, hence
        /// the skip of length - 2 for ignored segments. It collects density from JFIF or Exif,
        /// orientation from Exif and pixel size from the first frame header, then converts to
        /// twips; a byte other than 0xFF ends the loop.
        /// </summary>
        private static DecodeImageResult DecodeJpeg(BinaryReader binaryReader)
        {
            // Dots per centimetre to dots per inch: 38 / 0.39370078 is about 96.5.
            double Dpc2Dpi(int dpc) => dpc / 0.39370078f;

            float? width = null;
            float? height = null;
            int unit = 0;
            // Defaults kept when neither JFIF nor Exif supplies density.
            int densityX = 96;
            int densityY = 96;
            bool hasDensity = false;
            bool hasWidthHeight = false;
            JpegOrientation? orientation = null;

            while (binaryReader.ReadByte() == 0xFF)
            {
                var bytCode = binaryReader.ReadByte();
                var intLenght = ReadLittleEndianUInt16(binaryReader);

                // scan "JFIF"
                if (!hasDensity && bytCode == 0xE0 && intLenght >= 14)
                {
                    // Skips the 5-byte identifier and 2 version bytes; with the 2 length bytes, 1
                    // unit byte and 4 density bytes that is 14, so the remaining skip is length -
                    // 14.
                    binaryReader.ReadBytes(5);
                    binaryReader.ReadByte();
                    binaryReader.ReadByte();

                    unit = binaryReader.ReadByte();

                    densityX = ReadLittleEndianUInt16(binaryReader);
                    densityY = ReadLittleEndianUInt16(binaryReader);
                    binaryReader.ReadBytes(intLenght - 14);

                    // A JFIF segment with a zero density leaves hasDensity false, so a later JFIF
                    // or Exif segment can still supply density.
                    hasDensity = densityX > 0 && densityY > 0;
                }
                // scan "Exif"
                else if (bytCode == 0xE1 && intLenght >= 8)
                {
                    // Counts bytes consumed from the start of the TIFF header that follows the
                    // 6-byte Exif identifier; offsets inside the Exif block are relative to that
                    // start.
                    var intOffset = 0;
                    binaryReader.ReadBytes(6);
                    var exifInfo = TryDecodeExif(binaryReader, ref intOffset);
                    if (exifInfo != null)
                    {
                        // The first density source wins. Any Exif block that parses sets
                        // hasDensity even without density tags, keeping the current values and
                        // ignoring later JFIF density.
                        if (!hasDensity)
                        {
                            if (exifInfo.XDensity.HasValue)
                                densityX = exifInfo.XDensity.Value;
                            if (exifInfo.YDensity.HasValue)
                                densityY = exifInfo.YDensity.Value;
                            if (exifInfo.Units.HasValue)
                                unit = exifInfo.Units.Value;
                            hasDensity = true;
                        }

                        if (exifInfo.Orientation.HasValue)
                            orientation = (JpegOrientation)exifInfo.Orientation.Value;
                    }
                    // 8 covers the 2 length bytes and the 6-byte identifier; a negative remainder
                    // means the Exif parse read past its segment and throws.
                    var remainingLength = intLenght - 8 - intOffset;
                    if (remainingLength < 0)
                        throw new InvalidDataException();
                    binaryReader.ReadBytes(remainingLength);
                }
                // scan "SOF"
                else if (!hasWidthHeight && (bytCode == 0xC0 || bytCode == 0xC1 || bytCode == 0xC2 || bytCode == 0xC3 || bytCode == 0xC5 || bytCode == 0xC6 || bytCode == 0xC7 || bytCode == 0xC9 || bytCode == 0xCA || bytCode == 0xCB || bytCode == 0xCD || bytCode == 0xCE || bytCode == 0xCF) && intLenght >= 7)
                {
                    // Skips the sample precision byte; height precedes width, and 1 + 2 + 2 plus
                    // the 2 length bytes is the 7 subtracted below.
                    binaryReader.ReadByte();
                    height = ReadLittleEndianUInt16(binaryReader);
                    width = ReadLittleEndianUInt16(binaryReader);

                    binaryReader.ReadBytes(intLenght - 7);

                    hasWidthHeight = true;
                }
                else if (hasWidthHeight && hasDensity) break;
                else binaryReader.ReadBytes(intLenght - 2);
            }

            // No frame header found means zero size.
            if (!hasWidthHeight) return DecodeImageResult.Empty;

            // Unit codes: 1 dots per inch, 2 dots per centimetre, anything else 96 dpi. Example:
            // 1000 pixels at 300 dpi give 4800 twips.
            switch (unit)
            {
                // dots/inch
                case 1:
                    {
                        width = (width * TwipsPerInch) / (densityX == 0 ? DefaultDpi : densityX);
                        height = (height * TwipsPerInch) / (densityY == 0 ? DefaultDpi : densityY);
                        break;
                    }

                // dots/cm
                case 2:
                    {
                        width = (float?)((width * TwipsPerInch) / Dpc2Dpi(densityX));
                        height = (float?)((height * TwipsPerInch) / Dpc2Dpi(densityY));
                        break;
                    }

                // no information
                default:
                    {
                        width = (width * TwipsPerInch) / DefaultDpi;
                        height = (height * TwipsPerInch) / DefaultDpi;
                        break;
                    }
            }

            // The four orientations with values 5 to 8 swap the reported width and height; the
            // others keep the stored order.
            switch (orientation)
            {
                case JpegOrientation.Rotated90Mirrored:
                case JpegOrientation.Rotated270:
                case JpegOrientation.Rotated270Mirrored:
                case JpegOrientation.Rotated90:
                    {
                        (width, height) = (height, width);
                        break;
                    }
            }

            return new DecodeImageResult((float)width, (float)height, orientation);
        }

        /// <summary>
        /// Parses the TIFF header inside an Exif segment and its first directory, advancing
        /// intOffset by every byte read so the caller can skip the rest of the segment. Returns
        /// null when the magic number is not 42 or the directory offset points backwards or beyond
        /// the stream; otherwise returns whichever of orientation, units and densities it found.
        /// </summary>
        [SuppressMessage("Style", "IDE0028:Simplify collection initialization", Justification = "Legacy")]
        private static ExifResult TryDecodeExif(BinaryReader binaryReader, ref int intOffset)
        {
            // Two 0x4D bytes select byte-reversed reads for the rest of the block; anything else
            // uses host-order reads.
            var bigEndian = ReadLittleEndianInt16(binaryReader) == 0x4d4d;
            intOffset += 2;
            if (ReadInt16(binaryReader, bigEndian, ref intOffset) != 42)
                return null;
            var intIFD0Offset = ReadInt32(binaryReader, bigEndian, ref intOffset);
            // The reader only moves forward, so a directory offset behind the current position
            // cannot be reached.
            if (intIFD0Offset > binaryReader.BaseStream.Length || intIFD0Offset < intOffset)
                return null;

            binaryReader.ReadBytes(intIFD0Offset - intOffset, ref intOffset);

            var intTags = ReadInt16(binaryReader, bigEndian, ref intOffset);
            int? intXDensity = null;
            int? intYDensity = null;
            int? intUnits = null;
            int? intOrientation = null;
            for (var i = 0; i < intTags; i++)
            {
                // Stops early once all four tags have been seen.
                if (intXDensity.HasValue && intYDensity.HasValue && intUnits.HasValue && intOrientation.HasValue)
                    break;

                switch (ReadInt16(binaryReader, bigEndian, ref intOffset))
                {
                    // X resolution
                    case 282:
                        {
                            ReadInt16(binaryReader, bigEndian, ref intOffset); // ignore type
                            ReadInt32(binaryReader, bigEndian, ref intOffset); // ignore length
                            // For resolution tags only the value field is kept, which is the
                            // offset of the rational holding the density; ReadDensity resolves it
                            // afterwards.
                            intXDensity = ReadInt32(binaryReader, bigEndian, ref intOffset);
                            continue;
                        }
                    // Y resolution
                    case 283:
                        {
                            ReadInt16(binaryReader, bigEndian, ref intOffset); // ignore type
                            ReadInt32(binaryReader, bigEndian, ref intOffset); // ignore length
                            intYDensity = ReadInt32(binaryReader, bigEndian, ref intOffset);
                            continue;
                        }
                    // Resolution units
                    case 296:
                        {
                            ReadInt16(binaryReader, bigEndian, ref intOffset); // ignore type
                            ReadInt32(binaryReader, bigEndian, ref intOffset); // ignore length
                            // Unit is a 16-bit value in the first half of the 4-byte field; the
                            // other half is skipped.
                            intUnits = ReadInt16(binaryReader, bigEndian, ref intOffset);
                            ReadBytes(binaryReader, 2, ref intOffset);
                            continue;
                        }
                    // Orientation
                    case 274:
                        {
                            ReadInt16(binaryReader, bigEndian, ref intOffset); // ignore type
                            ReadInt32(binaryReader, bigEndian, ref intOffset); // ignore length
                            intOrientation = ReadInt16(binaryReader, bigEndian, ref intOffset);
                            ReadBytes(binaryReader, 2, ref intOffset);
                            continue;
                        }
                    // Is not interesting tags
                    default:
                        {
                            // Unwanted entries: skips type, count and value so the next tag is
                            // aligned.
                            ReadBytes(binaryReader, 10, ref intOffset);
                            break;
                        }
                }
            }

            var result = new ExifResult
            {
                Orientation = intOrientation,
            };

            // Densities without a unit tag default to unit 2, which after the shift below becomes
            // 1, dots per inch.
            if (intXDensity.HasValue &&
                intYDensity.HasValue &&
                !intUnits.HasValue)
                intUnits = 2;

            if (!(intXDensity.HasValue &&
                intYDensity.HasValue &&
                intUnits.HasValue)) return result;

            // Exif units 2 and 3 become 1 and 2, the codes DecodeJpeg's switch uses.
            result.Units = intUnits - 1;

            // Because the reader cannot seek back, the rational at the lower offset is read first
            // and equal offsets reuse one read; with X at 200 and Y at 208, X is read before Y.
            var findXDensity = intXDensity.Value < intYDensity.Value;
            var density1 = ReadDensity(binaryReader, findXDensity ? intXDensity.Value : intYDensity.Value, ref intOffset, bigEndian);
            var density2 = intXDensity.Value == intYDensity.Value
                ? density1
                : ReadDensity(binaryReader, findXDensity ? intYDensity.Value : intXDensity.Value, ref intOffset, bigEndian);

            result.XDensity = findXDensity ? density1 : density2;
            result.YDensity = findXDensity ? density2 : density1;

            return result;
        }

        /// <summary>
        /// Skips forward to densityOffset, reads two 32-bit values and returns numerator /
        /// denominator as a whole number (300 / 1 gives 300). A target behind the current position
        /// or beyond the stream, or a zero denominator, gives 96 instead.
        /// </summary>
        private static int ReadDensity(this BinaryReader binaryReader, int densityOffset, ref int offset, bool littleEndian)
        {
            var skipBytes = densityOffset - offset;
            if (densityOffset > binaryReader.BaseStream.Length || skipBytes < 0)
                return DefaultDpi;
            ReadBytes(binaryReader, skipBytes, ref offset);
            var numerator = ReadInt32(binaryReader, littleEndian, ref offset);
            var denominator = ReadInt32(binaryReader, littleEndian, ref offset);
            if (denominator == 0)
                return DefaultDpi;
            return unchecked((int)((long)numerator / denominator));
        }

        /// <summary>
        /// True when thisBytes begins with thatBytes; thisBytes must be at least as long as the
        /// prefix compared.
        /// </summary>
        private static bool StartsWith(this byte[] thisBytes, byte[] thatBytes)
        {
            for (int i = 0; i < thatBytes.Length; i += 1)
            {
                if (thisBytes[i] != thatBytes[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The flag selects the byte-reversing read when true; when false, BitConverter uses host
        /// byte order.
        /// </summary>
        private static short ReadInt16(this BinaryReader binaryReader, bool littleEndian)
        {
            if (!littleEndian) return BitConverter.ToInt16(binaryReader.ReadBytes(2), 0);
            return binaryReader.ReadLittleEndianInt16();
        }

        /// <summary>
        /// These overloads also advance the caller's running offset by the bytes they consume.
        /// </summary>
        private static short ReadInt16(this BinaryReader binaryReader, bool littleEndian, ref int offset)
        {
            offset += 2;
            return binaryReader.ReadInt16(littleEndian);
        }

        private static int ReadInt32(this BinaryReader binaryReader, bool littleEndian)
        {
            if (!littleEndian) return BitConverter.ToInt32(binaryReader.ReadBytes(4), 0);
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
        /// Stores bytes in reverse before BitConverter, so on a little-endian host the first byte
        /// read is the most significant: 0x01 then 0x02 gives 258.
        /// </summary>
        private static short ReadLittleEndianInt16(this BinaryReader binaryReader)
        {
            var bytes = new byte[2];

            for (int i = 0; i < 2; i++)
            {
                bytes[1 - i] = binaryReader.ReadByte();
            }

            return BitConverter.ToInt16(bytes, 0);
        }

        private static ushort ReadLittleEndianUInt16(this BinaryReader binaryReader)
        {
            var bytes = new byte[2];

            for (int i = 0; i < 2; i++)
            {
                bytes[1 - i] = binaryReader.ReadByte();
            }

            return BitConverter.ToUInt16(bytes, 0);
        }

        private static int ReadLittleEndianInt32(this BinaryReader binaryReader)
        {
            var bytes = new byte[4];

            for (int i = 0; i < 4; i++)
            {
                bytes[3 - i] = binaryReader.ReadByte();
            }

            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        /// Windows NT uses System.Drawing's Metafile through reflection; other platforms read the
        /// header directly.
        /// </summary>
        private static DecodeImageResult DecodeEmf(BinaryReader binaryReader)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return WindowsDecodeEmfAndWmf(binaryReader, MimeEmf);
            else
                return CrossPlatformDecodeEmf(binaryReader);
        }

        /// <summary>
        /// Size comes from the header's bounds rectangle and a dpi derived from the reference
        /// device's pixel and millimetre sizes.
        /// </summary>
        private static DecodeImageResult CrossPlatformDecodeEmf(BinaryReader binaryReader)
        {
            var metafile = EmfHeaderReader.ReadEMFPlusHeader(binaryReader);

            // Any negative bound gives zero size.
            if (metafile.BaseHeader.Bounds.Right < 0 ||
                metafile.BaseHeader.Bounds.Left < 0 ||
                metafile.BaseHeader.Bounds.Bottom < 0 ||
                metafile.BaseHeader.Bounds.Top < 0)
                return DecodeImageResult.Empty;

            var width = metafile.BaseHeader.Bounds.Right - metafile.BaseHeader.Bounds.Left;
            var height = metafile.BaseHeader.Bounds.Bottom - metafile.BaseHeader.Bounds.Top;

            // Device pixels * 25.4 / millimetres gives dpi, e.g. 1920 pixels over 508 mm is 96; a
            // millimetre size not above float.Epsilon falls back to 96.
            var horizontalResolution = metafile.BaseHeader.Millimeters.Width > float.Epsilon
                                                                    ? metafile.BaseHeader.Device.Width * 25.4f / metafile.BaseHeader.Millimeters.Width
                                                                    : DefaultDpi;
            var verticalResolution = metafile.BaseHeader.Millimeters.Height > float.Epsilon
                                                                    ? metafile.BaseHeader.Device.Height * 25.4f / metafile.BaseHeader.Millimeters.Height
                                                                    : DefaultDpi;

            // Two units are added to each span before converting to twips.
            return new DecodeImageResult((width + 2) * TwipsPerInch / horizontalResolution,
                                         (height + 2) * TwipsPerInch / verticalResolution);
        }

        /// <summary>
        /// Reaches System.Drawing's Metafile type by reflection: locates the assembly, finds a
        /// static FromStream(Stream, bool, bool) and reads the resulting object's pixel size and
        /// resolution. When the type cannot be found it falls back to the cross-platform decoder
        /// for the given MIME type.
        /// </summary>
        [SuppressMessage("Maintainability", "CA1502: Avoid excessive complexity", Justification = "NotRefactoringLegacy")]
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "NotRefactoringLegacy")]
        private static DecodeImageResult WindowsDecodeEmfAndWmf(BinaryReader binaryReader, string mimeType)
        {
            Type metafileType = null;
            // Looks for the assembly by full name, or by the fallback short name with a matching
            // public key token.
            var assemblyDrawingOld = GetAssembly("System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Common", "cc7b13ffcd2ddd51");
            if (assemblyDrawingOld != null)
            {
                try { metafileType = assemblyDrawingOld?.GetType("System.Drawing.Imaging.Metafile"); }
                catch { }
            }

            if (metafileType == null && mimeType == MimeEmf)
                return CrossPlatformDecodeEmf(binaryReader);
            if (metafileType == null && mimeType == MimeWmf)
                return CrossPlatformDecodeWmf(binaryReader);
            if (metafileType == null)
                throw new NotSupportedException("Metafile type not found in System.Drawing.Common assembly.");

            var fromStreamMethod = metafileType.GetMethod("FromStream", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
                                                   | System.Reflection.BindingFlags.FlattenHierarchy, null, new[] { typeof(Stream), typeof(bool), typeof(bool) }, null);
            if (fromStreamMethod == null)
                throw new NotSupportedException("Metafile.FromStream method not found.");

            // Rewinds so FromStream sees the whole metafile, including the marker GetImageFormat
            // consumed; this assumes the image begins at position 0.
            binaryReader.BaseStream.Position = 0;

            // The metafile object is disposed once its properties are read; the reader's stream is
            // passed with both flags false.
            using (IDisposable metafile = (IDisposable)fromStreamMethod.Invoke(null, new object[] { binaryReader.BaseStream, false, false }))
            {
                int width = (int)metafileType.GetProperty("Width").GetValue(metafile);
                int height = (int)metafileType.GetProperty("Height").GetValue(metafile);
                float horizontalResolution = (float)metafileType.GetProperty("HorizontalResolution").GetValue(metafile);
                float verticalResolution = (float)metafileType.GetProperty("VerticalResolution").GetValue(metafile);

                // Zero resolution falls back to 96 dpi.
                if (horizontalResolution < float.Epsilon)
                    horizontalResolution = DefaultDpi;

                if (verticalResolution < float.Epsilon)
                    verticalResolution = DefaultDpi;

                return new DecodeImageResult(width * TwipsPerInch / horizontalResolution,
                                             height * TwipsPerInch / verticalResolution);
            }
        }

        /// <summary>
        /// Same platform split as DecodeEmf.
        /// </summary>
        private static DecodeImageResult DecodeWmf(BinaryReader binaryReader)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return WindowsDecodeEmfAndWmf(binaryReader, MimeWmf);
            else
                return CrossPlatformDecodeWmf(binaryReader);
        }

        private static DecodeImageResult CrossPlatformDecodeWmf(BinaryReader binaryReader)
        {
            // WmfDimensionReader supplies width, height and resolutions; resolutions below
            // float.Epsilon become 96 dpi.
            var (width, height, horizontalResolution, verticalResolution) = WmfDimensionReader.GetWmfDimensions(binaryReader);

            if (horizontalResolution < float.Epsilon)
                horizontalResolution = DefaultDpi;

            if (verticalResolution < float.Epsilon)
                verticalResolution = DefaultDpi;

            return new DecodeImageResult(width * TwipsPerInch / horizontalResolution,
                                         height * TwipsPerInch / verticalResolution);
        }

        /// <summary>
        /// Returns the loaded assembly whose full name matches; failing that, a loaded one whose
        /// short name matches and whose public key token equals fallbackToken; failing that, it
        /// loads the short name and keeps it only if the token matches. Any exception leaves null.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "NotRefactoringLegacy")]
        private static System.Reflection.Assembly GetAssembly(string fullName, string fallbackShortName, string fallbackToken)
        {
            System.Reflection.Assembly result = null;

            try
            {
                System.Reflection.Assembly fallback = null;
                // The loop stops at the first short-name match even when its token differs, so
                // later loaded assemblies are not examined.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (fullName.Equals(assembly.FullName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        result = assembly;
                        break;
                    }
                    else if (assembly.FullName.Split(',')[0].Equals(fallbackShortName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Token is formatted as hex without dashes for a case-insensitive compare.
                        var token = BitConverter.ToString(assembly.GetName().GetPublicKeyToken()).Replace("-", string.Empty);
                        if (!fallbackToken.Equals(token, StringComparison.InvariantCultureIgnoreCase))
                            break;
                        fallback = assembly;
                        break;
                    }
                }

                if (result == null)
                    result = fallback;

                if (result == null)
                {
                    try
                    {
                        // Assembly.Load failures are swallowed, leaving result null.
                        result = System.Reflection.Assembly.Load(fallbackShortName);
                        var token = BitConverter.ToString(result.GetName().GetPublicKeyToken()).Replace("-", string.Empty);
                        if (!fallbackToken.Equals(token, StringComparison.InvariantCultureIgnoreCase))
                            result = null;
                    }
                    catch {}
                }
            }
            catch { }

            return result;
        }
    }
}
