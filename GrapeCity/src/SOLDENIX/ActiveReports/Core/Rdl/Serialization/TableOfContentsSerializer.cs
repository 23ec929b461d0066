/*
 * Reads and writes a table-of-contents report item and its levels as RDL XML. Two nested name
 * holders supply element names: some names are always unqualified, and the rest carry the RDL
 * extension namespace unless the context uses the AR namespace, in which case they are unqualified
 * too. Reading maps each child element name to an action that fills the model. A few values are
 * held in locals and copied into the Style objects only after all children are read. Writing emits
 * each property only when it differs from its empty or default value, with levels written through
 * WriteElement and read through ReadTableOfContentsLevel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class TableOfContentsSerializer : ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.TableOfContents>
	{
		/// <summary>
		/// Holds element names for the table of contents: the static names are always unqualified,
		/// while the instance properties build names in whatever namespace the constructor settled
		/// on.
		/// </summary>
		class TableOfContentsNames
		{
			/// <summary>
			/// Starts as the RDL extension namespace; the constructor may replace it with the empty
			/// namespace, after which every instance property returns a plain local name.
			/// </summary>
			private readonly XNamespace tableOfContentsNS = XNamespace.Get(ReportSchemas.GetRdlNamespaceUri(GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.RdlExtension));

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

			/// <summary>
			/// Passing true makes the instance properties unqualified, e.g. MaxLevel becomes just
			/// "MaxLevel" instead of "MaxLevel" in the extension namespace.
			/// </summary>
			public TableOfContentsNames(bool withoutNamespaces)
			{
				if (withoutNamespaces)
				{
					tableOfContentsNS = string.Empty;
				}
			}

			public XName LayerName
			{
				get { return tableOfContentsNS + "LayerName"; }
			}

			public XName ElementName
			{
				get
				{
					return tableOfContentsNS + "TableOfContents";
				}
			}

			public XName MaxLevel
			{
				get { return tableOfContentsNS + "MaxLevel"; }
			}

			public XName Levels
			{
				get { return tableOfContentsNS + "Levels"; }
			}

			public XName Level
			{
				get { return tableOfContentsNS + "Level"; }
			}
		}

		/// <summary>
		/// Same scheme for the children of a level: Name and Style are always unqualified, while
		/// Label, LeadingChar, DataElementName and TextIndent follow the namespace choice.
		/// </summary>
		class TableOfContentsLevelNames
		{
			private readonly XNamespace tableOfContentsNS = XNamespace.Get(ReportSchemas.GetRdlNamespaceUri(GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.RdlExtension));

			public TableOfContentsLevelNames(bool withoutNamespaces)
			{
				if (withoutNamespaces)
				{
					tableOfContentsNS = string.Empty;
				}
			}

			public static readonly XName Name = "Name";
			public static readonly XName Style = "Style";

			public XName Label
			{
				get { return tableOfContentsNS + "Label"; }
			}

			public XName LeadingChar
			{
				get { return tableOfContentsNS + "LeadingChar"; }
			}

			public XName DataElementName
			{
				get { return tableOfContentsNS + "DataElementName"; }
			}

			public XName TextIndent
			{
				get { return tableOfContentsNS + "TextIndent"; }
			}
		}

		/// <summary>
		/// Both are built from manager.IsArNamespace in the constructor, so one serializer instance
		/// reads and writes with a single namespace choice for its whole life.
		/// </summary>
		TableOfContentsNames names;
		TableOfContentsLevelNames levelNames;
		public TableOfContentsSerializer(RdlSerializationContext manager) : base(manager, "TableOfContents")
		{
			names = new TableOfContentsNames(manager.IsArNamespace);
			levelNames = new TableOfContentsLevelNames(manager.IsArNamespace);
		}

		public override string ElementPrefix
		{
			get
			{
				// Outside the AR namespace the element is written with the "dd" prefix, paired
				// with the extension namespace URI that ElementNamespace returns in the same case.
				if (!this.Manager2.IsArNamespace) return "dd";
				return base.ElementPrefix;
			}
		}

		public override string ElementNamespace
		{
			get
			{
				if (this.Manager2.IsArNamespace)
				{
					return NamespaceURI;
				}
				return (this.Manager2.GetNamespaceUri(GrapeCity.ActiveReports.Rdl.NamespaceUriIdentifier.RdlExtension));
			}
		}

		/// <summary>
		/// Only the Name attribute is read; any other attribute on the element is ignored.
		/// </summary>
		private static void ReadAttributes(XmlReader reader, GrapeCity.ActiveReports.PageReportModel.TableOfContents element)
		{
			//Name="name":
			element.Name = reader.GetAttribute(TableOfContentsNames.Name.LocalName);
		}

		/// <summary>
		/// Name is written as an attribute only when it has text, so an empty or missing name
		/// produces no attribute.
		/// </summary>
		private static void WriteAttributes(XmlWriter writer, GrapeCity.ActiveReports.PageReportModel.TableOfContents element)
		{
			//Name="name":
			WriteConditionalAttribute(writer, TableOfContentsNames.Name, element.Name, new Predicate<string>[] { HasText });
		}

		protected override void ReadProperties2(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.TableOfContents element)
		{
			if (reader.HasAttributes)
			{
				TableOfContentsSerializer.ReadAttributes(reader, element);
			}

			//clear the default levels
			element.Levels.Clear();
			// MaxLevel is held here instead of being set at once, because reading a Style child
			// replaces element.Style as a whole; applying it after the loop keeps it whatever
			// order the children appear in.
			ExpressionInfo maxLevel = null;

			// Each child whose name matches a key runs its action, with names.ElementName passed
			// as the container. Levels arrive as Level elements, each built by
			// ReadTableOfContentsLevel and added into element.Levels, which is why the collection
			// was emptied first. CustomProperties are appended with AddRange rather than assigned,
			// so entries already on the model stay.
			ReadElementWithActions(reader, this.names.ElementName, new Dictionary<XName, System.Action>(){
				{ TableOfContentsNames.Left, () => element.Left = ReadValue<string>(reader) },
				{ TableOfContentsNames.Top, () => element.Top = ReadValue<string>(reader) },
				{ TableOfContentsNames.Width, () => element.Width = ReadValue<string>(reader) },
				{ TableOfContentsNames.Height, () => element.Height = ReadValue<string>(reader) },
				{ TableOfContentsNames.Bookmark, () => element.Bookmark = ReadValue<string>(reader) },
				{ TableOfContentsNames.ToolTip, () => element.ToolTip = ReadValue<string>(reader) },
				{ TableOfContentsNames.DataElementName, () => element.DataElementName = ReadValue<string>(reader) },
				{ TableOfContentsNames.DataElementOutput, () => element.DataElementOutput = ReadValue<GrapeCity.ActiveReports.PageReportModel.DataElementOutput>(reader) },
				{ TableOfContentsNames.ZIndex, () => element.ZIndex = ReadValue<int>(reader) },
				{ TableOfContentsNames.Label, () => element.Label = ReadValue<string>(reader) },
				{ TableOfContentsNames.LinkToChild, () => element.LinkToChild = ReadValue<string>(reader) },
				{ names.Levels, () => ReadCollectionItems<GrapeCity.ActiveReports.PageReportModel.TableOfContentsLevel>(reader, element.Levels, names.Level, (r, s) => ((TableOfContentsSerializer)s).ReadTableOfContentsLevel(r, names.Level), false) },
				{ names.MaxLevel, () => maxLevel = ReadValue<string>(reader) },
				{ TableOfContentsNames.FixedHeight, () => element.FixedHeight = ReadValue<string>(reader) },
				{ TableOfContentsNames.OverflowName, () => element.OverflowName = ReadValue<string>(reader) },
				{ TableOfContentsNames.PageBreakAtStart, () => element.PageBreakAtStart = ReadValue<bool>(reader) },
				{ TableOfContentsNames.PageBreakAtEnd, () => element.PageBreakAtEnd = ReadValue<bool>(reader) },
				{ TableOfContentsNames.NewPage, () => element.NewPage = ReadValue<GrapeCity.ActiveReports.PageReportModel.StartNewPage>(reader) },
				{ this.names.LayerName, () => element.LayerName = ReadValue<string>(reader) },
				{ TableOfContentsNames.Style, () => element.Style = ReadSurrogateNamed<GrapeCity.ActiveReports.PageReportModel.Style>(TableOfContentsNames.Style.LocalName, reader) },
				{ TableOfContentsNames.Visibility, () => element.Visibility = ReadSurrogateNamed<GrapeCity.ActiveReports.PageReportModel.Visibility>(TableOfContentsNames.Visibility.LocalName, reader) },
				{ TableOfContentsNames.Action, () => element.Action = ReadSurrogateNamed<GrapeCity.ActiveReports.PageReportModel.Action>(TableOfContentsNames.Action.LocalName, reader) },
				{ TableOfContentsNames.Custom, () => element.Custom = ReadSurrogateNamed<GrapeCity.ActiveReports.PageReportModel.Custom>(TableOfContentsNames.Custom.LocalName, reader) },
				{ TableOfContentsNames.CustomProperties, () => element.CustomProperties.AddRange(ReadSurrogateNamed<GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinitionCollection>(TableOfContentsNames.CustomProperties.LocalName, reader)) },
			});

			//set the trickier items afterward:

			if (maxLevel != null) element.Style.MaxLevel = maxLevel;
		}

		/// <summary>
		/// Wraps all output in the table of contents element using the prefix and namespace from
		/// the overrides above. Each value is written only when its predicate holds, so empty
		/// lengths, empty expressions, empty strings and defaults such as ZIndex 0,
		/// DataElementOutput Auto, PageBreakAtStart false or NewPage Next produce no element.
		/// </summary>
		protected override void WriteProperties2(XmlWriter writer, GrapeCity.ActiveReports.PageReportModel.TableOfContents element)
		{
			this.WriteElement2(writer, this.ElementPrefix, this.names.ElementName, element, e =>
			{
				// Attributes go first because XmlWriter only accepts attributes while the start
				// tag is still open, before any child element is written.
				TableOfContentsSerializer.WriteAttributes(writer, element);

				//Left?
				WriteValue(writer, TableOfContentsNames.Left, element.Left, new Predicate<Length>[] { IsNotEmptyLength });

				//Top?
				WriteValue(writer, TableOfContentsNames.Top, element.Top, new Predicate<Length>[] { IsNotEmptyLength });

				//Width?
				WriteValue(writer, TableOfContentsNames.Width, element.Width, new Predicate<Length>[] { IsNotEmptyLength });

				//Height?
				WriteValue(writer, TableOfContentsNames.Height, element.Height, new Predicate<Length>[] { IsNotEmptyLength });

				//Bookmark?
				WriteValue(writer, TableOfContentsNames.Bookmark, element.Bookmark, new Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });

				//ToolTip?
				WriteValue(writer, TableOfContentsNames.ToolTip, element.ToolTip, new Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });

				//DataElementName?
				WriteValue(writer, TableOfContentsNames.DataElementName, element.DataElementName, new Predicate<string>[] { HasText });

				//DataElementOutput?
				WriteValue(writer, TableOfContentsNames.DataElementOutput, element.DataElementOutput, new Predicate<DataElementOutput>[] { NotDefault(DataElementOutput.Auto) });

				//ZIndex?
				WriteValue(writer, TableOfContentsNames.ZIndex, element.ZIndex,
					new Predicate<int>[] { NotDefault(0) });

				//Label?
					WriteValue(writer, TableOfContentsNames.Label, element.Label, new Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });

				//LinkToChild?
				WriteValue(writer, TableOfContentsNames.LinkToChild, element.LinkToChild, new Predicate<string>[] { HasText });

				// Levels are written as one Levels element holding a Level element per entry, each
				// via WriteElement, matching the Levels and Level names the reader looks for.
				WriteElementCollection<GrapeCity.ActiveReports.PageReportModel.TableOfContentsLevel>(writer, this.names.Levels, element.Levels, item => this.WriteElement(writer, this.names.Level, item));

				//FixedHeight?
				WriteValue(writer, TableOfContentsNames.FixedHeight, element.FixedHeight, new Predicate<Length>[] { IsNotEmptyLength });

				//OverflowName?
				WriteValue(writer, TableOfContentsNames.OverflowName, element.OverflowName, new Predicate<string>[] { HasText });

				//PageBreakAtStart?
				WriteValue(writer, TableOfContentsNames.PageBreakAtStart, element.PageBreakAtStart, new Predicate<bool>[] { NotDefault(false) });

				//PageBreakAtEnd?
				WriteValue(writer, TableOfContentsNames.PageBreakAtEnd, element.PageBreakAtEnd, new Predicate<bool>[] { NotDefault(false) });

				//NewPage?
				WriteValue(writer, TableOfContentsNames.NewPage, element.NewPage, new Predicate<GrapeCity.ActiveReports.PageReportModel.StartNewPage>[] { NotDefault(GrapeCity.ActiveReports.PageReportModel.StartNewPage.Next) });

				// LayerName is omitted when it equals "default": a layer named "default" writes
				// nothing, while any other name writes a LayerName element.
				WriteValue(writer, this.names.LayerName, element.LayerName, new Predicate<string>[] { NotDefault("default") });

				//Style?
				if (element.Style != null) this.WriteSurrogateNamed(element.Style, TableOfContentsNames.Style.LocalName, writer);

				//Visibility?
				if (element.Visibility != null) this.WriteSurrogateNamed(element.Visibility, TableOfContentsNames.Visibility.LocalName, writer);

				//Action?
				if (element.Action != null) this.WriteSurrogateNamed(element.Action, TableOfContentsNames.Action.LocalName, writer);

				//Custom?
				if (element.Custom != null && element.Custom.InnerXML.Length > 0) this.WriteSurrogateNamed(element.Custom, TableOfContentsNames.Custom.LocalName, writer);

				//CustomProperties?
				if (element.CustomProperties.Count > 0)
					this.WriteSurrogateNamed(element.CustomProperties, TableOfContentsNames.CustomProperties.LocalName, writer);
			});
		}

		/// <summary>
		/// Builds one level from the current Level element, named by container. Label, LeadingChar
		/// and TextIndent are read into locals and copied into level.Style after the loop, so a
		/// Style child that comes later cannot overwrite them.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.TableOfContentsLevel ReadTableOfContentsLevel(RdlXmlReader reader, XName container)
		{
			ExpressionInfo label = null;
			ExpressionInfo leadingChar = null;
			Length textIndent = null;
			// Created before reading so that the Name attribute and the child actions fill the
			// same object.
			var level = new GrapeCity.ActiveReports.PageReportModel.TableOfContentsLevel();
			if (reader.HasAttributes)
			{
				//Name="name":
				level.Name = reader.GetAttribute(TableOfContentsLevelNames.Name.LocalName);
			}
			ReadElementWithActions(reader, container, new Dictionary<XName, System.Action>
			{
				{levelNames.Label, () => label = ReadValue<string>(reader)},
				{levelNames.LeadingChar, () => leadingChar = ReadValue<string>(reader)},
				{levelNames.DataElementName, () => level.DataElementName = ReadValue<string>(reader)},
				{levelNames.TextIndent, () => textIndent = ReadValue<string>(reader)},
				{TableOfContentsLevelNames.Style, () => level.Style = ReadSurrogateNamed<GrapeCity.ActiveReports.PageReportModel.Style>(TableOfContentsLevelNames.Style.LocalName, reader)},
			});
			//set the trickier items afterwards
			if (label != null) level.Style.LabelExpression = label;
			if (leadingChar != null) level.Style.LeadingChar = leadingChar;
			// TextIndent is read as a Length and stored on the style in its string form.
			if (textIndent != null) level.Style.TextIndent = textIndent.ToString();
			return level;
		}

		/// <summary>
		/// Writes a level as the container element with a Name attribute when it has text,
		/// DataElementName when it has text, and the Style, which is skipped when null.
		/// </summary>
		private void WriteElement(XmlWriter writer, XName container, GrapeCity.ActiveReports.PageReportModel.TableOfContentsLevel element)
		{
			WriteObjectElement<GrapeCity.ActiveReports.PageReportModel.TableOfContentsLevel>(writer, container, element, (w, e, s) =>
			{
				WriteConditionalAttribute(w, TableOfContentsLevelNames.Name, e.Name, new Predicate<string>[] { HasText });

				WriteValue(w, levelNames.DataElementName, e.DataElementName, new Predicate<string>[] { HasText });

				var li = e.Style;
				if (null != li) s.WriteSurrogateNamed(li, TableOfContentsLevelNames.Style.LocalName, w);
			});
		}
	}
}
