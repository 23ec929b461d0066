/*
 * Writes bytes as quoted-printable text and inserts '=' soft breaks so no output line exceeds 76
 * characters.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
	internal class QuotedPrintableEncoder
	{
		private static readonly char[] UpperCaseHexDigit = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        public static void Encode(TextWriter writer, byte[] sourceBytes)
        {
            if (sourceBytes == null) throw new ArgumentNullException("sourceBytes");
            // An empty array writes nothing.
            if (sourceBytes.Length == 0) return;
            char[] s = new char[3];
            s[0] = '=';
            int lineCount = 0;
            int sourceCount = sourceBytes.Length;
            for (int i = 0; i < sourceBytes.Length; ++i)
            {
                byte sourceByte = sourceBytes[i];
                // Once a line holds 75 characters, a soft break of '=' plus CRLF starts a new
                // line.
                if (lineCount == 75)
                {
                    writer.Write("=\r\n");
                    lineCount = 0;
                }
                // Printable ASCII from 33 to 126 is written as is, except 61 ('='), which must be
                // escaped.
                if ((sourceByte > 32 && sourceByte < 61) || (sourceByte > 61 && sourceByte < 127))
                {
                    writer.Write((char)sourceByte);
                    ++lineCount;
                    continue;
                }
                // CR immediately followed by LF stays a hard line break and both bytes are
                // consumed; a lone CR or LF falls through and is escaped.
                if (sourceByte == 13 && i < (sourceCount - 1) && sourceBytes[i + 1] == 10)
                {
                    writer.Write("\r\n");
                    lineCount = 0;
                    ++i;
                    continue;
                }
                if (sourceByte == 9 || sourceByte == 32)
                {
                    bool needQuote = false;
                    // A tab or space right before CRLF is escaped so the trailing whitespace
                    // survives; otherwise it is written literally while the line has room.
                    if (i < (sourceCount - 2) && sourceBytes[i + 1] == 13 && sourceBytes[i + 2] == 10) { needQuote = true; }
                    if (lineCount < 75 && !needQuote)
                    {
                        writer.Write((char)sourceByte);
                        ++lineCount;
                        continue;
                    }
                }
                // Breaks early so the three-character escape and a later '=' still fit within 76;
                // for example byte 0xE9 becomes =E9.
                if (lineCount > 72)
                {
                    writer.Write("=\r\n");
                    lineCount = 0;
                }
                s[0] = '=';
                s[1] = UpperCaseHexDigit[(byte)(sourceByte >> 4) & 15];
                s[2] = UpperCaseHexDigit[sourceByte & 15];
                lineCount += 3;
                writer.Write(s);
                continue;
            }
        }
    }
}
