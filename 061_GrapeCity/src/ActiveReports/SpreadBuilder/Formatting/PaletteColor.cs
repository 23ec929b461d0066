/*
 * Wraps a packed color integer with red in the low byte, green in the next and blue in the third,
 * converting implicitly to and from uint and System.Drawing.Color and comparing by the packed
 * value.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal struct PaletteColor
    {
        public uint val;

        public PaletteColor(uint colorInt)
        {
            this.val = colorInt;
        }

        public static implicit operator uint(PaletteColor cRef)
        {
            return cRef.val;
        }

        public static implicit operator PaletteColor(uint iColor)
        {
            return new PaletteColor(iColor);
        }

        public static implicit operator PaletteColor(Color oColor)
        {
            // Alpha is dropped; Color.FromArgb(1, 2, 3) packs to 1 + (2 << 8) + (3 << 16) =
            // 197121.
            int returnValue = 0;
            uint num = 0U;
            num = (uint)oColor.B;
            returnValue |= (int)num << 16;
            num = (uint)oColor.G;
            returnValue |= (int)num << 8;
            num = (uint)oColor.R;
            returnValue |= (int)num;
            return new PaletteColor((uint)returnValue);
        }

        public static implicit operator Color(PaletteColor cRef)
        {
            int tempBlue = ColorChannels.GetBValue(cRef);
            int green = ColorChannels.GetGValue(cRef);
            // The three-argument FromArgb gives full alpha, so a round trip through PaletteColor
            // loses any transparency.
            return Color.FromArgb(ColorChannels.GetRValue(cRef), green, tempBlue);
        }

        public static bool operator ==(PaletteColor colA, PaletteColor colB)
        {
            // Equality compares only the packed value, so a color built from a uint and one built
            // from a Color compare alike.
            return colA.Equals(colB);
        }

        public static bool operator !=(PaletteColor colA, PaletteColor colB)
        {
            return !colA.Equals(colB);
        }

        public override bool Equals(Object obj)
        {
            return obj is PaletteColor && Equals((PaletteColor)obj);
        }

        public bool Equals(PaletteColor other)
        {
            return other.val.Equals(this.val);
        }

        public override int GetHashCode()
        {
            return val.GetHashCode();
        }
    }
}
