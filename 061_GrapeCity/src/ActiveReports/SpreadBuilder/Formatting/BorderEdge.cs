/*
 * One border side as a 16-bit color value and a line style, with value equality so that edges with
 * the same two fields match.
 */
using System;
using GrapeCity.SpreadBuilder.Style;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    using BorderLineStyle = GrapeCity.SpreadBuilder.Style.BorderLineStyle;
    internal sealed class BorderEdge
    {
        public ushort Color;
        public BorderLineStyle Style;

        public override bool Equals(Object obj)
        {
            return this.Equals(obj as BorderEdge);
        }

        public bool Equals(BorderEdge other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            return Color == other.Color && Style == other.Style;
        }

        public override int GetHashCode()
        {
            // Combines only the two fields Equals compares, so equal edges always hash alike.
            return Color.GetHashCode() ^ ((short)Style).GetHashCode();
        }
    }
}
