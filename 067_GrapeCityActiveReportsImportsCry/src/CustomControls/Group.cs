/*
 * Describes one report group: its header and footer bands, page-break and keep-together flags, a
 * group expression and sort entries. WriteGroup writes it as a Group XML element, emitting the
 * flags first and then the two bands through HeaderFooterBand.WriteBandElement. The expression and
 * sorting are not written there; BandedListControl reads them when it builds its nested data
 * groupings.
 */
namespace GrapeCity.ActiveReports.Imports.Crystal.CustomControls
{
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.ActiveReports.PageReportModel;
    using System.Xml;

    internal class Group
    {
        private const string DEFAULT_NAME = "Group";

        private HeaderFooterBand _header;
        private HeaderFooterBand _footer;
        private string _name;
        private bool _pageBreakAtStart;
        private bool _pageBreakAtEnd;
        private bool _keepTogether;
        private ExpressionInfo _groupExpression;
        private SortByCollection _sorting;

        /// <summary>
        /// Shared by every Group instance and advanced only when a constructor gets a null or empty
        /// name. The first two unnamed groups become "Group1" and "Group2", and named groups leave
        /// the counter unchanged.
        /// </summary>
        static int _nameIndex = 1;

        public Group()
            : this("")
        {
        }

        public Group(string name)
        {
            _header = new CustomControls.HeaderFooterBand();
            _footer = new CustomControls.HeaderFooterBand();
            _sorting = new SortByCollection();

            if (string.IsNullOrEmpty(name))
            {
                _name = DEFAULT_NAME + _nameIndex.ToString();
                _nameIndex++;
                return;
            }
            _name = name;
        }

        public HeaderFooterBand Header
        {
            get { return _header; }
            set { _header = value; }
        }

        public HeaderFooterBand Footer
        {
            get { return _footer; }
            set { _footer = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ExpressionInfo GroupExpression
        {
            get { return _groupExpression; }
            set { _groupExpression = value; }
        }

        public bool PageBreakAtStart
        {
            get { return _pageBreakAtStart; }
            set { _pageBreakAtStart = value; }
        }

        public bool PageBreakAtEnd
        {
            get { return _pageBreakAtEnd; }
            set { _pageBreakAtEnd = value; }
        }

        public bool KeepTogether
        {
            get { return _keepTogether; }
            set { _keepTogether = value; }
        }

        /// <summary>
        /// There is only a getter, so the collection made in the constructor stays for the object's
        /// life and callers add SortBy entries to it.
        /// </summary>
        public SortByCollection Sorting
        {
            get { return _sorting; }
        }

        /// <summary>
        /// Output order is the Name attribute, the true flags, the header band, then the footer
        /// band; DEFAULT_NAME doubles as the element name.
        /// </summary>
        internal void WriteGroup(XmlWriter writer)
        {
            writer.WriteStartElement(DEFAULT_NAME);
            writer.WriteAttributeString("Name", _name);

            // Each flag is written only when true, so its text is always bool's "True"; a false
            // flag leaves no element.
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

            // Header and Footer have public setters, so either may be null, and a null band is
            // then skipped.
            if (_header != null)
            {
                _header.WriteBandElement(writer, BandType.HeaderBand);
            }

            if (_footer != null)
            {
                _footer.WriteBandElement(writer, BandType.FooterBand);
            }

            writer.WriteEndElement();
        }
    }
}
