using System.ComponentModel;
namespace GrapeCity.ActiveReports.ImageRenderers.PageControl
{
    /// <summary>
    /// Provides settings for page controller.
    /// </summary>
    public class PageControllerSettings
    {
        /// <summary>
        /// Creates instance of <see cref="PageControllerSettings"/> class.
        /// </summary>
        public PageControllerSettings()
        {
            // EndPage set to int.MaxValue means no upper page limit, even though the DefaultValue
            // attribute says 0.
            this.PrintLayoutMode = PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage;
            this.StartPage = 0;
            this.EndPage = int.MaxValue;
            this.IsPaginated = true;
            this.SizeToFit = false;
        }

        /// <summary>
        /// Gets and sets print layout mode.
        /// </summary>
        [DefaultValue(PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage)]
        public PrintLayoutMode PrintLayoutMode { get; set; }

        /// <summary>
        /// Gets and sets SizeToFit.
        /// </summary>
        [DefaultValue(false)]
        public bool SizeToFit { get; set; }
        /// <summary>
        /// Gets and sets start page.
        /// </summary>
        [DefaultValue(0)]
        public int StartPage { get; set; }
        /// <summary>
        /// Gets and sets end page.
        /// </summary>
        [DefaultValue(0)]
        public int EndPage { get; set; }
        /// <summary>
        /// Gets and sets whether the output is paginated.
        /// </summary>
        [DefaultValue(true)]
        public bool IsPaginated { get; set; }

        /// <summary>
        /// Gets and sets top margin
        /// </summary>
        public string MarginTop { get; set; }
        /// <summary>
        /// Gets and sets left margin
        /// </summary>
        public string MarginLeft { get; set; }
        /// <summary>
        /// Gets and sets right margin
        /// </summary>
        public string MarginRight { get; set; }
        /// <summary>
        /// Gets and sets bottom margin
        /// </summary>
        public string MarginBottom { get; set; }
        /// <summary>
        /// Gets and sets page height
        /// </summary>
        public string PageHeight { get; set; }
        /// <summary>
        /// Gets and sets page width
        /// </summary>
        public string PageWidth { get; set; }
    }
}
