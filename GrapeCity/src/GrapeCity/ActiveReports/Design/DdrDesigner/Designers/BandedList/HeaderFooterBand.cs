/*
 * Models a group header or footer band in the banded list designer. On top of Band it keeps four
 * flags: a page break at start, a page break at end, repeat on new page, and print at bottom.
 * PageBreakAtEnd and RepeatOnNewPage exclude each other, because setting either one to true clears
 * the other through its property. Each property setter notifies the owning BandedListComponent.
 * When written, the two break flags become PageBreak elements, and they are read back from either
 * that form or the separate boolean elements.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    internal sealed class HeaderFooterBand : Band
    {
        private bool _pageBreakAtStart;
        private bool _pageBreakAtEnd;
        private bool _repeatOnNewPage;
        private bool _printAtBottom;

        /// <summary>
        /// The band's type.
        /// </summary>
        internal BandType BandType { get; private set; }

        /// <summary>
        /// The band type also picks the name passed to Band: "HeaderBand" for a header and
        /// "FooterBand" for any other type.
        /// </summary>
        internal HeaderFooterBand(BandType bandType, BandedListComponent bandListComponent)
            : base(bandListComponent, (bandType == BandType.HeaderBand) ? "HeaderBand" : "FooterBand")
        {
            BandType = bandType;
        }

        #region Public Properties

        public bool PageBreakAtStart
        {
            get
            {
                return _pageBreakAtStart;
            }

            set
            {
                _pageBreakAtStart = value;
                BandedListComponent.UpdateCustomReportItemAndNotify();
            }
        }

        public bool PageBreakAtEnd
        {
            get
            {
                return _pageBreakAtEnd;
            }

            // When set to true while RepeatOnNewPage is on, that flag is cleared through its
            // setter, so the owner is notified twice. Setting false leaves RepeatOnNewPage alone.
            set
            {
                _pageBreakAtEnd = value;
                if(value)
                {
                    if(RepeatOnNewPage)
                        RepeatOnNewPage = false;
                }
                BandedListComponent.UpdateCustomReportItemAndNotify();
            }
        }

        public bool RepeatOnNewPage
        {
            get
            {
                return _repeatOnNewPage;
            }

            // Mirror of PageBreakAtEnd: true clears PageBreakAtEnd through its setter. The calls
            // stop there because the false value passed on never clears anything in turn.
            set
            {
                _repeatOnNewPage = value;
                if(value)
                {
                    if(PageBreakAtEnd)
                        PageBreakAtEnd = false;
                }
                BandedListComponent.UpdateCustomReportItemAndNotify();
            }
        }

        public bool PrintAtBottom
        {
            get
            {
                return _printAtBottom;
            }

            set
            {
                _printAtBottom = value;
                BandedListComponent.UpdateCustomReportItemAndNotify();
            }
        }

        #endregion

        #region IXmlProperties Members

        private void WritePageBreak(XmlWriter xmlWriter, BreakLocation location)
        {
            xmlWriter.WriteStartElement("PageBreak");
            xmlWriter.WriteElementString("BreakLocation", location.ToString());
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Write the band properties to XML.
        /// </summary>
        /// <param name="xmlWriter"></param>
        protected override void WriteXmlProperties(XmlWriter xmlWriter)
        {
            base.WriteXmlProperties(xmlWriter);
            // Both flags together give a single StartAndEnd element, so the else branch writes at
            // most one PageBreak element.
            if(PageBreakAtStart && PageBreakAtEnd)
            {
                WritePageBreak(xmlWriter, BreakLocation.StartAndEnd);
            }
            else
            {
                if(PageBreakAtStart)
                    WritePageBreak(xmlWriter, BreakLocation.Start);
                if(PageBreakAtEnd)
                    WritePageBreak(xmlWriter, BreakLocation.End);
            }
            // Written only when true, as the boolean text produced by XmlConvert; PrintAtBottom
            // below follows the same rule.
            if(this._repeatOnNewPage)
            {
                xmlWriter.WriteStartElement("RepeatOnNewPage");
                xmlWriter.WriteString(XmlConvert.ToString(_repeatOnNewPage));
                xmlWriter.WriteEndElement();
            }
            if(this._printAtBottom)
            {
                xmlWriter.WriteStartElement("PrintAtBottom");
                xmlWriter.WriteString(XmlConvert.ToString(_printAtBottom));
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Read the property from XML.
        /// </summary>
        /// <param name="xmlTextReader"></param>
        protected override void ReadXmlProperty(XmlTextReader xmlTextReader)
        {
            // The break flags go through their setters, so each one notifies the owner, and a true
            // PageBreakAtEnd clears RepeatOnNewPage. RepeatOnNewPage and PrintAtBottom are
            // assigned to the fields without notifying or clearing anything. Any other name is
            // passed to Band.
            switch(xmlTextReader.LocalName)
            {
                case "PageBreakAtStart":
                    PageBreakAtStart = Convert.ToBoolean(xmlTextReader.ReadString());
                    break;
                case "PageBreakAtEnd":
                    PageBreakAtEnd = Convert.ToBoolean(xmlTextReader.ReadString());
                    break;
                case "PageBreak":
                    ReadPageBreak(xmlTextReader);
                    break;
                case "RepeatOnNewPage":
                    _repeatOnNewPage = Convert.ToBoolean(xmlTextReader.ReadString());
                    break;
                case "PrintAtBottom":
                    _printAtBottom = Convert.ToBoolean(xmlTextReader.ReadString());
                    break;
                default:
                    base.ReadXmlProperty(xmlTextReader);
                    break;
            }
        }

        /// <summary>
        /// Reads until the end tag with the same local name as the element the reader started on. A
        /// parsed location only sets flags to true: StartAndEnd sets both, Start or End sets one,
        /// and the other flag keeps the value it had. NewPage and other children are passed over.
        /// </summary>
        private void ReadPageBreak(XmlTextReader reader)
        {
            var visibilityElement = reader.LocalName;
            while(reader.Read())
            {
                switch(reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch(reader.LocalName)
                        {
                            case "BreakLocation":
                                Enum.TryParse<BreakLocation>(Convert.ToString(reader.ReadString()), out var breakLocation);
                                if(breakLocation == BreakLocation.Start || breakLocation == BreakLocation.StartAndEnd)
                                    PageBreakAtStart = true;
                                if(breakLocation == BreakLocation.End || breakLocation == BreakLocation.StartAndEnd)
                                    PageBreakAtEnd = true;
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if(reader.LocalName == visibilityElement)
                            return;
                        break;
                }
            }
        }

        #endregion
    }
}
