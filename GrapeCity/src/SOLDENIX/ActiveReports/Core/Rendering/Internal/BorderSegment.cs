/*
 * Holds one side's border as a width, style and color, and orders two such segments so the
 * stronger one can be picked when borders compete. A segment is built either from explicit values
 * or from one side of a BoxStyle. CompareTo backs the < and > operators and uses GetStyleRank as
 * its tie-breaker. The == and != operators instead compare the three fields directly.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal struct BorderSegment : IComparable
    {
        private float width;
        private BorderStyle style;
        private Color color;

        internal BorderSegment(float width, BorderStyle style, Color color)
        {
            this.width = width;
            this.style = style;
            this.color = color;
        }

        /// <summary>
        /// Reads the entry at index (int)side from each of the style's width, style and color
        /// arrays; an empty BoxStyle gives a zero-width, None, transparent segment instead.
        /// </summary>
        internal BorderSegment(BoxStyle boxStyle, BoxSide side)
        {
            if (boxStyle.IsEmpty)
            {
                width = 0f;
                style = BorderStyle.None;
                color = Color.Transparent;
            }
            else
            {
                width = boxStyle.borderWidths[(int)side];
                style = boxStyle.borderStyles[(int)side];
                color = boxStyle.borderColors[(int)side];
            }
        }

        internal float BorderWidth
        {
            get
            {
                return width;
            }
        }

        internal Color BorderColor
        {
            get
            {
                return color;
            }
        }

        internal BorderStyle LineStyle
        {
            get
            {
                return style;
            }
        }

        /// <summary>
        /// At equal width a lower rank is stronger: Double is 0 and Groove is 6, and every style
        /// not listed here, such as None or Hidden, falls to 7.
        /// </summary>
        internal static int GetStyleRank(BorderStyle borderStyle)
        {
            switch (borderStyle)
            {
                case BorderStyle.Double:
                    return 0;
                case BorderStyle.Solid:
                    return 1;
                case BorderStyle.Dashed:
                    return 2;
                case BorderStyle.Dotted:
                    return 3;
                case BorderStyle.Ridge:
                    return 4;
                case BorderStyle.Outset:
                    return 5;
                case BorderStyle.Groove:
                    return 6;
                default:
                    return 7;
            }
        }

        /// <summary>
        /// A positive result means this segment wins. Hidden here wins first, even against Hidden;
        /// Hidden on the other side wins next; two None segments return 1. Otherwise the wider
        /// segment wins, and at equal width the lower rank wins, e.g. width 2 Solid (rank 1)
        /// against width 2 Dotted (rank 3) returns 1. A full tie also returns 1, so the result is
        /// never 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            BorderSegment other = (BorderSegment)obj;
            if (LineStyle == BorderStyle.Hidden)
            {
                return 1;
            }
            if (other.LineStyle == BorderStyle.Hidden)
            {
                return -1;
            }
            if (other.LineStyle == BorderStyle.None && style == BorderStyle.None)
            {
                return 1;
            }
            if (width < other.BorderWidth)
            {
                return -1;
            }
            if (width > other.BorderWidth)
            {
                return 1;
            }
            int rank = GetStyleRank(LineStyle);
            int otherRank = GetStyleRank(other.LineStyle);
            if (rank < otherRank)
            {
                return 1;
            }
            if (rank > otherRank)
            {
                return -1;
            }
            return 1;
        }

        public static bool operator >(BorderSegment leftElement, BorderSegment rightElement)
        {
            return leftElement.CompareTo(rightElement) > 0;
        }

        public static bool operator <(BorderSegment leftElement, BorderSegment rightElement)
        {
            return leftElement.CompareTo(rightElement) < 0;
        }

        /// <summary>
        /// Equality does not use CompareTo: two segments are equal only when width, style and color
        /// all match, so == can be true for a pair whose CompareTo still returns 1.
        /// </summary>
        public static bool operator ==(BorderSegment leftElement, BorderSegment rightElement)
        {
            if (leftElement.BorderWidth == rightElement.BorderWidth && leftElement.LineStyle == rightElement.LineStyle)
            {
                return leftElement.BorderColor == rightElement.BorderColor;
            }
            return false;
        }

        public static bool operator !=(BorderSegment leftElement, BorderSegment rightElement)
        {
            if (leftElement.BorderWidth == rightElement.BorderWidth && leftElement.LineStyle == rightElement.LineStyle)
            {
                return leftElement.BorderColor != rightElement.BorderColor;
            }
            return true;
        }
    }
}
