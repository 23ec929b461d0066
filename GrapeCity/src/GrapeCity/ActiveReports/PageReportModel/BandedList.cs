using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents a list with banded groups. This class cannot be inherited.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class BandedList : ReportItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BandedList"/> class.
        /// </summary>
        public BandedList()
        {
            // Groups is created once here and its setter is private, so the list is never
            // replaced. Callers add groups to this list.
            Groups = new List<BandedListGroup>();
        }

        /// <summary>
        /// Gets or sets an application-defined value that can be stored in the BandedList element.
        /// </summary>
        /// <value>A custom data application.</value>
        public CustomData CustomData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a page break should occur before the first time this BandedListGroup is rendered.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if a page break should occur before the first time this BandedListGroup is rendered; otherwise, <see langword="false"/>.
        /// </value>
        public bool PageBreakAtStart { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a page break should occur after this BandedListGroup is rendered.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if a page break should occur after this BandedListGroup is rendered; otherwise, <see langword="false"/>.
        /// </value>
        public bool PageBreakAtEnd { get; set; }

        /// <summary>
        /// Gets or sets option to create a new page either before or after the BandedList has been rendered.
        /// </summary>
        /// <value>One of the <see cref="StartNewPage"/> enumeration values.</value>
        public StartNewPage NewPage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a page break can occur immediately after the header.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if a page break can occur immediately after the header; otherwise, <see langword="false"/>.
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
        /// Gets or sets a value indicating whether a page section is created after each instance of a BandedList is rendered.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if a page section should be created after each instance of a BandedList is rendered; otherwise, <see langword="false"/>.
        /// </value>
        public bool NewSection { get; set; }

        /// <summary>
        /// Gets or sets a value for minimum width of a banded list.
        /// </summary>
        /// <value>A <see cref="Length"/> value that specifies minimum width of a banded list.</value>
        public Length FixedWidth { get; set; }

        /// <summary>
        /// Gets or sets a value for minimum height of a banded list.
        /// </summary>
        /// <value>A <see cref="Length"/> value that specifies minimum height of a banded list.</value>
        public Length FixedHeight { get; set; }

        /// <summary>
        /// Gets or sets the name of the target that determines where BandedList that contains sub report overflows.
        /// </summary>
        /// <value>A name of the target BandedList to wrap sub report to.</value>
        public string OverflowName { get; set; }

        /// <summary>
        /// Gets ot sets a band used for embedding headers for BandedList that are printed once before any data fields of BandedList are printed.
        /// </summary>
        /// <value>A <see cref="Band"/> object that specifies a BandedList header.</value>
        public Band Header { get; set; }

        /// <summary>
        /// Gets ot sets a band used for embedding footers for BandedList that are printed once after the data fields of BandedList are printed.
        /// </summary>
        /// <value>A <see cref="Band"/> object that specifies a BandedList footer.</value>
        public Band Footer { get; set; }

        /// <summary>
        /// Gets ot sets a band used for embedding details of BandedList.
        /// </summary>
        /// <value>A <see cref="Band"/> object that specifies details of BandedList.</value>
        public Band Details { get; set; }

        /// <summary>
        /// Gets a list of BandedList groups that group the BandedList rows or columns in hierarchies.
        /// </summary>
        /// <value>A collection of <see cref="BandedListGroup"/> objects that specifies the nested groups in report.</value>
        public List<BandedListGroup> Groups { get; private set; }
    }
}
