/*
 * Line description made of colour, weight, style and centering, whose setters validate input:
 * weight must lie in 0 to 400, style must be a defined LineStyle, and empty colours are ignored.
 * IsTransparent tells drawing code whether the line would show, and equality compares colour,
 * weight and style.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class Pen2
    {
        private const float MIN_WEIGHT_VALUE = 0f;
        private const float MAX_WEIGHT_VALUE = 400f;

        private LineStyle style;
        private Color color;
        private float weight;
        private bool isCentered;

        /// <summary>
        /// MemberwiseClone is enough here because every field is a value type, so the copy shares
        /// nothing with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Default weight is 20, and pens are centered unless the four-argument constructor says
        /// otherwise.
        /// </summary>
        public Pen2() : this(Color.Black, 20f, LineStyle.Solid)
        {
        }

        public Pen2(Color color) : this(color, 20f, LineStyle.Solid)
        {
        }

        public Pen2(Color color, float weight) : this(color, weight, LineStyle.Solid)
        {
        }

        public Pen2(Color color, LineStyle style) : this(color, 20f, style)
        {
        }

        public Pen2(Color color, float weight, LineStyle style) : this(color, weight, style, true)
        {
        }

        public Pen2(Color color, float weight, LineStyle style, bool isCentered)
        {
            // Going through the setters applies their validation, so an out-of-range weight or
            // undefined style throws here; an empty colour leaves the field at its default.
            Color = color;
            Weight = weight;
            Style = style;
            this.isCentered = isCentered;
        }

        public bool IsTransparent
        {
            get
            {
                // Weight 0 is accepted by the setter but counts as transparent here.
                return (Style == LineStyle.None || Weight <= 0f) || Color == Color.Transparent;
            }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                // An empty colour is silently ignored and the previous colour kept, rather than
                // throwing.
                if (value.IsEmpty || value.ToString().Length == 0)
                {
                    return;
                }

                if (color != value)
                {
                    color = value;
                }
            }
        }

        public float Weight
        {
            get { return weight; }
            set
            {
                // Both bounds are inclusive: 0 and 400 are accepted, and 400.5 throws
                // ArgumentException.
                if (value < MIN_WEIGHT_VALUE || value > MAX_WEIGHT_VALUE)
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.CurrentCulture, "'{0}' is not a valid value for '{1}'. '{1}' must be greater than or equal to {2} and less than or equal to {3}.", value, "Weight", MIN_WEIGHT_VALUE, MAX_WEIGHT_VALUE),
                        "Weight");
                }

                if (weight != value)
                {
                    weight = value;
                }
            }
        }

        public LineStyle Style
        {
            get { return style; }
            set
            {
                if (!Enum.IsDefined(typeof(LineStyle), value))
                {
                    throw new ArgumentException("Invalid Style enum value");
                }
                style = value;
            }
        }

        public bool IsCentered
        {
            get { return isCentered; }
            set { isCentered = value; }
        }

        public override bool Equals(object obj)
        {
            // IsCentered is not compared, so pens that differ only in centering are equal; a
            // non-Pen2 argument, including null, falls back to reference equality and gives false.
            if (obj is Pen2 lineAttr)
            {
                return Color.Equals(lineAttr.Color)
                       && Weight.Equals(lineAttr.Weight)
                       && Style.Equals(lineAttr.Style);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same three members that Equals compares, so equal pens hash alike.
            return Color.GetHashCode()
                   ^ Weight.GetHashCode()
                   ^ Style.GetHashCode();
        }
    }
}
