using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
///     Provides Base32 encoding and decoding feature.
/// </summary>
internal static class Base32
{
    /// <summary>
    ///     The encoding table.
    /// </summary>
    private static readonly char[] encTable = new char[]
    {
        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', // 10
        'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', // 20
        'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'V', 'W', 'X', // 30
        'Y', 'Z'                                          // 32 (5bit)
    };

    /// <summary>
    ///     The bit mask.
    /// </summary>
    private static readonly byte[] bitMask = new byte[]
    {
        0x01, 0x02, 0x04, 0x08, //  4
        0x10, 0x20, 0x40, 0x80  //  8 (1byte)
    };

    /// <summary>
    ///     The fix table.
    /// </summary>
    private static readonly Dictionary<char, char> fixTable = new Dictionary<char, char>
    {
        { 'I', '1' },
        { 'L', '1' },
        { 'O', '0' },
        { 'U', 'V' },
    };

    /// <summary>
    ///     The decoding table.
    /// </summary>
    private static readonly Dictionary<char, byte> decTable = encTable.Select((c, i) => new { c, i }).ToDictionary(e => e.c, e => (byte)e.i);

    /// <summary>
    ///     Encodes the specified byte array.
    /// </summary>
    /// <param name="bytes">The bytes.</param>
    /// <returns>The encoded string.</returns>
    public static string Encode(byte[] bytes)
    {
        // Bits are taken least-significant first from each byte and packed least-significant first
        // into 5-bit groups. Decode must use the same order.
        int bitCount = bytes.Length * 8;
        // A remainder means the last group is only partly filled, and its high bits stay zero. A
        // 32-byte hash has 256 bits, giving 51 full groups plus one, so 52 characters.
        int rem = bitCount % 5;
        var batchBytes = new byte[bitCount / 5 + (rem > 0 ? 1 : 0)];

        for (int i = 0; i < bitCount; ++i)
        {
            var value = TestBit(bytes[i / 8], i % 8);
            batchBytes[i / 5] = SetBit(batchBytes[i / 5], i % 5, value);
        }

        var sb = new StringBuilder();
        for (int i = 0; i < batchBytes.Length; ++i)
        {
            sb.Append(encTable[batchBytes[i]]);
        }

        return sb.ToString();
    }

    /// <summary>
    ///     Decodes the specified string.
    /// </summary>
    /// <param name="str">The string.</param>
    /// <returns>The decoded byte array.</returns>
    public static byte[] Decode(string str)
    {
        // The length rounds down, so any trailing padding bits from Encode are dropped. A
        // 52-character string gives 260 / 8 = 32 bytes.
        int byteCount = str.Length * 5 / 8;
        var bytes = new byte[byteCount];

        int bitCount = byteCount * 8;
        for (int i = 0; i < bitCount; ++i)
        {
            var c = str[i / 5];

            // Look-alike letters I, L, O and U are left out of the alphabet, so they are mapped to
            // the characters they are read as.
            if (fixTable.ContainsKey(c))
            {
                c = fixTable[c];
            }

            // Only uppercase table characters are accepted. Lowercase or any other character
            // throws KeyNotFoundException.
            var value = TestBit(decTable[c], i % 5);
            bytes[i / 8] = SetBit(bytes[i / 8], i % 8, value);
        }

        return bytes;
    }

    /// <summary>
    ///     Encodes from text value.
    /// </summary>
    /// <param name="str">The str.</param>
    /// <returns>The encoded string value.</returns>
    public static string EncodeString(string str)
    {
        // A null or empty string gives an empty result instead of throwing.
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        return Encode(Encoding.UTF8.GetBytes(str));
    }

    /// <summary>
    ///     Decodes to text value.
    /// </summary>
    /// <param name="str">The str.</param>
    /// <returns>The decoded string value.</returns>
    public static string DecodeString(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        var bytes = Decode(str);
        return Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    ///     Tests a bit.
    /// </summary>
    /// <param name="batchByte">The batch byte.</param>
    /// <param name="index">The index.</param>
    /// <returns>The result.</returns>
    private static bool TestBit(byte batchByte, int index)
    {
        // The index is the bit position, 0 to 7, counted from the least significant bit.
        return (batchByte & bitMask[index]) != 0;
    }

    /// <summary>
    ///     Sets a bit.
    /// </summary>
    /// <param name="batchByte">The batch byte.</param>
    /// <param name="index">The index.</param>
    /// <param name="value">if set to <c>true</c> [value].</param>
    /// <returns>The result.</returns>
    private static byte SetBit(byte batchByte, int index, bool value)
    {
        // SetBit only sets bits and never clears them, so it relies on the target starting at
        // zero.
        return value ? (byte)(batchByte | bitMask[index]) : batchByte;
    }
}
