/*
 * Defines three fixed error-correction levels, each with an ordinal, a Bits value and a one-letter
 * name; forBits maps a Bits value back to its level through the FOR_BITS table.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    using com.google.zxing;
    using System;
    using GrapeCity.ActiveReports.BarCodes;
    
    internal sealed class ErrorCorrectionLevel {
        
        /// <summary>
        /// Ordinal and Bits differ: Low is ordinal 0 with Bits 1, Medium is ordinal 1 with Bits 0,
        /// and Quartile is ordinal 2 with Bits 3.
        /// </summary>
        public static readonly ErrorCorrectionLevel Low = new ErrorCorrectionLevel(0, 1, "L");
        
        public static readonly ErrorCorrectionLevel Medium = new ErrorCorrectionLevel(1, 0, "M");
        
        public static readonly ErrorCorrectionLevel Quartile = new ErrorCorrectionLevel(2, 3, "Q");
        
        /// <summary>
        /// Indexed by Bits, not by ordinal: 0 gives Medium, 1 Low, 3 Quartile; 2 has no level here.
        /// </summary>
        private static readonly ErrorCorrectionLevel[] FOR_BITS = new ErrorCorrectionLevel[] {
                Medium,
                Low,
                null,
                Quartile};
        private int ordinalValue;
        private int bits;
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
        
        private ErrorCorrectionLevel(int ordinalValue, int bits, string name) {
            this.ordinalValue = ordinalValue;
            this.bits = bits;
            this.name = name;
        }
        
        /// <summary>
        /// Returns the ordinal given to the constructor (0 to 2 in declaration order), not Bits, so
        /// the two must not be swapped.
        /// </summary>
        public int ordinal() {
            return this.ordinalValue;
        }
        
        public override string ToString() {
            return this.name;
        }
        
        public static ErrorCorrectionLevel forBits(int bits) {
            // Only 0, 1 and 3 are accepted; anything else throws ArgumentException without a message.
            if (((bits < 0) 
                        || (bits >= FOR_BITS.Length) 
                        || (FOR_BITS[bits] == null))) {
                throw new ArgumentException();
            }
            // Example: forBits(1) returns Low, whose ordinal() is 0.
            return FOR_BITS[bits];
        }
    }
}
