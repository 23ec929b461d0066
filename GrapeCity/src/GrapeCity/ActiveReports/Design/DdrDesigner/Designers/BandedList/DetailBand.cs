/*
 * Models the detail band of a banded list in the designer, adding a page break setting to what
 * Band provides. Changes made through BreakLocation and NewPage update the owning
 * BandedListComponent via UpdateCustomReportItemAndNotify, while the XML read path assigns the
 * fields without notifying. Writing produces a nested PageBreak element, and reading accepts
 * either that element or the separate PageBreakAtStart and PageBreakAtEnd booleans, folding them
 * into one BreakLocation.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    internal sealed class DetailBand : Band
    {
        /// <summary>
        /// Created up front so the properties and serialization can use it without a null check;
        /// only its BreakLocation is used by this class.
        /// </summary>
        private PageBreak _pageBreak = new PageBreak();
        private StartNewPage _newPage;

        internal DetailBand(BandedListComponent bandedListComponent)
            : base(bandedListComponent, "Details")
        {
        }

        public BreakLocation BreakLocation
        {
            get { return _pageBreak.BreakLocation; }
            set
            {
                _pageBreak.BreakLocation = value;
                BandedListComponent.UpdateCustomReportItemAndNotify();
            }
        }

        public StartNewPage NewPage
        {
            get { return _newPage; }
            set
            {
                _newPage = value;
                BandedListComponent.UpdateCustomReportItemAndNotify();
            }
        }

        protected override void WriteXmlProperties(XmlWriter xmlWriter)
        {
            base.WriteXmlProperties(xmlWriter);
            // NewPage is written only inside the PageBreak element, so while BreakLocation is None
            // neither value appears in the output, even if NewPage was set.
            if(_pageBreak.BreakLocation != BreakLocation.None)
            {
                xmlWriter.WriteStartElement("PageBreak");
                xmlWriter.WriteElementString("BreakLocation", _pageBreak.BreakLocation.ToString());
                if(_newPage != StartNewPage.None)
                    xmlWriter.WriteElementString("NewPage", _newPage.ToString());
                xmlWriter.WriteEndElement();
            }
        }

        protected override void ReadXmlProperty(XmlTextReader xmlTextReader)
        {
            switch(xmlTextReader.LocalName)
            {
                // The boolean flags are merged with the current location instead of replacing it,
                // so the order of the two elements does not matter for true values. Example:
                // PageBreakAtEnd true gives End, then PageBreakAtStart true turns End into
                // StartAndEnd; PageBreakAtStart false would instead turn StartAndEnd back into End
                // and Start into None.
                case "PageBreakAtStart":
                    if(Convert.ToBoolean(xmlTextReader.ReadString()))
                        _pageBreak.BreakLocation = _pageBreak.BreakLocation == BreakLocation.End ? BreakLocation.StartAndEnd : BreakLocation.Start;
                    else
                        _pageBreak.BreakLocation = _pageBreak.BreakLocation == BreakLocation.StartAndEnd || _pageBreak.BreakLocation == BreakLocation.End ? BreakLocation.End : BreakLocation.None;
                    break;
                // Mirror of the case above with Start and End swapped: true adds the end part, and
                // false removes only that part, so StartAndEnd becomes Start and End becomes None.
                case "PageBreakAtEnd":
                    if(Convert.ToBoolean(xmlTextReader.ReadString()))
                        _pageBreak.BreakLocation = _pageBreak.BreakLocation == BreakLocation.Start ? BreakLocation.StartAndEnd : BreakLocation.End;
                    else
                        _pageBreak.BreakLocation = _pageBreak.BreakLocation == BreakLocation.StartAndEnd || _pageBreak.BreakLocation == BreakLocation.Start ? BreakLocation.Start : BreakLocation.None;
                    break;
                case "PageBreak":
                    ReadPageBreak(xmlTextReader);
                    break;
                default:
                    base.ReadXmlProperty(xmlTextReader);
                    break;
            }
        }

        /// <summary>
        /// Reads the children of the element the reader is on until the end tag with the same local
        /// name. BreakLocation replaces the stored location outright, and if TryParse fails its out
        /// value is the enum's zero value, which is still stored. NewPage is parsed straight into
        /// the field and gets the same zero value on failure. Other child elements are passed over.
        /// </summary>
        private void ReadPageBreak(XmlTextReader reader)
        {
            var nodeName = reader.LocalName;
            while(reader.Read())
            {
                switch(reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch(reader.LocalName)
                        {
                            case "BreakLocation":
                                Enum.TryParse<BreakLocation>(Convert.ToString(reader.ReadString()), out var breakLocation);
                                _pageBreak.BreakLocation = breakLocation;
                                break;
                            case "NewPage":
                                Enum.TryParse(Convert.ToString(reader.ReadString()), out _newPage);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if(reader.LocalName == nodeName)
                            return;
                        break;
                }
            }
        }
    }
}
