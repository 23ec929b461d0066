/*
 * A band of a banded list, holding its layout flags, background color, visibility, interactive
 * action and the report items placed on it, and saving them to and loading them from XML. Every
 * property setter stores the value and then calls UpdateCustomReportItemAndNotify on the owning
 * component, while SetHeight and SetName change state without that call. WriteXml wraps
 * WriteXmlProperties in an element named after the band and writes only values that differ from
 * the defaults. ReadXml hands each child element to ReadXmlProperty, whose nested readers each
 * consume input up to their own end tag. Report items are read as names only and become objects
 * when InitializeReportItems runs, so that call must follow ReadXml once the component can find
 * the items.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using ExprInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    /// <summary>
    /// Subclasses give the band's element name through the constructor and can add their own
    /// properties by overriding WriteXmlProperties and ReadXmlProperty.
    /// </summary>
    internal abstract class Band : IInteractiveReportItem
    {
        #region Private Fields

        private static readonly Length DefaultHeight = Length.Zero;
        private Length _height;
        private bool _keepTogether;
        private bool _canGrow;
        private bool _canShrink;
        private string _name;
        private Style _style;
        private readonly ReportItemCollection _reportItems;
        /// <summary>
        /// Names of report items read by ReadReportItems that are waiting to be resolved;
        /// InitializeReportItems turns them into entries of _reportItems and then empties this
        /// list.
        /// </summary>
        private readonly List<string> _reportItemNames;
        private readonly BandedListComponent _bandedList;
        private readonly string _bandName;
        private Action _action;
        /// <summary>
        /// Starts as the constant expression "False", the only value IsDefaultHidden accepts as
        /// default, so a new band writes no Visibility element.
        /// </summary>
        private ExprInfo _hidden = ExprInfo.FromString(bool.FalseString);
        private string _toggleItem = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// The starting values match what WriteXmlProperties leaves out: KeepTogether and CanGrow
        /// are written only when false, CanShrink only when true, so a new band writes none of the
        /// three.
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
        #endregion Constructors

        #region Public Properties

        public Action Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
                // Each setter calls the component after storing the new value, so the component
                // sees the band's state after the change.
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal string ToggleItem
        {
            get { return _toggleItem; }
            set
            {
                _toggleItem = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal ExprInfo Hidden
        {
            get { return _hidden; }
            set
            {
                _hidden = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal Length Height
        {
            get { return _height; }
            set
            {
                // Setting the property goes through SetHeight and then notifies, while a direct
                // SetHeight call updates the height without notifying the component.
                SetHeight(value);
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal void SetHeight(Length height)
        {
            _height = height;
        }

        internal bool KeepTogether
        {
            get { return _keepTogether; }
            set
            {
                _keepTogether = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal bool CanGrow
        {
            get { return _canGrow; }
            set
            {
                _canGrow = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal bool CanShrink
        {
            get { return _canShrink; }
            set
            {
                _canShrink = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }

        internal string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// This does not notify the component, and the name is not among the values
        /// WriteXmlProperties writes.
        /// </summary>
        internal void SetName(string value)
        {
            _name = value;
        }

        internal ReportItemCollection ReportItems
        {
            get { return _reportItems; }
        }

        public Style Style
        {
            get { return _style; }
            set
            {
                _style = value;
                _bandedList.UpdateCustomReportItemAndNotify();
            }
        }
        #endregion Public Properties

        #region ReadXml/WriteXml Methods

        /// <summary>
        /// Writes each value only when it differs from its default, so a band with all defaults
        /// writes no child elements apart from Style, which is written whenever it is not null.
        /// </summary>
        protected virtual void WriteXmlProperties(XmlWriter writer)
        {
            // A height is written only when it is both defined and valid; otherwise nothing is
            // written and a reload keeps the default of zero.
            if (!Height.IsUndefined)
            {
                if (Height.IsValid)
                {
                    writer.WriteElementString(nameof(Height), Height.ToString());
                }
            }
            if (!KeepTogether)
            {
                writer.WriteElementString(nameof(KeepTogether), XmlConvert.ToString(KeepTogether));
            }
            if (!CanGrow)
            {
                writer.WriteElementString(nameof(CanGrow), XmlConvert.ToString(CanGrow));
            }
            if (CanShrink)
            {
                writer.WriteElementString(nameof(CanShrink), XmlConvert.ToString(CanShrink));
            }

            // Items are stored only as references by name; ReadReportItems reads these back into
            // _reportItemNames rather than into ReportItems.
            if (ReportItems != null && ReportItems.Count > 0)
            {
                writer.WriteStartElement(nameof(ReportItems));
                foreach (var reportItem in ReportItems)
                {
                    writer.WriteStartElement("ReportItemReference");
                    writer.WriteAttributeString("Name", reportItem.Name);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // Only BackgroundColor goes into the Style element, and ReadStyle reads back only that
            // member, so any other style setting is lost when the band is saved and reloaded.
            if (Style != null)
            {
                writer.WriteStartElement(nameof(Style));
                writer.WriteElementString(nameof(Style.BackgroundColor), Style.BackgroundColor);
                writer.WriteEndElement();
            }
            // The Visibility wrapper is written only when at least one of its two children will be
            // written, so an empty Visibility element is never produced here.
            if (!IsDefaultHidden || !IsDefaultToggleItem)
            {
                writer.WriteStartElement("Visibility");
                if (!IsDefaultHidden)
                {
                    writer.WriteStartElement(nameof(Hidden));
                    writer.WriteString(Hidden.ToString());
                    writer.WriteEndElement();
                }
                if (!IsDefaultToggleItem)
                {
                    writer.WriteStartElement(nameof(ToggleItem));
                    writer.WriteString(ToggleItem);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // An Action element is written only when at least one of its five parts is set. A null
            // Slice or ApplyParameters makes the lifted comparison "> 0" false, so a missing part
            // counts as unset. WriteXmlAction repeats each check when it decides which parts to
            // write.
            if (!Action.BookmarkLink.IsEmptyString
                || !Action.Hyperlink.IsEmptyString
                || !Action.Drillthrough.ReportName.IsEmptyString
                || Action.Slice?.Slicers?.Count > 0
                || Action.ApplyParameters?.Parameters?.Count > 0)
            {
                WriteXmlAction(writer, Action);
            }
        }

        /// <summary>
        /// Parts are written in this order: BookmarkLink, Drillthrough, Hyperlink, Slice,
        /// ApplyParameters. Each part is written only when it is set.
        /// </summary>
        protected void WriteXmlAction(XmlWriter writer, Action action)
        {
            writer.WriteStartElement(nameof(Action));
            if (!action.BookmarkLink.IsEmptyString)
                writer.WriteElementString(nameof(action.BookmarkLink), action.BookmarkLink.ToString());
            if (!action.Drillthrough.ReportName.IsEmptyString)
                WriteXmlDrillthrough(writer, action.Drillthrough);
            if (!action.Hyperlink.IsEmptyString)
                writer.WriteElementString(nameof(action.Hyperlink), action.Hyperlink.ToString());
            if (action.Slice?.Slicers?.Count > 0)
                WriteXmlSlice(writer, action.Slice);
            if (action.ApplyParameters?.Parameters?.Count > 0)
                WriteXmlApplyParameters(writer, action.ApplyParameters);
            writer.WriteEndElement();
        }

        protected void WriteXmlApplyParameters(XmlWriter writer, ApplyParametersAction applyParams)
        {
            writer.WriteStartElement("ApplyParameters");
            writer.WriteStartElement("Parameters");
            foreach (var applyParam in applyParams.Parameters)
            {
                writer.WriteStartElement("Parameter");
                writer.WriteAttributeString("Name", applyParam.Name);
                // Value is left out when it equals the empty expression, and Type is left out when
                // it is the enum's default, which is also the value ReadApplyParameter uses for
                // missing or unparseable text, so reading back gives the same type.
                if (applyParam.Value != ExprInfo.EmptyString)
                    writer.WriteElementString(nameof(applyParam.Value), applyParam.Value);
                if (applyParam.Type != default)
                    writer.WriteElementString(nameof(applyParam.Type), applyParam.Type.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        protected void WriteXmlDrillthrough(XmlWriter writer, Drillthrough drillthrough)
        {
            writer.WriteStartElement("Drillthrough");
            if (drillthrough.Parameters != null && drillthrough.Parameters.Count > 0)
            {
                // The Parameters block depends only on the first parameter's name: if that name is
                // empty, no parameter is written, whatever names the others have.
                if (drillthrough.Parameters[0].Name.Length > 0)
                {
                    writer.WriteStartElement("Parameters");
                    foreach (var p in drillthrough.Parameters)
                    {
                        writer.WriteStartElement("Parameter");
                        writer.WriteAttributeString("Name", p.Name);
                        // Omit is written only when it is non-empty and is not "False" in any
                        // letter case, so an Omit of "false" is dropped and the reloaded parameter
                        // keeps Parameter's own default.
                        if (p.Omit.Expression.Length > 0 && !string.Equals(p.Omit.Expression, bool.FalseString, StringComparison.InvariantCultureIgnoreCase))
                            writer.WriteElementString("Omit", p.Omit);
                        // Unlike Omit, Value is written for every parameter, as empty text when
                        // the expression is empty.
                        writer.WriteElementString("Value", (p.Value != ExprInfo.EmptyString) ? p.Value : "");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            // ReportName is written without a check here because the caller writes Drillthrough
            // only when ReportName is not empty.
            writer.WriteElementString("ReportName", drillthrough.ReportName.ToString());
            writer.WriteEndElement();
        }

        protected void WriteXmlSlice(XmlWriter writer, SliceAction slice)
        {
            writer.WriteStartElement("Slice");
            writer.WriteStartElement("Slicers");
            foreach (var slicer in slice.Slicers)
            {
                writer.WriteStartElement("Slicer");
                writer.WriteAttributeString("Name", slicer.Name);
                if (slicer.Value != ExprInfo.EmptyString)
                    writer.WriteElementString(nameof(slicer.Value), slicer.Value);
                if (slicer.Type != default)
                    writer.WriteElementString(nameof(slicer.Type), slicer.Type.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// A non-constant expression never counts as default. A constant counts as default only
        /// when its text is "False" in any case, so "false" and "FALSE" are default and "True" is
        /// not.
        /// </summary>
        private bool IsDefaultHidden
        {
            get
            {
                var ei = Hidden;
                if (!ei.IsConstant)
                {
                    return false;
                }
                if (string.Compare(ei.Expression, bool.FalseString, true) != 0)
                {
                    return false;
                }
                return true;
            }
        }

        private bool IsDefaultToggleItem
        {
            get
            {
                return string.IsNullOrEmpty(ToggleItem);
            }
        }
        /// <summary>
        /// The wrapper element takes the name given to the constructor, and ReadXml stops at the
        /// end tag with that same name.
        /// </summary>
        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(_bandName);
            WriteXmlProperties(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Unknown element names are ignored. Values go through the property setters, so each value
        /// read notifies the component. Convert.ToBoolean accepts "true" and "false" in any letter
        /// case, which covers the lowercase text XmlConvert.ToString writes, but it throws
        /// FormatException on other text such as "1".
        /// </summary>
        protected virtual void ReadXmlProperty(XmlTextReader reader)
        {
            switch (reader.LocalName)
            {
                case nameof(KeepTogether):
                    KeepTogether = Convert.ToBoolean(reader.ReadString());
                    break;
                case nameof(Height):
                    Height = new Length(reader.ReadString());
                    break;
                case nameof(CanGrow):
                    CanGrow = Convert.ToBoolean(reader.ReadString());
                    break;
                case nameof(CanShrink):
                    CanShrink = Convert.ToBoolean(reader.ReadString());
                    break;
                case nameof(ReportItems):
                    ReadReportItems(reader);
                    break;
                case nameof(Style):
                    Style = ReadStyle(reader);
                    break;
                case "Visibility":
                    ReadVisibility(reader);
                    break;
                case nameof(Action):
                    Action = ReadAction(reader);
                    break;
            }
        }

        /// <summary>
        /// Expects the reader on the band's start element. An empty element has no end tag to wait
        /// for, so it returns at once. Otherwise each element found before the band's end tag goes
        /// to ReadXmlProperty; the nested readers move the reader to the end of their own element,
        /// so the loop continues after it.
        /// </summary>
        internal void ReadXml(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
                return;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    ReadXmlProperty(reader);
                    continue;
                }
                if (reader.NodeType == XmlNodeType.EndElement && _bandName == reader.LocalName)
                    break;
            }
        }

        /// <summary>
        /// All nested readers share this loop: read forward, skip nodes that are not elements, and
        /// stop at the end tag whose name matches the element the reader was on when the method
        /// began. Elements without a handler are passed over, and their children are still visited
        /// by the same loop.
        /// </summary>
        protected Style ReadStyle(XmlTextReader reader)
        {
            var style = new Style();
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                if (reader.LocalName == nameof(Style.BackgroundColor))
                {
                    // Style values are set on a new Style, which the caller then assigns through
                    // the Style setter, so the band's old Style object is replaced rather than
                    // changed.
                    style.BackgroundColor = reader.ReadString();
                }
            }
            return style;
        }

        /// <summary>
        /// Hidden and ToggleItem are assigned through their setters, so each one read sends its own
        /// notification to the component.
        /// </summary>
        private void ReadVisibility(XmlTextReader reader)
        {
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                switch (reader.LocalName)
                {
                    case nameof(Hidden):
                        Hidden = ExprInfo.FromString(reader.ReadString());
                        break;
                    case nameof(ToggleItem):
                        ToggleItem = reader.ReadString();
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new Action rather than changing the current one; ReadXmlProperty assigns the
        /// result through the Action setter, so parts missing from the XML come back with Action's
        /// defaults.
        /// </summary>
        protected Action ReadAction(XmlTextReader reader)
        {
            var action = new Action();
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                switch (reader.LocalName)
                {
                    case nameof(action.BookmarkLink):
                        action.BookmarkLink = ExprInfo.FromString(reader.ReadString());
                        break;
                    // The drillthrough is filled in place on the instance the new Action already
                    // holds, while Slice and ApplyParameters are replaced with newly read objects.
                    case nameof(Drillthrough):
                        ReadDrillthrough(reader, action.Drillthrough);
                        break;
                    case nameof(action.Hyperlink):
                        action.Hyperlink = ExprInfo.FromString(reader.ReadString());
                        break;
                    case "Slice":
                        action.Slice = ReadSlice(reader);
                        break;
                    case "ApplyParameters":
                        action.ApplyParameters = ReadApplyParameters(reader);
                        break;
                }
            }
            return action;
        }

        protected void ReadDrillthrough(XmlTextReader reader, Drillthrough drillthrough)
        {
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                switch (reader.LocalName)
                {
                    case nameof(drillthrough.ReportName):
                        drillthrough.ReportName = ExprInfo.FromString(reader.ReadString());
                        break;
                    case nameof(drillthrough.Parameters):
                        // Drillthrough.Parameters is a ParameterCollection, so this calls the
                        // overload that reads Omit and Value through ReadParameter.
                        ReadParameters(reader, drillthrough.Parameters);
                        break;
                }
            }
        }

        private ApplyParametersAction ReadApplyParameters(XmlTextReader reader)
        {
            var applyParams = new ApplyParametersAction();
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                // Only a Parameters child is read; any other child of ApplyParameters is skipped.
                if (reader.LocalName == nameof(applyParams.Parameters))
                    ReadParameters(reader, applyParams.Parameters);
            }
            return applyParams;
        }

        /// <summary>
        /// This overload is for apply-parameter lists and differs from the ParameterCollection
        /// overload only in the item type it reads.
        /// </summary>
        protected void ReadParameters(XmlTextReader reader, ApplyParametersCollection parameters)
        {
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                if (reader.LocalName == "Parameter")
                    parameters.Add(ReadApplyParameter(reader));
            }
        }

        private ApplyParameter ReadApplyParameter(XmlTextReader reader)
        {
            // GetAttribute returns null when the Name attribute is missing, so the parameter is
            // then added with a null name.
            var parameter = new ApplyParameter() { Name = reader.GetAttribute("Name") };
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                switch (reader.LocalName)
                {
                    case "Type":
                        // Text that does not match an enum name, in any letter case, becomes the
                        // default value, the same value WriteXmlApplyParameters leaves out.
                        parameter.Type = Enum.TryParse<ApplyParameterType>(reader.ReadString(), ignoreCase: true, out var paramType) ? paramType : default;
                        break;
                    case "Value":
                        parameter.Value = ExprInfo.FromString(reader.ReadString());
                        break;
                }
            }
            return parameter;
        }

        protected SliceAction ReadSlice(XmlTextReader reader)
        {
            var action = new SliceAction();
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                if (reader.LocalName == "Slicers")
                    ReadSlicers(reader, action.Slicers);
            }
            return action;
        }

        /// <summary>
        /// Reads drillthrough parameters. Each Parameter element adds one entry, so duplicate names
        /// in the XML give duplicate entries.
        /// </summary>
        protected void ReadParameters(XmlTextReader reader, ParameterCollection parameters)
        {
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                if (reader.LocalName == "Parameter")
                    parameters.Add(ReadParameter(reader));
            }
        }

        protected Parameter ReadParameter(XmlTextReader reader)
        {
            var parameter = new Parameter();
            parameter.Name = reader.GetAttribute("Name");
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                switch (reader.LocalName)
                {
                    case "Omit":
                        parameter.Omit = ExprInfo.FromString(reader.ReadString());
                        break;
                    case "Value":
                        parameter.Value = ExprInfo.FromString(reader.ReadString());
                        break;
                }
            }
            return parameter;
        }

        protected void ReadSlicers(XmlTextReader reader, SlicersCollection slicers)
        {
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                if (reader.LocalName == "Slicer")
                    slicers.Add(ReadSlicer(reader));
            }
        }

        protected Slicer ReadSlicer(XmlTextReader reader)
        {
            var slicer = new Slicer();
            slicer.Name = reader.GetAttribute("Name");
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                switch (reader.LocalName)
                {
                    case "Type":
                        // As with apply parameters, an unknown slice type falls back to the enum
                        // default, which WriteXmlSlice then leaves out on the next save.
                        slicer.Type = Enum.TryParse<SliceType>(reader.ReadString(), ignoreCase: true, out var sliceType) ? sliceType : default;
                        break;
                    case "Value":
                        slicer.Value = ExprInfo.FromString(reader.ReadString());
                        break;
                }
            }
            return slicer;
        }

        /// <summary>
        /// Only names are collected here, because the band cannot yet look items up; references
        /// with a missing or empty Name attribute are skipped.
        /// </summary>
        protected void ReadReportItems(XmlTextReader reader)
        {
            var localName = reader.LocalName;
            while (reader.Read())
            {
                var type = reader.NodeType;
                if (type != XmlNodeType.Element)
                {
                    if (type == XmlNodeType.EndElement && reader.LocalName == localName)
                        break;
                    continue;
                }
                if (reader.LocalName != "ReportItemReference")
                    continue;
                string name = reader.GetAttribute("Name");
                if (!string.IsNullOrEmpty(name))
                {
                    _reportItemNames.Add(name);
                }
            }
        }

        /// <summary>
        /// Looks up each pending name through the component, and drops any name it cannot find
        /// without an error. An item with an undefined height, unless it is a Line, gets the band
        /// height minus its Top; for example, a 1in band and an item at 0.25in give the item a
        /// height of 0.75in.
        /// </summary>
        internal void InitializeReportItems()
        {
            foreach (var name in _reportItemNames)
            {
                if (name?.Length > 0)
                {
                    ReportItem reportItem = _bandedList.FindReportItem(name);
                    if (reportItem != null)
                    {
                        if (reportItem.Height.IsUndefined && !(reportItem is Line))
                        {
                            reportItem.Height = Height - reportItem.Top;
                        }
                        _reportItems.Add(reportItem);
                    }
                }
            }
            // Clearing the list means a second call adds nothing more unless another read has
            // collected new names.
            _reportItemNames.Clear();
        }

        #endregion ReadXml/WriteXml Methods

        public BandedListComponent BandedListComponent => _bandedList;
    }
}
