/*
 * Holds one band of a banded list: its layout flags, style, visibility, click action and the
 * report items placed in it, and writes and reads these as XML. Each public or internal property
 * setter stores its value and then calls the owning BandedListComponent's
 * UpdateCustomReportItemAndNotify, so every edit, including each property restored by ReadXml, is
 * pushed to the owner. WriteXml wraps WriteXmlProperties in an element named after the band and
 * leaves out values equal to the constructor defaults. ReadXml sends each child element to
 * ReadXmlProperty. Report items come back only as names, which InitializeReportItems must later
 * resolve through the banded list once those items exist.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using PageRM = GrapeCity.ActiveReports.PageReportModel;
using System.Text.Json;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    /// <summary>
    /// Band contains report items.
    /// </summary>
    internal abstract class Band : IInteractiveReportItem
    {
        /// <summary>
        /// Default Height is 0.
        /// </summary>
        private static readonly Length DefaultHeight = Length.Zero;
        private Length _height;
        private bool _keepTogether;
        private bool _canGrow;
        private bool _canShrink;
        private string _name;
        private Style _style;
        /// <summary>
        /// Resolved report items. It is filled only by InitializeReportItems, and
        /// WriteXmlProperties writes its members back out by name.
        /// </summary>
        private readonly ReportItemCollection _reportItems;
        /// <summary>
        /// Names read from ReportItemReference elements and waiting to be resolved.
        /// InitializeReportItems empties it after each pass.
        /// </summary>
        private readonly List<string> _reportItemNames;
        private readonly BandedListComponent _bandedList;
        /// <summary>
        /// Element name for this band. WriteXml uses it for the wrapping element, and ReadXml stops
        /// at the end tag with this name.
        /// </summary>
        private readonly string _bandName;
        private Action _action;
        /// <summary>
        /// The default is the constant "False". IsDefaultHidden treats it as the default, so a band
        /// that keeps it writes no Hidden element.
        /// </summary>
        private ExpressionInfo _hidden = ExpressionInfo.FromString(bool.FalseString);
        private string _toggleItem = string.Empty;

        /// <summary>
        /// These defaults must stay matched to the checks in WriteXmlProperties, which writes only
        /// values that differ from them: height zero, CanGrow true, KeepTogether true, and
        /// CanShrink false (the bool field's default), with an empty style and an empty action.
        /// </summary>
        protected Band(BandedListComponent bandedList, string bandName)
        {
            _bandedList = bandedList;
            _bandName = bandName;
            _height = DefaultHeight;
            _canGrow = true;
            _keepTogether = true;
            _reportItems = new ReportItemCollection();
            _reportItemNames = new List<string>();
            _style = new Style();
            _action = new Action();
        }

        /// <summary>
        ///  Gets or sets the action that occurs when the user clicks the item.
        /// </summary>
        public Action Action
        {
            get
            {
                return _action;
            }
            set
            {
                // The field is assigned before the owner is notified, so the update reads the new
                // action.
                _action = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        /// <summary>
        ///  Gets or sets the name of the item that toggles the visibility of the item.
        /// </summary>
        internal string ToggleItem
        {
            get
            {
                return _toggleItem;
            }
            set
            {
                _toggleItem = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        /// <summary>
        ///  Determines whether the item is visible in the renderer.
        /// </summary>
        internal ExpressionInfo Hidden
        {
            get
            {
                return _hidden;
            }
            set
            {
                _hidden = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        /// <summary>
        ///  Gets or sets the height of a section.
        /// </summary>
        internal Length Height
        {
            get
            {
                return _height;
            }
            set
            {
                // The field change goes through SetHeight, and only this setter adds the
                // notification. SetHeight on its own changes the height without updating the
                // owner.
                SetHeight(value);
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal void SetHeight(Length value)
        {
            _height = value;
        }

        /// <summary>
        ///  Describes whether the report item can break between pages (false), or by section (true) if there is insufficient room on the first page to render the entire report item.
        /// </summary>
        internal bool KeepTogether
        {
            get
            {
                return _keepTogether;
            }
            set
            {
                _keepTogether = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        /// <summary>
        ///  Gets or sets whether to expand the band height if report items inside contents do not fit within the band's height.
        /// </summary>
        internal bool CanGrow
        {
            get
            {
                return _canGrow;
            }
            set
            {
                _canGrow = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        /// <summary>
        ///  Gets or sets whether to shrink the band height if report items inside do not touch the bottom of the band's height.
        /// </summary>
        internal bool CanShrink
        {
            get
            {
                return _canShrink;
            }
            set
            {
                _canShrink = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        /// <summary>
        ///  The unique case sensitive name of the report item definition.
        /// </summary>
        internal string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Name has no setter, so this is the only way to assign it. WriteXmlProperties does not
        /// write it.
        /// </summary>
        internal void SetName(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Gets the ReportItems in the band.
        /// </summary>
        internal ReportItemCollection ReportItems
        {
            get
            {
                return _reportItems;
            }
        }

        /// <summary>
        /// Gets or sets the Style element describes the style of the report item.
        /// </summary>
        public Style Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        /// <summary>
        /// Writes the properties of the band to the specified <see cref="XmlWriter" />.
        /// </summary>
        /// <param name="xmlWriter">The <see cref="XmlWriter" /> to which the properties of the band are written.</param>
        protected virtual void WriteXmlProperties(XmlWriter xmlWriter)
        {
            // The height is written only when it is both defined and valid. Otherwise the element
            // is left out and the reader keeps the constructor default.
            if (Height.IsUndefined == false)
            {
                if (Height.IsValid)
                {
                    xmlWriter.WriteElementString("Height", Height.ToString());
                }
            }
            // Each flag is written only when it differs from its constructor default: KeepTogether
            // false, CanGrow false, CanShrink true. XmlConvert writes "true" or "false", which
            // Convert.ToBoolean in ReadXmlProperty accepts.
            if (KeepTogether != true)
            {
                xmlWriter.WriteElementString("KeepTogether", XmlConvert.ToString(KeepTogether));
            }
            if (CanGrow != true)
            {
                xmlWriter.WriteElementString("CanGrow", XmlConvert.ToString(CanGrow));
            }
            if (CanShrink != false)
            {
                xmlWriter.WriteElementString("CanShrink", XmlConvert.ToString(CanShrink));
            }
            // Items are stored as references by name only. ReadReportItems restores just the
            // names, and InitializeReportItems turns them back into items.
            if (ReportItems != null && ReportItems.Count > 0)
            {
                xmlWriter.WriteStartElement("ReportItems");
                foreach (ReportItem reportItem in ReportItems)
                {
                    xmlWriter.WriteStartElement("ReportItemReference");
                    xmlWriter.WriteAttributeString("Name", reportItem.Name);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
            // Only the style's BackgroundColor is persisted, and ReadStyle reads back only that
            // value. Any other style setting is lost on a round trip.
            if (Style != null)
            {
                xmlWriter.WriteStartElement("Style");
                xmlWriter.WriteElementString("BackgroundColor", (string)Style.BackgroundColor);
                xmlWriter.WriteEndElement();
            }
            // The Visibility element appears when either Hidden or ToggleItem differs from its
            // default. Inside it, each child is written only if that child is not at its default.
            if (!IsDefaultHidden || !IsDefaultToggleItem)
            {
                xmlWriter.WriteStartElement("Visibility");
                if (!IsDefaultHidden)
                {
                    xmlWriter.WriteStartElement("Hidden");
                    xmlWriter.WriteString(Hidden.ToString());
                    xmlWriter.WriteEndElement();
                }
                if (!IsDefaultToggleItem)
                {
                    xmlWriter.WriteStartElement("ToggleItem");
                    xmlWriter.WriteString(ToggleItem);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
            // The action is written only when at least one part is set. A null Slice or
            // ApplyParameters, or a null inner collection, makes the lifted `?.Count > 0`
            // comparison false, so it counts as unset.
            if (!Action.BookmarkLink.IsEmptyString ||
                !Action.Hyperlink.IsEmptyString ||
                !Action.Drillthrough.ReportName.IsEmptyString ||
                Action.Slice?.Slicers?.Count > 0 ||
                Action.ApplyParameters?.Parameters?.Count > 0)
            {
                WriteXmlAction(xmlWriter, Action);
            }
        }

        /// <summary>
        /// Writes child elements in the order BookmarkLink, Drillthrough, Hyperlink, Slice,
        /// ApplyParameters. Each child repeats the emptiness test used by the caller.
        /// </summary>
        protected void WriteXmlAction(XmlWriter xmlWriter, Action action)
        {
            xmlWriter.WriteStartElement("Action");
            if (!action.BookmarkLink.IsEmptyString)
            {
                xmlWriter.WriteElementString("BookmarkLink", action.BookmarkLink.ToString());
            }
            if (!action.Drillthrough.ReportName.IsEmptyString)
            {
                WriteXmlDrillthrough(xmlWriter, action.Drillthrough);
            }
            if (!action.Hyperlink.IsEmptyString)
            {
                xmlWriter.WriteElementString("Hyperlink", action.Hyperlink.ToString());
            }
            if (action.Slice?.Slicers?.Count > 0)
            {
                WriteXmlSlice(xmlWriter, action.Slice);
            }
            if (action.ApplyParameters?.Parameters?.Count > 0)
            {
                WriteXmlApplyParameters(xmlWriter, action.ApplyParameters);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Produces ApplyParameters/Parameters/Parameter elements. Each has a Name attribute, a
        /// Value only when it is not the empty expression, and a Type only when it is not the
        /// enum's default member, so ReadApplyParameter falls back to that default.
        /// </summary>
        protected void WriteXmlApplyParameters(XmlWriter xmlWriter, PageRM.ApplyParametersAction applyParameters)
        {
            xmlWriter.WriteStartElement("ApplyParameters");
            xmlWriter.WriteStartElement("Parameters");
            foreach (PageRM.ApplyParameter parameter in applyParameters.Parameters)
            {
                xmlWriter.WriteStartElement("Parameter");
                xmlWriter.WriteAttributeString("Name", parameter.Name);
                if (parameter.Value != ExpressionInfo.EmptyString)
                {
                    xmlWriter.WriteElementString("Value", (string)parameter.Value);
                }
                if (parameter.Type != default(ApplyParameterType))
                {
                    xmlWriter.WriteElementString("Type", parameter.Type.ToString());
                }
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        protected void WriteXmlDrillthrough(XmlWriter xmlWriter, PageRM.Drillthrough drillthrough)
        {
            xmlWriter.WriteStartElement("Drillthrough");
            // The Parameters block is written only if the list is non-empty and the first
            // parameter has a name. Later parameters are not checked, so any unnamed one after a
            // named first one is still written.
            if (drillthrough.Parameters != null && drillthrough.Parameters.Count > 0)
            {
                if (drillthrough.Parameters[0].Name.Length != 0)
                {
                    xmlWriter.WriteStartElement("Parameters");
                    foreach (PageRM.Parameter parameter in drillthrough.Parameters)
                    {
                        xmlWriter.WriteStartElement("Parameter");
                        xmlWriter.WriteAttributeString("Name", parameter.Name);
                        // Omit is skipped when empty or exactly "false" in lowercase. The
                        // comparison is case-sensitive, so "False" is still written.
                        if (parameter.Omit.Expression.Length > 0 && parameter.Omit.Expression != bool.FalseString.ToLowerInvariant())
                        {
                            xmlWriter.WriteElementString("Omit", (string)parameter.Omit);
                        }
                        // Value is always emitted for drillthrough parameters, as an empty element
                        // when the expression is empty. This differs from the apply-parameter and
                        // slicer writers, which drop empty values.
                        xmlWriter.WriteElementString("Value", parameter.Value != ExpressionInfo.EmptyString ? (string)parameter.Value : "");
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                }
            }
            // ReportName is always written. Callers reach this method only when it is non-empty.
            xmlWriter.WriteElementString("ReportName", drillthrough.ReportName.ToString());
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Slice/Slicers/Slicer follows the same shape as ApplyParameters: a Name attribute, an
        /// optional Value, and a Type written only when it is not the SliceType default.
        /// </summary>
        protected void WriteXmlSlice(XmlWriter xmlWriter, PageRM.SliceAction slice)
        {
            xmlWriter.WriteStartElement("Slice");
            xmlWriter.WriteStartElement("Slicers");
            foreach (PageRM.Slicer slicer in slice.Slicers)
            {
                xmlWriter.WriteStartElement("Slicer");
                xmlWriter.WriteAttributeString("Name", slicer.Name);
                if (slicer.Value != ExpressionInfo.EmptyString)
                {
                    xmlWriter.WriteElementString("Value", (string)slicer.Value);
                }
                if (slicer.Type != default(SliceType))
                {
                    xmlWriter.WriteElementString("Type", slicer.Type.ToString());
                }
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Counts as default only for a constant expression equal to "False" under a
        /// case-insensitive compare. For example, "false" or "FALSE" gives true, while a
        /// non-constant expression gives false even if its text matches.
        /// </summary>
        private bool IsDefaultHidden
        {
            get
            {
                if (!Hidden.IsConstant)
                    return false;
                if (string.Compare(Hidden.Expression, bool.FalseString, true) != 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Both null and an empty string count as no toggle item.
        /// </summary>
        private bool IsDefaultToggleItem
        {
            get
            {
                return string.IsNullOrEmpty(ToggleItem);
            }
        }

        /// <summary>
        /// The band's own element wraps the properties, so ReadXml can use the matching end tag to
        /// know where to stop.
        /// </summary>
        internal void WriteXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(_bandName);
            WriteXmlProperties(xmlWriter);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Dispatches on the current element's local name and ignores unknown names. Values are
        /// assigned through the property setters, so each one recognized here notifies the owner.
        /// Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException on
        /// other text, such as "1".
        /// </summary>
        protected virtual void ReadXmlProperty(XmlTextReader xmlTextReader)
        {
            switch (xmlTextReader.LocalName)
            {
                case "Height":
                    Height = new Length(xmlTextReader.ReadString());
                    break;
                case "KeepTogether":
                    KeepTogether = System.Convert.ToBoolean(xmlTextReader.ReadString());
                    break;
                case "CanGrow":
                    CanGrow = System.Convert.ToBoolean(xmlTextReader.ReadString());
                    break;
                case "CanShrink":
                    CanShrink = System.Convert.ToBoolean(xmlTextReader.ReadString());
                    break;
                case "ReportItems":
                    ReadReportItems(xmlTextReader);
                    break;
                case "Style":
                    Style = ReadStyle(xmlTextReader);
                    break;
                case "Visibility":
                    ReadVisibility(xmlTextReader);
                    break;
                case "Action":
                    Action = ReadAction(xmlTextReader);
                    break;
            }
        }

        /// <summary>
        /// Expects the reader to be on the band's start element. A self-closing band element keeps
        /// all defaults. Nested helpers read their own subtrees, so this loop sees only the
        /// elements they leave behind.
        /// </summary>
        internal void ReadXml(XmlTextReader xmlTextReader)
        {
            if (xmlTextReader.IsEmptyElement)
                return;
            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        ReadXmlProperty(xmlTextReader);
                        break;
                    case XmlNodeType.EndElement:
                        if (_bandName == xmlTextReader.LocalName)
                        {
                            return;
                        }
                        else
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Like the other readers, it saves the start element's local name and reads until the
        /// matching end tag. It returns what it has gathered even if the input ends first. Only
        /// BackgroundColor is recognized.
        /// </summary>
        protected Style ReadStyle(XmlTextReader xmlTextReader)
        {
            var value = new Style();
            var name = xmlTextReader.LocalName;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "BackgroundColor":
                                value.BackgroundColor = (ExpressionInfo)xmlTextReader.ReadString();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name) return value;
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Hidden and ToggleItem are set through their properties, so each one found here notifies
        /// the owner.
        /// </summary>
        private void ReadVisibility(XmlTextReader xmlTextReader)
        {
            var name = xmlTextReader.LocalName;
            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "Hidden":
                                Hidden = ExpressionInfo.FromString(xmlTextReader.ReadString());
                                break;
                            case "ToggleItem":
                                ToggleItem = xmlTextReader.ReadString();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name)
                            return;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new Action that replaces the band's action as a whole. Drillthrough is filled
        /// in place on the new action's existing Drillthrough object, while Slice and
        /// ApplyParameters are replaced by newly read objects.
        /// </summary>
        protected Action ReadAction(XmlTextReader xmlTextReader)
        {
            var value = new Action();
            var name = xmlTextReader.LocalName;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "BookmarkLink":
                                value.BookmarkLink = ExpressionInfo.FromString(xmlTextReader.ReadString());
                                break;
                            case "Drillthrough":
                                ReadDrillthrough(xmlTextReader, value.Drillthrough);
                                break;
                            case "Hyperlink":
                                value.Hyperlink = ExpressionInfo.FromString(xmlTextReader.ReadString());
                                break;
                            case "Slice":
                                value.Slice = ReadSlice(xmlTextReader);
                                break;
                            case "ApplyParameters":
                                value.ApplyParameters = ReadApplyParameters(xmlTextReader);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name) return value;
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Parameters are appended to the drillthrough's existing collection, which is chosen
        /// through the ParameterCollection overload of ReadParameters.
        /// </summary>
        protected void ReadDrillthrough(XmlTextReader xmlTextReader, PageRM.Drillthrough drillthrough)
        {
            var name = xmlTextReader.LocalName;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "ReportName":
                                drillthrough.ReportName = ExpressionInfo.FromString(xmlTextReader.ReadString());
                                break;
                            case "Parameters":
                                ReadParameters(xmlTextReader, drillthrough.Parameters);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name)
                            return;
                        break;
                }
            }
        }

        /// <summary>
        /// Parameters are appended to the new action's collection through the
        /// ApplyParametersCollection overload of ReadParameters.
        /// </summary>
        private ApplyParametersAction ReadApplyParameters(XmlTextReader xmlTextReader)
        {
            var value = new ApplyParametersAction();
            var name = xmlTextReader.LocalName;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "Parameters":
                                ReadParameters(xmlTextReader, value.Parameters);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name) return value;
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// This overload is chosen by the collection type. It adds one ApplyParameter for each
        /// Parameter child and ignores other elements.
        /// </summary>
        protected void ReadParameters(XmlTextReader xmlTextReader, ApplyParametersCollection parameters)
        {
            var name = xmlTextReader.LocalName;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "Parameter":
                                parameters.Add(ReadApplyParameter(xmlTextReader));
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name)
                            return;
                        break;
                }
            }
        }

        /// <summary>
        /// The Name attribute is read before the empty-element check, so `&lt;Parameter
        /// Name="p"/&gt;` yields a parameter with only its name set.
        /// </summary>
        private ApplyParameter ReadApplyParameter(XmlTextReader xmlTextReader)
        {
            var value = new ApplyParameter();
            value.Name = xmlTextReader.GetAttribute("Name");
            var name = xmlTextReader.LocalName;
            if (xmlTextReader.IsEmptyElement) return value;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "Type":
                                // Enum.TryParse matches names case-insensitively. If the text does
                                // not match, the out value is the enum's default, and that default
                                // is still assigned to Type.
                                System.Enum.TryParse(xmlTextReader.ReadString(), true, out ApplyParameterType result);
                                value.Type = result;
                                break;
                            case "Value":
                                value.Value = ExpressionInfo.FromString(xmlTextReader.ReadString());
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name) return value;
                        break;
                }
            }

            return value;
        }

        protected SliceAction ReadSlice(XmlTextReader xmlTextReader)
        {
            var value = new SliceAction();
            var name = xmlTextReader.LocalName;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "Slicers":
                                ReadSlicers(xmlTextReader, value.Slicers);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name) return value;
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Overload for drillthrough parameters. It adds one Parameter for each Parameter child,
        /// read by ReadParameter.
        /// </summary>
        protected void ReadParameters(XmlTextReader xmlTextReader, ParameterCollection parameters)
        {
            var name = xmlTextReader.LocalName;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "Parameter":
                                parameters.Add(ReadParameter(xmlTextReader));
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name)
                            return;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the Name attribute, then Omit and Value children, until the matching end tag.
        /// </summary>
        protected Parameter ReadParameter(XmlTextReader xmlTextReader)
        {
            var value = new Parameter();
            value.Name = xmlTextReader.GetAttribute("Name");
            var name = xmlTextReader.LocalName;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "Omit":
                                value.Omit = ExpressionInfo.FromString(xmlTextReader.ReadString());
                                break;
                            case "Value":
                                value.Value = ExpressionInfo.FromString(xmlTextReader.ReadString());
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name) return value;
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Adds one slicer for each Slicer child until the end of the Slicers element.
        /// </summary>
        protected void ReadSlicers(XmlTextReader xmlTextReader, SlicersCollection slicers)
        {
            var name = xmlTextReader.LocalName;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "Slicer":
                                slicers.Add(ReadSlicer(xmlTextReader));
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name)
                            return;
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors ReadApplyParameter: the name comes first, a self-closing element returns at
        /// once, and unmatched Type text becomes the SliceType default.
        /// </summary>
        protected Slicer ReadSlicer(XmlTextReader xmlTextReader)
        {
            var value = new Slicer();
            value.Name = xmlTextReader.GetAttribute("Name");
            var name = xmlTextReader.LocalName;
            if (xmlTextReader.IsEmptyElement) return value;

            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlTextReader.LocalName)
                        {
                            case "Type":
                                System.Enum.TryParse(xmlTextReader.ReadString(), true, out SliceType result);
                                value.Type = result;
                                break;
                            case "Value":
                                value.Value = ExpressionInfo.FromString(xmlTextReader.ReadString());
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.LocalName == name) return value;
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Only records names, because the referenced items may not exist yet. Missing or empty
        /// Name attributes are skipped, and names from repeated ReportItems elements accumulate.
        /// </summary>
        protected void ReadReportItems(XmlTextReader xmlTextReader)
        {
            var name = xmlTextReader.LocalName;
            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlTextReader.LocalName == "ReportItemReference")
                        {
                            string itemName = xmlTextReader.GetAttribute("Name");
                            if (!string.IsNullOrEmpty(itemName))
                                _reportItemNames.Add(itemName);
                        }

                        break;

                    case XmlNodeType.EndElement:

                        if (xmlTextReader.LocalName == name)
                            return;

                        break;
                }
            }
        }

        /// <summary>
        /// Call this after the banded list can find the items named in the XML. Names it cannot
        /// find are dropped. An item with an undefined height, other than a Line, is stretched to
        /// the band bottom: for a band 1in high and an item at top 0.25in, the height becomes
        /// 0.75in.
        /// </summary>
        internal void InitializeReportItems()
        {
            foreach (var reportItemName in _reportItemNames)
            {
                if (reportItemName == null || reportItemName.Length <= 0)
                    continue;
                var item = _bandedList.FindReportItem(reportItemName);
                if (item == null)
                    continue;
                if (item.Height.IsUndefined && !(item is Line))
                    item.Height = Height - item.Top;
                _reportItems.Add(item);
            }
            // Emptying the pending list means a second call adds nothing more, unless new names
            // were read in between.
            _reportItemNames.Clear();
        }

        /// <summary>
        /// Owner that receives every change notification and resolves report item names.
        /// </summary>
        public BandedListComponent BandedListComponent { get { return _bandedList; } }
    }
}
