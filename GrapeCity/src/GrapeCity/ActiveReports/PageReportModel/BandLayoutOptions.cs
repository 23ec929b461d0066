namespace GrapeCity.ActiveReports.PageReportModel
{
    ///<inheritdoc cref="IDesignBandLayoutOptions"/>
    public class BandLayoutOptions
    {
        /// <inheritdoc />
        public int RowCount { get; set; }

        /// <inheritdoc />
        public int ColumnCount { get; set; }

        /// <inheritdoc />
        public CoverFlow CoverFlow { get; set; }

        /// <inheritdoc />
        public PlayAxis PlayAxis { get; set; }

        /// <inheritdoc />
        public TabStrip TabStrip { get; set; }
    }

    ///<inheritdoc cref="IDesignTabStrip"/>
    public class TabStrip
    {
        /// <inheritdoc />
        public NavigationItem NavigationItem { get; set; }

        /// <inheritdoc />
        public Slider Slider { get; set; }
    }

    ///<inheritdoc cref="IDesignPlayAxis"/>
    public class PlayAxis
    {
        /// <inheritdoc />
        public Slider Slider { get; set; }

        /// <inheritdoc />
        public string DockingOption { get; set; }
    }
}
