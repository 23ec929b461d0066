/*
 * Holds mutable drawing options for one set of axis lines: grid and tick line styles, a tolerance,
 * a line width and a visibility flag. All are exposed as plain get/set properties with no
 * validation or change notification.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class LineSettings
    {
        /// <summary>
        /// Defaults: each instance gets its own new grid and tick Line, tolerance 0, width 2, and
        /// starts hidden until IsVisible is set.
        /// </summary>
        private Line gridLine = new Line();
        private Line tickLine = new Line();
        private double tolerance = 0;
        private float lineWidth = 2f;
        private bool isVisible = false;

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
            }
        }

        public GrapeCity.ActiveReports.Chart.Graphics.Line GridLine
        {
            get
            {
                return gridLine;
            }
            set
            {
                gridLine = value;
            }
        }

        public GrapeCity.ActiveReports.Chart.Graphics.Line TickLine
        {
            get
            {
                return tickLine;
            }
            set
            {
                tickLine = value;
            }
        }

        public double Tolerance
        {
            get
            {
                return tolerance;
            }
            set
            {
                tolerance = value;
            }
        }

        public float LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
            }
        }
    }
}
