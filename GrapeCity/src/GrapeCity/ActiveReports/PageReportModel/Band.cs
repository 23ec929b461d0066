using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Specifies a band in a banded list. This class cannot be inherited.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class Band : ReportItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Band"/> class.
        /// </summary>
        public Band()
        {
            // A band starts with non-null style, visibility, item collection and page break. The
            // obsolete break flags read PageBreak without a null check.
            Style = new Style();
            Visibility = new Visibility();
            ReportItems = new ReportItemCollection();
            PageBreak = new PageBreak();
        }

        /// <summary>
        /// Gets or sets a value indicating whether a band can expand in size with the content.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if a band can expand in size with the content; otherwise, <see langword="false"/>.
        /// </value>
        public bool CanGrow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a band can shrink in size with the content.
        /// </summary>
        /// <remarks>
        /// The default is false.
        /// </remarks>
        /// <value>
        /// <see langword="True"/> if a band can shrink in size with the content; otherwise, <see langword="false"/>.
        /// </value>
        public bool CanShrink { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether a page break should occur before this band is printed.
        /// </summary>
        /// <remarks>
        /// This property is obsolete, use <see cref="PageBreak"/> property instead.
        /// </remarks>
        /// <value>
        /// <see langword="True"/> if a page break should occur before this band is printed; otherwise, <see langword="false"/>.
        /// </value>
        [System.Obsolete("Do not use this property, use instead BreakLocation")]
        public bool PageBreakAtStart
        {  
            // Both obsolete flags are views of the single BreakLocation value; StartAndEnd reports
            // true for both.
            get => PageBreak.BreakLocation == BreakLocation.Start || PageBreak.BreakLocation == BreakLocation.StartAndEnd;
            set
            {
                if (value)
                {
                    // Setting the start flag keeps an existing end break. For example, End becomes
                    // StartAndEnd, and any other value becomes Start.
                    PageBreak.BreakLocation = PageBreak.BreakLocation == BreakLocation.End
                        ? BreakLocation.StartAndEnd
                        : BreakLocation.Start;
                }
                else
                {
                    // Clearing the start flag removes only the start side. StartAndEnd and End
                    // become End, and anything else becomes None.
                    PageBreak.BreakLocation = PageBreak.BreakLocation == BreakLocation.StartAndEnd || PageBreak.BreakLocation == BreakLocation.End
                        ? BreakLocation.End
                        : BreakLocation.None;
                }

            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether a page break should occur after this band is printed.
        /// </summary>
        /// <remarks>
        /// This property is obsolete, use <see cref="PageBreak"/> property instead.
        /// </remarks>
        /// <value>
        /// <see langword="True"/> if a page break should occur after this band is printed; otherwise, <see langword="false"/>.
        /// </value>
        [System.Obsolete("Do not use this property, use instead BreakLocation")]
        public bool PageBreakAtEnd
        {
            // True for End and for StartAndEnd.
            get => PageBreak.BreakLocation == BreakLocation.End || PageBreak.BreakLocation == BreakLocation.StartAndEnd;
            set
            {
                if (value)
                {
                    // Setting the end flag keeps an existing start break. Start becomes
                    // StartAndEnd, and any other value becomes End.
                    PageBreak.BreakLocation = PageBreak.BreakLocation == BreakLocation.Start
                        ? BreakLocation.StartAndEnd
                        : BreakLocation.End;
                }
                else
                {
                    // Clearing the end flag removes only the end side. StartAndEnd and Start become
                    // Start, and anything else becomes None.
                    PageBreak.BreakLocation = PageBreak.BreakLocation == BreakLocation.StartAndEnd || PageBreak.BreakLocation == BreakLocation.Start
                        ? BreakLocation.Start
                        : BreakLocation.None;
                }
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="PageBreak"/> object that specifies a page break properties.
        /// </summary>
        /// <value>A <see cref="PageBreak"/> object that specifies a page break properties.</value>
        public PageBreak PageBreak { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to repeat the group headers when part of the band is printed on another page.
        /// </summary>
        /// <value>
        /// <see langword="True"/> to repeat the group headers when part of the band is printed on another page; otherwise, <see langword="false"/>.
        /// </value>
        public bool RepeatOnNewPage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to keep the band to the bottom of the page.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if the band is always anchored to the bottom of the page; otherwise, <see langword="false"/>.
        /// </value>
        public bool PrintAtBottom { get; set; }

        /// <summary>
        /// Gets a collection of report items that are children of this band.
        /// </summary>
        /// <value>A <see cref="ReportItemCollection"/> object that specifies a collection of report items that are children of this report.</value>
        public ReportItemCollection ReportItems { get; private set; }
    }
}
