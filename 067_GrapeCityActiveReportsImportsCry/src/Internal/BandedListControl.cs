/*
 * Models a banded list: a header, footer and detail band plus an ordered list of groups, each band
 * holding report items. The CustomReportItem property turns the list into a page-report custom
 * item. Header and footer items go into that item's collection, group and detail items go into a
 * chain of nested data groupings, and WriteXml, read through InnerXml, supplies configuration XML
 * that refers to the items by name. Height is derived from the bands rather than stored.
 */
namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
    using Length = GrapeCity.ActiveReports.PageReportModel.Length;
    using GrapeCity.ActiveReports.Imports.Crystal.CustomControls;
    using GrapeCity.ActiveReports.PageReportModel;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    internal class BandedListControl
    {
        private const string DEFAULT_NAME = "BandedList";

        #region Crystal
        private string _name;
        private string _dataSetName;
        private Length _top;
        private Length _left;
        private Length _width;
        private Style _style;

        private DetailBand _detail;
        private HeaderFooterBand _header;
        private HeaderFooterBand _footer;
        private GroupCollection _groups;
        #endregion

        /// <summary>
        /// Shared by all instances and advanced only for unnamed lists, giving "BandedList1",
        /// "BandedList2" and so on, the same scheme Group uses.
        /// </summary>
        static int _nameIndex = 1;

        public BandedListControl()
            : this("")
        {
        }

        public BandedListControl(string name)
        {
            // Position and width stay Length.Empty until the caller sets them.
            _top = Length.Empty;
            _left = Length.Empty;
            _width = Length.Empty;

            _detail = new DetailBand();
            _header = new CustomControls.HeaderFooterBand();
            _footer = new CustomControls.HeaderFooterBand();
            _groups = new GroupCollection();


            if (string.IsNullOrEmpty(name))
            {
                _name = DEFAULT_NAME + _nameIndex.ToString();
                _nameIndex++;
                return;
            }
            _name = name;
        }

        /// <summary>
        /// Gets or sets the name of the banded list.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string DataSetName
        {
            get { return _dataSetName; }
            set { _dataSetName = value; }
        }

        public Length Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public Length Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public Length Height
        {
            // Sums the header and footer heights of every group with the list's own header, footer
            // and detail heights. For example, one group with a 0.25in header and a 0.25in footer,
            // a 0.5in list header, a 0in footer and a 1in detail gives 2in.
            get
            {
                Length totalHeight = "0in";
                foreach (CustomControls.Group group in _groups)
                {
                    totalHeight += group.Header.Height;
                    totalHeight += group.Footer.Height;
                }
                totalHeight += _header.Height;
                totalHeight += _footer.Height;

                totalHeight += _detail.Height;

                return totalHeight;
            }
        }

        public Length Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public Style Style
        {
            get { return _style; }
            set { _style = value; }
        }

        public DetailBand Detail
        {
            get { return _detail; }
            set { _detail = value; }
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

        public GroupCollection Groups
        {
            get { return _groups; }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Element order is header band, footer band, Groups, then Details; the Groups element
            // is written even when no group qualifies.
            writer.WriteStartElement("BandedListConfig", "http://schemas.calrorenamics.com/reporting/2005/02/reportdefinition/");

            #region Header
            _header.WriteBandElement(writer, BandType.HeaderBand);
            #endregion

            #region Footer
            _footer.WriteBandElement(writer, BandType.FooterBand);
            #endregion

            #region Groups
            writer.WriteStartElement("Groups");
            foreach (CustomControls.Group group in _groups)
            {
                // A null entry ends the loop, so no group after it is written.
                if (group == null)
                {
                    break;
                }
                // Groups without a group expression are left out of the XML.
                if (group.GroupExpression != null)
                {
                    group.WriteGroup(writer);
                }
            }
            writer.WriteEndElement();
            #endregion

            #region Detail
            // Details holds the detail band's content directly, with no HeaderBand or FooterBand
            // wrapper.
            if (_detail != null)
            {
                writer.WriteStartElement("Details");

                _detail.WriteBandContent(writer);

                writer.WriteEndElement();
            }
            #endregion

            writer.WriteEndElement();
        }

        public string InnerXml
        {
            get
            {
                // Invariant culture keeps the written text the same whatever the current culture
                // is.
                StringWriter w = new StringWriter(CultureInfo.InvariantCulture);
                var settings = new System.Xml.XmlWriterSettings();
                settings.Indent = true;
                // Newlines inside text are written as character entities rather than as raw line
                // breaks.
                settings.NewLineHandling = NewLineHandling.Entitize;
                settings.OmitXmlDeclaration = true;
                // The writer is disposed before w.ToString() so that all buffered output has been
                // flushed into the StringWriter.
                using (XmlWriter writer = XmlWriter.Create(w, settings))
                {
                    WriteXml(writer);
                }
                return w.ToString();
            }
        }

        public PageReportModel.CustomReportItem CustomReportItem
        {
            // Each read builds a new custom item and regenerates InnerXml, so changes made to the
            // list between reads are picked up.
            get
            {
                var customReportItem = new PageReportModel.CustomReportItem();
                customReportItem.Name = _name;
                customReportItem.Top = _top;
                customReportItem.Left = _left;
                customReportItem.Height = Height;
                customReportItem.Width = _width;
                customReportItem.Style = _style;

                // Only header and footer items sit directly on the item; group and detail items
                // are attached through the data groupings built below.
                AppendReportItems(_header, customReportItem.ReportItems);
                AppendReportItems(_footer, customReportItem.ReportItems);

                customReportItem.CustomData = new PageReportModel.CustomData();
                customReportItem.CustomData.DataSetName = _dataSetName;
                // A single root grouping is built starting from group index 0, and it nests all
                // the rest.
                customReportItem.CustomData.DataRowGroupings.Add(CreateDataGrouping(0, customReportItem));

                customReportItem.InnerXml = InnerXml;
                // Type is the same "BandedList" string used for generated names.
                customReportItem.Type = DEFAULT_NAME;

                return customReportItem;
            }
        }

        private static void AppendReportItems(ReportBand band, PageReportModel.ReportItemCollection reportItem)
        {
            foreach (var ri in band.ReportItems)
            {
                reportItem.Add(ri);
            }
        }

        /// <summary>
        /// Works the same way as AppendReportItems and is used to fill the grouping collections.
        /// </summary>
        private static void AppendGroupingReportItems(ReportBand section, PageReportModel.ReportItemCollection reportItem)
        {
            foreach (var ri in section.ReportItems)
            {
                reportItem.Add(ri);
            }
        }

        /// <summary>
        /// Builds the grouping for the first usable group at or after groupPos and nests the
        /// grouping for the remaining groups inside it. The scan skips groups that have a non-empty
        /// name and no expression, and stops at a group with an empty name or with an expression.
        /// If the scan runs off the end, the result is a leaf holding the detail items. For
        /// example, groups A (expression), B (named, no expression) and C (expression) give A
        /// containing C, which contains the detail leaf.
        /// </summary>
        private PageReportModel.DataGrouping CreateDataGrouping(int groupPos, PageReportModel.CustomReportItem customReport)
        {
            PageReportModel.DataGrouping dataGroup = null;
            for (; groupPos != this._groups.Count; groupPos++)
            {
                if (string.IsNullOrEmpty(this._groups[groupPos].Name) || this._groups[groupPos].GroupExpression != null)
                {
                    break;
                }
            }
            if (groupPos == this._groups.Count)
            {
                dataGroup = new PageReportModel.DataGrouping();
                AppendGroupingReportItems(this._detail, dataGroup.ReportItems);
            }
            else if (groupPos < this._groups.Count)
            {
                dataGroup = new PageReportModel.DataGrouping();
                dataGroup.Grouping.Name = this._groups[groupPos].Name;
                AppendGroupingReportItems(this._groups[groupPos].Header, dataGroup.ReportItems);
                AppendGroupingReportItems(this._groups[groupPos].Footer, dataGroup.ReportItems);

                dataGroup.Grouping.GroupExpressions.Add(this._groups[groupPos].GroupExpression);
                foreach (PageReportModel.SortBy expContext in this._groups[groupPos].Sorting)
                {
                    dataGroup.Sorting.Add(expContext);
                }

                // Recursion resumes after the chosen group and ends at a detail leaf, because the
                // index only grows toward Count.
                groupPos++;
                dataGroup.DataGroupings.Add(CreateDataGrouping(groupPos, customReport));
            }
            else
            {
                // Reached only when called with a start index above the group count, since the
                // recursion itself passes at most Count.
                throw new Exception("Group does not exist");
            }
            return dataGroup;
        }
    }

    /// <summary>
    /// A report band with nothing added, used as the type of the list's detail band.
    /// </summary>
    internal class DetailBand : ReportBand
    {
    }
}
