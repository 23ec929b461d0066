/*
 * Holds one grouping level of a banded list in the designer: page break, keep-together and orphan
 * options, optional header and footer bands, visibility, sorting, filters and expressions. Most
 * setters store the value and then call UpdateCustomReportItemAndNotify on the owning
 * BandedListComponent; DataCollectionName, DataElementName, DataElementOutput and Visibility do
 * not. WriteXml and ReadXml move part of this state to and from a Group element, and the header
 * and footer bands serialize themselves through HeaderFooterBand. Band names follow the group name
 * with "_Header" and "_Footer" suffixes, made unique against the designer host's container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    internal sealed class Group
    {
        /// <summary>
        /// Never null: the Name setter turns null into an empty string.
        /// </summary>
        private string _name = "";
        private HeaderFooterBand _header;
        private HeaderFooterBand _footer;
        private PageBreak _pageBreak;
        private StartNewPage _newPage;
        private bool _keepTogether;
        private bool _preventOrphanedHeader;
        private bool _preventOrphanedFooter;
        private bool _newSection;
        private SortByCollection _sorting;
        private IList<Filter> _filters;
        private ExpressionInfoCollection _groupExpressions;
        /// <summary>
        /// Parent and Label start as expressions built from an empty string rather than as null
        /// references.
        /// </summary>
        private ExpressionInfo _parent = ExpressionInfo.FromString("");
        private ExpressionInfo _label = ExpressionInfo.FromString("");
        private BandedListComponent _bandedList;
        private string _dataCollectionName = "";
        private string _dataElementName = "";
        private Visibility _visibility;

        /// <summary>
        /// Only sorting, expressions, filters, visibility and the page break object are created
        /// here; header and footer stay null until CreateHeader, CreateFooter or ReadXml makes
        /// them. DataElementOutput starts as Output.
        /// </summary>
        internal Group(BandedListComponent bandedList)
        {
            DataElementOutput = DataElementOutput.Output;
            _bandedList = bandedList;
            _sorting = new SortByCollection();
            _groupExpressions = new ExpressionInfoCollection();
            _filters = new List<Filter>();
            _visibility = new Visibility();
            _pageBreak = new PageBreak();
        }

        internal BandedListComponent BandedListComponent
        {
            get { return _bandedList; }
        }

        internal HeaderFooterBand Header => _header;

        internal HeaderFooterBand Footer => _footer;

        internal string Name
        {
            get
            {
                return _name;
            }

            // Null is stored as an empty string. Any existing header and footer are renamed before
            // the owner is notified, so the notification runs after the band names already follow
            // the new group name.
            set
            {
                if(value == null)
                    value = "";
                _name = value;
                RenameBands();
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal ExpressionInfoCollection GroupExpressions
        {
            get
            {
                return _groupExpressions;
            }
        }

        internal BreakLocation PageBreak
        {
            get { return _pageBreak.BreakLocation; }
            set
            {
                _pageBreak.BreakLocation = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal StartNewPage NewPage
        {
            get { return _newPage; }
            set
            {
                _newPage = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        public bool KeepTogether
        {
            get { return _keepTogether; }
            set
            {
                _keepTogether = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        public bool PreventOrphanedHeader
        {
            get { return _preventOrphanedHeader; }
            set
            {
                _preventOrphanedHeader = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        public bool PreventOrphanedFooter
        {
            get { return _preventOrphanedFooter; }
            set
            {
                _preventOrphanedFooter = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal bool NewSection
        {
            get { return _newSection; }
            set
            {
                _newSection = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal SortByCollection Sorting
        {
            get { return _sorting; }
        }

        internal IList<Filter> Filters => _filters;

        /// <summary>
        /// Unlike most other setters, this one replaces the object without notifying the owner.
        /// </summary>
        internal Visibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; }
        }

        internal ExpressionInfo Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal ExpressionInfo Label
        {
            get { return _label; }
            set
            {
                _label = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        /// <summary>
        /// Stored without notifying the owner; null becomes an empty string, as in DataElementName
        /// below.
        /// </summary>
        internal string DataCollectionName
        {
            get { return _dataCollectionName; }
            set
            {
                if(value == null)
                    value = "";
                _dataCollectionName = value;
            }
        }

        internal string DataElementName
        {
            get { return _dataElementName; }
            set
            {
                if(value == null)
                    value = "";
                _dataElementName = value;
            }
        }

        internal DataElementOutput DataElementOutput
        {
            get; set;
        }

        /// <summary>
        /// Writes one Group element with Name as an attribute. PageBreak appears only when
        /// BreakLocation is not None, the four boolean options only when true, header and footer
        /// only when they exist, and Visibility always, with ToggleItem left out when it is empty.
        /// NewPage is nested in PageBreak, so it is not written while BreakLocation is None.
        /// </summary>
        internal void WriteXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Group");
            xmlWriter.WriteAttributeString("Name", _name);
            if(_pageBreak.BreakLocation != BreakLocation.None)
            {
                xmlWriter.WriteStartElement("PageBreak");
                xmlWriter.WriteElementString("BreakLocation", _pageBreak.BreakLocation.ToString());
                if(_newPage != StartNewPage.None)
                    xmlWriter.WriteElementString("NewPage", _newPage.ToString());
                xmlWriter.WriteEndElement();
            }
            if(_keepTogether)
                xmlWriter.WriteElementString("KeepTogether", XmlConvert.ToString(_keepTogether));
            if(_preventOrphanedHeader)
                xmlWriter.WriteElementString("PreventOrphanedHeader", XmlConvert.ToString(_preventOrphanedHeader));
            if(_preventOrphanedFooter)
                xmlWriter.WriteElementString("PreventOrphanedFooter", XmlConvert.ToString(_preventOrphanedFooter));
            if(_newSection)
                xmlWriter.WriteElementString("NewSection", XmlConvert.ToString(_newSection));
            if(_header != null)
                _header.WriteXml(xmlWriter);
            if(_footer != null)
                _footer.WriteXml(xmlWriter);
            xmlWriter.WriteStartElement("Visibility");
            xmlWriter.WriteElementString("Hidden", (string)_visibility.Hidden);
            if(_visibility.ToggleItem.Length > 0)
                xmlWriter.WriteElementString("ToggleItem", _visibility.ToggleItem);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Does nothing unless the reader is on a Group start element; IsStartElement first skips
        /// whitespace and similar nodes. It then reads until the closing Group tag and handles
        /// known child elements by local name, passing over the rest. PageBreakAtStart and
        /// PageBreakAtEnd go through the PageBreak property, so each one notifies the owner, while
        /// the other boolean options are assigned to fields without notifying.
        /// </summary>
        internal void ReadXml(XmlTextReader xmlTextReader)
        {
            if(xmlTextReader.IsStartElement("Group"))
            {
                while(xmlTextReader.Read())
                {
                    switch(xmlTextReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch(xmlTextReader.LocalName)
                            {
                                // The flag adds or removes the start part of the current location:
                                // End with a true flag gives StartAndEnd, StartAndEnd with a false
                                // flag gives End, and Start with a false flag gives None.
                                case "PageBreakAtStart":
                                    if(Convert.ToBoolean(xmlTextReader.ReadString()))
                                        PageBreak = PageBreak == BreakLocation.End ? BreakLocation.StartAndEnd : BreakLocation.Start;
                                    else
                                        PageBreak = PageBreak == BreakLocation.StartAndEnd || PageBreak == BreakLocation.End ? BreakLocation.End : BreakLocation.None;
                                    break;
                                case "PageBreakAtEnd":
                                    if(Convert.ToBoolean(xmlTextReader.ReadString()))
                                        PageBreak = PageBreak == BreakLocation.Start ? BreakLocation.StartAndEnd : BreakLocation.End;
                                    else
                                        PageBreak = PageBreak == BreakLocation.StartAndEnd || PageBreak == BreakLocation.Start ? BreakLocation.Start : BreakLocation.None;
                                    break;
                                case "PageBreak":
                                    ReadPageBreak(xmlTextReader);
                                    break;
                                case "KeepTogether":
                                    _keepTogether = Convert.ToBoolean(xmlTextReader.ReadString());
                                    break;
                                case "PreventOrphanedHeader":
                                    _preventOrphanedHeader = Convert.ToBoolean(xmlTextReader.ReadString());
                                    break;
                                case "PreventOrphanedFooter":
                                    _preventOrphanedFooter = Convert.ToBoolean(xmlTextReader.ReadString());
                                    break;
                                // Unlike CreateHeader, no default height is set and RenameBands is
                                // not called; the band reads its own content from the reader. An
                                // existing header is reused rather than replaced.
                                case "HeaderBand":
                                    if(_header == null)
                                        _header = new HeaderFooterBand(BandType.HeaderBand, _bandedList);
                                    _header.ReadXml(xmlTextReader);
                                    break;
                                case "FooterBand":
                                    if(_footer == null)
                                        _footer = new HeaderFooterBand(BandType.FooterBand, _bandedList);
                                    _footer.ReadXml(xmlTextReader);
                                    break;
                                case "Visibility":
                                    ReadVisibility(xmlTextReader);
                                    break;
                                case "NewSection":
                                    _newSection = Convert.ToBoolean(xmlTextReader.ReadString());
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if(xmlTextReader.LocalName == "Group")
                                return;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads Hidden as an expression with a Boolean result type and ToggleItem as plain text,
        /// until the end tag with the same local name as the element the reader started on; other
        /// children are passed over.
        /// </summary>
        private void ReadVisibility(XmlTextReader reader)
        {
            var visibilityElement = reader.LocalName;
            while(reader.Read())
            {
                switch(reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch(reader.LocalName)
                        {
                            case "Hidden":
                                _visibility.Hidden = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Boolean);
                                break;
                            case "ToggleItem":
                                _visibility.ToggleItem = reader.ReadString();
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

        /// <summary>
        /// Same loop shape as ReadVisibility. A BreakLocation that fails to parse stores the enum's
        /// zero value, and NewPage is parsed straight into the field, so a bad value there also
        /// leaves the zero value; neither path notifies the owner.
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
                                _pageBreak.BreakLocation = breakLocation;
                                break;
                            case "NewPage":
                                Enum.TryParse(Convert.ToString(reader.ReadString()), out _newPage);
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

        /// <summary>
        /// Initializes the report items of the header and footer bands.
        /// </summary>
        internal void InitializeBands()
        {
            if (_header != null)
                _header.InitializeReportItems();
            if (_footer != null)
                _footer.InitializeReportItems();
        }
        /// <summary>
        /// Only touches bands that exist and whose name differs from the expected group name plus
        /// "_Header" or "_Footer". Example: renaming a group to "Region" asks for "Region_Header"
        /// for its header, and if another component already has that name the header gets
        /// "Region_Header1".
        /// </summary>
        internal void RenameBands()
        {
            if(_header != null)
            {
                string uniqueName = Name + "_Header";
                if(_header.Name != uniqueName)
                    _header.SetName(CreateUniqueGroupBandName(uniqueName));
            }
            if(_footer != null)
            {
                string uniqueName = Name + "_Footer";
                if(_footer.Name != uniqueName)
                    _footer.SetName(CreateUniqueGroupBandName(uniqueName));
            }
        }

        /// <summary>
        /// Replaces any existing header with a new band at the culture service's default
        /// header/footer height, names it after the group, then notifies the owner. CreateFooter
        /// below does the same for the footer.
        /// </summary>
        internal void CreateHeader()
        {
            var culture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;

            _header = new HeaderFooterBand(BandType.HeaderBand, _bandedList);
            _header.SetHeight(culture.BandedListHeaderFooterDefaultHeight);
            RenameBands();

            _bandedList.UpdateCustomReportItemAndNotify();
        }

        /// <summary>
        /// Drops the header reference and notifies; nothing else is done to the old band here.
        /// </summary>
        internal void DestroyHeader()
        {
            _header = null;

            _bandedList.UpdateCustomReportItemAndNotify();
        }

        internal void CreateFooter()
        {
            var culture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;

            _footer = new HeaderFooterBand(BandType.FooterBand, _bandedList);
            _footer.SetHeight(culture.BandedListHeaderFooterDefaultHeight);
            RenameBands();

            _bandedList.UpdateCustomReportItemAndNotify();
        }

        internal void DestroyFooter()
        {
            _footer = null;

            _bandedList.UpdateCustomReportItemAndNotify();
        }

        /// <summary>
        /// Returns the name unchanged when there is no component, custom report item, site or
        /// designer host to check against, or when the name is free. Otherwise it appends 1, 2 and
        /// so on until NameCreationService2 reports the name free: if "G_Header" and "G_Header1"
        /// exist, the loop checks "G_Header", then "G_Header1", and returns "G_Header2".
        /// </summary>
        private string CreateUniqueGroupBandName(string name)
        {
            if (_bandedList == null || _bandedList.CustomReportItem == null || _bandedList.CustomReportItem.Site == null)
                return name;
            var host = _bandedList.CustomReportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
                return name;
            if (!NameCreationService2.NameExists(host.Container, name))
                return name;
            string buildName = name;
            for (int i = 1; NameCreationService2.NameExists(host.Container, name); ++i)
                name = string.Format("{0}{1}", buildName, i);
            return name;
        }
    }
}
