using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// LegendEntry class stores information about Legend entry
    /// </summary>
    internal class LegendItem2: ICloneable
    {
        public LegendItem2()
        {
        }

        /// <summary>
        /// Gets or sets the value of the Style property.
        /// </summary>
        public StdLegendMarkers Style
        {
            get { return style; }
            set { style = value; }
        }

        /// <summary>
        /// Gets or sets the value of the Line property.
        /// </summary>
        public Line Line
        {
            set { line = value; }
            get { return line; }
        }

        /// <summary>
        /// Gets or sets the value of the Backdrop property.
        /// </summary>
        public BackdropElement Backdrop
        {
            set { backdrop = value; }
            get { return backdrop; }
        }

        /// <summary>
        /// Gets or sets the value of the Border property.
        /// </summary>
        public LineElement Border
        {
            set { border = value; }
            get { return border; }
        }

        /// <summary>
        /// Gets or sets the value of the Text property.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the Marker property.
        /// </summary>
        public SeriesMarker Marker
        {
            set { marker = value; }
            get { return marker; }
        }

        /// <summary>
        /// This is a shallow copy: the clone shares Line, Backdrop, Border and Marker with the
        /// source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        private String text = String.Empty;
        private StdLegendMarkers style;
        private Line line;
        private BackdropElement backdrop;
        private LineElement border;
        private SeriesMarker marker;
    }
}
