using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Axis definition grid lines ticks
    /// </summary>
    internal sealed class TickSettings
    {
        /// <summary>
        /// step
        /// </summary>
        private double step;

        /// <summary>
        /// The axis ticks' visible state
        /// </summary>
        private bool visible;

        /// <summary>
        /// Gets or sets the axis ticks' visible state.
        /// </summary>

        public bool Visible
        {
            // Plain stored flag with no validation. Hiding ticks does not clear any other
            // settings.
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// Gets or sets the line styles
        /// </summary>
        /// <value>The line.</value>
        public Line Line
        {
            // Both lines start as new Line instances, so they are never null unless a caller
            // assigns null.
            get { return line; }
            set { line = value; }
        }

        /// <summary>
        /// Gets the grid line for major tickmarks
        /// </summary>
        public Line GridLine
        {
            get { return gridLine; }
            set { gridLine = value; }
        }

        /// <summary>
        /// Gets or sets axis's tick Step
        /// </summary>
        /// <value>
        /// The steps.
        /// </value>
        public double Step
        {
            // The step is stored as given. Zero or negative values are not rejected here.
            get { return step; }
            set { step = value; }
        }


        /// <summary>
        /// Gets or sets a value of the tick length
        /// </summary>
        /// <value>The length.</value>
        public float TickLength
        {
            // The tick length defaults to 2 until it is set.
            get { return tickLength; }
            set { tickLength = value; }
        }


        /// <summary>
        /// Line
        /// </summary>
        private Line line = new Line();

        
        /// <summary>
        /// GridLine
        /// </summary>
        private Line gridLine = new Line();

        /// <summary>
        /// TickLength
        /// </summary>
        private float tickLength = 2;
    }

}
