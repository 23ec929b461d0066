namespace GrapeCity.ActiveReports.Layout
{
    /// <summary>
    /// Options for group paging.
    /// </summary>
    public struct GroupOptions
    {
        /// <summary>
        /// If <value>true</value>, repeats the header.
        /// </summary>
        public bool RepeatHeader;

        /// <summary>
        /// If <value>true</value>, repeats the footer.
        /// </summary>
        public bool RepeatFooter;
        /// <summary>
        /// If <value>true</value>, prevents an orphaned header.
        /// </summary>
        public bool PreventOrphanedHeader;
        /// <summary>
        /// If <value>true</value>, prevents an orphaned footer.
        /// </summary>
        public bool PreventOrphanedFooter;

        /// <summary>
        /// Instructs to check the device for reflow not item per item but several at once. This is needed inorder to speed up processes as layout measurements are synchronious and rendering, at least in the browser, is not.
        /// </summary>
        public int ParallelismDegree;

        /// <summary>
        /// Degree of orphan prevention. This is the amount of items of a group which should be combined with the header in sub-groups on one page.
        /// </summary>
        public int PreventOrphanStepback;

        /// <summary>
        ///If <value>true</value>, prints footers at the bottom of the page.
        /// </summary>
        public bool PrintFooterAtBottom;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="GroupOptions"/> is optimism.
        /// </summary>
        /// <value>The optimism.</value>
        public bool OptimismEnabled { get; set; }
    }
}
