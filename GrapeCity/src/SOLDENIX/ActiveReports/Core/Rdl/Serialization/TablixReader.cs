/*
 * Reads an RDL Tablix element into a Tablix model and writes that model back out as XML. On the
 * read side, small handlers are passed as callbacks to the base serializer's ReadItemProperties
 * and ReadNewItemCollection. Each handler returns true when it consumed the current child element
 * and false when it did not. Those handlers fill the body, the row and column hierarchies,
 * members, headers, cells and the corner. After reading, smart conversion may replace the tablix
 * with a List or Table exposed through ConvertedItem. The write side emits corner, body, column
 * hierarchy, row hierarchy and then scalar properties, mostly omitting values equal to
 * Manager2.Defaults.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Rdl.Import;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Besides serializing Tablix, implements IConvertedItemHolder so that a List or Table built
	/// from the tablix just read can be exposed through ConvertedItem.
	/// </summary>
	internal sealed class TablixReader : DataRegionSerializer<Tablix>, IConvertedItemHolder
	{
		/// <summary>
		/// Stays untouched by ReadProperties2 when smart conversion is off or when both conversions
		/// return null.
		/// </summary>
		public ReportItem ConvertedItem { get; set; }
		/// <summary>
		/// The base serializer gets manager.Fork2008() rather than the manager itself, together
		/// with "Tablix" as its element name.
		/// </summary>
		public TablixReader(RdlSerializationContext manager) : base(manager.Fork2008(), "Tablix") { }

		protected override void ReadProperties2(RdlXmlReader node, Tablix item)
		{
			// ReadItemProperties loops over the child elements and hands each one to
			// ProcessReadItemElement; the second delegate reads only the Name attribute of the
			// Tablix element itself.
			ReadItemProperties(node, item, ProcessReadItemElement,
				(t, n) =>
				{
					t.Name = n.GetAttribute("Name");
				});

			// Either of the two option properties set to SmartConvert enables conversion; when
			// ImportOptions is null, the null-conditional makes both comparisons false and
			// conversion is skipped.
			if (Manager2.ImportOptions?.TablixOptions.CoversionType == TablixConversionType.SmartConvert ||
				Manager2.ImportOptions?.TablixOptions.ConversionType == TablixConversionType.SmartConvert)
			{
				// List conversion is tried first and returns early on success, so a tablix that
				// both conversions would accept becomes a List.
				var listReportitem = TablixExtensions2.ToList(item);
				if (listReportitem != null)
				{
					ConvertedItem = listReportitem;
					return;
				}

				// Reached only when ToList returned null; if ToTable also returns null,
				// ConvertedItem is left as it was.
				var tableReportitem = TablixExtensions2.ToTable(item);
				if (tableReportitem != null)
				{
					ConvertedItem = tableReportitem;
				}
			}
		}

		/// <summary>
		/// Shared data region elements are tried before the switch, so they take precedence over
		/// any case below with the same name; an unmatched name returns false to tell the caller
		/// the element was not handled.
		/// </summary>
		private bool ProcessReadItemElement(Tablix tablix, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			if (TryReadDataRegionElement(tablix, node, serializer))
			{
				return true;
			}
			switch (node.LocalName)
			{
				case "LayerName":
					tablix.LayerName = node.ReadString();
					break;
				case "PageBreak":
					tablix.PageBreak = ReadSurrogateNamed<PageBreak>("PageBreak", node);
					break;
				case "TopMargin":
					// Margins, fixed sizes, row heights, column widths and header sizes are all
					// read through ReadLength with the same 0 and 160 bounds.
					tablix.TopMargin = ReadLength(node, 0, 160);
					break;
				case "CanScroll":
					tablix.CanScroll = ReaderExtensions.Read(node, tablix.CanScroll);
					break;
				case "OverflowName":
					tablix.OverflowName = node.ReadString();
					break;
				case "TablixCorner":
					tablix.TablixCorner = ReadTablixCornerDefinition(node);
					break;
				case "RepeatToFill":
					tablix.RepeatToFill = ReaderExtensions.Read(node, tablix.RepeatToFill);
					break;
				case "KeepTogether":
					tablix.KeepTogether = ReaderExtensions.Read(node, tablix.KeepTogether);
					break;
				case "BottomMargin":
					tablix.BottomMargin = ReadLength(node, 0, 160);
					break;
				case "FixedHeight":
					tablix.FixedHeight = ReadLength(node, 0, 160);
					break;
				case "LinkToChild":
					tablix.LinkToChild = node.ReadString();
					break;
				case "RightMargin":
					tablix.RightMargin = ReadLength(node, 0, 160);
					break;
				case "FixedWidth":
					tablix.FixedWidth = ReadLength(node, 0, 160);
					break;
				case "ActionInfo":
					tablix.ActionInfo = ReadSurrogateNamed<ActionInfo>("ActionInfo", node);
					break;
				case "TablixBody":
					// The body and both hierarchies are filled in place rather than assigned, so
					// the Tablix must already hold non-null TablixBody and hierarchy instances.
					ReadTablixBodyDefinition(node, tablix.TablixBody);
					break;
				case "FrozenRows":
					// ReadZIndex serves here as a bounded integer reader; 0 to int.MaxValue keeps
					// frozen rows, frozen columns and GroupsBeforeRowHeaders non-negative.
					tablix.FrozenRows = ReadZIndex(node, 0, int.MaxValue);
					break;
				case "LeftMargin":
					tablix.LeftMargin = ReadLength(node, 0, 160);
					break;
				case "TablixColumnHierarchy":
					ReadTablixHierarchyDefinition(node, tablix.TablixColumnHierarchy);
					break;
				case "OmitBorderOnPageBreak":
					tablix.OmitBorderOnPageBreak = ReaderExtensions.Read(node, tablix.OmitBorderOnPageBreak);
					break;
				case "TablixRowHierarchy":
					ReadTablixHierarchyDefinition(node, tablix.TablixRowHierarchy);
					break;
				case "FixedColumnHeaders":
					tablix.FixedColumnHeaders = ReaderExtensions.Read(node, tablix.FixedColumnHeaders);
					break;
				case "LayoutDirection":
					tablix.LayoutDirection = ReaderExtensions.ReadEnum<LayoutDirection>(node, tablix.LayoutDirection, true);
					break;
				case "FixedRowHeaders":
					tablix.FixedRowHeaders = ReaderExtensions.Read(node, tablix.FixedRowHeaders);
					break;
				case "SortExpressions":
					// The surrogate may return null; the ?? substitutes an empty sequence so
					// AddRange always gets a sequence, and entries are appended to any sorting
					// already present.
					var list = ReadSurrogateNamed<SortByCollection>("SortExpressions", node);
					tablix.Sorting.AddRange(list ?? Enumerable.Empty<SortBy>());
					break;
				case "RepeatRowHeaders":
					tablix.RepeatRowHeaders = ReaderExtensions.Read(node, tablix.RepeatRowHeaders);
					break;
				case "CustomProperties":
					ReadCustomPropertiesDefinition(tablix.CustomProperties, node);
					break;
				case "PageBreakAtStart":
					tablix.PageBreakAtStart = ReaderExtensions.Read(node, tablix.PageBreakAtStart);
					break;
				case "FrozenColumns":
					tablix.FrozenColumns = ReadZIndex(node, 0, int.MaxValue);
					break;
				case "NoRowsMessage":
					// The XML element NoRowsMessage maps to the NoRows property; the writer emits
					// it under the same element name.
					tablix.NoRows = ReadExpression(node);
					break;
				case "NewPage":
					tablix.NewPage = ReaderExtensions.ReadEnum<StartNewPage>(node, tablix.NewPage, false);
					break;
				case "GroupsBeforeRowHeaders":
					tablix.GroupsBeforeRowHeaders = ReadZIndex(node, 0, int.MaxValue);
					break;
				case "RepeatColumnHeaders":
					tablix.RepeatColumnHeaders = ReaderExtensions.Read(node, tablix.RepeatColumnHeaders);
					break;
				case "PageBreakAtEnd":
					tablix.PageBreakAtEnd = ReaderExtensions.Read(node, tablix.PageBreakAtEnd);
					break;
				case "BandLayoutOptions":
					tablix.BandLayoutOptions = ReadSurrogateNamed<BandLayoutOptions>("BandLayoutOptions", node);
					break;
				default:
					return false;
			}
			return true;
		}

		private ICollection<TablixCell> ReadTablixCellCollectionDefinition(RdlXmlReader node)
		{
			// ReadNewItemCollection creates a new TablixCell for each TablixCell child and passes
			// that child's elements to ProcessReadTablixCellElement.
			return ReadNewItemCollection(node, new List<TablixCell>(), "TablixCell", ProcessReadTablixCellElement, null, false);
		}

		private bool ProcessReadTablixCellElement(TablixCell cell, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			switch (node.LocalName)
			{
				// This legacy boolean only upgrades Never to Always. A mode already set by an
				// earlier AutoMergeMode element is kept, and a false value leaves the mode
				// unchanged.
				case "AutoMerge":
					cell.AutoMergeMode = (node.ReadBool() && cell.AutoMergeMode == MergePolicy.Never)
										   ? MergePolicy.Always
										   : cell.AutoMergeMode;
					break;
				case "AutoMergeMode":
				{
					// This reads with Never as the fallback instead of the current value. An
					// AutoMergeMode element that follows AutoMerge therefore overrides whatever
					// AutoMerge set.
					cell.AutoMergeMode = ReaderExtensions.ReadEnum(node, MergePolicy.Never, false);
					break;
				}
				case "DataElementName":
				{
					cell.DataElementName = node.ReadString();
					break;
				}
				case "DataElementOutput":
				{
					cell.DataElementOutput = ReaderExtensions.ReadEnum(node, cell.DataElementOutput, false);
					break;
				}
				case "CellContents":
				{
					cell.CellContents = ReadTablixCellContentsDefinition(node);
					break;
				}
				default:
				{
					return false;
				}
			}
			return true;
		}

		private ICollection<TablixRow> ReadTablixRowCollectionDefinition(RdlXmlReader node)
		{
			return ReadNewItemCollection(node, new List<TablixRow>(), "TablixRow", ProcessReadTablixRowElement, null, false);
		}

		private bool ProcessReadTablixRowElement(TablixRow row, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			switch (node.LocalName)
			{
				case "Height":
					row.Height = ReadLength(node, 0, 160);
					break;
				case "TablixCells":
					// Cells are appended to the row's existing collection in document order.
					row.TablixCells.AddRange(ReadTablixCellCollectionDefinition(node));
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// This reads list of list and combines the collection to return one list as TablixCornerRow is list of TablixCornerCell
		/// </summary>
		private List<TablixCornerRow> ReadTablixCornerRowCollectionDefinition(RdlXmlReader node)
		{
			// The enclosing element's name is captured before the loops start, so the outer loop
			// can test against its own element. Three nested loops mirror the levels
			// TablixCornerRows, TablixCornerRow and TablixCornerCell, and each loop continues
			// while IsAtNamedElementEnd returns true for its level's name.
			var localName = node.LocalName;
			var cornerRows = new List<TablixCornerRow>();
			while (IsAtNamedElementEnd(node, localName))
			{
				var cornerRow = new TablixCornerRow();
				while (IsAtNamedElementEnd(node, "TablixCornerRow"))
				{
					var cornerCell = new TablixCornerCell();
					while (IsAtNamedElementEnd(node, "TablixCornerCell"))
					{
						// Only CellContents is read from a corner cell; any other child element at
						// this level is not handled here.
						if (node.LocalName == "CellContents")
							cornerCell.CellContents = ReadTablixCellContentsDefinition(node);
					}
					// Each cell and row is added even when empty, so a corner cell without
					// CellContents still takes a position with null contents.
					cornerRow.TablixCornerCell.Add(cornerCell);
				}
				cornerRows.Add(cornerRow);
			}
			return cornerRows;
		}

		private ICollection<TablixMember> ReadTablixMemberCollectionDefinition(RdlXmlReader node)
		{
			// Nested TablixMembers elements recurse back into this method through
			// ProcessReadTablixMemberElement, so the member tree depth follows the XML nesting.
			return ReadNewItemCollection(node, new List<TablixMember>(), "TablixMember", ProcessReadTablixMemberElement, null, false);
		}

		private bool ProcessReadTablixMemberElement(TablixMember member, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			switch (node.LocalName)
			{
				case "Group":
					// The XML element is named Group, but it is read through the surrogate
					// registered as "Grouping"; the writer uses that same surrogate name.
					member.Grouping = ReadSurrogateNamed<Grouping>("Grouping", node);
					break;
				case "SortExpressions":
					var list = ReadSurrogateNamed<SortByCollection>("SortExpressions", node);
					member.Sorting.AddRange(list ?? Enumerable.Empty<SortBy>());
					break;
				case "TablixHeader":
				{
					member.TablixHeader = ReadTablixHeaderDefinition(node);
					// The header is linked back to its member only after it has been fully read.
					member.TablixHeader.Parent = member;
					break;
				}
				case "TablixMembers":
				{
					member.TablixMembers.AddRange(ReadTablixMemberCollectionDefinition(node));
					break;
				}
				case "Visibility":
				{
					member.Visibility = ReadSurrogateNamed<Visibility>("Visibility", node);
					break;
				}
				case "CustomProperties":
				{
					ReadCustomPropertiesDefinition(member.CustomProperties, node);
					break;
				}
				case "FixedData":
				{
					member.FixedData = ReaderExtensions.Read(node, member.FixedData);
					break;
				}
				case "HideIfNoRows":
				{
					member.HideIfNoRows = ReaderExtensions.Read(node, member.HideIfNoRows);
					break;
				}
				case "KeepTogether":
				{
					member.KeepTogether = ReaderExtensions.Read(node, member.KeepTogether);
					break;
				}
				case "KeepWithGroup":
				{
					member.KeepWithGroup = ReaderExtensions.ReadEnum<KeepWithGroup>(node, member.KeepWithGroup, false);
					break;
				}
				case "RepeatOnNewPage":
				{
					member.RepeatOnNewPage = ReaderExtensions.Read(node, member.RepeatOnNewPage);
					break;
				}
				case "DataElementName":
				{
					member.DataElementName = node.ReadString();
					break;
				}
				case "DataElementOutput":
				{
					member.DataElementOutput = ReaderExtensions.ReadEnum(node, member.DataElementOutput, false);
					break;
				}
				default:
				{
					return false;
				}
			}
			return true;
		}

		private ICollection<TablixColumn> ReadTablixColumnCollectionDefinition(RdlXmlReader node)
		{
			return ReadNewItemCollection(node, new List<TablixColumn>(), "TablixColumn", ProcessReadTablixColumnElement, null, false);
		}

		/// <summary>
		/// Static because it needs no instance state; Width is the only child element a column
		/// accepts.
		/// </summary>
		private static bool ProcessReadTablixColumnElement(TablixColumn column, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			if (node.LocalName == "Width")
			{
				column.Width = ReadLength(node, 0, 160);
				return true;
			}
			return false;
		}

		private CellContents ReadTablixCellContentsDefinition(RdlXmlReader node)
		{
			// ReadItemProperties returns the item it filled, so each call yields a fresh
			// CellContents.
			return ReadItemProperties(node, new CellContents(), ProcessReadCellContentsElement, null);
		}

		private bool ProcessReadCellContentsElement(CellContents contents, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			switch (node.LocalName)
			{
				case "ColSpan":
					// Spans are bounded from 1, so a cell spans at least its own column and row.
					contents.ColSpan = ReadZIndex(node, 1, int.MaxValue);
					break;
				case "RowSpan":
					contents.RowSpan = ReadZIndex(node, 1, int.MaxValue);
					break;
				// Any other child element is taken as the cell's report item, looked up by its
				// element name. When no item comes back, the element is skipped, which is why this
				// handler returns true for every name. If several report item elements appear, the
				// last one read replaces the earlier ones.
				default:
					{
						var item = ReadSurrogateNamed<ReportItem>(node.LocalName, node);
						if (item == null)
						{
							node.Skip();
							break;
						}
						contents.ReportItem = item;
						// The item's Parent is set to the contents object so it can reach its
						// containing cell.
						item.Parent = contents;
						break;
					}
			}

			return true;
		}

		private TablixHeader ReadTablixHeaderDefinition(RdlXmlReader node)
		{
			return ReadItemProperties(node, new TablixHeader(), ProcessReadTablixHeaderElement, null);
		}

		private static bool ProcessReadTablixHeaderElement(TablixHeader header, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			switch (node.LocalName)
			{
				case "Size":
					header.Size = ReadLength(node, 0, 160);
					break;
				case "CellContents":
					// A static handler has no this, so it casts the serializer argument back to
					// TablixReader; this only works when the serializer passed is a TablixReader.
					header.CellContents = ((TablixReader)serializer).ReadTablixCellContentsDefinition(node);
					break;
				default:
					return false;
			}

			return true;
		}

		private TablixCorner ReadTablixCornerDefinition(RdlXmlReader node)
		{
			return ReadItemProperties(node, new TablixCorner(), ProcessReadTablixCornerDefinitionElement, null);
		}

		private bool ProcessReadTablixCornerDefinitionElement(TablixCorner corner, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			// TablixCornerRows is the only child element handled for the corner; its rows are
			// appended to the existing collection.
			if (node.LocalName == "TablixCornerRows")
			{
				corner.TablixCornerRows.AddRange(ReadTablixCornerRowCollectionDefinition(node));
				return true;
			}
			return false;
		}

		private void ReadTablixBodyDefinition(RdlXmlReader node, TablixBody body)
		{
			// The return value of ReadItemProperties is discarded because the caller's body
			// instance is filled in place.
			ReadItemProperties(node, body, ProcessReadTablixBodyElement, null);
		}

		private bool ProcessReadTablixBodyElement(TablixBody body, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			switch (node.LocalName)
			{
				case "TablixColumns":
					body.TablixColumns.AddRange(ReadTablixColumnCollectionDefinition(node));
					break;
				case "TablixRows":
					body.TablixRows.AddRange(ReadTablixRowCollectionDefinition(node));
					break;
				default:
					return false;
			}

			return true;
		}

		private void ReadTablixHierarchyDefinition(RdlXmlReader node, TablixHierarchy hierarchy)
		{
			ReadItemProperties(node, hierarchy, ProcessReadTablixHierarchyElement, null);
		}

		/// <summary>
		/// Like the header handler, this reaches the instance collection reader through a cast of
		/// the serializer argument.
		/// </summary>
		private static bool ProcessReadTablixHierarchyElement(TablixHierarchy hierarchy, RdlXmlReader node, ReportElementSerializer<Tablix> serializer)
		{
			if (node.LocalName == "TablixMembers")
			{
				hierarchy.TablixMembers.AddRange(((TablixReader)serializer).ReadTablixMemberCollectionDefinition(node));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Nothing is written for a null tablix or for one whose Name is empty, because Name is
		/// written as a required attribute.
		/// </summary>
		protected override void WriteProperties2(XmlWriter writer, Tablix tablix)
		{
			if (tablix == null)
				return;

			if (tablix.Name.Length == 0)
				return; // require these, so skip

			writer.WriteStartElement("Tablix");
			writer.WriteAttributeString("Name", tablix.Name);

			// The corner and body are written first, then both hierarchies. The hierarchy wrapper
			// elements are written even when they hold no members, because the member writer then
			// emits nothing inside them.
			WriteTablixCornerDefinition(tablix.TablixCorner, writer);
			WriteTablixBodyDefinition(tablix.TablixBody, writer);

			writer.WriteStartElement("TablixColumnHierarchy");
			WriteTablixMemberCollectionDefinition(tablix.TablixColumnHierarchy.TablixMembers, writer);
			writer.WriteEndElement();

			writer.WriteStartElement("TablixRowHierarchy");
			WriteTablixMemberCollectionDefinition(tablix.TablixRowHierarchy.TablixMembers, writer);
			writer.WriteEndElement();

			// Written only when it differs from the enum's default value, as upper-case text using
			// the invariant culture.
			if (tablix.LayoutDirection != default(LayoutDirection))
				writer.WriteElementString("LayoutDirection", tablix.LayoutDirection.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture));

			// Most scalar properties are compared against Manager2.Defaults and written only when
			// they differ. XmlConvert produces culture-invariant numbers and lower-case true or
			// false.
			if (tablix.GroupsBeforeRowHeaders != Manager2.Defaults.GroupsBeforeRowHeadersDefault)
				writer.WriteElementString("GroupsBeforeRowHeaders", System.Xml.XmlConvert.ToString(tablix.GroupsBeforeRowHeaders));

			if (tablix.RepeatColumnHeaders != Manager2.Defaults.RepeatColumnHeadersDefault)
				writer.WriteElementString("RepeatColumnHeaders", System.Xml.XmlConvert.ToString(tablix.RepeatColumnHeaders));

			if (tablix.RepeatToFill != Manager2.Defaults.RepeatToFillDefault)
				writer.WriteElementString("RepeatToFill", System.Xml.XmlConvert.ToString(tablix.RepeatToFill));

			if (tablix.RepeatRowHeaders != Manager2.Defaults.RepeatRowHeadersDefault)
				writer.WriteElementString("RepeatRowHeaders", System.Xml.XmlConvert.ToString(tablix.RepeatRowHeaders));

			if (tablix.FrozenRows != Manager2.Defaults.FrozenRowsDefault)
				writer.WriteElementString("FrozenRows", System.Xml.XmlConvert.ToString(tablix.FrozenRows));

			if (tablix.FrozenColumns != Manager2.Defaults.FrozenColumnsDefault)
				writer.WriteElementString("FrozenColumns", System.Xml.XmlConvert.ToString(tablix.FrozenColumns));

			if (tablix.FixedColumnHeaders != Manager2.Defaults.FixedColumnHeadersDefault)
				writer.WriteElementString("FixedColumnHeaders", System.Xml.XmlConvert.ToString(tablix.FixedColumnHeaders));

			if (tablix.FixedRowHeaders != Manager2.Defaults.FixedRowHeadersDefault)
				writer.WriteElementString("FixedRowHeaders", System.Xml.XmlConvert.ToString(tablix.FixedRowHeaders));

			if (tablix.OmitBorderOnPageBreak != Manager2.Defaults.OmitBorderOnPageBreakDefault)
				writer.WriteElementString("OmitBorderOnPageBreak", System.Xml.XmlConvert.ToString(tablix.OmitBorderOnPageBreak));

			// KeepTogether is not compared to a configured default and is written only when true.
			if (tablix.KeepTogether)
				writer.WriteElementString("KeepTogether", System.Xml.XmlConvert.ToString(tablix.KeepTogether));

			if (tablix.NoRows != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
				writer.WriteElementString("NoRowsMessage", tablix.NoRows);

			// The shared report item attributes and data region content are written after the
			// hierarchies and the scalar settings above.
			WriteReportItemAttributes(writer, tablix);
			WriteDataRegion(writer, tablix);

			// The page break is compared through its BreakLocation alone, so other settings on a
			// PageBreak whose location matches the default are not written.
			if (tablix.PageBreak.BreakLocation != Manager2.Defaults.PageBreakDefault)
				WriteSurrogateNamed(tablix.PageBreak, "PageBreak", writer);

			WriteValue(writer, "PageBreakAtEnd", tablix.PageBreakAtEnd, new Predicate<bool>[] { NotDefault(Manager2.Defaults.PageBreakAtEndDefault) });
			WriteValue(writer, "PageBreakAtStart", tablix.PageBreakAtStart, new Predicate<bool>[] { NotDefault(Manager2.Defaults.PageBreakAtStartDefault) });

			// Elements written with WriteDDElementString receive Manager2, unlike those written
			// with plain WriteElementString.
			if (tablix.NewPage != StartNewPage.Never)
				WriterExtensions.WriteDDElementString(writer, "NewPage", tablix.NewPage.ToString(), Manager2);

			// Filters and Sorting are written only when they hold entries; ActionInfo is written
			// only when it is present.
			if (tablix.Filters != null && tablix.Filters.Count > 0)
				WriteSurrogateNamed(tablix.Filters, "Filters", writer);

			if (tablix.Sorting.Count > 0)
				WriteSurrogateNamed(tablix.Sorting, "SortExpressions", writer);

			if (tablix.ActionInfo != null)
				WriteSurrogateNamed(tablix.ActionInfo, "ActionInfo", writer);

			WriteValue(writer, "ToolTip", tablix.ToolTip, new Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });
			WriteValue(writer, "DocumentMapLabel", tablix.Label, new Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });

			WriteValue(writer, "LinkToChild", tablix.LinkToChild, new Predicate<string>[] { HasText });

			// Omitted when empty or equal to Name; for example, Name "Tablix1" with
			// DataElementName "Tablix1" writes nothing.
			if (tablix.DataElementName.Length > 0 && tablix.DataElementName != tablix.Name)
				writer.WriteElementString("DataElementName", tablix.DataElementName);

			if (tablix.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
				writer.WriteElementString("DataElementOutput", tablix.DataElementOutput.ToString());

			if (tablix.NewSection != Manager2.Defaults.NewSectionDefault)
				WriterExtensions.WriteDDElementString(writer, "NewSection", System.Xml.XmlConvert.ToString(tablix.NewSection), Manager2);

			// Fixed sizes are written only when the length is both defined and valid; the string
			// cast supplies the length's text form.
			if (!tablix.FixedHeight.IsUndefined)
				if (tablix.FixedHeight.IsValid)
					WriterExtensions.WriteDDElementString(writer, "FixedHeight", (string)tablix.FixedHeight, Manager2);

			if (!tablix.FixedWidth.IsUndefined)
				if (tablix.FixedWidth.IsValid)
					WriterExtensions.WriteDDElementString(writer, "FixedWidth", (string)tablix.FixedWidth, Manager2);

			if (!string.IsNullOrEmpty(tablix.OverflowName))
				WriterExtensions.WriteDDElementString(writer, "OverflowName", tablix.OverflowName, Manager2);

			if (tablix.Custom.InnerXML.Length > 0)
				WriteSurrogateNamed(tablix.Custom, "Custom", writer);

			// Each margin passes through Condition.SkipDefault, which decides whether that margin
			// is written.
			WriteLengthAttribute(writer, tablix.LeftMargin, "LeftMargin", new Predicate<Length>[] { Condition.SkipDefault });
			WriteLengthAttribute(writer, tablix.TopMargin, "TopMargin", new Predicate<Length>[] { Condition.SkipDefault });
			WriteLengthAttribute(writer, tablix.RightMargin, "RightMargin", new Predicate<Length>[] { Condition.SkipDefault });
			WriteLengthAttribute(writer, tablix.BottomMargin, "BottomMargin", new Predicate<Length>[] { Condition.SkipDefault });

			if (tablix.BandLayoutOptions != null)
			{
				WriteSurrogateNamed(tablix.BandLayoutOptions, "BandLayoutOptions", writer);
			}
			if (tablix.CanScroll != Manager2.Defaults.CanScrollDefault)
				writer.WriteElementString("CanScroll", System.Xml.XmlConvert.ToString(tablix.CanScroll));

			writer.WriteEndElement();
		}

		private void WriteTablixBodyDefinition(TablixBody body, System.Xml.XmlWriter writer)
		{
			if (body == null)
				return;

			writer.WriteStartElement("TablixBody");

			WriteTablixColumn(body.TablixColumns, writer);

			WriteTablixRow(body.TablixRows, writer);

			writer.WriteEndElement();
		}

		private void WriteTablixCellContentsDefinition(CellContents contents, System.Xml.XmlWriter writer)
		{
			if (contents == null)
				return;

			writer.WriteStartElement("CellContents");

			if (contents.ReportItem != null)
			{
				// The report item is written by whatever surrogate the manager returns for its
				// type. When none is found, the item is left out and only the spans are written.
				var surrogate = Manager2.Surrogates.GetSurrogate(contents.ReportItem);
				if (surrogate != null)
					surrogate.Write(contents.ReportItem, writer);
			}

			// Spans are written only when they differ from the configured defaults, mirroring the
			// minimum of 1 enforced on read.
			if (contents.ColSpan != Manager2.Defaults.ColSpanDefault)
				writer.WriteElementString("ColSpan", System.Xml.XmlConvert.ToString(contents.ColSpan));
			if (contents.RowSpan != Manager2.Defaults.RowSpanDefault)
				writer.WriteElementString("RowSpan", System.Xml.XmlConvert.ToString(contents.RowSpan));

			writer.WriteEndElement();
		}

		private void WriteTablixHeaderDefinition(TablixHeader header, System.Xml.XmlWriter writer)
		{
			if (header == null)
				return;

			writer.WriteStartElement("TablixHeader");

			// Size is written unconditionally, whatever its value.
			writer.WriteElementString("Size", (string)header.Size); // required

			WriteTablixCellContentsDefinition(header.CellContents, writer);

			writer.WriteEndElement();
		}

		private void WriteTablixCornerDefinition(TablixCorner corner, System.Xml.XmlWriter writer)
		{
			// A corner with no rows produces no TablixCorner element at all.
			if (corner == null || corner.TablixCornerRows.Count == 0)
				return;

			writer.WriteStartElement("TablixCorner");

			writer.WriteStartElement("TablixCornerRows");

			foreach (var row in corner.TablixCornerRows)
			{
				writer.WriteStartElement("TablixCornerRow");

				foreach (var cell in row.TablixCornerCell)
					WriteTablixCornerCell(cell, writer);

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		private void WriteTablixCornerCell(TablixCornerCell cell, System.Xml.XmlWriter writer)
		{
			if (cell == null)
				return;

			writer.WriteStartElement("TablixCornerCell");
			WriteTablixCellContentsDefinition(cell.CellContents, writer);
			writer.WriteEndElement();
		}

		private void WriteTablixColumn(IList<TablixColumn> columns, System.Xml.XmlWriter writer)
		{
			if (columns == null || columns.Count == 0)
				return;

			writer.WriteStartElement("TablixColumns");
			foreach (TablixColumn tc in columns)
			{
				writer.WriteStartElement("TablixColumn");
				// Width is written for every column, with no default check.
				writer.WriteElementString("Width", (string)tc.Width); // required
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		private void WriteTablixRow(TablixItems<TablixRow> rows, System.Xml.XmlWriter writer)
		{
			if (rows == null || rows.Count == 0)
				return;
			writer.WriteStartElement("TablixRows");
			foreach (TablixRow tr in rows)
			{
				writer.WriteStartElement("TablixRow");
				// Height is written for every row; the row's cells follow it.
				writer.WriteElementString("Height", (string)tr.Height); // required
				WriteTablixRowContents(tr.TablixCells, writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		private void WriteTablixRowContents(TablixItems<TablixCell> cells, System.Xml.XmlWriter writer)
		{
			if (cells == null || cells.Count == 0)
				return;

			writer.WriteStartElement("TablixCells");
			foreach (var tc in cells)
				WriteTablixCell(tc, writer);
			writer.WriteEndElement();
		}

		private void WriteTablixCell(TablixCell cell, System.Xml.XmlWriter writer)
		{
			if (cell == null)
				return;
			writer.WriteStartElement("TablixCell");

			WriteTablixCellContentsDefinition(cell.CellContents, writer);
			// DataElementName is written only when it is non-empty and not equal to
			// TablixCell.CellDataElementNameDefault.
			if (!string.IsNullOrEmpty(cell.DataElementName))
				if (cell.DataElementName != TablixCell.CellDataElementNameDefault)
					writer.WriteElementString("DataElementName", cell.DataElementName);

			if (cell.DataElementOutput != Manager2.Defaults.TablixCellDataElementOutputDefault)
				writer.WriteElementString("DataElementOutput", cell.DataElementOutput.ToString());

			// When merging is on and the namespace is not the AR one, a dd:AutoMerge True flag is
			// written before AutoMergeMode. On read, that flag sets Always only while the mode is
			// still Never, and the AutoMergeMode element that follows then sets the actual mode.
			if (cell.AutoMergeMode != MergePolicy.Never)
			{
				if (!Manager2.IsArNamespace)
					writer.WriteElementString("dd", "AutoMerge", RdlContextExtensions.RdlExtensionNs(Manager2), "True");
				WriterExtensions.WriteDDElementString(writer, "AutoMergeMode", cell.AutoMergeMode.ToString(), Manager2);
			}
			writer.WriteEndElement();
		}

		private void WriteTablixMemberCollectionDefinition(TablixItems<TablixMember> members, System.Xml.XmlWriter writer)
		{
			if (members == null || members.Count == 0)
				return;
			writer.WriteStartElement("TablixMembers");
			foreach (TablixMember m in members)
			{
				writer.WriteStartElement("TablixMember");

				// Grouping is written only when present. Sorting is written whenever it is
				// non-null, including when it holds no entries.
				if (m.Grouping != null)
					WriteSurrogateNamed(m.Grouping, "Grouping", writer);
				if (m.Sorting != null)
					WriteSurrogateNamed(m.Sorting, "SortExpressions", writer);
				WriteTablixHeaderDefinition(m.TablixHeader, writer);
				// The recursion mirrors the read side, so nested members are written inside their
				// parent's TablixMember element.
				WriteTablixMemberCollectionDefinition(m.TablixMembers, writer);
				if (m.CustomProperties.Count > 0)
					WriteSurrogateNamed(m.CustomProperties, "CustomProperties", writer);
				if (m.FixedData != Manager2.Defaults.FixedDataDefault)
					writer.WriteElementString("FixedData", System.Xml.XmlConvert.ToString(m.FixedData));

				// Visibility is passed to the surrogate with no null check here.
				WriteSurrogateNamed(m.Visibility, "Visibility", writer);

				if (m.HideIfNoRows != Manager2.Defaults.HideIfNoRowsDefault)
					writer.WriteElementString("HideIfNoRows", System.Xml.XmlConvert.ToString(m.HideIfNoRows));
				if (m.KeepWithGroup != Manager2.Defaults.KeepWithGroupDefault)
					writer.WriteElementString("KeepWithGroup", m.KeepWithGroup.ToString());
				if (m.RepeatOnNewPage != Manager2.Defaults.RepeatOnNewPageDefault)
					writer.WriteElementString("RepeatOnNewPage", System.Xml.XmlConvert.ToString(m.RepeatOnNewPage));
				if (!string.IsNullOrEmpty(m.DataElementName))
					writer.WriteElementString("DataElementName", m.DataElementName);
				if (m.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
					writer.WriteElementString("DataElementOutput", m.DataElementOutput.ToString());
				// As at tablix level, KeepTogether on a member is written only when true.
				if (m.KeepTogether)
					writer.WriteElementString("KeepTogether", System.Xml.XmlConvert.ToString(m.KeepTogether));

				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		private void ReadCustomPropertiesDefinition(CustomPropertyDefinitionCollection properties, RdlXmlReader node)
		{
			// The surrogate is looked up in the manager's own namespace; if none is registered,
			// the method returns without reading the element.
			var srgt = Manager2.Surrogates.GetSurrogate("CustomProperties", Manager2.NamespaceUri, true);
			if (srgt == null)
				return;
			// The target collection reaches the surrogate only through Manager2.Context, so the
			// push must come before srgt.Read; this method pops nothing itself.
			Manager2.Context.Push(properties);
			srgt.Read(node);
		}
	}
}
