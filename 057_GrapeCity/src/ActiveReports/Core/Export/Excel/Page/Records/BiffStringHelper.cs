/*
 * Reads and writes the string, number and cell-range encodings used inside BIFF records, working
 * on a BinaryReader or BinaryWriter at its current position. The N4 forms are zero-terminated
 * UTF-16 with a 32-bit prefix counting either characters or bytes. The N1 and N2 Unicode forms
 * have a 1- or 2-byte character count and an option byte: bit 0x01 means two bytes per character
 * instead of one, and bit 0x08 adds formatting runs. The ANSI forms use the current culture's ANSI
 * code page, so their bytes depend on the machine's culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  internal static class BiffStringHelper
  {
    internal const short MaxUsernameByteCount = 109;

    /// <summary>
    /// Writes a 32-bit character count that includes the terminator, then the UTF-16LE characters,
    /// then a 16-bit zero. For "ab" that is 3, four character bytes and two zero bytes, ten bytes
    /// in all.
    /// </summary>
    public static void WriteN4UnicodeNoCompressionStringZeroTerminated(
      BinaryWriter bw,
      string s)
    {
      bw.Write(s.Length + 1);
      BiffStringHelper.WriteUnicodeStringChars(bw, s);
      bw.Write((short) 0);
    }

    /// <summary>
    /// Reads the layout written above: count * 2 bytes are read and the last two, the terminator,
    /// are dropped. A count of 0 gives an empty string. A negative count, or one larger than what
    /// remains of a seekable stream, throws EndOfStreamException before the buffer is allocated.
    /// </summary>
    public static string ReadN4UnicodeString(BinaryReader br)
    {
      int count = br.ReadInt32();
      // The size is computed as a long so a huge count cannot wrap to a small or negative int
      // inside the check.
      BiffStringHelper.EnsureAvailable(br, (long) count * 2L);
      byte[] bytes = br.ReadBytes(count * 2);
      return bytes.Length < 2 ? string.Empty : Encoding.Unicode.GetString(bytes, 0, bytes.Length - 2);
    }

    /// <summary>
    /// Same as ReadN4UnicodeString, but the prefix counts bytes, as
    /// WriteN4UnicodeNoCompressionStringZeroTerminatedSizeInBytes writes it. A prefix of 8 gives
    /// three characters plus the discarded terminator.
    /// </summary>
    public static string ReadN4UnicodeStringSizeInBytes(BinaryReader br)
    {
      int count = br.ReadInt32();
      BiffStringHelper.EnsureAvailable(br, (long) count);
      byte[] bytes = br.ReadBytes(count);
      return bytes.Length < 2 ? string.Empty : Encoding.Unicode.GetString(bytes, 0, bytes.Length - 2);
    }

    /// <summary>
    /// Negative sizes always throw. On seekable streams, any size beyond Length - Position also
    /// throws; on non-seekable streams only the sign is checked.
    /// </summary>
    private static void EnsureAvailable(BinaryReader br, long byteCount)
    {
      Stream stream = br.BaseStream;
      if (byteCount < 0L || stream.CanSeek && byteCount > stream.Length - stream.Position)
        throw new EndOfStreamException();
    }

    /// <summary>
    /// The prefix is (characters + terminator) * 2, so "ab" gives 6.
    /// </summary>
    public static void WriteN4UnicodeNoCompressionStringZeroTerminatedSizeInBytes(
      BinaryWriter bw,
      string s)
    {
      bw.Write((s.Length + 1) * 2);
      BiffStringHelper.WriteUnicodeStringChars(bw, s);
      bw.Write((short) 0);
    }

    /// <summary>
    /// Writes no length. The byte size must come from elsewhere, e.g. AnsiCountBytes, which uses
    /// the same code page.
    /// </summary>
    public static void WriteAnsiString(BinaryWriter bw, string s)
    {
      byte[] bytes = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage).GetBytes(s);
      bw.Write(bytes);
    }

    public static string ReadAnsiString(BinaryReader br, int size)
    {
      Encoding encoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
      byte[] bytes = br.ReadBytes(size);
      return encoding.GetString(bytes);
    }

    /// <summary>
    /// The prefix counts encoded bytes, not characters, so the text comes back intact only when
    /// reader and writer use the same code page.
    /// </summary>
    public static string ReadN1AnsiString(BinaryReader br)
    {
      Encoding encoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
      int count = (int) br.ReadByte();
      byte[] bytes = br.ReadBytes(count);
      return encoding.GetString(bytes);
    }

    /// <summary>
    /// The one-byte prefix is the encoded byte count, which in a double-byte code page can exceed
    /// the character count.
    /// </summary>
    public static void WriteN1AnsiString(BinaryWriter bw, string s)
    {
      byte[] bytes = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage).GetBytes(s);
      bw.Write((byte) bytes.Length);
      bw.Write(bytes);
    }

    public static void WriteN2AnsiString(BinaryWriter bw, string s)
    {
      byte[] bytes = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage).GetBytes(s);
      bw.Write((ushort) bytes.Length);
      bw.Write(bytes);
    }

    public static int AnsiCountBytes(string s)
    {
      return Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage).GetByteCount(s);
    }

    public static void WriteUnicodeStringChars(BinaryWriter bw, string s)
    {
      bw.Write(Encoding.Unicode.GetBytes(s));
    }

    /// <summary>
    /// Keeps the even-index bytes of the UTF-16LE form, i.e. the low byte of each character: "Ab"
    /// (41 00 62 00) becomes 41 62. UnicodeStringBytesCount selects this form only when all those
    /// high bytes are zero.
    /// </summary>
    public static void WriteUnicodeCompressionStringChars(BinaryWriter bw, string s)
    {
      byte[] array = System.Linq.Enumerable.ToArray<byte>(System.Linq.Enumerable.Where<byte>((IEnumerable<byte>) Encoding.Unicode.GetBytes(s), (Func<byte, int, bool>) ((value, index) => index % 2 == 0)));
      bw.Write(array);
    }

    /// <summary>
    /// Reads 16-bit units up to and excluding a zero unit, turning each into one char. The
    /// terminator is consumed; if the stream ends first, ReadInt16 throws EndOfStreamException.
    /// </summary>
    public static string ReadUnicodeStringCharsZeroTerminated(BinaryReader br)
    {
      ArrayList arrayList = new ArrayList();
      short unit;
      while ((unit = br.ReadInt16()) != (short) 0)
        arrayList.Add((object) unit);
      string str = string.Empty;
      foreach (short unicodeChar in (short[]) arrayList.ToArray(typeof (short)))
        str += ((char) unicodeChar).ToString();
      return str;
    }

    /// <summary>
    /// size is a character count. If bit 0x01 is clear, each character is one byte widened with a
    /// zero high byte. If bit 0x08 is set, a 16-bit run count comes before the characters and that
    /// many four-byte entries come after them; those entries are skipped, not returned.
    /// </summary>
    public static string ReadUnicodeStringChars(
      BinaryReader br,
      short size,
      byte compression)
    {
      int runCount = 0;
      if (((int) compression & 8) != 0)
        runCount = (int) br.ReadUInt16();
      // Casting through ushort keeps counts of 32768 and above positive.
      int length = (int) (ushort) size;
      byte[] bytes;
      if (((int) compression & 1) != 0)
      {
        bytes = br.ReadBytes(length * 2);
      }
      else
      {
        bytes = new byte[length * 2];
        for (int index = 0; index < length; ++index)
        {
          bytes[index * 2 + 1] = (byte) 0;
          bytes[index * 2] = br.ReadByte();
        }
      }
      // Skipping the run entries leaves the reader just past the whole string.
      br.ReadBytes(runCount * 4);
      return Encoding.Unicode.GetString(bytes);
    }

    public static string ReadN1UnicodeString(BinaryReader br)
    {
      byte size = br.ReadByte();
      byte compression = br.ReadByte();
      return BiffStringHelper.ReadUnicodeStringChars(br, (short) size, compression);
    }

    /// <summary>
    /// Always writes the two-bytes-per-character form (option byte 1) with no runs; the count is
    /// the character count cast to a byte.
    /// </summary>
    public static void WriteN1UnicodeString(BinaryWriter bw, string s)
    {
      bw.Write((byte) s.Length);
      bw.Write((byte) 1);
      BiffStringHelper.WriteUnicodeStringChars(bw, s);
    }

    public static string ReadN2UnicodeString(BinaryReader br)
    {
      short size = br.ReadInt16();
      byte compression = br.ReadByte();
      return BiffStringHelper.ReadUnicodeStringChars(br, size, compression);
    }

    public static void WriteN2UnicodeString(BinaryWriter bw, string s)
    {
      bw.Write((ushort) s.Length);
      bw.Write((byte) 1);
      BiffStringHelper.WriteUnicodeStringChars(bw, s);
    }

    public static void WriteUnicodeString(BinaryWriter bw, string s)
    {
      BiffStringHelper.WriteN2UnicodeString(bw, s);
    }

    /// <summary>
    /// Cuts text to what UnicodeStringBytesCount allows, then writes the 16-bit count, option byte
    /// 0 (one byte per char) or 1 (two), and the characters. With pad, spaces fill the character
    /// bytes up to maxByteCount; the three header bytes are not counted. For "Bob" with 109: 3
    /// bytes, then 106 spaces.
    /// </summary>
    internal static void WriteUnicodeStringPadded(BinaryWriter writer, string text, int maxByteCount, bool pad)
    {
      int charCount;
      bool compression;
      int byteCount = BiffStringHelper.UnicodeStringBytesCount(text, maxByteCount, out charCount, out compression);
      text = text.Substring(0, charCount);
      writer.Write((ushort) charCount);
      if (compression)
      {
        writer.Write((byte) 0);
        BiffStringHelper.WriteUnicodeCompressionStringChars(writer, text);
      }
      else
      {
        writer.Write((byte) 1);
        BiffStringHelper.WriteUnicodeStringChars(writer, text);
      }
      if (!pad)
        return;
      for (; byteCount < maxByteCount; ++byteCount)
        writer.Write((byte) 32);
    }

    public static int UnicodeCountBytes(string s)
    {
      return Encoding.Unicode.GetByteCount(s);
    }

    /// <summary>
    /// First assumes one byte per char for min(maxByteCount, length) chars and checks each one's
    /// high byte; if all are zero, that count stands. Otherwise it takes min(maxByteCount / 2,
    /// length) chars at two bytes each. "ab€" with 109: € has high byte 0x20, so 3 chars, 6 bytes.
    /// An 80-char Cyrillic string with 109 gives 54 chars, 108 bytes.
    /// </summary>
    public static int UnicodeStringBytesCount(
      string s,
      int maxByteCount,
      out int charCount,
      out bool compression)
    {
      byte[] bytes = Encoding.Unicode.GetBytes(s);
      int byteCount = Math.Min(maxByteCount, s.Length);
      compression = true;
      charCount = byteCount;
      for (int index = 0; index < byteCount; ++index)
      {
        if ((int) bytes[2 * index + 1] != 0)
        {
          compression = false;
          break;
        }
      }
      if (!compression)
      {
        charCount = Math.Min(maxByteCount / 2, s.Length);
        byteCount = charCount * 2;
      }
      return byteCount;
    }

    /// <summary>
    /// If bit 0x02 is set, bits 2 to 31 form a signed integer, and the arithmetic shift keeps its
    /// sign. Otherwise those bits, with the low two cleared, become the upper 32 bits of a double
    /// whose lower 32 bits are zero. Bit 0x01 then divides by 100. 103 has both bits set: 103
    /// &gt;&gt; 2 = 25, giving 0.25. 0x3FF00000 has neither, giving 1.0.
    /// </summary>
    public static double RkToDouble(int rk)
    {
      double value = 0.0;
      if ((rk & 2) != 0)
      {
        value = (double) (rk >> 2);
      }
      else
      {
        byte[] highBytes = BitConverter.GetBytes((int) ((long) rk & 4294967292L));
        byte[] doubleBytes = new byte[8];
        Array.Clear((Array) doubleBytes, 0, 4);
        Array.Copy((Array) highBytes, 0, (Array) doubleBytes, 4, 4);
        value = BitConverter.ToDouble(doubleBytes, 0);
      }
      if ((rk & 1) != 0)
        value /= 100.0;
      return value;
    }

    /// <summary>
    /// The first kind that fits wins, in the order Number, Integer, Number100, Integer100. Take
    /// 2.5: its high word 0x40040000 fails FitsRkNumber and it is not whole. 250 also fails
    /// FitsRkNumber but is whole, so the result is Integer100.
    /// </summary>
    public static RkType GetRkType(double d)
    {
      if (BiffStringHelper.FitsRkNumber(d))
        return RkType.Number;
      if (BiffStringHelper.FitsRkInteger(d))
        return RkType.Integer;
      if (BiffStringHelper.FitsRkNumber(d * 100.0))
        return RkType.Number100;
      return BiffStringHelper.FitsRkInteger(d * 100.0) ? RkType.Integer100 : RkType.NonRk;
    }

    private static bool FitsRkNumber(double value)
    {
      return ((long) BitConverter.ToInt32(BitConverter.GetBytes(value), 4) & 4294705152L) == 0L;
    }

    /// <summary>
    /// True only for whole values from 0 to 2^30 - 1. The cast truncates, the mask rejects any int
    /// with either top bit set (every negative included), and the comparison rejects fractions.
    /// </summary>
    private static bool FitsRkInteger(double value)
    {
      int num = (int) value;
      return ((long) num & 3221225472L) == 0L && (double) num == value;
    }

    public static string ReadN2AnsiString(BinaryReader br)
    {
      Encoding encoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
      int count = (int) br.ReadUInt16();
      byte[] bytes = br.ReadBytes(count);
      return encoding.GetString(bytes);
    }

    public static string EncodeBookName(string name)
    {
      name = name.Replace("]", "");
      name = name.Replace("[", "");
      return name.Length == 0 ? "\u0004" : (name == "\u0004" ? name : "\u0001" + name);
    }

    public static string DecodeBookName(string name)
    {
      if ((int) name[0] == 1)
      {
        name = name.Substring(1);
        name = name.Replace("\u0003", "\\");
        name = name.Replace("\u0004", "..\\");
      }
      return "[" + name + "]";
    }

    /// <summary>
    /// Measures an N1 Unicode string, its 1-byte count included, then seeks back, so the stream
    /// must be seekable. Count 5 with option byte 0 gives 1 + 1 + 5 = 7.
    /// </summary>
    public static int N1UnicodeStringBytesCount(BinaryReader br)
    {
      long position = br.BaseStream.Position;
      int byteCount = BiffStringHelper.GetStringBodyByteCount((int) br.ReadByte(), br) + 1;
      br.BaseStream.Position = position;
      return byteCount;
    }

    /// <summary>
    /// Count 3 with options 0x09 and 2 runs gives 2 + 1 + 2 + 8 + 6 = 19.
    /// </summary>
    public static int N2UnicodeStringBytesCount(BinaryReader br)
    {
      long position = br.BaseStream.Position;
      int byteCount = BiffStringHelper.GetStringBodyByteCount((int) br.ReadInt16(), br) + 2;
      br.BaseStream.Position = position;
      return byteCount;
    }

    /// <summary>
    /// Adds the option byte; when bit 0x08 is set, it also adds the run count and four bytes per
    /// run. Characters take one or two bytes by bit 0x01. Only the option byte and run count are
    /// read, not the characters.
    /// </summary>
    private static int GetStringBodyByteCount(int charCount, BinaryReader reader)
    {
      byte options = reader.ReadByte();
      int byteCount = 1;
      if (((int) options & 8) != 0)
        byteCount += 2 + (int) reader.ReadInt16() * 4;
      return ((int) options & 1) == 0 ? byteCount + charCount : byteCount + charCount * 2;
    }

    /// <summary>
    /// The first and third values build the first CellRange4.Cell (the third as its first
    /// argument); the second and fourth build the second.
    /// </summary>
    public static CellRange4 ReadCellReference(BinaryReader br)
    {
      int col1 = (int) br.ReadUInt16();
      int row1 = (int) br.ReadUInt16();
      int col2 = (int) br.ReadUInt16();
      int row2 = (int) br.ReadUInt16();
      return new CellRange4(new CellRange4.Cell(col2, col1), new CellRange4.Cell(row2, row1));
    }

    /// <summary>
    /// The order is Cell1 row, Cell2 row, Cell1 column, Cell2 column, each cast to 16 bits.
    /// </summary>
    public static void WriteCellReference(BinaryWriter bw, CellRange4 cr)
    {
      bw.Write((ushort) cr.Cell1.Row.Index);
      bw.Write((ushort) cr.Cell2.Row.Index);
      bw.Write((ushort) cr.Cell1.Col.Index);
      bw.Write((ushort) cr.Cell2.Col.Index);
    }
  }
}
