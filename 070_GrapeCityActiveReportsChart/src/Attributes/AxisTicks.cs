/*
 * Holds an axis's tick-mark settings as a mutable bag: visibility, step between ticks, styles for
 * the tick and grid lines, and tick length. Each setter stores its value as given, with no checks.
 */
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Attributes
{
    sealed internal class AxisTicks
    {
        private double step;
        /// <summary>
        /// Starts false, so ticks stay hidden until Visible is set.
        /// </summary>
        private bool visible;
        /// <summary>
        /// Each Line field starts as its own new object, so tick and grid styles are not shared and
        /// are not null unless null is assigned.
        /// </summary>
        private Line line = new Line();
        private Line gridLine = new Line();
        /// <summary>
        /// Default length when none is set.
        /// </summary>
        private float tickLength = 2f;
        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
            }
        }
        public Line Line
        {
            get
            {
                return this.line;
            }
            set
            {
                this.line = value;
            }
        }
        public Line GridLine
        {
            get
            {
                return this.gridLine;
            }
            set
            {
                this.gridLine = value;
            }
        }
        public double Step
        {
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }
        public float TickLength
        {
            get
            {
                return this.tickLength;
            }
            set
            {
                this.tickLength = value;
            }
        }
    }
}
