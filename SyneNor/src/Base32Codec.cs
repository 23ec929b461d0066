/*
 * Converts bytes to and from text over a 32-symbol alphabet that leaves out I, L, O and U, mapping
 * those letters to look-alike symbols when decoding. Bits are taken least-significant first from
 * each byte and packed least-significant first into each 5-bit symbol, so the output does not
 * match RFC 4648 Base32 and only this codec reads it back. LicenseCrypto uses it for RSA blocks
 * and hashes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal static class Base32Codec {
    private static readonly char[] _charSet = new char[]
    {
        '0', '1', '2', '3', '4', '5', '6', '7',
        '8', '9', 'A', 'B', 'C', 'D', 'E', 'F',
        'G', 'H', 'J', 'K', 'M', 'N', 'P', 'Q',
        'R', 'S', 'T', 'V', 'W', 'X', 'Y', 'Z',
    };

    /// <summary>
    /// Bit masks indexed by bit position, shared by hasBit and setBit.
    /// </summary>
    private static readonly byte[] _base2 = new byte[] {1, 2, 4, 8, 16, 32, 64, 128};

    // Crockford's Base32
    private static readonly Dictionary<char, char> _normalMap = new Dictionary<char, char>(){
        {'I', '1'}, {'L', '1'}, {'O', '0'}, {'U', 'V'} };

    /// <summary>
    /// Reverse lookup from symbol to its 5-bit value; it holds uppercase symbols only, so lowercase
    /// input or any other character throws KeyNotFoundException in Decode.
    /// </summary>
    private static readonly Dictionary<char, byte> _revMap = _charSet.Select((c, i) => new { c, i = (i) })
        .ToDictionary(a => a.c, a => (byte)a.i);

    /// <summary>
    /// One symbol per 5 bits, rounded up: 1 byte is 8 bits, giving one full and one partial symbol,
    /// 2 in all; 32 bytes give 256 bits and 52 symbols. Unused high bits of the last symbol stay
    /// zero.
    /// </summary>
    public static string Encode(byte[] data) {
        int dataSize = data.Length * 8;
        int extraBits = dataSize % 5;

        byte[] resPack = new byte[dataSize / 5 + (extraBits > 0 ? 1 : 0)];

        for (int i = 0; i < dataSize; i++) {
            bool bit = hasBit(data[i / 8], i % 8);
            resPack[i / 5] = setBit(resPack[i / 5], i % 5, bit);
        }

        StringBuilder result = new StringBuilder();

        for (int i = 0; i < resPack.Length; i++) {
            result.Append(_charSet[resPack[i]]);
        }

        return result.ToString();
    }

    /// <summary>
    /// Keeps only whole bytes, so leftover bits of the last symbol are dropped: 2 symbols give 10
    /// bits and 1 byte, which reverses Encode for any text Encode produced.
    /// </summary>
    public static byte[] Decode(string b32) {
        int dataSizeBytes = b32.Length * 5 / 8;
        byte[] result = new byte[dataSizeBytes];

        int dataSize = dataSizeBytes * 8;

        for (int i = 0; i < dataSize; i++) {
            char c = b32[i / 5];
            if (_normalMap.ContainsKey(c)) {
                c = _normalMap[c];
            }
            bool bit = hasBit(_revMap[c], i % 5);
            result[i / 8] = setBit(result[i / 8], i % 8, bit);
        }

        return result;
    }

    static bool hasBit(byte d, int i) {
        return (d & _base2[i]) != 0;
    }

    static byte setBit(byte d, int i, bool b) {
        // Only sets bits, never clears them, which works because both loops write into zero-filled
        // arrays.
        return b ? (byte)(d | _base2[i]) : d;
    }

    /// <summary>
    /// Null or empty text maps to an empty string in both directions without calling the codec.
    /// </summary>
    public static string EncodeText(string str) {
        if (string.IsNullOrEmpty(str)) return string.Empty;
        return Encode(Encoding.UTF8.GetBytes(str));
    }

    public static string DecodeText(string b32) {
        if (string.IsNullOrEmpty(b32)) return string.Empty;
        byte[] buf = Decode(b32);
        return Encoding.UTF8.GetString(buf);
    }
}
