/*
 * Reads and writes the RDL Tablix element of a page report model. On import, ReadElement passes
 * the reader and a per-element callback to the shared base helpers. A chain of Read...Property
 * callbacks then fills the tablix, its corner, body, column and row hierarchies, nested members,
 * headers and cell contents, and each callback returns false for element names it does not handle.
 * After reading, an import option can turn the tablix into a list or table, which is exposed
 * through ConvertedItem. On export, WriteElement and its Write... helpers emit the same structure,
 * writing most scalar settings only when they differ from the values in Manager.Defaults.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Xml;
	using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
	using Rdl = GrapeCity.ActiveReports.Rdl;

	using GrapeCity.ActiveReports.Rdl.Tools;
	using GrapeCity.Enterprise.Data.Expressions;

	/// <summary>
	/// Serializer for the Tablix data region that also implements IReportItemConverter, keeping in
	/// ConvertedItem an optional replacement item built from the tablix after it is read.
	/// </summary>
	internal sealed class TablixImporter:DataRegionSerializer<GrapeCity.ActiveReports.PageReportModel.Tablix>, IReportItemConverter
	{
		#region Fields

		/// <summary>
		/// Within this class only ReadElement assigns this, and only when smart conversion produces
		/// a list or a table.
		/// </summary>
		private PageReportModel.ReportItem convertedItem;
		public PageReportModel.ReportItem ConvertedItem
		{
			get
			{
				return this.convertedItem;
			}

			set
			{
				this.convertedItem = value;
			}
		}

		#endregion
		/// <summary>
		/// Registers under the element name "Tablix" and gives the base the value returned by
		/// manager.Fork2008() rather than the manager itself.
		/// </summary>
		public TablixImporter(ImportManager manager):base(manager.Fork2008(), "Tablix"){}

		protected override void  ReadElement(RdlXmlReader reader, PageReportModel.Tablix tablix)
		{
			// blu receives the tablix, ReadTablixProperty for child elements, and a second
			// callback that copies the Name attribute onto the item.
			blu(reader, tablix, ReadTablixProperty, (item, itemReader)=>
			{
				item.Name = itemReader.GetAttribute("Name");
			});
			// Conversion runs after the whole element has been read, so TablixConverter sees the
			// filled body and hierarchies. When Manager.eca is null, both lifted comparisons are
			// false and no conversion is tried.
			if(Manager.eca?.TablixOptions.CoversionType==Rdl.Import.TablixConversionType.SmartConvert
				|| Manager.eca?.TablixOptions.ConversionType==Rdl.Import.TablixConversionType.SmartConvert)
			{
				// A list is preferred, and ToTable is tried only when ToList returns null. If both
				// return null, ConvertedItem keeps its previous value. The tablix object itself is
				// left as read.
				var list= TablixConverter.ToList(tablix);
				if(list!=null)
					ConvertedItem= list;
				else
				{
					var table= TablixConverter.ToTable(tablix);
					if(table!=null) ConvertedItem= table;
				}
			}
		}

		/// <summary>
		/// Callback for each child element of Tablix. The data-region elements shared with other
		/// regions are tried first through TryReadDataRegionProperty. The method returns true when
		/// it consumed the element and false for names it does not know.
		/// </summary>
		private bool ReadTablixProperty(PageReportModel.Tablix tablix, RdlXmlReader reader, ElementReader<PageReportModel.Tablix> serializer)
		{
			if(TryReadDataRegionProperty(tablix, reader, serializer)) return true;
			switch(reader.LocalName)
			{
				case "LayerName":
					tablix.LayerName = reader.ReadString();
					break;
				case "PageBreak":
					tablix.PageBreak = this.ReadChild<PageReportModel.PageBreak>("PageBreak", reader);
					break;
				case "CanScroll":
					tablix.CanScroll = ReaderExtensions.Read(reader, tablix.CanScroll);
					break;
				case "TablixCorner":
					tablix.TablixCorner = ReadTablixCorner(reader);
					break;
				case "TablixBody":
					// TablixBody and both hierarchies are read into the objects the tablix already
					// owns, not assigned, so their collections are appended to.
					ReadTablixBody(reader, tablix.TablixBody);
					break;
				case "TablixColumnHierarchy":
					ReadTablixHierarchy(reader, tablix.TablixColumnHierarchy);
					break;
				case "TablixRowHierarchy":
					ReadTablixHierarchy(reader, tablix.TablixRowHierarchy);
					break;
				case "LayoutDirection":
					tablix.LayoutDirection = (PageReportModel.LayoutDirection)ReaderExtensions.ReadEnum<PageReportModel.LayoutDirection>(reader, tablix.LayoutDirection, true);
					break;
				case "GroupsBeforeRowHeaders":
					// GroupsBeforeRowHeaders, FrozenRows and FrozenColumns go through blp with 0
					// and Int32.MaxValue as the extra arguments, where ColSpan and RowSpan use 1
					// as the lower one.
					tablix.GroupsBeforeRowHeaders = blp(reader, 0, System.Int32.MaxValue);
					break;
				case "RepeatColumnHeaders":
					tablix.RepeatColumnHeaders = ReaderExtensions.Read(reader, tablix.RepeatColumnHeaders);
					break;
				case "RepeatToFill":
					tablix.RepeatToFill = ReaderExtensions.Read(reader, tablix.RepeatToFill);
					break;
				case "RepeatRowHeaders":
					tablix.RepeatRowHeaders = ReaderExtensions.Read(reader, tablix.RepeatRowHeaders);
					break;
				case "FrozenRows":
					tablix.FrozenRows = blp(reader, 0, System.Int32.MaxValue);
					break;
				case "FrozenColumns":
					tablix.FrozenColumns = blp(reader, 0, System.Int32.MaxValue);
					break;
				case "FixedColumnHeaders":
					tablix.FixedColumnHeaders = ReaderExtensions.Read(reader, tablix.FixedColumnHeaders);
					break;
				case "FixedRowHeaders":
					tablix.FixedRowHeaders = ReaderExtensions.Read(reader, tablix.FixedRowHeaders);
					break;
				case "OmitBorderOnPageBreak":
					tablix.OmitBorderOnPageBreak = ReaderExtensions.Read(reader, tablix.OmitBorderOnPageBreak);
					break;
				case "KeepTogether":
					tablix.KeepTogether = ReaderExtensions.Read(reader, tablix.KeepTogether);
					break;
				case "NoRowsMessage":
					tablix.NoRows = blr(reader);
					break;
				case "SortExpressions":
					// ReadChild may return null, and the empty fallback keeps AddRange from
					// receiving null. A second SortExpressions element adds to the entries already
					// present instead of replacing them.
					var sortExpressions= ReadChild<PageReportModel.SortByCollection>("SortExpressions", reader);
					tablix.Sorting.AddRange(sortExpressions??Enumerable.Empty<PageReportModel.SortBy>());
					break;
				case "ActionInfo":
					tablix.ActionInfo = ReadChild<PageReportModel.ActionInfo>("ActionInfo", reader);
					break;
				case "CustomProperties":
					 // Custom properties are not parsed here but handed to the CustomProperties
					 // surrogate through ReadCustomProperties.
					 ReadCustomProperties(tablix.CustomProperties, reader);
					break;
				case "PageBreakAtStart":
					tablix.PageBreakAtStart = ReaderExtensions.Read(reader, tablix.PageBreakAtStart);
					break;
				case "PageBreakAtEnd":
					tablix.PageBreakAtEnd = ReaderExtensions.Read(reader, tablix.PageBreakAtEnd);
					break;
				case "NewPage":
					tablix.NewPage = (PageReportModel.StartNewPage)ReaderExtensions.ReadEnum<PageReportModel.StartNewPage>(reader, tablix.NewPage, false);
					break;
				case "BandLayoutOptions":
					tablix.BandLayoutOptions = ReadChild<PageReportModel.BandLayoutOptions>("BandLayoutOptions", reader);
					break;
				case "TopMargin":
					// Every length in this importer (margins, fixed sizes, row heights, column
					// widths, header sizes) is read with the same bls arguments, 0 and 160.
					tablix.TopMargin = bls(reader, 0, 160);
					break;
				case "BottomMargin":
					tablix.BottomMargin = bls(reader, 0, 160);
					break;
				case "LeftMargin":
					tablix.LeftMargin = bls(reader, 0, 160);
					break;
				case "RightMargin":
					tablix.RightMargin = bls(reader, 0, 160);
					break;
				case "FixedHeight":
					tablix.FixedHeight = bls(reader, 0, 160);
					break;
				case "FixedWidth":
					tablix.FixedWidth = bls(reader, 0, 160);
					break;
				case "OverflowName":
					tablix.OverflowName = reader.ReadString();
					break;
				case "LinkToChild":
					tablix.LinkToChild = reader.ReadString();
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Collects each TablixCell child into a new list, passing each cell's children to
		/// ReadTablixCellProperty. The caller appends the list to the row.
		/// </summary>
		private ICollection<PageReportModel.TablixCell>ReadTablixCells(RdlXmlReader reader)
		{
			return this.bmd<PageReportModel.TablixCell>(reader, new List<PageReportModel.TablixCell>(), "TablixCell", ReadTablixCellProperty);
		}

		private bool ReadTablixCellProperty(PageReportModel.TablixCell cell, RdlXmlReader reader, ElementReader<PageReportModel.Tablix> serializer)
		{
			switch(reader.LocalName)
			{
				case "AutoMerge":
					// Legacy boolean flag. True upgrades only a cell still at Never to Always, so
					// it never overrides a mode already set by AutoMergeMode, and false leaves the
					// mode unchanged. Example: AutoMergeMode read first as some other policy and
					// then AutoMerge true keeps that policy, while AutoMerge true alone gives
					// Always.
					cell.AutoMergeMode = reader.ReadBool() && cell.AutoMergeMode == PageReportModel.MergePolicy.Never ?  PageReportModel.MergePolicy.Always : cell.AutoMergeMode;
					break;
				case "AutoMergeMode":
					// Passes MergePolicy.Never as the second argument, where the other enum reads
					// here pass the object's current value.
					cell.AutoMergeMode = ReaderExtensions.ReadEnum<PageReportModel.MergePolicy>(reader, PageReportModel.MergePolicy.Never, false);
					break;
				case "DataElementName":
					cell.DataElementName = reader.ReadString();
					break;
				case "DataElementOutput":
					cell.DataElementOutput = (PageReportModel.DataElementOutput) ReaderExtensions.ReadEnum<PageReportModel.DataElementOutput>(reader, cell.DataElementOutput, false);
					break;
				case "CellContents":
					cell.CellContents = ReadCellContents(reader);
					break;
				default:
					return false;
			}
			return true;
		}

		private ICollection<PageReportModel.TablixRow>ReadTablixRows(RdlXmlReader reader)
		{
			return this.bmd<PageReportModel.TablixRow>(reader, new List<PageReportModel.TablixRow>(), "TablixRow", ReadTablixRowProperty);
		}

		private bool ReadTablixRowProperty(PageReportModel.TablixRow row, RdlXmlReader reader, ElementReader<PageReportModel.Tablix> serializer)
		{
			switch(reader.LocalName)
			{
				case "Height":
					row.Height = bls(reader, 0, 160);
					break;
				case "TablixCells":
					// Cells are appended, so a row also keeps cells from any earlier TablixCells
					// element.
					row.TablixCells.AddRange(ReadTablixCells(reader));
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Builds corner rows with three nested IsAtElement loops, keyed on the starting element
		/// name, TablixCornerRow and TablixCornerCell. Each pass of the outer loop makes one
		/// TablixCornerRow and each pass of the middle loop makes one TablixCornerCell, with only
		/// CellContents children stored on the cell.
		/// </summary>
		private List<PageReportModel.TablixCornerRow>ReadTablixCornerRows(RdlXmlReader reader)
		{
			// Captured once so the outer loop keeps testing against the starting element name
			// while the inner loops read nested elements.
			var name = reader.LocalName;
			var rows = new List<PageReportModel.TablixCornerRow>();
			while (IsAtElement(reader, name))
			{
				var tablixCornerRow = new PageReportModel.TablixCornerRow();

				while (IsAtElement(reader, "TablixCornerRow"))
				{
					var tablixCornerCell = new PageReportModel.TablixCornerCell();

					while (IsAtElement(reader, "TablixCornerCell"))
					{
						if (reader.LocalName == "CellContents")
						{
							tablixCornerCell.CellContents = ReadCellContents(reader);
						}
					}

					// The cell is added even when no CellContents was found, in which case its
					// CellContents stays unset.
					tablixCornerRow.TablixCornerCell.Add(tablixCornerCell);
				}

				rows.Add(tablixCornerRow);
			}

			return rows;
		}

		/// <summary>
		/// Collects each TablixMember child into a new list through ReadTablixMemberProperty, which
		/// calls back into this method for nested members.
		/// </summary>
		private ICollection<PageReportModel.TablixMember>ReadTablixMembers(RdlXmlReader reader)
			{
			return this.bmd<PageReportModel.TablixMember>(reader, new List<PageReportModel.TablixMember>(), "TablixMember", ReadTablixMemberProperty);
		}

		private bool ReadTablixMemberProperty(PageReportModel.TablixMember member, RdlXmlReader reader, ElementReader<PageReportModel.Tablix> serializer)
		{
			switch(reader.LocalName)
			{
				case "Group":
					member.Grouping = ReadChild<PageReportModel.Grouping>("Grouping", reader);
					break;
				case "SortExpressions":
					var sortExpressions= ReadChild<PageReportModel.SortByCollection>("SortExpressions", reader);
					member.Sorting.AddRange(sortExpressions??Enumerable.Empty<PageReportModel.SortBy>());
					break;
				case "Visibility":
					member.Visibility =  ReadChild<PageReportModel.Visibility>("Visibility", reader);
					break;
				case "TablixHeader":
					// Parent is set right after reading so the header refers back to the member
					// that owns it.
					member.TablixHeader = ReadTablixHeader(reader);
					member.TablixHeader.Parent = member;
					break;
				case "CustomProperties":
					ReadCustomProperties(member.CustomProperties, reader);
					break;
				case "FixedData":
					member.FixedData = ReaderExtensions.Read(reader, member.FixedData);
					break;
				case "DataElementName":
					member.DataElementName = reader.ReadString();
					break;
				case "DataElementOutput":
					member.DataElementOutput = (PageReportModel.DataElementOutput) ReaderExtensions.ReadEnum<PageReportModel.DataElementOutput>(reader, member.DataElementOutput, false);
					break;
				case "HideIfNoRows":
					member.HideIfNoRows = ReaderExtensions.Read(reader, member.HideIfNoRows);
					break;
				case "KeepWithGroup":
					member.KeepWithGroup = (PageReportModel.KeepWithGroup) ReaderExtensions.ReadEnum<PageReportModel.KeepWithGroup>(reader, member.KeepWithGroup, false);
					break;
				case "KeepTogether":
					member.KeepTogether = ReaderExtensions.Read(reader, member.KeepTogether);
					break;
				case "RepeatOnNewPage":
					member.RepeatOnNewPage = ReaderExtensions.Read(reader, member.RepeatOnNewPage);
					break;
				case "TablixMembers":
					// Nested TablixMembers recurse through ReadTablixMembers, so the group tree is
					// read to any depth.
					member.TablixMembers.AddRange(ReadTablixMembers(reader));
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Reads TablixColumn elements with an inline callback that accepts only Width and returns
		/// false for any other child.
		/// </summary>
		private ICollection<PageReportModel.TablixColumn>ReadTablixColumns(RdlXmlReader reader)
			{
			return this.bmd<PageReportModel.TablixColumn>(reader, new List<PageReportModel.TablixColumn>(), "TablixColumn", (PageReportModel.TablixColumn column, RdlXmlReader columnReader, ElementReader<PageReportModel.Tablix> serializer) =>
			{
				switch(columnReader.LocalName)
				{
				case "Width":
					column.Width = bls(columnReader, 0, 160);
					break;
				default:
					return false;
				}

				return true;
			});
		}

		private PageReportModel.CellContents ReadCellContents(RdlXmlReader reader)
		{
			return this.blu<PageReportModel.CellContents>(reader, new PageReportModel.CellContents(), ReadCellContentsProperty);
		}

		/// <summary>
		/// Always returns true, so no child of CellContents is reported as unknown. Every child
		/// name other than ColSpan and RowSpan is tried as a report item through ReadChild. An
		/// element ReadChild cannot turn into an item is passed over with reader.Skip(). One that
		/// can becomes the single ReportItem with Parent set back to the contents, so a later item
		/// replaces an earlier one.
		/// </summary>
		private bool ReadCellContentsProperty(PageReportModel.CellContents contents, RdlXmlReader reader, ElementReader<PageReportModel.Tablix> serializer)
		{
			switch(reader.LocalName)
			{
				case "ColSpan":
					contents.ColSpan = blp(reader, 1, System.Int32.MaxValue);
					break;
				case "RowSpan":
					contents.RowSpan = blp(reader, 1, System.Int32.MaxValue);
					break;
				default:
					var item = ReadChild<PageReportModel.ReportItem>(reader.LocalName, reader);
					if (item == null)
					{
						reader.Skip();
					}
					else
					{
						contents.ReportItem = item;
						item.Parent = contents;
					}
					break;
			}
			return true;
		}

		private PageReportModel.TablixHeader ReadTablixHeader(RdlXmlReader reader)
		{
			return this.blu<PageReportModel.TablixHeader>(reader, new PageReportModel.TablixHeader(), ReadTablixHeaderProperty);
		}

		/// <summary>
		/// Size and CellContents return straight from the switch while Visibility breaks to the
		/// shared return, and both paths yield true. The cast requires the serializer passed in to
		/// be a TablixImporter, and any other type throws InvalidCastException.
		/// </summary>
		private bool ReadTablixHeaderProperty(PageReportModel.TablixHeader header, RdlXmlReader reader, ElementReader<PageReportModel.Tablix> serializer)
		{
			switch(reader.LocalName)
			{
				case "Size":
					header.Size = bls(reader, 0, 160);
					return true;
				case "CellContents":
					header.CellContents = ((TablixImporter)serializer).ReadCellContents(reader);
					return true;
				case "Visibility":
					header.Visibility =  ReadChild<PageReportModel.Visibility>("Visibility", reader);
					break;
				default:
					return false;
			}
			return true;
		}

		private PageReportModel.TablixCorner ReadTablixCorner(RdlXmlReader reader)
		{
			return this.blu<PageReportModel.TablixCorner>(reader, new PageReportModel.TablixCorner(), ReadTablixCornerProperty);
		}

		/// <summary>
		/// TablixCornerRows is the only child recognised inside TablixCorner, and its rows are
		/// appended to the corner.
		/// </summary>
		private bool ReadTablixCornerProperty(PageReportModel.TablixCorner corner, RdlXmlReader reader, ElementReader<PageReportModel.Tablix> serializer)
		{
			if (reader.LocalName == "TablixCornerRows")
			{
				corner.TablixCornerRows.AddRange(ReadTablixCornerRows(reader));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fills the body the tablix already owns instead of creating a new one.
		/// </summary>
		private void ReadTablixBody(RdlXmlReader reader, PageReportModel.TablixBody body)
		{
			blu<PageReportModel.TablixBody>(reader, body, ReadTablixBodyProperty);
		}

		private bool ReadTablixBodyProperty(PageReportModel.TablixBody body, RdlXmlReader reader, ElementReader<PageReportModel.Tablix> serializer)
		{
			switch (reader.LocalName)
			{
				case "TablixColumns":
					body.TablixColumns.AddRange(ReadTablixColumns(reader));
					break;
				case "TablixRows":
					body.TablixRows.AddRange(ReadTablixRows(reader));
					break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Accepts only TablixMembers inside a hierarchy. The members are read through the
		/// serializer cast back to TablixImporter and appended to the hierarchy's list.
		/// </summary>
		private void ReadTablixHierarchy(RdlXmlReader reader, PageReportModel.TablixHierarchy hierarchy)
		{
			blu<PageReportModel.TablixHierarchy>(reader, hierarchy, (item, itemReader, serializer) =>
			{
				if (itemReader.LocalName == "TablixMembers")
				{
					item.TablixMembers.AddRange(((TablixImporter)serializer).ReadTablixMembers(itemReader));

					return true;
				}

				return false;
			});
		}

		/// <summary>
		/// Writes nothing for a null tablix or one with an empty Name, so no Tablix element is
		/// emitted without a Name attribute.
		/// </summary>
		protected override void  WriteElement(XmlWriter writer, PageReportModel.Tablix tablix)
		{
			if(null==tablix || (tablix.Name.Length==0)) return;
			// Children follow a fixed order: corner, body, column hierarchy, row hierarchy, scalar
			// settings, data region, paging, filters, sorting, actions, then the extension
			// elements.
			writer.WriteStartElement("Tablix");
			writer.WriteAttributeString("Name", tablix.Name);
			if (null!=tablix.TablixCorner)
			{
				WriteTablixCorner(tablix.TablixCorner, writer);
			}
			WriteTablixBody(tablix.TablixBody, writer);
			// Both hierarchy elements are always opened, even when the member list is empty and
			// WriteTablixMembers writes nothing inside them.
			writer.WriteStartElement("TablixColumnHierarchy");
			WriteTablixMembers(tablix.TablixColumnHierarchy.TablixMembers, writer);
			writer.WriteEndElement();
			writer.WriteStartElement("TablixRowHierarchy");
			WriteTablixMembers(tablix.TablixRowHierarchy.TablixMembers, writer);
			writer.WriteEndElement();
			// Written only when not LTR, upper-cased with the invariant culture, so a member named
			// Rtl would be emitted as RTL.
			if(PageReportModel.LayoutDirection.LTR != tablix.LayoutDirection)
				writer.WriteElementString("LayoutDirection", tablix.LayoutDirection.ToString().ToUpper(CultureInfo.InvariantCulture));
			// Each of the following settings is emitted only when it differs from its
			// Manager.Defaults value, with XmlConvert giving culture-independent text such as true
			// or 3.
			if(Manager.Defaults.GroupsBeforeRowHeadersDefault != tablix.GroupsBeforeRowHeaders)
				writer.WriteElementString("GroupsBeforeRowHeaders", XmlConvert.ToString(tablix.GroupsBeforeRowHeaders));
			if(Manager.Defaults.RepeatColumnHeadersDefault != tablix.RepeatColumnHeaders)
				writer.WriteElementString("RepeatColumnHeaders", XmlConvert.ToString(tablix.RepeatColumnHeaders));
			if(Manager.Defaults.RepeatToFillDefault != tablix.RepeatToFill)
				writer.WriteElementString("RepeatToFill", XmlConvert.ToString(tablix.RepeatToFill));
			if(Manager.Defaults.RepeatRowHeadersDefault != tablix.RepeatRowHeaders)
				writer.WriteElementString("RepeatRowHeaders", XmlConvert.ToString(tablix.RepeatRowHeaders));
			if(Manager.Defaults.FrozenRowsDefault != tablix.FrozenRows)
				writer.WriteElementString("FrozenRows", XmlConvert.ToString(tablix.FrozenRows));
			if(Manager.Defaults.FrozenColumnsDefault != tablix.FrozenColumns)
				writer.WriteElementString("FrozenColumns", XmlConvert.ToString(tablix.FrozenColumns));
			if(Manager.Defaults.FixedColumnHeadersDefault != tablix.FixedColumnHeaders)
				writer.WriteElementString("FixedColumnHeaders", XmlConvert.ToString(tablix.FixedColumnHeaders));
			if(Manager.Defaults.FixedRowHeadersDefault != tablix.FixedRowHeaders)
				writer.WriteElementString("FixedRowHeaders", XmlConvert.ToString(tablix.FixedRowHeaders));
			if(Manager.Defaults.OmitBorderOnPageBreakDefault != tablix.OmitBorderOnPageBreak)
				writer.WriteElementString("OmitBorderOnPageBreak", XmlConvert.ToString(tablix.OmitBorderOnPageBreak));
			// Compared with a literal false rather than a Manager default, so KeepTogether is
			// written only when true.
			if(false != tablix.KeepTogether /*DEFAULT*/)writer.WriteElementString("KeepTogether", XmlConvert.ToString(tablix.KeepTogether));
			// The NoRowsMessage element appears only when NoRows differs from
			// ExpressionInfo.EmptyString.
			if(ExpressionInfo.EmptyString != tablix.NoRows)writer.WriteElementString("NoRowsMessage", (string)tablix.NoRows);
			bnu(writer, tablix);
			WriteDataRegion(writer, tablix);
			// PageBreak is written only when its BreakLocation differs from the default.
			if (Manager.Defaults.PageBreakDefault != tablix.PageBreak.BreakLocation)WriteChild(tablix.PageBreak, "PageBreak", writer);
			// bmp receives the element name, the value and an array of predicates. Here the array
			// holds the result of bmn applied to the matching default.
			bmp(writer, "PageBreakAtEnd", tablix.PageBreakAtEnd, new Predicate<bool>[] { bmn(Manager.Defaults.PageBreakAtEndDefault) });
			bmp(writer, "PageBreakAtStart", tablix.PageBreakAtStart, new Predicate<bool>[] { bmn(Manager.Defaults.PageBreakAtStartDefault) });
			if(PageReportModel.StartNewPage.None != tablix.NewPage)
				WriterExtensions.WriteDDElementString(writer, "NewPage", tablix.NewPage.ToString(), Manager);
			if(tablix.Filters != null && tablix.Filters.Count > 0)
				WriteChild(tablix.Filters, "Filters", writer);
			// The property pattern both rejects null and binds the collection to ifl before its
			// count is checked.
			if(tablix.InteractiveFilters is { } ifl && ifl.Count > 0)
				WriteChild(tablix.InteractiveFilters, "InteractiveFilters", writer);
			if(tablix.Sorting.Count > 0)
				WriteChild(tablix.Sorting, "SortExpressions", writer);
			if(tablix.ActionInfo != null)
				WriteChild(tablix.ActionInfo, "ActionInfo", writer);
			bmp(writer, "ToolTip", tablix.ToolTip, new Predicate<ExpressionInfo>[] { bmm });
			bmp(writer, "DocumentMapLabel", tablix.Label, new Predicate<ExpressionInfo>[] { bmm });
			bmp(writer, "LinkToChild", tablix.LinkToChild, new Predicate<string>[] { bmj });
			// Omitted when empty or equal to the tablix Name. Example: a tablix named Sales with
			// DataElementName Sales writes no DataElementName element.
			if (tablix.DataElementName.Length > 0 && tablix.DataElementName != tablix.Name)
			{
				writer.WriteElementString("DataElementName", tablix.DataElementName);
			}
			if (Manager.Defaults.DataElementOutputDefault != tablix.DataElementOutput)
			{
				writer.WriteElementString("DataElementOutput", tablix.DataElementOutput.ToString());
			}
			if (Manager.Defaults.NewSectionDefault != tablix.NewSection)
				WriterExtensions.WriteDDElementString(writer, "NewSection", XmlConvert.ToString(tablix.NewSection), Manager);
			// FixedHeight and FixedWidth are written only when defined and valid, through
			// WriteDDElementString like the other extension settings.
			if (!tablix.FixedHeight.IsUndefined && tablix.FixedHeight.IsValid)
				WriterExtensions.WriteDDElementString(writer, "FixedHeight", tablix.FixedHeight, Manager);
			if (!tablix.FixedWidth.IsUndefined && tablix.FixedWidth.IsValid)
				WriterExtensions.WriteDDElementString(writer, "FixedWidth", tablix.FixedWidth, Manager);
			if (!String.IsNullOrEmpty(tablix.OverflowName))
			{
				WriterExtensions.WriteDDElementString(writer, "OverflowName", tablix.OverflowName, Manager);
			}
			if (tablix.Custom.InnerXML.Length > 0)
				WriteChild(tablix.Custom, "Custom", writer);
			// Each margin goes through bly with Condition.SkipDefault as its only predicate.
			bly(writer, tablix.LeftMargin, "LeftMargin", new Predicate<PageReportModel.Length>[] { Condition.SkipDefault });
			bly(writer, tablix.TopMargin, "TopMargin", new Predicate<PageReportModel.Length>[] { Condition.SkipDefault });
			bly(writer, tablix.RightMargin, "RightMargin", new Predicate<PageReportModel.Length>[] { Condition.SkipDefault });
			bly(writer, tablix.BottomMargin, "BottomMargin", new Predicate<PageReportModel.Length>[] { Condition.SkipDefault });
			if(tablix.BandLayoutOptions != null)
				WriteChild(tablix.BandLayoutOptions, "BandLayoutOptions", writer);
			if(Manager.Defaults.CanScrollDefault != tablix.CanScroll)
				writer.WriteElementString("CanScroll", XmlConvert.ToString(tablix.CanScroll));
			writer.WriteEndElement();
		}

		/// <summary>
		/// A null body produces no TablixBody element, and columns are always written before rows.
		/// </summary>
		private void WriteTablixBody(PageReportModel.TablixBody body, XmlWriter writer)
		{
			if (body == null) return;

			writer.WriteStartElement("TablixBody");

			WriteTablixColumns(body.TablixColumns, writer);

			WriteTablixRows(body.TablixRows, writer);

			writer.WriteEndElement();
		}

		/// <summary>
		/// A null contents writes nothing. The report item is written by the surrogate that
		/// Manager.Surrogates.GetSurrogate returns for it. If that call returns null, the item is
		/// left out while the CellContents element and its spans are still written.
		/// </summary>
		private void WriteCellContents(PageReportModel.CellContents contents, XmlWriter writer)
		{
			if (contents == null) return;
			writer.WriteStartElement("CellContents");

			if (contents.ReportItem != null)
			{
				var surrogate = Manager.Surrogates.GetSurrogate(contents.ReportItem);
				surrogate?.Write(contents.ReportItem, writer);
			}

			// ColSpan and RowSpan appear only when they differ from their Manager.Defaults values.
			if (contents.ColSpan != Manager.Defaults.ColSpanDefault)
				writer.WriteElementString("ColSpan", XmlConvert.ToString(contents.ColSpan));

			if (contents.RowSpan != Manager.Defaults.RowSpanDefault)
				writer.WriteElementString("RowSpan", XmlConvert.ToString(contents.RowSpan));

			writer.WriteEndElement();
		}

		/// <summary>
		/// Visibility goes first, then Size, which is always written, then CellContents.
		/// </summary>
		private void WriteTablixHeader(PageReportModel.TablixHeader header, XmlWriter writer)
		{
			if (header == null) return;
			writer.WriteStartElement("TablixHeader");
			WriteChild(header.Visibility, "Visibility", writer);
			writer.WriteElementString("Size", header.Size);
			WriteCellContents(header.CellContents, writer);
			writer.WriteEndElement();
		}

		private void WriteTablixCorner(PageReportModel.TablixCorner tablixCorner, XmlWriter writer)
		{
			// An empty corner writes nothing. Otherwise the output nests TablixCornerRows, one
			// TablixCornerRow per row and one TablixCornerCell per cell.
			if (tablixCorner == null || tablixCorner.TablixCornerRows.Count == 0) return;
			writer.WriteStartElement("TablixCorner");
			writer.WriteStartElement("TablixCornerRows");

			foreach (var corner in tablixCorner.TablixCornerRows)
			{
				writer.WriteStartElement("TablixCornerRow");

				foreach (var cell in corner.TablixCornerCell)
				{
					WriteTablixCornerCell(cell, writer);
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		private void WriteTablixCornerCell(PageReportModel.TablixCornerCell cell, XmlWriter writer)
		{
			if (cell == null) return;
			writer.WriteStartElement("TablixCornerCell");
			WriteCellContents(cell.CellContents, writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// A null or empty list writes no TablixColumns element, and each column writes only its
		/// Width.
		/// </summary>
		private void WriteTablixColumns(IList<PageReportModel.TablixColumn>columns, XmlWriter writer)
		{
			if (columns == null || columns.Count == 0) return;
			writer.WriteStartElement("TablixColumns");

			foreach (var col in columns)
			{
				writer.WriteStartElement("TablixColumn");
				writer.WriteElementString("Width", col.Width);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Each row writes its Height and then its cells. A null or empty list writes no TablixRows
		/// element.
		/// </summary>
		private void WriteTablixRows(PageReportModel.TablixItems<PageReportModel.TablixRow>rows, XmlWriter writer)
		{
			if (rows == null || rows.Count == 0) return;
			writer.WriteStartElement("TablixRows");

			foreach (var trow in rows)
			{
				writer.WriteStartElement("TablixRow");
				writer.WriteElementString("Height", trow.Height);
				WriteTablixCells(trow.TablixCells, writer);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Null or empty cell lists are skipped entirely, so no empty TablixCells element is
		/// written.
		/// </summary>
		private void WriteTablixCells(PageReportModel.TablixItems<PageReportModel.TablixCell>cells, XmlWriter writer)
		{
			if (cells == null || cells.Count == 0) return;
			writer.WriteStartElement("TablixCells");
			foreach (var cell in cells)
			{
				WriteTablixCell(cell, writer);
			}
			writer.WriteEndElement();
		}

		private void WriteTablixCell(PageReportModel.TablixCell cell, XmlWriter writer)
		{
			if (cell == null) return;
			writer.WriteStartElement("TablixCell");
			WriteCellContents(cell.CellContents, writer);

			// Skipped when empty or equal to CellDataElementNameDefault.
			if (!String.IsNullOrEmpty(cell.DataElementName) &&
				cell.DataElementName != PageReportModel.TablixCell.CellDataElementNameDefault)
			{
				writer.WriteElementString("DataElementName", cell.DataElementName);
			}

			if (Manager.Defaults.TablixCellDataElementOutputDefault != cell.DataElementOutput)
			{
				writer.WriteElementString("DataElementOutput", cell.DataElementOutput.ToString());
			}

			// For any mode other than Never, two elements are written. The first is a dd AutoMerge
			// True flag in the extension namespace, written only when Manager.IsArNamespace is
			// false, and AutoMergeMode follows it. On reading, the flag turns Never into Always
			// and AutoMergeMode then sets the exact policy, so the mode survives the round trip.
			if (PageReportModel.MergePolicy.Never != cell.AutoMergeMode)
			{
				if (!Manager.IsArNamespace)
					writer.WriteElementString("dd", "AutoMerge", RdlNamespaceHelper.RdlExtensionNs(Manager), "True");

				WriterExtensions.WriteDDElementString(writer, "AutoMergeMode", cell.AutoMergeMode.ToString(), Manager);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes one TablixMember element per member and calls itself for child members. A null or
		/// empty list writes no TablixMembers element.
		/// </summary>
		private void WriteTablixMembers(PageReportModel.TablixItems<PageReportModel.TablixMember>members, XmlWriter writer)
		{
			if(members==null || members.Count == 0) return;
			writer.WriteStartElement("TablixMembers");

			foreach (var member in members)
			{
				var hasTablixHeader = member.TablixHeader != null;

				writer.WriteStartElement("TablixMember");
				if (member.Grouping != null)
					WriteChild(member.Grouping, "Grouping", writer);
				if (member.Sorting != null)
					WriteChild(member.Sorting, "SortExpressions", writer);
				if (hasTablixHeader)WriteTablixHeader(member.TablixHeader, writer); 
				    
				
				// Child members are written recursively right after the header, inside this
				// member's element.
				WriteTablixMembers(member.TablixMembers, writer);

				if (member.CustomProperties.Count > 0)
				{
					WriteChild(member.CustomProperties, "CustomProperties", writer);
				}

				if (Manager.Defaults.FixedDataDefault != member.FixedData)
				{
					writer.WriteElementString("FixedData", XmlConvert.ToString(member.FixedData));
				}

				WriteChild(member.Visibility, "Visibility", writer);

				if (Manager.Defaults.HideIfNoRowsDefault != member.HideIfNoRows)
				{
					writer.WriteElementString("HideIfNoRows", XmlConvert.ToString(member.HideIfNoRows));
				}

				if (Manager.Defaults.KeepWithGroupDefault != member.KeepWithGroup)
				{
					writer.WriteElementString("KeepWithGroup", member.KeepWithGroup.ToString());
				}
                
				if (Manager.Defaults.RepeatOnNewPageDefault != member.RepeatOnNewPage)
				{
					writer.WriteElementString("RepeatOnNewPage", XmlConvert.ToString(member.RepeatOnNewPage));
				}

				// Unlike the tablix and cell writers, this writes a member's DataElementName
				// whenever it is non-empty, with no comparison to a default.
				if (!String.IsNullOrEmpty(member.DataElementName))
				{
					writer.WriteElementString("DataElementName", member.DataElementName);
				}

				if (Manager.Defaults.DataElementOutputDefault != member.DataElementOutput)
				{
					writer.WriteElementString("DataElementOutput", member.DataElementOutput.ToString());
				}

				// Written only when true.
				if (member.KeepTogether)
				{
					writer.WriteElementString("KeepTogether", XmlConvert.ToString(member.KeepTogether));
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Looks up the CustomProperties surrogate for Manager.NamespaceUri. When one exists, the
		/// target collection is pushed onto Manager.Context so that it is on the context stack when
		/// the surrogate's Read runs. When no surrogate is found, this method reads nothing.
		/// </summary>
		private void ReadCustomProperties(PageReportModel.CustomPropertyDefinitionCollection collection, RdlXmlReader reader)
		{
			var customPropS = Manager.Surrogates.GetSurrogate("CustomProperties", Manager.NamespaceUri, true);

			if (customPropS != null)
			{
				var count = Manager.Context.Count;
				Manager.Context.Push(collection);
				customPropS.Read(reader);
			}
		}
	}
}
