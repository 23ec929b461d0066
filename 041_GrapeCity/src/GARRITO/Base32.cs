using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GARRITO
{
    /// <summary>
    /// Implementation of Base32
    /// </summary>
    static class Base32
    {
        #region Fields

        /// <summary>
        /// The 32-symbol alphabet leaves out I, L, O and U; a value's index in this array is its
        /// 5-bit code.
        /// </summary>
        private static readonly char[] Base32Map =
        {
            '0',
            '1',
            '2',
            '3',
            '4',
            '5',
            '6',
            '7',
            '8',
            '9',
            'A',
            'B',
            'C',
            'D',
            'E',
            'F',
            'G',
            'H',
            'J',
            'K',
            'M',
            'N',
            'P',
            'Q',
            'R',
            'S',
            'T',
            'V',
            'W',
            'X',
            'Y',
            'Z'
        };

        private static readonly byte[] BitsMask = { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80 };

        /// <summary>
        /// When decoding, the omitted letters are read as the digits or letter they look like;
        /// lowercase input is not mapped and fails the lookup.
        /// </summary>
        private static readonly Dictionary<char, char> _base32Replacements = new Dictionary<char, char>
        {
            {'I', '1'},
            {'L', '1'},
            {'O', '0'},
            {'U', 'V'}
        };

        private static readonly Dictionary<char, byte> _base32ReverseMap =
            Base32Map.Select((value, i) => new { value, i }).ToDictionary(item => item.value, item => (byte)item.i);

        #endregion

        #region Properties

        /// <summary>
        /// Additional dictionary with not standard chars for Base32.
        /// </summary>
        private static Dictionary<char, char> Base32Replacements => _base32Replacements;

        /// <summary>
        /// Implementation of reverse search dictionary for Base32
        /// </summary>
        private static Dictionary<char, byte> Base32ReverseMap => _base32ReverseMap;

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Converts each 8-bits byte from given array into 5-bits from Base32 array
        /// </summary>
        /// <param name="bit8Array">Array of bytes</param>
        /// <returns>String represented by Base32 array</returns>
        public static string ToBase32(byte[] bit8Array)
        {
            // Bits are taken least significant first within each byte and packed into 5-bit groups
            // in the same order; 2 bytes give 16 bits, i.e. 4 symbols, the last holding just one
            // bit.
            int length = bit8Array.Length * 8;

            //Check if we need one additional byte to represent whole self by 5-bits array
            int addOne = length % 5 == 0 ? 0 : 1;

            //Create array for 5-bits blocks
            var bit5array = new byte[length / 5 + addOne];

            for (int i = 0; i < length; i++)
            {
                // Read the bit at the current position of the source byte
                bool bit = GetBit(bit8Array[i / 8], i % 8);

                //Get the bit to be in the right place
                bit5array[i / 5] = SetBit(bit5array[i / 5], i % 5, bit);
            }

            //Base32 blocks are using over 32 different chars.
            var str = new StringBuilder();

            for (int i = 0; i < bit5array.Length; i++)
            {
                char newChar = Base32Map[bit5array[i]];
                str.Append(newChar);
            }

            return str.ToString();
        }

        /// <summary>
        /// Decodes a Base32 string into its corresponding binary data
        /// </summary>
        /// <param name="text">A Base32-encoded string</param>
        /// <returns>The decoded byte array containing the binary data</returns>
        public static byte[] FromBase32(string text)
        {
            // Leftover bits that do not fill a whole byte are discarded, so 4 symbols decode back
            // to exactly 2 bytes.
            int count = text.Length * 5 / 8;
            var bit8Array = new byte[count];

            int length = count * 8;
            for (int i = 0; i < length; i++)
            {
                char curChar = text[i / 5];
                if (Base32Replacements.ContainsKey(curChar))
                {
                    curChar = Base32Replacements[curChar];
                }

                //Get the reverse mapped character from the dictionary
                bool bit = GetBit(Base32ReverseMap[curChar], i % 5);

                bit8Array[i / 8] = SetBit(bit8Array[i / 8], i % 8, bit);
            }

            return bit8Array;
        }

        /// <summary>
        /// Encodes a string into its corresponding Base32-encoded string
        /// </summary>
        /// <param name="text">The text to be encoded</param>
        /// <returns>A Base32-encoded string</returns>
        public static string TextToBase32(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return ToBase32(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Decodes a Base32 string into its corresponding string
        /// </summary>
        /// <param name="base32">A Base32-encoded string</param>
        /// <returns>The decoded string</returns>
        public static string TextFromBase32(string base32)
        {
            if (string.IsNullOrEmpty(base32))
            {
                return string.Empty;
            }

            byte[] bit8Array = FromBase32(base32);
            return Encoding.UTF8.GetString(bit8Array);
        }

        /// <summary>
        /// Gets a bit state on given index, including 0 index.
        /// </summary>
        private static bool GetBit(byte data, int index)
        {
            return (data & BitsMask[index]) != 0;
        }

        /// <summary>
        /// Sets a bit on given index, including 0 index to given value.
        /// </summary>
        private static byte SetBit(byte data, int index, bool value)
        {
            if (value)
            {
                // Bits are only ever set, never cleared, which assumes every target byte starts at
                // zero.
                return (byte)(data | BitsMask[index]);
            }

            return data;
        }

        #endregion
    }
}
