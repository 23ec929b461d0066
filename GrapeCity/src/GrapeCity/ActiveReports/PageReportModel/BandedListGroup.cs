using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Groups the BandedList rows or columns in hierarchies.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class BandedListGroup : ReportComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BandedListGroup"/> class.
        /// </summary>
        public BandedListGroup()
        {
            // A group starts with non-null visibility and page break, and the obsolete flags rely
            // on PageBreak being set. Header and Footer start as null.
            Visibility = new Visibility();
            PageBreak = new PageBreak();
        }

        /// <summary>
        /// Gets or sets a value indicating whether a page break should occur before the first time this BandedListGroup is rendered
        /// </summary>
        /// <remarks>
        /// This property is obsolete, use <see cref="PageBreak"/> property instead.
        /// </remarks>
        /// <value>
        /// <see langword="True"/> if a page break should occur before the first time this BandedListGroup is rendered; otherwise, <see langword="false"/>.
        /// </value>
        [System.Obsolete("Do not use this property, use instead BreakLocation")]
        public bool PageBreakAtStart
        {
            // The same mapping as in Band: both flags read and write the single BreakLocation
            // value.
            get => PageBreak.BreakLocation == BreakLocation.Start || PageBreak.BreakLocation == BreakLocation.StartAndEnd;
            set
            {
                if (value)
                {
                    // Adding a start break to End gives StartAndEnd; otherwise the location
                    // becomes Start.
                    PageBreak.BreakLocation = PageBreak.BreakLocation == BreakLocation.End
                        ? BreakLocation.StartAndEnd
                        : BreakLocation.Start;
                }
                else
                {
                    // Removing the start break from StartAndEnd or End leaves End; otherwise the
                    // location becomes None.
                    PageBreak.BreakLocation = PageBreak.BreakLocation == BreakLocation.StartAndEnd || PageBreak.BreakLocation == BreakLocation.End
                        ? BreakLocation.End
                        : BreakLocation.None;
                }

            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a page break should occur after this BandedListGroup is rendered.
        /// </summary>
        /// <remarks>
        /// This property is obsolete, use <see cref="PageBreak"/> property instead.
        /// </remarks>
        /// <value>
        /// <see langword="True"/> if a page break should occur after this BandedListGroup is rendered; otherwise, <see langword="false"/>.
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
                    // Adding an end break to Start gives StartAndEnd; otherwise the location
                    // becomes End.
                    PageBreak.BreakLocation = PageBreak.BreakLocation == BreakLocation.Start
                        ? BreakLocation.StartAndEnd
                        : BreakLocation.End;
                }
                else
                {
                    // Removing the end break from StartAndEnd or Start leaves Start; otherwise the
                    // location becomes None.
                    PageBreak.BreakLocation = PageBreak.BreakLocation == BreakLocation.StartAndEnd || PageBreak.BreakLocation == BreakLocation.Start
                        ? BreakLocation.Start
                        : BreakLocation.None;
                }
            }
        }

        /// <summary>
        /// Gets or sets page break properties.
        /// </summary>
        public PageBreak PageBreak { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a page break can occur immediately after this header.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if a page break can occur immediately after this header; otherwise, <see langword="false"/>.
        /// </value>
        public bool PreventOrphanedHeader { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a page break can occur immediately before the first footer.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if a page break can occur immediately before the first footer; otherwise, <see langword="false"/>.
        /// </value>
        public bool PreventOrphanedFooter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a page section is created after each instance of this group is rendered.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if a page section should be created after each instance of this group is rendered, <see langword="false"/>.
        /// </value>
        public bool NewSection { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether all the content of the band is kept together on a page at runtime if the band is set to repeat on new page.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if a content of the band is kept together on a page at runtime if the band is set to repeat on new page, <see langword="false"/>.
        /// </value>
        public bool KeepTogether { get; set; }
        
        /// <summary>
        /// Gets or sets a name of this group.
        /// </summary>
        /// <value>A name of this group.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a band used for embedding headers at the top of a group in a BandedList when print.
        /// </summary>
        /// <value>A <see cref="Band"/> object that specifies a group header in a BandedList when print.</value>
        public Band Header { get; set; }

        /// <summary>
        /// Gets or sets a band used for embedding footers at the bottom of a group in a BandedList when print.
        /// </summary>
        /// <value>A <see cref="Band"/> object that specifies a group footer in a BandedList when print.</value>
        public Band Footer { get; set; }

        /// <summary>
        /// Gets the visibility properties for this behavior.
        /// </summary>
        /// <value>A visibility value.</value>
        public Visibility Visibility { get; set; }
    }
}
