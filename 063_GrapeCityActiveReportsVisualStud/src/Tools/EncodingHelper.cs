using System;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
    /// <summary>
    /// Contains supporting methods of encoding analysis.
    /// </summary>
    public class EncodingHelper
    {
        /// <summary>
        /// Check whether file encoded in UTF-8 or not.
        /// </summary>
        /// <param name="stream">The input stream.</param>
        /// <returns> if the stream is encoded with UTF-8, return true. Otherwise, false.</returns>
        public static bool IsUTF8Encoding(Stream stream)
        {
            // bytesCount is the length of the sequence being read. It drops back to 1 after the
            // last continuation byte is consumed, so 1 means "between characters".
            var bytesCount = 1;
            var position = stream.Position;
            try
            {
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    var currentByte = (byte)b;
                    if (bytesCount == 1)
                    {
                        if (currentByte >= 0x80)
                        {
                            // Counts the leading 1 bits of a lead byte. For 0xE3 (1110 0011) the
                            // shifts find two more 1 bits, giving 3: a three-byte sequence that
                            // expects two continuation bytes.
                            while (((currentByte <<= 1) & 0x80) != 0)
                            {
                                bytesCount++;
                            }
                            // A value of 1 here means a continuation byte (10xxxxxx) appeared with
                            // no lead byte. More than four leading 1 bits is not a valid sequence
                            // length.
                            if (bytesCount == 1 || bytesCount > 4)
                                return false;
                        }
                    }
                    else
                    {
                        // Every continuation byte must have the form 10xxxxxx.
                        if ((currentByte & 0xC0) != 0x80)
                            return false;
                        bytesCount--;
                    }
                }
                // If the stream ends inside a sequence, the check fails. An empty stream or pure
                // ASCII passes.
                return bytesCount <= 1;
            }
            finally
            {
                // Scanning starts at the current position, and that position is restored so the
                // next detector sees the same bytes.
                stream.Position = position;
            }
        }

        /// <summary>
        /// The code page for Shift-JIS (932), The code page attribute returns Shift_JIS representation name. Additionally,
        /// the code page 932 is registered as "Japanese (Shift-JIS)" and the web name is "Shift_JIS"
        /// </summary>
        public const int ShiftJisCodePage = 932;

        // the minimum number of 2-byte characters required to conclude the stream is shift-jis.
        private const int MinTwoByteCharsForShiftJisDetection = 2;

        /// <summary>
        /// Check whether file encoded in Shift-JIS (cp:932) or not.
        /// </summary>
        /// <param name="stream">The input stream.</param>
        /// <returns> if the stream is encoded with Shift-JIS, return true. Otherwise, false.</returns>
        public static bool IsShiftJISEncoding(Stream stream)
        {
            var position = stream.Position;
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    var twoByteWiseCharacterCount = 0;
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        var currentByte = (byte)b;
                        // Every byte read is copied, so the final decoding test runs on exactly
                        // the bytes that were scanned.
                        memoryStream.WriteByte(currentByte);
                        if (currentByte <= 0x7F)
                        {
                            continue;
                        }

                        // Bytes 0xA1-0xDF are single-byte characters and pass without being
                        // counted.
                        if (currentByte < 0xA1 || currentByte > 0xDF)
                        {
                            // cp:932 (shift-jis) characters are only
                            // 0x20-0x7f, 0xa1-0xdf
                            // 0x81-0x9f, 0xe0-0xfc

                            if ((currentByte >= 0x81 && currentByte <= 0x9f) ||
                                (currentByte >= 0xe0 && currentByte <= 0xfc))
                            {
                                var next = stream.ReadByte();
                                // A lead byte at the end of the stream has no trail byte.
                                if (next < 0)
                                {
                                    return false;
                                }

                                var nextByte = (byte)next;
                                memoryStream.WriteByte(nextByte);

                                if ((nextByte >= 0x40 && nextByte <= 0x7E) || (nextByte >= 0x80 && nextByte <= 0xFC))
                                {
                                    twoByteWiseCharacterCount++;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }

                    // Pure ASCII input never raises the count, so it is never reported as
                    // Shift-JIS.
                    if (twoByteWiseCharacterCount < MinTwoByteCharsForShiftJisDetection)
                    {
                        // two 2-byte-wise characters must be there to conclude it's shift-jis encoding
                        return false;
                    }

                    /*
                        * Additional decoding test
                        * if the content can't be decoded as shift-jis, we treat the stream encoding
                        * as other than shift-jis and continue trying to detect encoding.
                        */
                    var encoding = Encoding.GetEncoding(ShiftJisCodePage,
                        EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
                    // With exception fallbacks, an invalid sequence throws
                    // DecoderFallbackException instead of being replaced. This makes the decode
                    // act as a validation.
                    try
                    {
                        encoding.GetString(memoryStream.ToArray());
                        return true;
                    }
                    catch (DecoderFallbackException)
                    {
                        return false;
                    }
                }
            }
            finally
            {
                stream.Position = position;
            }
        }

        /// <summary>
        /// Check whether a file content is prefixed with a byte-order mark (BOM) that indicates the Unicode encoding.
        /// </summary>
        /// <param name="stream">The input stream.</param>
        /// <returns> if the stream has a BOM in the beginning, return true. Otherwise, false.</returns>
        public static bool IsFileBOMExist(Stream stream)
        {
            return IsFileBOMExist(stream, out _);
        }

        /// <summary>
        /// Check whether a file content is prefixed with a byte-order mark (BOM) that indicates the Unicode encoding.
        /// </summary>
        /// <param name="stream">The input stream.</param>
        /// <param name="encoding">The encoding corresponding to BOM.</param>
        /// <returns> if the stream has a BOM in the beginning, return true. Otherwise, false.</returns>
        public static bool IsFileBOMExist(Stream stream, out Encoding encoding)
        {
            var position = stream.Position;
            // leaveOpen is true, so disposing the reader leaves the caller's stream open. The
            // reader's encoding does not affect ReadBytes.
            using (var reader = new BinaryReader(stream, Encoding.Default, true))
            {
                // Short files return fewer than 4 bytes. IsArrayBOMExist checks the length before
                // each test.
                var head = reader.ReadBytes(4);
                stream.Position = position;
                return IsArrayBOMExist(head, out encoding);
            }
        }

        /// <summary>
        /// Check whether a bytes array is prefixed with a byte-order mark (BOM) that indicates the Unicode encoding.
        /// </summary>
        /// <param name="preamble">The array of bytes.</param>
        /// <param name="encoding">The encoding corresponding to BOM.</param>
        /// <returns>If the array has a BOM in the beginning, return true. Otherwise, false.</returns>
        private static bool IsArrayBOMExist(byte[] preamble, out Encoding encoding)
        {
            // When there is no BOM, the out value is the system default encoding.
            encoding = Encoding.Default;

            var unicodePreamble = Encoding.Unicode.GetPreamble();
            var utf8Preamble = Encoding.UTF8.GetPreamble();
            // UTF-32 is tested first because the UTF-32 little-endian mark (FF FE 00 00) begins
            // with the UTF-16 little-endian mark (FF FE). Testing UTF-16 first would report such
            // files as UTF-16. The second UTF-32 test matches the mark in reversed byte order.
            var utf32Preamble = Encoding.UTF32.GetPreamble();

            //Check for UTF32
            if (preamble.Length >= 4 && ((
                    preamble[0] == utf32Preamble[0] &&
                    preamble[1] == utf32Preamble[1] &&
                    preamble[2] == utf32Preamble[2] &&
                    preamble[3] == utf32Preamble[3]) ||
                    (preamble[0] == utf32Preamble[3] &&
                    preamble[1] == utf32Preamble[2] &&
                    preamble[2] == utf32Preamble[1] &&
                    preamble[3] == utf32Preamble[0])))
            {
                encoding = preamble[0] == utf32Preamble[0] ? Encoding.UTF32 : new UTF32Encoding(true, true);
                return true;
            }

            //Check for UTF8
            if (preamble.Length >= 3 &&
                preamble[0] == utf8Preamble[0] &&
                preamble[1] == utf8Preamble[1] &&
                preamble[2] == utf8Preamble[2])
            {
                // Passing true keeps the BOM in the preamble, so a file read with a BOM is written
                // back with one.
                encoding = new UTF8Encoding(true);
                return true;
            }

            //Check for Unicode
            if (preamble.Length >= 2)
            {
                if (preamble[0] == unicodePreamble[0] &&
                    preamble[1] == unicodePreamble[1])
                {
                    encoding = Encoding.Unicode;
                    return true;
                }
                
                // The swapped mark (FE FF) means big-endian UTF-16.
                if (preamble[0] == unicodePreamble[1] &&
                    preamble[1] == unicodePreamble[0])
                {
                    encoding = Encoding.BigEndianUnicode;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Detect the encoding of the specified file.
        /// </summary>
        /// <param name="filePath">The file name of the stream.</param>
        /// <returns>The encoding object that represents the encoding of the stream.</returns>
        public static Encoding DetectEncoding(string filePath)
        {
            if (!File.Exists(filePath))
            {
                // A missing file gets the same result as an empty one: UTF-8 without BOM.
                return new UTF8Encoding(false);
            }

            // FileShare.ReadWrite allows opening a file that another process still holds open for
            // writing.
            using (var stream = new FileStream(filePath, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite))
            {
                return DetectEncoding(stream, filePath);
            }
        }

        /// <summary>
        ///  Detect the encoding of the specified file as follows:
        ///  - If there's BOM, class the BOM encoding
        ///  - Otherwise, if UTF-8, class UTF-8; if Shift-JIS, class cp: 932
        ///  - otherwise, returns the system default encoding.
        /// </summary>
        /// <param name="stream">The input stream.</param>
        /// <param name="filePath">The file path. If it ends with .resx, .xml, .rpx or .rdlx, then if there's encoding attribute,
        /// its value is returned.</param>
        /// <returns>The encoding object that represents the encoding of the stream.</returns>
        public static Encoding DetectEncoding(Stream stream, string filePath = null)
        {
            // for empty file, return UTF-8 treated as without BOM.
            if (stream == null || stream.Length == 0)
            {
                // The stream must be seekable, because Length is read here and every detector sets
                // Position.
                return new UTF8Encoding(false);
            }

            // A BOM takes precedence over an XML encoding declaration.
            if (IsFileBOMExist(stream, out var encoding))
            {
                return encoding;
            }

            // to save as it was, need to check encoding information in .resx or .xml if exists. 
            // by doing so, xml-format .resx file encoding (Shift-JIS or anything) can be preserved,
            // or .resx content encoding in western language OS machine can be saved when encoding is needed.
            if (filePath != null &&
                (filePath.EndsWith(".resx", StringComparison.OrdinalIgnoreCase) ||
                filePath.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ||
                filePath.EndsWith(".rpx", StringComparison.OrdinalIgnoreCase) ||
                filePath.EndsWith(".rdlx", StringComparison.OrdinalIgnoreCase)))
            {
                var pos = stream.Position;
                // Only the first 256 bytes are searched, so a declaration that starts later is not
                // found.
                var headerBytes = new byte[Math.Min(256, (int)stream.Length)];
                var read = stream.Read(headerBytes, 0, headerBytes.Length);
                stream.Position = pos;

                // The declaration is plain ASCII, so ASCII decoding is enough. Other bytes become
                // '?' and do not affect the match.
                var headerText = Encoding.ASCII.GetString(headerBytes, 0, read);
                // For <?xml version="1.0" encoding="shift_jis"?> the group captures "shift_jis".
                // The [^>]* part keeps the match inside the declaration.
                var match = System.Text.RegularExpressions.Regex.Match(headerText,
                    @"<\?xml[^>]*encoding=[""']([^""']+)[""']",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    var xmlEncoding = match.Groups[1].Value;
                    try
                    {
                        // An unknown name makes GetEncoding throw, and the catch falls through to
                        // byte-pattern detection.
                        return Encoding.GetEncoding(xmlEncoding);
                    }
                    catch
                    {
                        // unknown encoding name, continue to detection
                    }
                }
            }

            // UTF-8 is checked before Shift-JIS, so ASCII-only content yields UTF-8 without BOM.
            if (IsUTF8Encoding(stream))
            {
                return new UTF8Encoding(false);
            }

            if (IsShiftJISEncoding(stream))
            {
                try
                {
                    // Unlike the detection test, this encoding uses the default fallbacks.
                    return Encoding.GetEncoding(ShiftJisCodePage);
                }
                catch
                {
                    // some PC does not have shift-jis encoding
                }
            }

            // On .NET Framework this is the system ANSI code page.
            return Encoding.Default;
        }

        /// <summary>
        /// Determines the encoding to use when saving a file based on its type and existing encoding.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="readEncoding">The encoding detected when reading the file.</param>
        /// <returns>The encoding to use when saving the file.</returns>
        public static Encoding GetSaveEncoding(string filePath, Encoding readEncoding)
        {
            // .resx files should always be saved as UTF-8 regardless of the original encoding.
            if (filePath != null && filePath.EndsWith(".resx", StringComparison.OrdinalIgnoreCase))
            {
                // A .resx file is written as UTF-8 without BOM, even if it was read with a BOM, a
                // declaration or as Shift-JIS.
                return new UTF8Encoding(false);
            }

            return readEncoding;
        }
    }
}
