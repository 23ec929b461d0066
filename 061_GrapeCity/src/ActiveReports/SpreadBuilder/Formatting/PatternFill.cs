/*
 * A fill made of a pattern type and two 16-bit color values, with value equality over all three so
 * equal fills compare alike.
 */
using GrapeCity.SpreadBuilder.Style;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal sealed class PatternFill : FillRecord
    {
        private ushort backColor;
        private ushort foreColor;
        private PatternType patternType;

        public ushort BackColor
        {
            get
            {
                return backColor;
            }

            set
            {
                backColor = value;
            }
        }

        public ushort ForeColor
        {
            get
            {
                return foreColor;
            }

            set
            {
                foreColor = value;
            }
        }

        public PatternType PatternType
        {
            get
            {
                return patternType;
            }

            set
            {
                patternType = value;
            }
        }

        /// <summary>
        /// Any argument that is not a PatternFill, null included, gives false; otherwise all three
        /// fields must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            var pattern = obj as PatternFill;
            if (pattern == null) return false;
            if (backColor == pattern.BackColor)
                if (foreColor == pattern.ForeColor)
                    return patternType == pattern.PatternType;
            return false;
        }

        public override int GetHashCode()
        {
            // XOR of the same three fields Equals compares, so equal fills always hash alike;
            // swapping fore and back colors gives the same hash but not equality.
            return backColor.GetHashCode() ^ foreColor.GetHashCode() ^ ((int)patternType).GetHashCode();
        }
    }
}
