/*
 * Defines a closed set of five encoding modes, each carrying a four-entry character-count table, a
 * mode value (Bits) and a four-entry bit-length table. Both tables are indexed by version number
 * minus one. The constructor is private, so only these static instances exist and modes can be
 * compared by reference. forBits maps a mode value back to its instance, and the lookup methods
 * read one version's entry from a table.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    using System;
    
    internal sealed class EncodingMode {
        
        /// <summary>
        /// TERMINATOR shares mode value 0 with NUMERIC, so forBits(0) yields NUMERIC and never this
        /// instance; its character-count entries are all 0.
        /// </summary>
        public static readonly EncodingMode TERMINATOR = new EncodingMode(new int[] {
                    0,
                    0,
                    0,
                    0}, 0, new int[] {
                    3,
                    5,
                    7,
                    9}, "TERMINATOR");
        
        public static readonly EncodingMode NUMERIC = new EncodingMode(new int[] {
                    3,
                    4,
                    5,
                    6}, 0, new int[] {
                    0,
                    1,
                    2,
                    3}, "NUMERIC");
        
        /// <summary>
        /// Zero character-count entries, as ALPHANUMERIC has for version 1 and BYTE and KANJI have
        /// for versions 1 and 2, are returned unchanged by getCharacterCountBits rather than
        /// rejected.
        /// </summary>
        public static readonly EncodingMode ALPHANUMERIC = new EncodingMode(new int[] {
                    0,
                    3,
                    4,
                    5}, 1, new int[] {
                    0,
                    1,
                    2,
                    3}, "ALPHANUMERIC");
        
        public static readonly EncodingMode BYTE = new EncodingMode(new int[] {
                    0,
                    0,
                    4,
                    5}, 2, new int[] {
                    0,
                    1,
                    2,
                    3}, "BYTE");
        
        public static readonly EncodingMode KANJI = new EncodingMode(new int[] {
                    0,
                    0,
                    3,
                    4}, 3, new int[] {
                    0,
                    1,
                    2,
                    3}, "KANJI");
        private int[] characterCountBits;
        private int bits;
        private int[] bitsLengths;
        private string name;
        
        public int Bits {
            get {
                return this.bits;
            }
        }
        
        public string Name {
            get {
                return this.name;
            }
        }
        
        private EncodingMode(int[] characterCountBits, int bits, int[] bitsLengths, string name) {
            this.characterCountBits = characterCountBits;
            this.bits = bits;
            this.bitsLengths = bitsLengths;
            this.name = name;
        }
        
        public static EncodingMode forBits(int bits) {
            switch (bits) {
                case 0:
                    return NUMERIC;
                case 1:
                    return ALPHANUMERIC;
                case 2:
                    return BYTE;
                case 3:
                    return KANJI;
                default:
                    throw new ArgumentException();
            }
        }
        
        /// <summary>
        /// Reads entry VersionNumber - 1, so NUMERIC with version 3 gives 5; there is no range
        /// check, so a version number outside 1 to 4 throws IndexOutOfRangeException from the array
        /// access.
        /// </summary>
        public int getCharacterCountBits(QrVersion version) {
            if ((this.characterCountBits == null)) {
                throw new ArgumentException("Character count doesn\'t apply to this mode");
            }
            return this.characterCountBits[(version.VersionNumber - 1)];
        }
        
        public int getBitsLength(QrVersion version) {
            if ((this.bitsLengths == null)) {
                throw new ArgumentException("BitsLength Arrays is null");
            }
            return this.bitsLengths[(version.VersionNumber - 1)];
        }
        
        public int getBitsLength(int versionNum) {
            if ((this.bitsLengths == null)) {
                throw new ArgumentException("BitsLength Arrays is null");
            }
            // Unlike the QrVersion overload, this one fails with ArgumentOutOfRangeException for
            // out-of-range numbers; for example TERMINATOR.getBitsLength(4) returns 9, while 0 or
            // 5 throws.
            if (((versionNum < 1) 
                        || (versionNum > 4))) {
                throw new ArgumentOutOfRangeException("versionNum", "versionNum [1, 4]");
            }
            return this.bitsLengths[(versionNum - 1)];
        }
        
        public override string ToString() {
            return this.name;
        }
    }
}
