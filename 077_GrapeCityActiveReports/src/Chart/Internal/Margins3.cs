namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Axis rect Definition
    /// </summary>
    internal struct Margins3
    {
        /// <summary>
        /// Gets or sets the left.
        /// </summary>
        /// <value>The left.</value>
        public float Left
        {
            // All four margins are plain floats that start at zero, as the struct defaults.
            // Negative values are not rejected.
            set { left = value; }
            get { return left; }
        }

        /// <summary>
        /// Gets or sets the right.
        /// </summary>
        /// <value>The right.</value>
        public float Right
        {
            // Right is independent of Left; nothing here keeps the sides consistent or in order.
            set { right = value; }
            get { return right; }
        }

        /// <summary>
        /// Gets or sets the top.
        /// </summary>
        /// <value>The top.</value>
        public float Top
        {
            // Top and Bottom are stored separately with no check that they fit the axis rectangle.
            set { top = value; }
            get { return top; }
        }

        /// <summary>
        /// Gets or sets the bottom.
        /// </summary>
        /// <value>The bottom.</value>
        public float Bottom
        {
            set { bottom = value; }
            get { return bottom; }
        }

        /// <summary>
        /// Left
        /// </summary>
        private float left;

        /// <summary>
        /// Right
        /// </summary>
        private float right;

        /// <summary>
        /// Top
        /// </summary>
        private float top;

        /// <summary>
        /// Bottom
        /// </summary>
        private float bottom;
    }
}
