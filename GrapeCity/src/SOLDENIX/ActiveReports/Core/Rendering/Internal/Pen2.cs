/*
 * Line description holding a color, weight, style and centering flag. Its setters check input:
 * weight must lie between 0 and 400, style must be a defined LineStyle, and an empty color is
 * ignored. IsTransparent reports when a line would draw nothing. Equality and hashing use color,
 * weight and style.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class Pen2
    {
        private const float MIN_WEIGHT_VALUE = 0.0F;
        private const float MAX_WEIGHT_VALUE = 400.0F;
        private LineStyle style;
        private Color color;
        private float weight;
        private bool isCentered;
        /// <summary>
        /// MemberwiseClone copies all four fields, which are value types, so the clone can be
        /// changed independently.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        /// <summary>
        /// When not given, weight defaults to 20, style to Solid and centering to true. The
        /// constructor goes through the checking setters, so a bad weight or style throws from
        /// here.
        /// </summary>
        public Pen2() : this(Color.Black, 20.0F, LineStyle.Solid)
        { }
        public Pen2(Color color) : this(color, 20.0F, LineStyle.Solid)
        { }
        public Pen2(Color color, float weight) : this(color, weight, LineStyle.Solid)
        { }
        public Pen2(Color color, LineStyle style) : this(color, 20.0F, style)
        { }
        public Pen2(Color color, float weight, LineStyle style) : this(color, weight, style, true)
        { }
        public Pen2(Color color, float weight, LineStyle style, bool isCentered)
        {
            Color = color;
            Weight = weight;
            Style = style;
            this.isCentered = isCentered;
        }
        public bool IsTransparent
        {
            get
            {
                // A weight of zero passes the Weight setter but still counts as transparent here.
                return (Style == LineStyle.None || Weight <= 0f || (Color == Color.Transparent));
            }
        }
        public Color Color
        {
            get { return color; }
            set
            {
                // An empty color is ignored silently and the current color stays in place.
                if (value.IsEmpty || value.ToString().Length == 0)
                    return;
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
                // Both bounds are inclusive: 0 and 400 are accepted, while 400.5 throws
                // ArgumentException.
                if ((value < MIN_WEIGHT_VALUE) || (value > MAX_WEIGHT_VALUE))
                {
                    throw new ArgumentException(String.Format(CultureInfo.CurrentCulture,
                        "'{0}' is not a valid value for '{1}'. '{1}' must be greater than or equal to {2} and less than or equal to {3}.", value, "Weight", MIN_WEIGHT_VALUE, MAX_WEIGHT_VALUE), "Weight");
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
                    throw new ArgumentException("Invalid Style enum value");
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
            // IsCentered is not compared, so two pens that differ only in centering are equal, and
            // GetHashCode combines the same three values. Objects that are not a Pen2 go to
            // base.Equals.
            if (obj is Pen2)
            {
                Pen2 other = (Pen2)obj;
                return Color.Equals(other.Color)
                    && Weight.Equals(other.Weight)
                    && Style.Equals(other.Style);
            }
            return base.Equals(obj);
        }
        public override int GetHashCode() { return Color.GetHashCode() ^ Weight.GetHashCode() ^ Style.GetHashCode(); }
    }
}
