namespace GrapeCity.ActiveReports.Layout
{
#region DocJson
    /// <summary>
    /// Options for controlling report generation behavior.
    /// </summary>
#endregion
    public struct GroupOptions
    {
        /// <summary>
        /// Repeats the area's header when the area displays on additional pages.
        /// </summary>
        public bool RepeatHeader;
        
        /// <summary>
        /// Repeats the area's footer when the area displays on additional pages.
        /// </summary>
        public bool RepeatFooter;
        
        /// <summary>
        /// Controls whether a header of an instance of an area can be displayed at the bottom of a page.
        /// </summary>
        public bool PreventOrphanedHeader;
        
        /// <summary>
        /// Controls whether a footer of an instance of an area can be displayed at the top of a page.
        /// </summary>
        public bool PreventOrphanedFooter;
        
        /// <summary>
        /// Sets the number of concurrent threads for processing instances of the area to the specified number. Use zero to allow
        /// dynamic management of the number of threads, or one to disable multithreading. For optimal performance, Microsoft recommends you
        /// set the number of threads to the number of cores in the computer.
        /// </summary>
        public int ParallelismDegree;
        
        /// <summary>
        /// Sets the number of controls from the end of the area to keep together on the next page instead of being split across pages to avoid orphaned controls.
        /// </summary>
        public int PreventOrphanStepback;
        
        /// <summary>
        /// Controls whether the footer is rendered at the bottom of the page when a page break is applied after the section.
        /// </summary>
        public bool PrintFooterAtBottom;
        
        /// <summary>
        /// Determines whether the optimism is enabled.
        /// </summary>
        public bool OptimismEnabled { get; set; }
    }
}
