/*
 * Holds a band's height, layout flags and report items, and writes them as XML child elements for
 * the banded list configuration. WriteBandContent writes only what is set: a defined, valid
 * height, the flags that are true, and the report items as references by name. Header and footer
 * bands and BandedListControl's detail band all reuse it.
 */
namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
    using Length = GrapeCity.ActiveReports.PageReportModel.Length;
    using GrapeCity.ActiveReports.PageReportModel;
    using System.Xml;

    internal class ReportBand
    {
        /// <summary>
        /// Read by BandedListControl.Height when it sums the list's total height.
        /// </summary>
        private Length _height;
        private bool _pageBreakAtStart;
        private bool _pageBreakAtEnd;
        private bool _keepTogether;
        private bool _canGrow;
        private bool _canShrink;

        private PageReportModel.ReportItemCollection _containes;

        public ReportBand()
        {
            // Starts at zero so that section heights can be added to it, and band heights summed,
            // before anything else sets it.
            _height = "0in";

            // The collection is created once and ReportItems has only a getter, so callers add
            // items to this same collection.
            _containes = new PageReportModel.ReportItemCollection();
        }

        public Length Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>Whether to create a page break before the element. Possible values are: True or False.</summary>
        public bool PageBreakAtStart
        {
            get
            {
                return _pageBreakAtStart;
            }
            set
            {
                _pageBreakAtStart = value;
            }
        }

        /// <summary>Whether to create a page break after the element. Possible values are: True or False.</summary>
        public bool PageBreakAtEnd
        {
            get
            {
                return _pageBreakAtEnd;
            }
            set
            {
                _pageBreakAtEnd = value;
            }
        }

        /// <summary>
        /// Whether to prevent a page break from occurring within the element. Possible values are: True or False.
        /// A True Keep Together setting value overrides other settings, such as Grow on Overflow, that would
        /// increase the height or width of the element restricting the element to a single page.
        /// </summary>
        public bool KeepTogether
        {
            get
            {
                return _keepTogether;
            }
            set
            {
                _keepTogether = value;
            }
        }

        public bool CanGrow
        {
            get
            {
                return _canGrow;
            }
            set
            {
                _canGrow = value;
            }
        }

        public bool CanShrink
        {
            get
            {
                return _canShrink;
            }
            set
            {
                _canShrink = value;
            }
        }

        public PageReportModel.ReportItemCollection ReportItems
        {
            get
            {
                return _containes;
            }
        }

        /// <summary>
        /// Virtual so a derived band can change its body; HeaderFooterBand calls it inside its own
        /// band element, and BandedListControl calls it inside Details.
        /// </summary>
        internal virtual void WriteBandContent(XmlWriter writer)
        {
            // An undefined or invalid height writes no Height element; otherwise the Length's own
            // text is written, such as the default "0in".
            if (!_height.IsUndefined && _height.IsValid)
            {
                writer.WriteStartElement("Height");
                writer.WriteString(_height.ToString());
                writer.WriteEndElement();
            }

            // Each flag appears only when true, always with the text "True", in the order
            // PageBreakAtStart, PageBreakAtEnd, KeepTogether, CanGrow, CanShrink.
            if (_pageBreakAtStart)
            {
                writer.WriteStartElement("PageBreakAtStart");
                writer.WriteString(_pageBreakAtStart.ToString());
                writer.WriteEndElement();
            }

            if (_pageBreakAtEnd)
            {
                writer.WriteStartElement("PageBreakAtEnd");
                writer.WriteString(_pageBreakAtEnd.ToString());
                writer.WriteEndElement();
            }

            if (_keepTogether)
            {
                writer.WriteStartElement("KeepTogether");
                writer.WriteString(_keepTogether.ToString());
                writer.WriteEndElement();
            }

            if (_canGrow)
            {
                writer.WriteStartElement("CanGrow");
                writer.WriteString(_canGrow.ToString());
                writer.WriteEndElement();
            }

            if (_canShrink)
            {
                writer.WriteStartElement("CanShrink");
                writer.WriteString(_canShrink.ToString());
                writer.WriteEndElement();
            }

            //Report items
            if (ReportItems != null && ReportItems.Count > 0)
            {
                // An empty collection writes no ReportItems element at all.
                writer.WriteStartElement("ReportItems");
                foreach (ReportItem ri in ReportItems)
                {
                    // Only each item's Name is written; the item definition itself is not
                    // serialized here.
                    writer.WriteStartElement("ReportItemReference");
                    writer.WriteAttributeString("Name", ri.Name);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
