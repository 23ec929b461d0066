/*
 * Converts a Table report item between RDL XML and the Table model, in both directions. On read,
 * ReadProperties2 passes each child element to ReadTableElement, which tries the shared
 * data-region elements first and then the table-specific ones. Headers, footers and details go
 * through ReadHeader, ReadFooter and ReadDetails, and these all collect their rows through
 * ReadTableRows, which also parses the cells. On write, WriteProperties2 emits most values only
 * when they differ from ReportDefaults, and emits sections only when they contain rows.
 * Extension-only properties go through WriteDDElementString with the Manager2 context.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using ReportDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;
	internal sealed class TableSerializer : DataRegionSerializer<Table>
	{
		public TableSerializer(RdlSerializationContext manager) : base(manager, "Table")
		{
		}
		/// <summary>
		/// Called by the base serializer to fill a Table from its XML element; the Name attribute
		/// is taken in the attribute callback, and child elements go to ReadTableElement.
		/// </summary>
		protected override void ReadProperties2(RdlXmlReader reader, Table into)
		{
			// Details is cleared first, so a table with no Details element ends up with null
			// Details rather than keeping any earlier value.
			into.Details = null;
			base.ReadItemProperties(reader, into, ReadTableElement, (table, tableReader) =>
			{
				table.Name = tableReader.GetAttribute("Name");
			});
		}
		/// <summary>
		/// Element handler for the Table element: returning true tells the caller the current child
		/// element was consumed, and false leaves it to the caller. Because the handler is static,
		/// it reaches the instance helpers ReadDetails, ReadHeader and ReadFooter by casting parser
		/// back to TableSerializer.
		/// </summary>
		private static bool ReadTableElement(Table into, RdlXmlReader reader, ReportElementSerializer<Table> parser)
		{
			// Elements shared by all data regions are tried first, so a name handled there never
			// reaches the switch below.
			if (TryReadDataRegionElement(into, reader, parser))
			{
				return true;
			}
			switch (reader.LocalName)
			{
			case "FixedHeight":
				into.FixedHeight = ReadLength(reader, 0, 160);
				return true;
			case "LinkToChild":
				into.LinkToChild = reader.ReadString();
				return true;
			case "TableGroups":
				// Each TableGroup child is parsed by ReadTableGroup, and the resulting collection
				// is appended to the existing groups rather than replacing them.
				into.TableGroups.AddRange(parser.ReadNewItemCollection(reader, new TableGroupCollection(), "TableGroup", ReadTableGroup, null, false));
				return true;
			case "FixedWidth":
				into.FixedWidth = ReadLength(reader, 0, 160);
				return true;
			case "FrozenRows":
				// FrozenRows and FrozenColumns use the same reader with bounds 0 and int.MaxValue;
				// cell spans below pass 1 as the lower bound instead.
				into.FrozenRows = ReadZIndex(reader, 0, int.MaxValue);
				return true;
			case "OverflowName":
				into.OverflowName = reader.ReadString();
				return true;
			case "RepeatToFill":
				into.RepeatToFill = reader.ReadBool();
				return true;
			case "KeepTogether":
				into.KeepTogether = reader.Read(into.KeepTogether);
				return true;
			case "TableColumns":
				into.TableColumns.AddRange(parser.ReadNewItemCollection(reader, new TableColumnCollection(), "TableColumn", ReadTableColumn, null, false));
				return true;
			case "PreventOrphanedFooter":
				into.PreventOrphanedFooter = reader.ReadBool();
				return true;
			case "PreventOrphanedHeader":
				into.PreventOrphanedHeader = reader.ReadBool();
				return true;
			case "DetailDataElementName":
				into.DetailDataElementName = reader.ReadString();
				return true;
			case "NewPage":
				into.NewPage = reader.ReadEnum(into.NewPage, false);
				return true;
			case "Details":
				// The cast needs the parser to be a TableSerializer; any other
				// ReportElementSerializer<Table> would throw an InvalidCastException here.
				into.Details = ((TableSerializer)parser).ReadDetails(reader);
				return true;
			case "Action":
				into.Action = parser.ReadSurrogate<Action>(reader);
				return true;
			case "Footer":
				// Table-level and group-level footers share ReadFooter, and headers likewise share
				// ReadHeader, so both levels accept the same child elements.
				into.Footer = ((TableSerializer)parser).ReadFooter(reader);
				return true;
			case "Header":
				into.Header = ((TableSerializer)parser).ReadHeader(reader);
				return true;
			case "MaxDetailsPerPage":
				into.MaxDetailsPerPage = ReadExpression(reader);
				return true;
			case "RepeatBlankRows":
				into.RepeatBlankRows = reader.ReadEnum(into.RepeatBlankRows, false);
				return true;
			case "LayerName":
				into.LayerName = reader.ReadString();
				return true;
			case "DetailDataCollectionName":
				into.DetailDataCollectionName = reader.ReadString();
				return true;
			case "DetailDataElementOutput":
				into.DetailDataElementOutput = reader.ReadEnum(into.DetailDataElementOutput, false);
				return true;
			case "FillPage":
				into.FillPage = reader.Read(into.FillPage);
				return true;
			case "PageBreakAtEnd":
				into.PageBreakAtEnd = reader.Read(into.PageBreakAtEnd);
				return true;
			case "PageBreakAtStart":
				into.PageBreakAtStart = reader.Read(into.PageBreakAtStart);
				return true;
			case "FrozenColumns":
				into.FrozenColumns = ReadZIndex(reader, 0, int.MaxValue);
				return true;
			default:
				return false;
			}
		}
		/// <summary>
		/// Handles the children of a single TableColumn. A column with no AutoWidth element keeps
		/// whatever value the new TableColumn starts with; when the element is present,
		/// AutoWidth.None is the fallback passed to ReadEnum.
		/// </summary>
		private static bool ReadTableColumn(TableColumn into, RdlXmlReader reader, ReportElementSerializer<Table> parser)
		{
			switch (reader.LocalName)
			{
			case "Width":
				into.Width = ReadLength(reader, 0, 160);
				return true;
			default:
				return false;
			case "Visibility":
				into.Visibility = parser.ReadSurrogate<Visibility>(reader);
				return true;
			case "FixedHeader":
				into.FixedHeader = reader.Read(into.FixedHeader);
				return true;
			case "AutoWidth":
				into.AutoWidth = reader.ReadEnum(AutoWidth.None, false);
				return true;
			}
		}
		/// <summary>
		/// Handles the children of a single TableGroup, reusing the same header and footer readers
		/// as the table itself.
		/// </summary>
		private static bool ReadTableGroup(TableGroup into, RdlXmlReader reader, ReportElementSerializer<Table> parser)
		{
			switch (reader.LocalName)
			{
			case "Footer":
				into.Footer = ((TableSerializer)parser).ReadFooter(reader);
				return true;
			case "Header":
				into.Header = ((TableSerializer)parser).ReadHeader(reader);
				return true;
			case "KeepTogether":
				into.KeepTogether = reader.ReadBool();
				return true;
			// "Grouping" and "Group" are both accepted, and either one is read through the
			// "TableGrouping" surrogate.
			case "Grouping":
			case "Group":
				into.Grouping = parser.ReadSurrogateNamed<Grouping>("TableGrouping", reader);
				return true;
			case "Sorting":
				into.Sorting.AddRange(parser.ReadSurrogateNamed<SortByCollection>("Sorting", reader));
				return true;
			case "Visibility":
				into.Visibility = parser.ReadSurrogate<Visibility>(reader);
				return true;
			case "PreventOrphanedFooter":
				into.PreventOrphanedFooter = reader.ReadBool();
				return true;
			case "PreventOrphanedHeader":
				into.PreventOrphanedHeader = reader.ReadBool();
				return true;
			default:
				return false;
			}
		}
		/// <summary>
		/// Shared row reader for headers, footers and details. Each row's children are read by the
		/// delegate below, and cells are read by a nested delegate, so one call returns a complete
		/// row collection.
		/// </summary>
		private ICollection<TableRow> ReadTableRows(RdlXmlReader reader)
		{
			return ReadNewItemCollection(reader, new TableRowCollection(), "TableRow", delegate(TableRow into, RdlXmlReader itemReader, ReportElementSerializer<Table> parser)
			{
				switch (itemReader.LocalName)
				{
				case "Height":
					into.Height = ReadLength(itemReader, 0, 160);
					return true;
				default:
					return false;
				case "TableCells":
					into.TableCells.AddRange(parser.ReadNewItemCollection(itemReader, new TableCellCollection(), "TableCell", delegate(TableCell cellInfo, RdlXmlReader cellReader, ReportElementSerializer<Table> cellParser)
					{
						switch (cellReader.LocalName)
						{
						case "AutoMerge":
							// The Boolean AutoMerge element can only raise the mode from Never to
							// Always; it never overrides a mode that is already set. For example,
							// if AutoMergeMode=X is read first and AutoMerge=True follows, X
							// stays. The writer emits AutoMerge before AutoMergeMode, so on
							// reading back AutoMerge first sets Always and AutoMergeMode then
							// replaces it.
							cellInfo.AutoMergeMode = (cellReader.ReadBool() && cellInfo.AutoMergeMode == MergePolicy.Never) ? MergePolicy.Always : cellInfo.AutoMergeMode;
							return true;
						case "AutoMergeMode":
							// An explicit AutoMergeMode overwrites the current mode
							// unconditionally.
							cellInfo.AutoMergeMode = cellReader.ReadEnum(MergePolicy.Never, false);
							return true;
						case "RowSpan":
							// Spans pass 1 as the lower bound, unlike the 0 used for frozen rows
							// and columns.
							cellInfo.RowSpan = ReadZIndex(cellReader, 1, int.MaxValue);
							return true;
						case "ColSpan":
							cellInfo.ColSpan = ReadZIndex(cellReader, 1, int.MaxValue);
							return true;
						case "ReportItems":
							// A null ReportItems result falls back to an empty sequence, so the
							// cell gets no items instead of AddRange receiving null.
							cellInfo.ReportItems.AddRange(cellParser.ReadSurrogateNamed<ReportItemCollection>("ReportItems", cellReader) ?? Enumerable.Empty<ReportItem>());
							// Geometry is reset only when the cell holds exactly one item after
							// this element is read; cells with several items keep their own
							// geometry.
							if (cellInfo.ReportItems.Count == 1)
							{
								ObjectSerializer.ResetGeometry(cellInfo.ReportItems[0]);
							}
							return true;
						default:
							return false;
						}
					}, null, false));
					return true;
				case "Visibility":
					into.Visibility = parser.ReadSurrogate<Visibility>(itemReader);
					return true;
				case "Action":
					into.Action = parser.ReadSurrogate<Action>(itemReader);
					return true;
				}
			}, null, false);
		}
		/// <summary>
		/// Builds a fresh Details object from the Details element; ReadProperties2 relies on this
		/// to replace the null it set beforehand.
		/// </summary>
		private Details ReadDetails(RdlXmlReader reader)
		{
			return ReadItemProperties(reader, new Details(), delegate(Details into, RdlXmlReader elementReader, ReportElementSerializer<Table> parser)
			{
				switch (elementReader.LocalName)
				{
				case "Grouping":
				case "Group":
					into.Grouping = parser.ReadSurrogateNamed<Grouping>("TableGrouping", elementReader);
					return true;
				case "Sorting":
					// Unlike the group reader, a null Sorting result here falls back to an empty
					// sequence.
					into.Sorting.AddRange(parser.ReadSurrogateNamed<SortByCollection>("Sorting", elementReader) ?? Enumerable.Empty<SortBy>());
					return true;
				case "TableRows":
					into.TableRows.AddRange(((TableSerializer)parser).ReadTableRows(elementReader));
					return true;
				case "Visibility":
					into.Visibility = parser.ReadSurrogate<Visibility>(elementReader);
					return true;
				case "KeepTogether":
					// Here false is passed as the fallback value, whereas most table-level Boolean
					// reads pass the current property value.
					into.KeepTogether = elementReader.Read(false);
					return true;
				default:
					return false;
				}
			}, (System.Action<Details, RdlXmlReader>)null);
		}
		/// <summary>
		/// Header reader used by both the table and its groups; only TableRows, RepeatOnNewPage and
		/// FixedHeader are consumed, and anything else returns false to the caller.
		/// </summary>
		private Header ReadHeader(RdlXmlReader reader)
		{
			return ReadItemProperties(reader, new Header(), delegate(Header into, RdlXmlReader itemReader, ReportElementSerializer<Table> parser)
			{
				switch (itemReader.LocalName)
				{
				case "TableRows":
					into.TableRows.AddRange(((TableSerializer)parser).ReadTableRows(itemReader));
					return true;
				default:
					return false;
				case "RepeatOnNewPage":
					into.RepeatOnNewPage = itemReader.Read(into.RepeatOnNewPage);
					return true;
				case "FixedHeader":
					into.FixedHeader = itemReader.Read(into.FixedHeader);
					return true;
				}
			}, (System.Action<Header, RdlXmlReader>)null);
		}
		private Footer ReadFooter(RdlXmlReader reader)
		{
			return ReadItemProperties(reader, new Footer(), delegate(Footer into, RdlXmlReader itemReader, ReportElementSerializer<Table> parser)
			{
				switch (itemReader.LocalName)
				{
				case "TableRows":
					into.TableRows.AddRange(((TableSerializer)parser).ReadTableRows(itemReader));
					return true;
				default:
					return false;
				case "RepeatOnNewPage":
					into.RepeatOnNewPage = itemReader.Read(into.RepeatOnNewPage);
					return true;
				// PrintAtBottom is consumed only from the DD RDL extension namespace; in any other
				// namespace the handler returns false, leaving it unread here. The writer emits it
				// through WriteDDElementString to match.
				case "PrintAtBottom":
					if (!itemReader.IsDDRdlExtensionNamespace())
					{
						return false;
					}
					into.PrintAtBottom = itemReader.ReadBool();
					return true;
				}
			}, (System.Action<Footer, RdlXmlReader>)null);
		}
		/// <summary>
		/// Writes the whole Table element. Standard RDL elements use WriteElementString, while
		/// extension properties use WriteDDElementString with Manager2, and most values are written
		/// only when they differ from ReportDefaults.
		/// </summary>
		protected override void WriteProperties2(XmlWriter writer, Table instance)
		{
			// A null table, or one with an empty name, produces no XML at all.
			if (instance == null || instance.Name.Length == 0)
			{
				return;
			}
			writer.WriteStartElement("Table");
			writer.WriteAttributeString("Name", instance.Name);
			WriteReportItemAttributes(writer, instance);
			WriteSurrogateNamed(instance.Action, "Action", writer);
			if (!string.IsNullOrEmpty(instance.Custom.InnerXML))
			{
				WriteSurrogateNamed(instance.Custom, "Custom", writer);
			}
			// DataElementName is left out when it is empty or equal to Name. For a table named
			// "t1" with DataElementName "t1", nothing is written.
			if (instance.DataElementName.Length > 0 && instance.DataElementName != instance.Name)
			{
				writer.WriteElementString("DataElementName", instance.DataElementName);
			}
			WriteValue(writer, "DataElementOutput", instance.DataElementOutput, NotDefault(ReportDefaults.Singleton.DataElementOutputDefault));
			WriteDataRegion(writer, instance);
			WriteValue(writer, "DetailDataCollectionName", instance.DetailDataCollectionName, HasText);
			WriteValue(writer, "DetailDataElementName", instance.DetailDataElementName, HasText);
			WriteValue(writer, "DetailDataElementOutput", instance.DetailDataElementOutput, NotDefault(DataElementOutput.Output));
			if (instance.FillPage != ReportDefaults.Singleton.DefaultFillPage)
			{
				writer.WriteElementString("FillPage", XmlConvert.ToString(instance.FillPage));
			}
			// Header, Details and Footer are each written only when they contain at least one row,
			// in the order header, details, footer.
			if (instance.Header?.TableRows != null && instance.Header.TableRows.Count > 0)
			{
				WriteHeaderFooter(instance.Header, writer, "Header");
			}
			if (instance.Details?.TableRows != null && instance.Details.TableRows.Count > 0)
			{
				WriteDetails(instance.Details, writer);
			}
			if (instance.Footer?.TableRows != null && instance.Footer.TableRows.Count > 0)
			{
				WriteHeaderFooter(instance.Footer, writer, "Footer");
			}
			if (instance.Filters != null && instance.Filters.Count > 0)
			{
				WriteSurrogateNamed(instance.Filters, "Filters", writer);
			}
			if (instance.KeepTogether != ReportDefaults.Singleton.KeepTogetherDefault)
			{
				writer.WriteElementString("KeepTogether", XmlConvert.ToString(instance.KeepTogether));
			}
			WriteValue(writer, "Label", instance.Label, IsNotNullOrEmptyExpression);
			WriteValue(writer, "LinkToChild", instance.LinkToChild, HasText);
			WriteValue(writer, "NoRows", instance.NoRows, IsNotNullOrEmptyExpression);
			WriteValue(writer, "PageBreakAtEnd", instance.PageBreakAtEnd, NotDefault(ReportDefaults.Singleton.PageBreakAtEndDefault));
			WriteValue(writer, "PageBreakAtStart", instance.PageBreakAtStart, NotDefault(ReportDefaults.Singleton.PageBreakAtStartDefault));
			if (instance.NewPage != StartNewPage.None)
			{
				writer.WriteDDElementString("NewPage", instance.NewPage.ToString(), Manager2);
			}
			if (instance.PreventOrphanedFooter != ReportDefaults.Singleton.PreventOrphanedFooter)
			{
				writer.WriteDDElementString("PreventOrphanedFooter", XmlConvert.ToString(instance.PreventOrphanedFooter), Manager2);
			}
			if (instance.PreventOrphanedHeader != ReportDefaults.Singleton.PreventOrphanedHeader)
			{
				writer.WriteDDElementString("PreventOrphanedHeader", XmlConvert.ToString(instance.PreventOrphanedHeader), Manager2);
			}
			if (instance.NewSection != ReportDefaults.Singleton.NewSectionDefault)
			{
				writer.WriteDDElementString("NewSection", XmlConvert.ToString(instance.NewSection), Manager2);
			}
			if (!instance.FixedHeight.IsUndefined && instance.FixedHeight.IsValid)
			{
				writer.WriteDDElementString("FixedHeight", (string)instance.FixedHeight, Manager2);
			}
			if (!instance.FixedWidth.IsUndefined && instance.FixedWidth.IsValid)
			{
				writer.WriteDDElementString("FixedWidth", (string)instance.FixedWidth, Manager2);
			}
			if (!string.IsNullOrEmpty(instance.OverflowName))
			{
				writer.WriteDDElementString("OverflowName", instance.OverflowName, Manager2);
			}
			if (instance.RepeatToFill != ReportDefaults.Singleton.RepeatToFillDefault)
			{
				writer.WriteDDElementString("RepeatToFill", XmlConvert.ToString(instance.RepeatToFill), Manager2);
			}
			if (instance.RepeatBlankRows != ReportDefaults.Singleton.RepeatBlankRowsDefault)
			{
				writer.WriteDDElementString("RepeatBlankRows", instance.RepeatBlankRows.ToString(), Manager2);
			}
			// Columns and groups are always handed to WriteCollection; what an empty collection
			// produces is decided by that helper.
			WriteTableColumns(instance.TableColumns, writer);
			WriteTableGroups(instance.TableGroups, writer);
			// The ToolTip is skipped when it is null or equals ExpressionInfo.EmptyString.
			if (instance.ToolTip != null && instance.ToolTip != ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("ToolTip", (string)instance.ToolTip);
			}
			WriteValue(writer, "FrozenRows", instance.FrozenRows, NotDefault(ReportDefaults.Singleton.FrozenRowsDefault));
			WriteValue(writer, "FrozenColumns", instance.FrozenColumns, NotDefault(ReportDefaults.Singleton.FrozenColumnsDefault));
			WriteValue(writer, "MaxDetailsPerPage", instance.MaxDetailsPerPage, IsNotNullOrEmptyExpression);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes Details, which the caller invokes only when there is at least one row.
		/// </summary>
		private void WriteDetails(Details instance, XmlWriter writer)
		{
			writer.WriteStartElement("Details");
			Grouping grouping = instance.Grouping;
			// The grouping is written only if it has a name and at least one expression, and is
			// not made up of just one empty-string expression. For example, name "g" with one
			// empty expression is skipped, while name "g" with two expressions is written.
			if (grouping != null && grouping.Name.Length > 0 && instance.Grouping.GroupExpressions.Count > 0 && (instance.Grouping.GroupExpressions.Count != 1 || !instance.Grouping.GroupExpressions[0].IsEmptyString))
			{
				WriteSurrogateNamed(instance.Grouping, "Grouping", writer);
			}
			if (instance.Sorting != null)
			{
				WriteSurrogateNamed(instance.Sorting, "Sorting", writer);
			}
			if (instance.TableRows != null && instance.TableRows.Count > 0)
			{
				WriteTableRows(instance.TableRows, writer);
			}
			// A Visibility element is always emitted, using a new default Visibility when the
			// property is null.
			WriteSurrogateNamed(instance.Visibility ?? new Visibility(), "Visibility", writer);
			WriteValue(writer, "KeepTogether", instance.KeepTogether, NotDefault(ReportDefaults.Singleton.KeepTogetherDefault));
			writer.WriteEndElement();
		}
		private void WriteTableRows(TableRowCollection tableRows, XmlWriter writer)
		{
			WriteCollection(writer, "TableRows", "TableRow", tableRows, delegate(XmlWriter tableRowWriter, TableRow instance)
			{
				// Height is written for every row, whatever its value.
				tableRowWriter.WriteElementString("Height", (string)instance.Height);
				if (instance.TableCells != null)
				{
					WriteTableCells(instance.TableCells, tableRowWriter);
				}
				WriteSurrogateNamed(instance.Visibility, "Visibility", tableRowWriter);
				WriteSurrogateNamed(instance.Action, "Action", tableRowWriter);
			});
		}
		private void WriteTableCells(TableCellCollection tableCells, XmlWriter writer)
		{
			WriteCollection(writer, "TableCells", "TableCell", tableCells, delegate(XmlWriter tableCellWriter, TableCell instance)
			{
				// For the AR namespace only AutoMergeMode is written. Otherwise the Boolean
				// AutoMerge=True is also written first, which the reader turns into Always before
				// AutoMergeMode overrides it.
				if (instance.AutoMergeMode != MergePolicy.Never)
				{
					if (!Manager2.IsArNamespace)
					{
						tableCellWriter.WriteElementString("dd", "AutoMerge", RdlContextExtensions.RdlExtensionNs(Manager2), "True");
					}
					writer.WriteDDElementString("AutoMergeMode", instance.AutoMergeMode.ToString(), Manager2);
				}
				// ColSpan and RowSpan are omitted when they equal 1; RowSpan goes into the
				// extension namespace, while ColSpan goes through WriteValue.
				WriteValue(tableCellWriter, "ColSpan", instance.ColSpan, NotDefault(1));
				if (instance.RowSpan != 1)
				{
					writer.WriteDDElementString("RowSpan", XmlConvert.ToString(instance.RowSpan), Manager2);
				}
				if (instance.ReportItems.Count > 0)
				{
					WriteSurrogateNamed(instance.ReportItems, "ReportItems", tableCellWriter);
				}
			});
		}
		/// <summary>
		/// Writes either a Header or a Footer; the type checks below add the member that only one
		/// of the two has.
		/// </summary>
		private void WriteHeaderFooter(HeaderFooter instance, XmlWriter writer, string elementName)
		{
			writer.WriteStartElement(elementName);
			if (instance.RepeatOnNewPage != ReportDefaults.Singleton.RepeatOnNewPageDefault)
			{
				writer.WriteElementString("RepeatOnNewPage", XmlConvert.ToString(instance.RepeatOnNewPage));
			}
			if (instance.TableRows != null && instance.TableRows.Count > 0)
			{
				WriteTableRows(instance.TableRows, writer);
			}
			// FixedHeader belongs only to Header and is written as a standard element when it
			// differs from the default.
			if (instance is Header header && header.FixedHeader != ReportDefaults.Singleton.FixedHeaderDefault)
			{
				writer.WriteElementString("FixedHeader", XmlConvert.ToString(header.FixedHeader));
			}
			// PrintAtBottom belongs only to Footer and is written in the extension namespace,
			// which is the only namespace ReadFooter accepts it from.
			if (instance is Footer footer && footer.PrintAtBottom != ReportDefaults.Singleton.PrintAtBottomDefault)
			{
				writer.WriteDDElementString("PrintAtBottom", XmlConvert.ToString(footer.PrintAtBottom), Manager2);
			}
			writer.WriteEndElement();
		}
		private void WriteTableColumns(TableColumnCollection tableColumns, XmlWriter writer)
		{
			WriteCollection(writer, "TableColumns", "TableColumn", tableColumns, delegate(XmlWriter xmlWriter, TableColumn instance)
			{
				xmlWriter.WriteElementString("Width", (string)instance.Width);
				// Width is always written, while FixedHeader and AutoWidth appear only when they
				// differ from their defaults.
				WriteValue(xmlWriter, "FixedHeader", instance.FixedHeader, NotDefault(ReportDefaults.Singleton.FixedHeaderDefault));
				WriteValue(xmlWriter, "AutoWidth", instance.AutoWidth, NotDefault(AutoWidth.None));
				WriteSurrogateNamed(instance.Visibility ?? new Visibility(), "Visibility", xmlWriter);
			});
		}
		private void WriteTableGroups(TableGroupCollection tableGroups, XmlWriter writer)
		{
			WriteCollection(writer, "TableGroups", "TableGroup", tableGroups, delegate(XmlWriter itemWriter, TableGroup instance)
			{
				// A group's header and footer are written only when they have rows, just as at
				// table level.
				if (instance.Header.TableRows != null && instance.Header.TableRows.Count > 0)
				{
					WriteHeaderFooter(instance.Header, itemWriter, "Header");
				}
				if (instance.Footer.TableRows != null && instance.Footer.TableRows.Count > 0)
				{
					WriteHeaderFooter(instance.Footer, itemWriter, "Footer");
				}
				Grouping grouping = instance.Grouping;
				// Unlike in Details, any named grouping is written here, with no check on its
				// expressions.
				if (grouping != null && grouping.Name.Length > 0)
				{
					WriteSurrogateNamed(instance.Grouping, "Grouping", itemWriter);
				}
				if (instance.Sorting != null)
				{
					WriteSurrogateNamed(instance.Sorting, "Sorting", itemWriter);
				}
				WriteSurrogateNamed(instance.Visibility ?? new Visibility(), "Visibility", itemWriter);
				// The group's KeepTogether and orphan-prevention flags are written in the
				// extension namespace, and only when they differ from ReportDefaults.
				if (instance.KeepTogether != ReportDefaults.Singleton.KeepTogetherDefault)
				{
					itemWriter.WriteDDElementString("KeepTogether", XmlConvert.ToString(instance.KeepTogether), Manager2);
				}
				if (instance.PreventOrphanedFooter != ReportDefaults.Singleton.PreventOrphanedFooter)
				{
					itemWriter.WriteDDElementString("PreventOrphanedFooter", XmlConvert.ToString(instance.PreventOrphanedFooter), Manager2);
				}
				if (instance.PreventOrphanedHeader != ReportDefaults.Singleton.PreventOrphanedHeader)
				{
					itemWriter.WriteDDElementString("PreventOrphanedHeader", XmlConvert.ToString(instance.PreventOrphanedHeader), Manager2);
				}
			});
		}
	}
}
