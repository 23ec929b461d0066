/*
 * Clamps a 16-bit value to the largest number that fits in the given count of bits; 300 with 8
 * bits gives 255.
 */
using System;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal class BitUtils
    {
        public static ushort TrimBits(ushort theValue, byte numberOfBits)
        {
            var maxValue = (ushort)(Math.Pow(2, numberOfBits) - 1);
            if (theValue > maxValue) return maxValue;
            if (theValue < 0) return 0;
            return theValue;
        }
    }
}
