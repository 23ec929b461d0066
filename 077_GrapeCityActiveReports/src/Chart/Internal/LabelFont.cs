/*
 * Stores a label's font, rotation angle and colour, and turns them into a graphics TextStyle. A
 * new instance starts with an 8-size generic sans-serif font, angle 0 and black.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using Font = GrapeCity.ActiveReports.Chart.Drawing.Font;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Represents text formatting options
    /// </summary>
    internal class LabelFont
    {
        public LabelFont()
        {
            SysFont = new Font(GenericFontNames.GenericSansSerif, 8);
        }

        /// <summary>
        /// Builds a new TextStyle on each call, so a caller such as DataLabel2 can set its Anchor
        /// without changing this LabelFont.
        /// </summary>
        public TextStyle ToGraphicsTextStyle()
        {
            return new TextStyle()
            {
                Angle = angle,
                Font = SysFont,
                Color = color
            };
        }

        public float Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        /// <summary>
        /// Color attribute
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public Font SysFont;

        private float angle;
        private Color color = Color.Black;
    }
}
