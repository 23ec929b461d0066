/*
 * Reads a TableOfContents report item from RDL XML into the model and writes it back out. The
 * constructor builds two name tables whose extension names, such as MaxLevel, Levels, Level,
 * LayerName and the level children, get a namespace depending on manager.IsArNamespace.
 * ReadElement runs one action per known child element and hands each Level to ReadLevel. Values
 * read from the elements MaxLevel, Label, LeadingChar and TextIndent are held in locals and copied
 * into Style only after all children are read. WriteElement and WriteLevel emit the element with
 * defaults left out, and none of those four values is written as an element of its own.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using GrapeCity.ActiveReports.Rdl;
    using PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    /// <summary>
    /// The base constructor gets the local element name "TableOfContents"; the manager also
    /// supplies the namespace flag used by both name tables.
    /// </summary>
    internal sealed class TableOfContentsSerializer : ElementReader<TableOfContents>
    {
        /// <summary>
        /// Name tables are built once per serializer; their instance properties build the qualified
        /// XName again on each access.
        /// </summary>
        private readonly TableOfContentsNames names;
        private readonly TableOfContentsLevelNames levelNames;

        public TableOfContentsSerializer(ImportManager manager)
            : base(manager,
                "TableOfContents")
        {
            // IsArNamespace is passed as withoutNamespaces, so when it is true the extension names
            // are plain local names; otherwise they sit in the RdlExtension namespace.
            names = new TableOfContentsNames(manager.IsArNamespace);
            levelNames = new TableOfContentsLevelNames(manager.IsArNamespace);
        }

        /// <summary>
        /// Outside the AR namespace the element is written with the "dd" prefix; this must stay in
        /// step with ElementNamespace so the prefix binds to the RdlExtension URI.
        /// </summary>
        public override string ElementPrefix
        {
            get
            {
                if (!LegacyReportState.IsArNamespace)
                {
                    return "dd";
                }

                return base.ElementPrefix;
            }
        }

        /// <summary>
        /// Pairs with ElementPrefix: the same LegacyReportState test picks either the RdlExtension
        /// URI or the base NamespaceURI.
        /// </summary>
        public override string ElementNamespace
        {
            get
            {
                if (!LegacyReportState.IsArNamespace)
                {
                    return LegacyReportState.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension);
                }

                return NamespaceURI;
            }
        }

        #region Add Name attribute on element TableOfContents
        private static void ReadNameAttribute(XmlReader reader, TableOfContents element)
        {
            // XmlReader.GetAttribute returns null when the attribute is missing, so Name is then
            // set to null rather than kept.
            element.Name = reader.GetAttribute(TableOfContentsNames.Name.LocalName);
        }
        #endregion

        #region Write defined attribute: Name
        private static void WriteNameAttribute(XmlWriter writer, TableOfContents element)
        {
            // The predicate passed with each value marks the default that is left out; here an
            // empty Name writes no attribute.
            WriteAttribute(writer, TableOfContentsNames.Name, element.Name, IsEmptyString);
        }
        #endregion

        /// <summary>
        /// Read all the child elements and attributes of tableOfContents element from xml
        /// </summary>
        /// <param name="reader">Xml Reader</param>
        /// <param name="element">TableOfContents element</param>
        protected override void ReadElement(RdlXmlReader reader, TableOfContents element)
        {
            // MaxLevel is held here because the Style action replaces element.Style as a whole;
            // setting it on Style at once would be lost whenever the Style element comes after
            // MaxLevel.
            ExpressionInfo maxLevel = null;

            // Levels is cleared first because ReadTable adds into the existing collection; without
            // this, reading into a reused element would append duplicate levels.
            element.Levels.Clear();

            if (reader.HasAttributes)
            {
                ReadNameAttribute(reader, element);
            }

            // Each child element found under the TableOfContents element runs the action whose key
            // matches its XName. Keys mix plain static names with namespaced instance names: with
            // IsArNamespace false, Left matches plain "Left" but MaxLevel matches only MaxLevel in
            // the RdlExtension namespace. The Levels action casts the parser back to this class to
            // reach the private ReadLevel, and CustomProperties uses AddRange, so repeated
            // elements accumulate instead of replacing.
            ReadElements(
                reader,
                names.ElementName,
                new Dictionary<XName, System.Action>
                {
                    { TableOfContentsNames.Left, (() => element.Left = (Length)ReadValue<string>(reader)) },
                    { TableOfContentsNames.Top, (() => element.Top = (Length)ReadValue<string>(reader)) },
                    { TableOfContentsNames.Width, (() => element.Width = (Length)ReadValue<string>(reader)) },
                    { TableOfContentsNames.Height, (() => element.Height = (Length)ReadValue<string>(reader)) },
                    { TableOfContentsNames.Bookmark, (() => element.Bookmark = (ExpressionInfo)ReadValue<string>(reader)) },
                    { TableOfContentsNames.ToolTip, (() => element.ToolTip = (ExpressionInfo)ReadValue<string>(reader)) },
                    { TableOfContentsNames.DataElementName, (() => element.DataElementName = ReadValue<string>(reader)) },
                    { TableOfContentsNames.DataElementOutput, (() => element.DataElementOutput = ReadValue<DataElementOutput>(reader)) },
                    { TableOfContentsNames.ZIndex, (() => element.ZIndex = ReadValue<int>(reader)) },
                    { TableOfContentsNames.Label, (() => element.Label = (ExpressionInfo)ReadValue<string>(reader)) },
                    { TableOfContentsNames.LinkToChild, (() => element.LinkToChild = ReadValue<string>(reader)) },
                    {
                        names.Levels,
                        (() => ReadTable(reader, element.Levels, names.Level,
                             (rdr, parser) => ((TableOfContentsSerializer)parser).ReadLevel(rdr, names.Level), false))
                    },
                    { names.MaxLevel, (() => maxLevel = (ExpressionInfo)ReadValue<string>(reader)) },
                    { TableOfContentsNames.FixedHeight, (() => element.FixedHeight = (Length)ReadValue<string>(reader)) },
                    { TableOfContentsNames.OverflowName, (() => element.OverflowName = ReadValue<string>(reader)) },
                    { TableOfContentsNames.PageBreakAtStart, (() => element.PageBreakAtStart = ReadValue<bool>(reader)) },
                    { TableOfContentsNames.PageBreakAtEnd, (() => element.PageBreakAtEnd = ReadValue<bool>(reader)) },
                    { TableOfContentsNames.NewPage, (() => element.NewPage = ReadValue<StartNewPage>(reader)) },
                    { names.LayerName, (() => element.LayerName = ReadValue<string>(reader)) },
                    { TableOfContentsNames.Style, (() => element.Style = ReadValue<Style>(TableOfContentsNames.Style.LocalName, reader)) },
                    { TableOfContentsNames.Visibility, (() => element.Visibility = ReadValue<Visibility>(TableOfContentsNames.Visibility.LocalName, reader)) },
                    { TableOfContentsNames.Action, (() => element.Action = ReadValue<GrapeCity.ActiveReports.PageReportModel.Action>(TableOfContentsNames.Action.LocalName, reader)) },
                    { TableOfContentsNames.Custom, (() => element.Custom = ReadValue<Custom>(TableOfContentsNames.Custom.LocalName, reader)) },
                    { TableOfContentsNames.CustomProperties, (() => element.CustomProperties.AddRange(ReadValue<CustomPropertyDefinitionCollection>(TableOfContentsNames.CustomProperties.LocalName, reader))) }

                });

            // The cast makes the comparison use ExpressionInfo's equality; the value is applied
            // only when a MaxLevel element was present. It relies on element.Style being non-null
            // at this point, whether it came from the read or from the model's default.
            if (maxLevel != (ExpressionInfo)null)
            {
                element.Style.MaxLevel = maxLevel;
            }
        }


        /// <summary>
        /// Serialize TableOfContents element
        /// </summary>
        /// <param name="writer">Xml writer setting</param>
        /// <param name="element">TableOfContents element</param>
        protected override void WriteElement(XmlWriter writer, TableOfContents element)
        {
            // WriteCompleteElement opens the element with the chosen prefix and name, runs the
            // callback to write attributes and children, then closes it; the Name attribute must
            // come first because attributes have to be written before any child element.
            WriteCompleteElement(writer, ElementPrefix, names.ElementName, element, instance =>
            {
                TableOfContentsSerializer.WriteNameAttribute(writer, instance);
                WriteValue(writer, TableOfContentsNames.Left, instance.Left, IsEmptyLength);
                WriteValue(writer, TableOfContentsNames.Top, instance.Top, IsEmptyLength);
                WriteValue(writer, TableOfContentsNames.Width, instance.Width, IsEmptyLength);
                WriteValue(writer, TableOfContentsNames.Height, instance.Height, IsEmptyLength);
                WriteValue(writer, TableOfContentsNames.Bookmark, instance.Bookmark, IsEmptyExpression);
                WriteValue(writer, TableOfContentsNames.ToolTip, instance.ToolTip, IsEmptyExpression);
                WriteValue(writer, TableOfContentsNames.DataElementName, instance.DataElementName, IsEmptyString);
                // Defaults that produce no element: DataElementOutput Auto, ZIndex 0, page breaks
                // false, NewPage Next and LayerName "default"; a TableOfContents with ZIndex 0,
                // for example, writes no ZIndex element.
                WriteValue(writer, TableOfContentsNames.DataElementOutput, instance.DataElementOutput, IsEqualTo(DataElementOutput.Auto));
                WriteValue(writer, TableOfContentsNames.ZIndex, instance.ZIndex, IsEqualTo(0));
                WriteValue(writer, TableOfContentsNames.Label, instance.Label, IsEmptyExpression);
                WriteValue(writer, TableOfContentsNames.LinkToChild, instance.LinkToChild, IsEmptyString);

                // Each entry of Levels goes to WriteLevel under the Level name; both names come
                // from the instance table, so they carry the namespace when one is in use.
                WriteList(writer, names.Levels, instance.Levels, (idx => WriteLevel(writer, names.Level, idx)));

                WriteValue(writer, TableOfContentsNames.FixedHeight, instance.FixedHeight, IsEmptyLength);
                WriteValue(writer, TableOfContentsNames.OverflowName, instance.OverflowName, IsEmptyString);
                WriteValue(writer, TableOfContentsNames.PageBreakAtStart, instance.PageBreakAtStart, IsEqualTo(false));
                WriteValue(writer, TableOfContentsNames.PageBreakAtEnd, instance.PageBreakAtEnd, IsEqualTo(false));
                WriteValue(writer, TableOfContentsNames.NewPage, instance.NewPage, IsEqualTo(StartNewPage.Next));
                WriteValue(writer, names.LayerName, instance.LayerName, IsEqualTo("default"));

                // Style, Visibility and Action are written only when set. Custom also needs
                // non-empty InnerXML, and CustomProperties needs at least one entry.
                if (instance.Style != null)
                {
                    base.WriteElement(instance.Style, TableOfContentsNames.Style.LocalName, writer);
                }
                if (instance.Visibility != null)
                {
                    base.WriteElement(instance.Visibility, TableOfContentsNames.Visibility.LocalName, writer);
                }
                if (instance.Action != null)
                {
                    base.WriteElement(instance.Action, TableOfContentsNames.Action.LocalName, writer);
                }
                if ((instance.Custom != null) && (instance.Custom.InnerXML.Length > 0))
                {
                    base.WriteElement(instance.Custom, TableOfContentsNames.Custom.LocalName, writer);
                }
                if (instance.CustomProperties.Count > 0)
                {
                    base.WriteElement(instance.CustomProperties, TableOfContentsNames.CustomProperties.LocalName, writer);
                }
            });
        }

        /// <summary>
        /// Builds a single level from a Level element; containerName is the qualified Level name
        /// from the caller, used to find the end of the element.
        /// </summary>
        private TableOfContentsLevel ReadLevel(
            RdlXmlReader reader,
             XName containerName)
        {
            ExpressionInfo label = null;
            ExpressionInfo leadingChar = null;
            // The null string converted to Length is the marker for "no TextIndent element read",
            // compared again below.
            Length textIndent = (Length)(string)null;

            // A new level is created for each element, so no state carries over between levels.
            var level = new TableOfContentsLevel();

            if (reader.HasAttributes)
            {
                level.Name = reader.GetAttribute(TableOfContentsLevelNames.Name.LocalName);
            }

            // Label, LeadingChar and TextIndent are held in locals for the same reason as
            // MaxLevel: the Style action replaces level.Style, which would drop values set on it
            // earlier.
            ReadElements(
                reader,
                containerName,
                new Dictionary<XName, System.Action>
                {
                    { levelNames.Label, (() => label = (ExpressionInfo)ReadValue<string>(reader)) },
                    { levelNames.LeadingChar, (() => leadingChar = (ExpressionInfo)ReadValue<string>(reader)) },
                    { levelNames.DataElementName, (() => level.DataElementName = ReadValue<string>(reader)) },
                    { levelNames.TextIndent, (() => textIndent = (Length)ReadValue<string>(reader)) },
                    { TableOfContentsLevelNames.Style, (() => level.Style = ReadValue<Style>(TableOfContentsLevelNames.Style.LocalName, reader)) }
                });

            // Each held value is copied into the level's Style only when its element was present,
            // which needs level.Style to be non-null here.
            if (label != (ExpressionInfo)null)
            {
                level.Style.LabelExpression = label;
            }

            if (leadingChar != (ExpressionInfo)null)
            {
                level.Style.LeadingChar = leadingChar;
            }

            if (textIndent != (Length)(string)null)
            {
                // Style.TextIndent holds an expression, so the read Length is turned back into its
                // string form and wrapped as an ExpressionInfo.
                level.Style.TextIndent = (ExpressionInfo)textIndent.ToString();
            }

            return level;
        }

        private void WriteLevel(XmlWriter writer, XName containerName, TableOfContentsLevel level)
        {
            // The method group WriteLevelContent fits the callback that receives the writer, the
            // level and the parser.
            WriteCompleteElement(writer, containerName, level, WriteLevelContent);
        }

        private void WriteLevelContent(XmlWriter writer, TableOfContentsLevel level, ElementReader<TableOfContents> parser)
        {
            // Only Name, DataElementName and Style are written for a level; Label, LeadingChar and
            // TextIndent have no elements of their own on output.
            WriteAttribute(writer, TableOfContentsLevelNames.Name, level.Name, IsEmptyString);
            WriteValue(writer, levelNames.DataElementName, level.DataElementName, IsEmptyString);
            if (level.Style != null)
            {
                // The Style element uses the local name "Style", which is the same in both name
                // tables.
                parser.WriteElement(level.Style, TableOfContentsNames.Style.LocalName, writer);
            }
        }

        /// <summary>
        /// Holds the XNames for the TableOfContents element: instance properties apply the chosen
        /// namespace, while static fields are always in no namespace.
        /// </summary>
        private class TableOfContentsNames
        {
            private readonly XNamespace nms;

            public TableOfContentsNames(bool withoutNamespaces)
            {
                // XNamespace.Get gives the RdlExtension namespace; replacing it with the empty
                // string gives the no-namespace value, so for example Levels becomes plain
                // "Levels".
                nms = XNamespace.Get(NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.RdlExtension));
                if (withoutNamespaces)
                {
                    nms = string.Empty;
                }
            }

            public XName LayerName
            {
                get { return nms + "LayerName"; }
            }

            public XName ElementName
            {
                get { return nms + "TableOfContents"; }
            }

            public XName MaxLevel
            {
                get { return nms + "MaxLevel"; }
            }

            public XName Levels
            {
                get { return nms + "Levels"; }
            }

            public XName Level
            {
                get { return nms + "Level"; }
            }

            public static readonly XName Name = "Name";
            public static readonly XName Style = "Style";
            public static readonly XName Left = "Left";
            public static readonly XName Top = "Top";
            public static readonly XName Width = "Width";
            public static readonly XName Height = "Height";
            public static readonly XName Bookmark = "Bookmark";
            public static readonly XName ToolTip = "ToolTip";
            public static readonly XName DataElementName = "DataElementName";
            public static readonly XName DataElementOutput = "DataElementOutput";
            public static readonly XName ZIndex = "ZIndex";
            public static readonly XName Label = "Label";
            public static readonly XName LinkToChild = "LinkToChild";
            public static readonly XName RepeatWith = "RepeatWith";
            public static readonly XName Visibility = "Visibility";
            public static readonly XName Action = "Action";
            public static readonly XName Custom = "Custom";
            public static readonly XName CustomProperties = "CustomProperties";
            public static readonly XName FixedHeight = "FixedHeight";
            public static readonly XName OverflowName = "OverflowName";
            public static readonly XName PageBreakAtStart = "PageBreakAtStart";
            public static readonly XName PageBreakAtEnd = "PageBreakAtEnd";
            public static readonly XName NewPage = "NewPage";
        }


        /// <summary>
        /// Same pattern for Level children: Label, LeadingChar, DataElementName and TextIndent take
        /// the chosen namespace, while Name and Style are always plain.
        /// </summary>
        private class TableOfContentsLevelNames
        {
            private readonly XNamespace nms;

            public TableOfContentsLevelNames(bool withoutNamespaces)
            {
                // Built the same way as in TableOfContentsNames, so with the same flag both tables
                // agree on whether names are qualified.
                nms = XNamespace.Get(NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.RdlExtension));
                if (withoutNamespaces)
                {
                    nms = string.Empty;
                }
            }

            public XName Label
            {
                get { return nms + "Label"; }
            }

            public XName LeadingChar
            {
                get { return nms + "LeadingChar"; }
            }

            public XName DataElementName
            {
                get { return nms + "DataElementName"; }
            }

            public XName TextIndent
            {
                get { return nms + "TextIndent"; }
            }

            public static readonly XName Name = "Name";
            public static readonly XName Style = "Style";
        }
    }
}
