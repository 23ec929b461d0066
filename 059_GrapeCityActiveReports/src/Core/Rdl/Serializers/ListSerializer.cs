/*
 * Reads and writes a List report item as RDL XML. ReadProperties passes each child element to a
 * callback that first offers it to TryReadDataRegionProperty and only then matches List-specific
 * element names, returning false for names it does not know. A second callback takes the Name
 * attribute. WriteProperties writes a single List element in a fixed order, and writes most
 * properties only when they are non-empty or differ from a default, so default values add no XML.
 */
using System;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class ListSerializer : DataRegionSerializer<List>
	{
		
		public ListSerializer(ImportManager manager) : base(manager, "List")
		{
		}
		
		protected override void ReadProperties(RdlXmlReader reader, List item)
		{
			this.ReadElementContent<List>(reader, item, (target, xmlReader, serializer) =>
			{
				if (TryReadDataRegionProperty(target, xmlReader, serializer))
				{
					return true;
				}
				switch (xmlReader.LocalName)
				{
				case "FixedHeight":
					// The text is passed to ValidateLength with the bounds 0 and 160. FixedWidth
					// below uses the same bounds.
					target.FixedHeight = DeserializationValidator.ValidateLength(xmlReader.ReadString(), "FixedHeight", 0f, 160f);
					return true;
				case "LinkToChild":
					target.LinkToChild = xmlReader.ReadString();
					return true;
				case "ReportItems":
					// ReadChild can return null, and the empty sequence keeps AddRange from
					// receiving it. Items are appended to the existing collection, so two
					// ReportItems elements add up rather than replace each other.
					target.ReportItems.AddRange(serializer.ReadChild<ReportItemCollection>("ReportItems", xmlReader) ?? Enumerable.Empty<ReportItem>());
					return true;
				case "OverflowName":
					target.OverflowName = xmlReader.ReadString();
					return true;
				case "KeepTogether":
					// The current property value is passed along with the reader. The same pattern
					// is used for NewPage, PageBreakAtStart, GrowDirection and the other enum or
					// bool reads.
					target.KeepTogether = ReaderExtensions.Read(xmlReader, target.KeepTogether);
					return true;
				case "NewPage":
					target.NewPage = ReaderExtensions.ReadEnum<StartNewPage>(xmlReader, target.NewPage, false);
					return true;
				case "Sorting":
					target.Sorting.AddRange(serializer.ReadChild<SortByCollection>("Sorting", xmlReader) ?? Enumerable.Empty<SortBy>());
					return true;
				case "DataInstanceName":
					target.DataInstanceName = xmlReader.ReadString();
					return true;
				case "PageBreakAtStart":
					target.PageBreakAtStart = ReaderExtensions.Read(xmlReader, target.PageBreakAtStart);
					return true;
				case "FixedWidth":
					target.FixedWidth = DeserializationValidator.ValidateLength(xmlReader.ReadString(), "FixedWidth", 0f, 160f);
					return true;
				case "LayerName":
					target.LayerName = xmlReader.ReadString();
					return true;
				case "ConsumeWhiteSpace":
					target.ConsumeWhiteSpace = xmlReader.ReadBool();
					return true;
				case "RowsOrColumnsCount":
					// Accepts only counts from 1 to 1000. The writer omits the value at 1, which
					// matches this lower bound.
					target.RowsOrColumnsCount = ValidateIntFieldValue(xmlReader, 1, 1000);
					return true;
				case "GrowDirection":
					target.GrowDirection = ReaderExtensions.ReadEnum<GrowDirection>(xmlReader, target.GrowDirection, false);
					return true;
				case "Action":
					target.Action = serializer.ReadChildByType<Action>(xmlReader);
					return true;
				case "DataInstanceElementOutput":
					target.DataInstanceElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>(xmlReader, target.DataInstanceElementOutput, false);
					return true;
				// Both element names fill the same Grouping property, so if both appear, the later
				// one replaces the earlier.
				case "Group":
				case "Grouping":
					target.Grouping = serializer.ReadChildByType<Grouping>(xmlReader);
					return true;
				case "PageBreakAtEnd":
					target.PageBreakAtEnd = ReaderExtensions.Read(xmlReader, target.PageBreakAtEnd);
					return true;
				default:
					// Returning false means this callback did not consume the element.
					return false;
				}
			}, (target, xmlReader) => target.Name = xmlReader.GetAttribute("Name"));
		}
		
		protected override void WriteProperties(XmlWriter writer, List item)
		{
			// A List with an empty name produces no output at all, not even an empty element.
			if (item == null || item.Name.Length == 0)
			{
				return;
			}
			writer.WriteStartElement("List");
			writer.WriteAttributeString("Name", item.Name);
			WriteChild(item.Action, "Action", writer);
			if (item.Custom.InnerXML.Length > 0)
			{
				WriteChild(item.Custom, "Custom", writer);
			}
			// The name is omitted when it only repeats Name. For example, Name "List1" with
			// DataElementName "List1" writes nothing, while "Rows" is written.
			if (item.DataElementName.Length > 0 && item.DataElementName != item.Name)
			{
				writer.WriteElementString("DataElementName", item.DataElementName);
			}
			if (item.DataElementOutput != Manager.Defaults.DataElementOutputDefault)
			{
				writer.WriteElementString("DataElementOutput", item.DataElementOutput.ToString());
			}
			// Output is treated as the default here rather than a Manager default, so only other
			// values are written.
			if (item.DataInstanceElementOutput != DataElementOutput.Output)
			{
				writer.WriteElementString("DataInstanceElementOutput", item.DataInstanceElementOutput.ToString());
			}
			if (item.DataInstanceName.Length > 0)
			{
				writer.WriteElementString("DataInstanceName", item.DataInstanceName);
			}
			// Writes the shared data-region content between the data-element settings and Filters,
			// keeping the child order fixed.
			WriteDataRegion(writer, item);
			if (item.Filters != null && item.Filters.Count > 0)
			{
				WriteChild(item.Filters, "Filters", writer);
			}
			WriteInteractiveFilters(writer, item);
			// A grouping is written only if it has a name and at least one group expression. A
			// nameless grouping or one without expressions is dropped from the output.
			if (item.Grouping != null && item.Grouping.Name.Length > 0 && item.Grouping.GroupExpressions != null && item.Grouping.GroupExpressions.Count > 0)
			{
				WriteChild(item.Grouping, "Grouping", writer);
			}
			WriteCommonProperties(writer, item);
			if (item.KeepTogether != Manager.Defaults.KeepTogetherDefault)
			{
				writer.WriteElementString("KeepTogether", XmlConvert.ToString(item.KeepTogether));
			}
			// A label that is null or equal to ExpressionInfo.EmptyString is not written.
			if (item.Label != null && item.Label != ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("Label", (string)item.Label);
			}
			// Each predicate describes a value that should not be written: an empty link, an empty
			// NoRows expression, or a page-break flag equal to its Manager default.
			WriteElementUnless<string>(writer, "LinkToChild", item.LinkToChild, new Predicate<string>[] { IsNullOrEmptyString });
			WriteElementUnless<ExpressionInfo>(writer, "NoRows", item.NoRows, new Predicate<ExpressionInfo>[] { IsEmptyExpression });
			WriteElementUnless<bool>(writer, "PageBreakAtEnd", item.PageBreakAtEnd, new Predicate<bool>[] { EqualTo<bool>(Manager.Defaults.PageBreakAtEndDefault) });
			WriteElementUnless<bool>(writer, "PageBreakAtStart", item.PageBreakAtStart, new Predicate<bool>[] { EqualTo<bool>(Manager.Defaults.PageBreakAtStartDefault) });
			if (item.NewPage != StartNewPage.None)
			{
				WriterExtensions.WriteDDElementString(writer, "NewPage", item.NewPage.ToString(), Manager);
			}
			if (item.NewSection != Manager.Defaults.NewSectionDefault)
			{
				WriterExtensions.WriteDDElementString(writer, "NewSection", XmlConvert.ToString(item.NewSection), Manager);
			}
			// Lengths that are undefined or not valid are left out, so only usable sizes reach the
			// XML.
			if (!item.FixedHeight.IsUndefined && item.FixedHeight.IsValid)
			{
				WriterExtensions.WriteDDElementString(writer, "FixedHeight", (string)item.FixedHeight, Manager);
			}
			if (!item.FixedWidth.IsUndefined && item.FixedWidth.IsValid)
			{
				WriterExtensions.WriteDDElementString(writer, "FixedWidth", (string)item.FixedWidth, Manager);
			}
			if (!string.IsNullOrEmpty(item.OverflowName))
			{
				WriterExtensions.WriteDDElementString(writer, "OverflowName", item.OverflowName, Manager);
			}
			if (item.RowsOrColumnsCount > 1)
			{
				WriterExtensions.WriteDDElementString(writer, "RowsOrColumnsCount", item.RowsOrColumnsCount.ToString(), Manager);
			}
			// Downward is the value left unwritten, so only other grow directions appear.
			if (item.GrowDirection != GrowDirection.Downward)
			{
				WriterExtensions.WriteDDElementString(writer, "GrowDirection", item.GrowDirection.ToString(), Manager);
			}
			if (item.ReportItems.Count > 0)
			{
				WriteChild(item.ReportItems, "ReportItems", writer);
			}
			// Sorting is written whenever the collection exists, even when it holds no entries.
			if (item.Sorting != null)
			{
				WriteChild(item.Sorting, "Sorting", writer);
			}
			if (item.ToolTip != ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("ToolTip", (string)item.ToolTip);
			}
			// Only a true value is written.
			if (item.ConsumeWhiteSpace)
			{
				WriterExtensions.WriteDDElementString(writer, "ConsumeWhiteSpace", item.ConsumeWhiteSpace.ToString(), Manager);
			}
			// Closes the List element opened at the top, so every child written above stays nested
			// inside it.
			writer.WriteEndElement();
		}
	}
}
