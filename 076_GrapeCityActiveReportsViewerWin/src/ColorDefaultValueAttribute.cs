/*
 * Supplies a designer default color for a property from a color name plus an optional alpha. The
 * base attribute is given the raw name, but Value is overridden, so readers of Value get a
 * System.Drawing color built from the stored name and alpha on each read.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DrawColor = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    internal class ColorDefaultValueAttribute : DefaultValueAttribute
    {
        private readonly int _alpha;
        private readonly string _colorName;

        /// <summary>
        /// The one-argument form passes alpha -1, which falls outside 0..255 and so yields an
        /// opaque color.
        /// </summary>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
        public ColorDefaultValueAttribute(string colorName) : this(-1, colorName)
        {
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "<Pending>")]
        public ColorDefaultValueAttribute(int alpha, string colorName) : base(colorName)
        {
            _alpha = alpha;
            _colorName = colorName;
        }

        public override object Value
        {
            get
            {
                // A null or empty name yields the viewer's transparent color converted to
                // System.Drawing, the same result as the name Transparent.
                if (string.IsNullOrEmpty(_colorName))
                    return GrapeCity.ActiveReports.Viewer.Common.Internal.GraphicsConversionExtensions.ToSystem(GrapeCity.Viewer.Common.Color.Transparent);

                var c = DrawColor.FromName(_colorName);
                if (c == DrawColor.Transparent)
                    return GrapeCity.ActiveReports.Viewer.Common.Internal.GraphicsConversionExtensions.ToSystem(GrapeCity.Viewer.Common.Color.Transparent);

                // Alpha in 0..255 keeps the named color's RGB with that alpha, e.g. (128, "Red")
                // gives ARGB 128,255,0,0. Any other alpha drops the named color's own alpha and
                // returns full-opacity RGB.
                return _alpha >= 0 && _alpha <= 255 ? DrawColor.FromArgb(_alpha, c) : DrawColor.FromArgb(c.R, c.G, c.B);
            }
        }
    }
}
