using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.SpreadBuilder.Formatting
{
    /// <summary>
    /// Holds red in bits 0-7, green in 8-15 and blue in 16-23. Equality compares the whole uint,
    /// including any higher bits.
    /// </summary>
    internal struct BiffColor
    {
        public uint val;

        public BiffColor(uint colorInt)
        {
            this.val = colorInt;
        }

        public static implicit operator uint(BiffColor cRef)
        {
            return cRef.val;
        }

        public static implicit operator BiffColor(uint iColor)
        {
            return new BiffColor(iColor);
        }

        /// <summary>
        /// Alpha is dropped: R 1, G 2, B 3 becomes 0x030201.
        /// </summary>
        public static implicit operator BiffColor(Color oColor)
        {
            int returnValue = 0;
            uint num = 0U;
            num = (uint)oColor.B;
            returnValue |= (int)num << 16;
            num = (uint)oColor.G;
            returnValue |= (int)num << 8;
            num = (uint)oColor.R;
            returnValue |= (int)num;
            return new BiffColor((uint)returnValue);
        }

        /// <summary>
        /// Color.FromArgb with three channels sets alpha to 255, so a translucent Color comes back
        /// opaque after a round trip.
        /// </summary>
        public static implicit operator Color(BiffColor cRef)
        {
            int tempBlue = ColorUtils.GetBValue(cRef);
            int green = ColorUtils.GetGValue(cRef);
            return Color.FromArgb(ColorUtils.GetRValue(cRef), green, tempBlue);
        }

        public static bool operator ==(BiffColor colA, BiffColor colB)
        {
            return colA.Equals(colB);
        }

        public static bool operator !=(BiffColor colA, BiffColor colB)
        {
            return !colA.Equals(colB);
        }

        public override bool Equals(Object obj)
        {
            return obj is BiffColor && Equals((BiffColor)obj);
        }

        public bool Equals(BiffColor other)
        {
            return other.val.Equals(this.val);
        }

        public override int GetHashCode()
        {
            return val.GetHashCode();
        }
    }
}
