namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>
    /// Specifies device-supported page size, either images or rich text, including Microsoft Word and Excel.
    /// </summary>
    public sealed class SupportedPageInfo
    {
        private int width;
        private int height;
        private int topMargin;
        private int leftMargin;
        private int rightMargin;
        private int bottomMargin;

        /// <summary>
        /// This sentinel is a mutable static field, so any code in the assembly can change the
        /// value every reader sees.
        /// </summary>
        internal static int UndefinedMargin = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportedPageInfo"/> class with zero margins.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public SupportedPageInfo(int width, int height)
            : this(width, height, 0, 0, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportedPageInfo"/> class.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="leftMargin">The left margin.</param>
        /// <param name="topMargin">The top margin.</param>
        /// <param name="rightMargin">The right margin.</param>
        /// <param name="bottomMargin">The bottom margin.</param>
        public SupportedPageInfo(int width, int height, int leftMargin, int topMargin, int rightMargin, int bottomMargin)
        {
            // Margins are stored without validation, and negative values such as UndefinedMargin
            // are allowed.
            this.height = height;
            this.width = width;
            this.topMargin = topMargin;
            this.leftMargin = leftMargin;
            this.rightMargin = rightMargin;
            this.bottomMargin = bottomMargin;
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width
        {
            get
            {
                return this.width;
            }
        }

        /// <summary>
        /// Sets the width.
        /// </summary>
        /// <param name="value">The width.</param>
        public void SetWidth(int value)
        {
            // Width can change after construction, while height and the margins cannot, so callers
            // holding the same instance see the new width.
            this.width = value;
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height
        {
            get
            {
                return this.height;
            }
        }

        /// <summary>
        /// Gets the top margin.
        /// </summary>
        /// <value>The top margin.</value>
        public int TopMargin
        {
            get
            {
                return this.topMargin;
            }
        }

        /// <summary>
        /// Gets the left margin.
        /// </summary>
        /// <value>The left margin.</value>
        public int LeftMargin
        {
            get
            {
                return this.leftMargin;
            }
        }

        /// <summary>
        /// Gets the right margin.
        /// </summary>
        /// <value>The right margin.</value>
        public int RightMargin
        {
            get
            {
                return this.rightMargin;
            }
        }

        /// <summary>
        /// Gets the bottom margin.
        /// </summary>
        /// <value>The bottom margin.</value>
        public int BottomMargin
        {
            get
            {
                return this.bottomMargin;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether margins are configurable on device.
        /// </summary>
        /// <value>The margins apply mode.</value>
        public MarginsApplyMode MarginsApplyMode { get; set; }
    }
}
