/*
 * Reads and writes the Table data region of an RDL report definition as XML. On the read side,
 * ReadProperties matches each child element by its local name and assigns the value to the Table.
 * Nested Details, Header, Footer, TableGroups, TableColumns and TableRows are handed to private
 * readers, each of which builds and returns a fresh object. Every read callback returns true when
 * it consumed the element and false to leave it to the caller. On the write side, WriteProperties
 * emits one Table element, mostly skipping values that are empty or equal to the manager's
 * defaults, with extension properties going through WriteDDElementString. Header, details and
 * footer rows all go through WriteTableRows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using System.Xml;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    #region OdpReader
    /// <summary>
    /// Handles only the Table-specific elements. Properties shared by every data region come from
    /// DataRegionSerializer&lt;Table&gt;, which ReadProperties consults first and which
    /// WriteDataRegion emits.
    /// </summary>
    sealed class TableSerializer : DataRegionSerializer<Table>
    {
        /// <summary>
        /// The "Table" argument is the element name this serializer is registered for in the base
        /// class.
        /// </summary>
        public TableSerializer(ImportManager manager) : base(manager, "Table") { } // Table
        protected override void ReadProperties(RdlXmlReader reader, Table item)
        {
            // Clears Details before any children are read. It is set again only when a Details
            // element is present.
            item.Details = default(Details);
            // The first lambda is called once per child element. The second lambda reads the Name
            // attribute from the Table element itself.
            ReadElement(reader, item, (table, childReader, serializer) =>
            {
                // Properties shared by all data regions are tried first. Only element names the
                // base helper rejects reach the switch below.
                if (DataRegionSerializer<Table>.TryReadDataRegionProperty(table, childReader, serializer)) return true;
                switch (childReader.LocalName)
                {
                    case "FixedHeight":
                        // ReadLength bounds the value to the range 0 to 160 given here. FixedWidth
                        // and row heights use the same bounds.
                        table.FixedHeight = ReadLength(childReader, 0, 160);
                        break;
                    case "LinkToChild":
                        table.LinkToChild = childReader.ReadString();
                        break;
                    case "TableGroups":
                        {
                            // The groups are read into a temporary collection and then appended
                            // with AddRange. If TableGroups appears more than once, the groups
                            // from each occurrence accumulate rather than replace each other.
                            var temp = new TableGroupCollection();
                            table.TableGroups.AddRange(serializer.ReadCollection<TableGroup>(childReader, temp, "TableGroup", ReadTableGroupProperty));
                        }
                        break;
                    case "FixedWidth":
                        table.FixedWidth = ReadLength(childReader, 0, 160);
                        break;
                    case "FrozenRows":
                        // FrozenRows and FrozenColumns must be zero or greater. No upper limit
                        // applies beyond int.MaxValue.
                        table.FrozenRows = ReadInt(childReader, 0, int.MaxValue);
                        break;
                    case "OverflowName":
                        table.OverflowName = childReader.ReadString();
                        break;
                    case "RepeatToFill":
                        table.RepeatToFill = childReader.ReadBool();
                        break;
                    case "KeepTogether":
                        // Several properties pass their current value into ReaderExtensions.Read
                        // or ReadEnum. Details.KeepTogether and TableColumn.AutoWidth pass fixed
                        // values instead.
                        table.KeepTogether = ReaderExtensions.Read(childReader, table.KeepTogether);
                        break;
                    case "TableColumns":
                        table.TableColumns.AddRange(serializer.ReadCollection<TableColumn>(childReader, new TableColumnCollection(), "TableColumn", ReadTableColumnProperty));
                        break;
                    case "PreventOrphanedFooter":
                        table.PreventOrphanedFooter = childReader.ReadBool();
                        break;
                    case "PreventOrphanedHeader":
                        table.PreventOrphanedHeader = childReader.ReadBool();
                        break;
                    case "Action":
                        table.Action = serializer.ReadChildByType<Action>(childReader);
                        break;
                    case "DetailDataElementName":
                        table.DetailDataElementName = childReader.ReadString();
                        break;
                    case "DetailDataElementOutput":
                        table.DetailDataElementOutput = ReaderExtensions.ReadEnum(childReader, table.DetailDataElementOutput);
                        break;
                    case "NewPage":
                        table.NewPage = ReaderExtensions.ReadEnum<StartNewPage>(childReader, table.NewPage);
                        break;
                    case "Details":
                        // The callback receives the serializer only as a parameter. It is cast
                        // back to TableSerializer to reach the private ReadDetails, ReadHeader and
                        // ReadFooter helpers.
                        table.Details = ((TableSerializer)serializer).ReadDetails(childReader);
                        break;
                    case "DetailDataCollectionName":
                        table.DetailDataCollectionName = childReader.ReadString();
                        break;
                    case "Footer":
                        table.Footer = ((TableSerializer)serializer).ReadFooter(childReader);
                        break;
                    case "Header":
                        table.Header = ((TableSerializer)serializer).ReadHeader(childReader);
                        break;
                    case "FillPage":
                        table.FillPage = ReaderExtensions.Read(childReader, table.FillPage);
                        break;
                    case "MaxDetailsPerPage":
                        table.MaxDetailsPerPage = ReadExpression(childReader);
                        break;
                    case "PageBreakAtEnd":
                        table.PageBreakAtEnd = ReaderExtensions.Read(childReader, table.PageBreakAtEnd);
                        break;
                    case "PageBreakAtStart":
                        table.PageBreakAtStart = ReaderExtensions.Read(childReader, table.PageBreakAtStart);
                        break;
                    case "RepeatBlankRows":
                        table.RepeatBlankRows = ReaderExtensions.ReadEnum(childReader, table.RepeatBlankRows);
                        break;
                    case "FrozenColumns":
                        table.FrozenColumns = ReadInt(childReader, 0, int.MaxValue);
                        break;
                    case "LayerName":
                        table.LayerName = childReader.ReadString();
                        break;
                    // An unrecognised element is neither consumed nor stored here. Returning false
                    // hands it back to ReadElement.
                    default:
                        return false;
                }
                return true;
            }, (table, attributeReader) => table.Name = attributeReader.GetAttribute("Name"));
        }

        /// <summary>
        /// Builds a new Details from the element's children. TableRows and Sorting are appended to
        /// the collections the new object already holds.
        /// </summary>
        private Details ReadDetails(RdlXmlReader reader)
        {
            return ReadElement(reader, new Details(), (details, childReader, serializer) =>
            {

                switch (childReader.LocalName)
                {
                    case "TableRows":
                        details.TableRows.AddRange(((TableSerializer)serializer).ReadTableRows(childReader));
                        break;
                    case "Grouping":
                    // Both the "Grouping" and "Group" spellings are accepted. Either one is parsed
                    // under the "TableGrouping" name.
                    case "Group":
                        details.Grouping = ReadChild<Grouping>("TableGrouping", childReader);
                        break;
                    case "Sorting":
                        // A null result from ReadChild is replaced with an empty sequence, so
                        // AddRange always receives something to enumerate.
                        details.Sorting.AddRange(ReadChild<SortByCollection>("Sorting", childReader) ?? Enumerable.Empty<SortBy>());
                        break;
                    case "Visibility":
                        details.Visibility = ReadChildByType<Visibility>(childReader);
                        break;
                    case "KeepTogether":
                        // Unlike the table-level KeepTogether, the fallback passed here is the
                        // constant false rather than the current value.
                        details.KeepTogether = ReaderExtensions.Read(childReader, false);
                        break;
                    default:
                        return false;
                }
                return true;
            });
        }

        /// <summary>
        /// Each name is matched in its own switch. RepeatOnNewPage and TableRows return true as
        /// soon as they are handled. FixedHeader reaches the shared return true, and any other name
        /// returns false.
        /// </summary>
        private Header ReadHeader(RdlXmlReader reader)
        {
            return ReadElement(reader, new Header(), (header, childReader, serializer) =>
            {
                switch (childReader.LocalName)
                {
                    case "RepeatOnNewPage":
                        header.RepeatOnNewPage = ReaderExtensions.Read(childReader, header.RepeatOnNewPage);
                        return true;
                }

                switch (childReader.LocalName)
                {
                    case "TableRows":
                        header.TableRows.AddRange(((TableSerializer)serializer).ReadTableRows(childReader));
                        return true;
                }

                switch (childReader.LocalName)
                {
                    case "FixedHeader":
                        header.FixedHeader = ReaderExtensions.Read(childReader, header.FixedHeader);
                        break;
                    default:
                        return false;
                }
                return true;
            });
        }

        /// <summary>
        /// Follows the same layout as ReadHeader. PrintAtBottom and RepeatOnNewPage return early,
        /// TableRows reaches the final return true, and any other name returns false.
        /// </summary>
        private Footer ReadFooter(RdlXmlReader reader)
        {
            return ReadElement(reader, new Footer(), (footer, childReader, serializer) =>
            {
                switch (childReader.LocalName)
                {
                    case "PrintAtBottom":
                        footer.PrintAtBottom = childReader.ReadBool();
                        return true;
                }

                switch (childReader.LocalName)
                {
                    case "RepeatOnNewPage":
                        footer.RepeatOnNewPage = ReaderExtensions.Read(childReader, footer.RepeatOnNewPage);
                        return true;
                }

                switch (childReader.LocalName)
                {
                    case "TableRows":
                        footer.TableRows.AddRange(((TableSerializer)serializer).ReadTableRows(childReader));
                        break;
                    default:
                        return false;
                }
                return true;
            });
        }

        /// <summary>
        /// This is a static callback given to ReadCollection for each TableColumn. It reports
        /// through its return value whether it consumed the current element.
        /// </summary>
        private static bool ReadTableColumnProperty(TableColumn column, RdlXmlReader reader, ElementSerializer<Table> serializer)
        {
            switch (reader.LocalName)
            {
                case "Width":
                    column.Width = ReadLength(reader, 0, 160);
                    return true;
                case "Visibility":
                    column.Visibility = serializer.ReadChildByType<Visibility>(reader);
                    return true;
                case "FixedHeader":
                    column.FixedHeader = ReaderExtensions.Read(reader, column.FixedHeader);
                    break;
                case "AutoWidth":
                    // AutoWidth.None is the value passed to ReadEnum here. WriteTableColumn omits
                    // AutoWidth when it equals that same value.
                    column.AutoWidth = ReaderExtensions.ReadEnum(reader, AutoWidth.None);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// This is the per-group callback used by ReadCollection for TableGroups. A group's Header
        /// and Footer reuse the table-level readers through the serializer cast.
        /// </summary>
        private static bool ReadTableGroupProperty(TableGroup group, RdlXmlReader reader, ElementSerializer<Table> serializer)
        {
            switch (reader.LocalName)
            {
                case "PreventOrphanedFooter":
                    group.PreventOrphanedFooter = reader.ReadBool();
                    return true;
                case "PreventOrphanedHeader":
                    group.PreventOrphanedHeader = reader.ReadBool();
                    return true;
                case "Footer":
                    group.Footer = ((TableSerializer)serializer).ReadFooter(reader);
                    return true;
                case "Header":
                    group.Header = ((TableSerializer)serializer).ReadHeader(reader);
                    return true;
                case "Grouping":
                case "Group":
                    // As in ReadDetails, both "Grouping" and "Group" are read under the
                    // "TableGrouping" name.
                    group.Grouping = serializer.ReadChild<Grouping>("TableGrouping", reader);
                    return true;
                case "KeepTogether":
                    group.KeepTogether = reader.ReadBool();
                    break;
                case "Sorting":
                    group.Sorting.AddRange(serializer.ReadChild<SortByCollection>("Sorting", reader));
                    return true;
                case "Visibility":
                    group.Visibility = serializer.ReadChildByType<Visibility>(reader);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads a TableRows element into a new TableRowCollection. Cells within each row are read
        /// by a nested ReadCollection whose callback gets its own cell reader and serializer.
        /// </summary>
        private System.Collections.Generic.ICollection<TableRow> ReadTableRows(RdlXmlReader reader)
        {
            return ReadCollection<TableRow>(reader, new TableRowCollection(), "TableRow", (row, childReader, serializer) =>
            {
                switch (childReader.LocalName)
                {
                    case "Height":
                        // Row heights use the same 0 to 160 bounds as the table's FixedHeight and
                        // FixedWidth.
                        row.Height = ElementSerializer<Table>.ReadLength(childReader, 0, 160);
                        break;
                    case "TableCells":
                        row.TableCells.AddRange(serializer.ReadCollection<TableCell>(childReader, new TableCellCollection(), "TableCell", (cell, cellReader, cellSerializer) =>
                        {
                            switch (cellReader.LocalName)
                            {
                                case "AutoMerge":
                                    // A true AutoMerge only upgrades Never to Always and leaves
                                    // any other mode unchanged. The result depends on element
                                    // order: if AutoMergeMode comes first and sets a mode other
                                    // than Never, a later AutoMerge true keeps that mode; if
                                    // AutoMergeMode comes later, it overwrites whatever AutoMerge
                                    // produced.
                                    cell.AutoMergeMode = cellReader.ReadBool() && cell.AutoMergeMode == MergePolicy.Never ? //if auto-merge-> set merge-policy always
                                        MergePolicy.Always : cell.AutoMergeMode;
                                    return true;

                                case "AutoMergeMode":
                                    // The value passed to ReadEnum here is MergePolicy.Never.
                                    // WriteTableCells writes no merge elements at all when the
                                    // mode is Never.
                                    cell.AutoMergeMode = cellReader.ReadEnum(MergePolicy.Never);
                                    return true;

                                case "RowSpan":
                                    // Row and column spans have a minimum of 1. The writer omits
                                    // both when they equal 1.
                                    cell.RowSpan = ReadInt(cellReader, 1, int.MaxValue);
                                    return true;

                                case "ColSpan":
                                    cell.ColSpan = ReadInt(cellReader, 1, int.MaxValue);
                                    return true;

                                case "ReportItems":
                                    cell.ReportItems.AddRange(cellSerializer.ReadChild<ReportItemCollection>("ReportItems", cellReader) ?? Enumerable.Empty<ReportItem>());
                                    // Geometry is reset only when the cell holds exactly one
                                    // report item. Cells with zero items, or with two or more, are
                                    // left as they were read.
                                    if (cell.ReportItems.Count == 1)
                                        SerializerBase.ResetGeometry(cell.ReportItems[0]);
                                    return true;

                                default:
                                    return false;
                            }
                        }));
                        break;
                    case "Visibility":
                        row.Visibility = serializer.ReadChildByType<Visibility>(childReader);
                        break;
                    case "Action":
                        row.Action = serializer.ReadChildByType<Action>(childReader);
                        break;
                    case "RepeatAsBlankRow":
                        row.RepeatAsBlankRow = ReaderExtensions.ReadEnum(childReader, row.RepeatAsBlankRow);
                        break;
                    default:
                        return false;
                }
                return true;
            });
        }

        #endregion
        #region OdpWriter
        /// <summary>
        /// Writes the whole Table element, including its closing tag. Optional children are emitted
        /// only when they carry a non-default or non-empty value, and nested sections are delegated
        /// to the helpers below.
        /// </summary>
        protected override void WriteProperties(XmlWriter writer, Table item)
        {
            // A null table, or one with an empty Name, produces no output at all, not even an
            // empty Table element.
            if (item == null || item.Name.Length == 0)
                return; // nothing to write

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Name", item.Name);
            WriteCommonProperties(writer, item);

            WriteChild(item.Action, "Action", writer);

            if(!string.IsNullOrEmpty(item.Custom.InnerXML))
                WriteChild(item.Custom, "Custom", writer);

            // DataElementName is omitted when it is empty or merely repeats the table's Name.
            if (item.DataElementName.Length > 0 && item.DataElementName != item.Name)
                writer.WriteElementString("DataElementName", item.DataElementName);

            // WriteElementUnless writes the element only when the predicate is false. Here the
            // element is skipped when it matches the manager's default.
            WriteElementUnless(writer, "DataElementOutput", item.DataElementOutput, EqualTo(Manager.Defaults.DataElementOutputDefault));

            WriteDataRegion(writer, item);

            WriteElementUnless(writer, "DetailDataCollectionName", item.DetailDataCollectionName, IsEmptyText);
            WriteElementUnless(writer, "DetailDataElementName", item.DetailDataElementName, IsEmptyText);
            // The comparison here is with the fixed value DataElementOutput.Output, not with a
            // manager default.
            WriteElementUnless(writer, "DetailDataElementOutput", item.DetailDataElementOutput, EqualTo(DataElementOutput.Output));
            if (item.FillPage != Manager.Defaults.DefaultFillPage)
                writer.WriteElementString("FillPage", XmlConvert.ToString(item.FillPage));

            // Header / Details / Footer
            if (item.Header?.TableRows != null && item.Header.TableRows.Count > 0)
                WriteHeaderFooter(item.Header as HeaderFooter, writer, "Header");
            // Each section is written only if it has at least one row. A header, details or footer
            // with no rows is dropped entirely, whatever its other settings are.
            if (item.Details?.TableRows != null && item.Details.TableRows.Count > 0)
            { 
                WriteDetails(item.Details, writer);
            }
            if (item.Footer?.TableRows != null && item.Footer.TableRows.Count > 0)
                WriteHeaderFooter(item.Footer as HeaderFooter, writer, "Footer");

            // Filters are written only when the collection is non-null and non-empty.
            if (item.Filters != null && item.Filters.Count > 0)
                WriteChild(item.Filters, "Filters", writer);

            WriteInteractiveFilters(writer, item);

            if (item.KeepTogether != Manager.Defaults.KeepTogetherDefault)
                writer.WriteElementString("KeepTogether", XmlConvert.ToString(item.KeepTogether));

            WriteElementUnless(writer, "Label", item.Label, IsEmptyExpression);

            WriteElementUnless(writer, "LinkToChild", item.LinkToChild, IsEmptyText);

            WriteElementUnless(writer, "NoRows", item.NoRows, IsEmptyExpression);

            WriteElementUnless(writer, "PageBreakAtEnd", item.PageBreakAtEnd, EqualTo(Manager.Defaults.PageBreakAtEndDefault));

            WriteElementUnless(writer, "PageBreakAtStart", item.PageBreakAtStart, EqualTo(Manager.Defaults.PageBreakAtStartDefault));
            
            // NewPage and the properties that follow are written through WriteDDElementString,
            // which receives the Manager.
            if (item.NewPage != StartNewPage.None)
                WriterExtensions.WriteDDElementString(writer, "NewPage", item.NewPage.ToString(), Manager);
            
            if (item.PreventOrphanedFooter != Manager.Defaults.PreventOrphanedFooter)
                WriterExtensions.WriteDDElementString(writer, "PreventOrphanedFooter", XmlConvert.ToString(item.PreventOrphanedFooter), Manager);
            if (item.PreventOrphanedHeader != Manager.Defaults.PreventOrphanedHeader)
                WriterExtensions.WriteDDElementString(writer, "PreventOrphanedHeader", XmlConvert.ToString(item.PreventOrphanedHeader), Manager);
            if (item.NewSection != Manager.Defaults.NewSectionDefault)
                WriterExtensions.WriteDDElementString(writer, "NewSection", XmlConvert.ToString(item.NewSection), Manager);
            // A fixed size is written only when it is defined and also valid. A defined but
            // invalid length is silently dropped.
            if (item.FixedHeight.IsUndefined == false)
            {
                if (item.FixedHeight.IsValid)
                    WriterExtensions.WriteDDElementString(writer, "FixedHeight", (string)item.FixedHeight, Manager);
            }
            if (item.FixedWidth.IsUndefined == false)
            {
                if (item.FixedWidth.IsValid)
                    WriterExtensions.WriteDDElementString(writer, "FixedWidth", (string)item.FixedWidth, Manager);
            }
            if (string.IsNullOrEmpty(item.OverflowName) == false)
                WriterExtensions.WriteDDElementString(writer, "OverflowName", item.OverflowName, Manager);
            if (item.RepeatToFill != Manager.Defaults.RepeatToFillDefault)
                WriterExtensions.WriteDDElementString(writer, "RepeatToFill", XmlConvert.ToString(item.RepeatToFill), Manager);
            if (item.RepeatBlankRows != Manager.Defaults.RepeatBlankRowsDefault)
                WriterExtensions.WriteDDElementString(writer, "RepeatBlankRows", item.RepeatBlankRows.ToString(), Manager);
            
            // Columns and groups are passed through whatever their count. What an empty collection
            // produces depends on WriteCollection.
            WriteTableColumns(item.TableColumns, writer);
            WriteTableGroups(item.TableGroups, writer);
            // The tooltip is skipped both when it is null and when it equals
            // ExpressionInfo.EmptyString.
            if (item.ToolTip != null && item.ToolTip != ExpressionInfo.EmptyString)
                writer.WriteElementString("ToolTip", item.ToolTip);

            // Both frozen counts are compared with the manager defaults. MaxDetailsPerPage is
            // skipped when it is an empty expression.
            WriteElementUnless(writer, "FrozenRows", item.FrozenRows, EqualTo(Manager.Defaults.FrozenRowsDefault));
            WriteElementUnless(writer, "FrozenColumns", item.FrozenColumns, EqualTo(Manager.Defaults.FrozenColumnsDefault));
            WriteElementUnless(writer, "MaxDetailsPerPage", item.MaxDetailsPerPage, IsEmptyExpression);

            writer.WriteEndElement(); // /Table
        }

        /// <summary>
        /// Writes a Details element. Visibility is always written, even when it is null, while the
        /// other children are written only when they are present.
        /// </summary>
        private void WriteDetails(Details item, XmlWriter writer)
        {
            writer.WriteStartElement("Details");

            // Grouping is written only if it is named and has at least one expression that is not
            // just an empty string. For example, a single empty expression is skipped, but two
            // expressions are written even if the first is empty.
            if (item.Grouping != null && item.Grouping.Name.Length > 0 && item.Grouping.GroupExpressions.Count > 0 && (item.Grouping.GroupExpressions.Count != 1 || !item.Grouping.GroupExpressions[0].IsEmptyString))
                WriteChild(item.Grouping, "Grouping", writer);
            if (item.Sorting != null)
                WriteChild(item.Sorting, "Sorting", writer);

            if (item.TableRows != null && item.TableRows.Count > 0)
                WriteTableRows(item.TableRows, writer);

            // A null Visibility is replaced with a new instance, so a Visibility element always
            // appears.
            WriteChild(item.Visibility ?? new Visibility(), "Visibility", writer);
            WriteElementUnless(writer, "KeepTogether", item.KeepTogether, EqualTo(Manager.Defaults.KeepTogetherDefault));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each row becomes a TableRow inside a TableRows wrapper. The header, details and footer
        /// writers all call this method.
        /// </summary>
        private void WriteTableRows(TableRowCollection rows, XmlWriter writer)
        {
            WriteCollection(writer, "TableRows", "TableRow", rows, (rowWriter, row) =>
            {
                // Height is always written, converted with the length type's string cast.
                rowWriter.WriteElementString("Height", (string)row.Height);

                if (row.TableCells != null)
                    WriteTableCells(row.TableCells, rowWriter);
                WriteChild(row.Visibility, "Visibility", rowWriter);
                WriteChild(row.Action, "Action", rowWriter);
                // RepeatAsBlankRow is written only when it differs from the manager's
                // RepeatAsBlankRowDefault.
                if (row.RepeatAsBlankRow != Manager.Defaults.RepeatAsBlankRowDefault)
                    WriterExtensions.WriteDDElementString(writer, "RepeatAsBlankRow", row.RepeatAsBlankRow.ToString(), Manager);
            });
        }

        /// <summary>
        /// Writes each cell's merge settings, spans and report items. Defaults are left out: merge
        /// mode Never and spans of 1.
        /// </summary>
        private void WriteTableCells(TableCellCollection cells, XmlWriter writer)
        {
            WriteCollection(writer, "TableCells", "TableCell", cells, (cellWriter, cell) =>
            {
                if (cell.AutoMergeMode != MergePolicy.Never)
                {
                    // Outside the AR namespace, a dd:AutoMerge True element in the extension
                    // namespace is also written. On reading, that element alone maps Never to
                    // Always.
                    if (Manager.IsArNamespace == false)
                        cellWriter.WriteElementString("dd", "AutoMerge", RdlNamespaceHelper.RdlExtensionNs(Manager), "True");
                    WriterExtensions.WriteDDElementString(writer, "AutoMergeMode", cell.AutoMergeMode.ToString(), Manager);
                }

                // ColSpan is a plain element, while RowSpan goes through WriteDDElementString.
                // Both are left out when equal to 1.
                WriteElementUnless(cellWriter, "ColSpan", cell.ColSpan, EqualTo(1)); // default: 1
                if (cell.RowSpan != 1)
                    WriterExtensions.WriteDDElementString(writer, "RowSpan", XmlConvert.ToString(cell.RowSpan), Manager);// default = 1 .. int.MaxValue
                if (cell.ReportItems.Count > 0)
                    WriteChild(cell.ReportItems, "ReportItems", cellWriter);
            });
        }

        /// <summary>
        /// Shared by table and group headers and footers. The runtime type decides which extra
        /// property is written: FixedHeader for a Header, PrintAtBottom for a Footer.
        /// </summary>
        private void WriteHeaderFooter(HeaderFooter item, XmlWriter writer, string elementName)
        {
            writer.WriteStartElement(elementName);
            if (item.RepeatOnNewPage != Manager.Defaults.RepeatOnNewPageDefault)
                writer.WriteElementString("RepeatOnNewPage", XmlConvert.ToString(item.RepeatOnNewPage));
            // The callers already check that rows exist, so this check only matters if some other
            // caller passes an empty section.
            if (item.TableRows != null && item.TableRows.Count > 0)
                WriteTableRows(item.TableRows, writer);
            if (item is Header header && header.FixedHeader != Manager.Defaults.FixedHeaderDefault)
                writer.WriteElementString("FixedHeader", XmlConvert.ToString(header.FixedHeader));
            if (item is Footer footer && footer.PrintAtBottom != Manager.Defaults.PrintAtBottomDefault)
                WriterExtensions.WriteDDElementString(writer, "PrintAtBottom", XmlConvert.ToString(footer.PrintAtBottom), Manager);
            
            writer.WriteEndElement();
        }

        private void WriteTableColumns(TableColumnCollection columns, XmlWriter writer)
        {
            WriteCollection(writer, "TableColumns", "TableColumn", columns, WriteTableColumn);
        }

        private void WriteTableGroups(TableGroupCollection groups, XmlWriter writer)
        {
            WriteCollection(writer, "TableGroups", "TableGroup", groups, WriteTableGroup);
        }

        /// <summary>
        /// Width is always written. FixedHeader and AutoWidth are written only when they differ
        /// from their defaults, and Visibility is always written, with a new instance used when it
        /// is null.
        /// </summary>
        private void WriteTableColumn(XmlWriter writer, TableColumn column)
        {
            writer.WriteElementString("Width", (string)column.Width);
            WriteElementUnless(writer, "FixedHeader", column.FixedHeader, EqualTo(Manager.Defaults.FixedHeaderDefault));
            WriteElementUnless(writer, "AutoWidth", column.AutoWidth, EqualTo(AutoWidth.None));
            WriteChild(column.Visibility ?? new Visibility(), "Visibility", writer);
        }

        /// <summary>
        /// The group's Header and Footer are written only when they have rows. Grouping needs only
        /// a non-empty Name here, unlike the stricter expression check used in WriteDetails.
        /// </summary>
        private void WriteTableGroup(XmlWriter writer, TableGroup group)
        {
            if (group.Header.TableRows != null && group.Header.TableRows.Count > 0)
                WriteHeaderFooter(group.Header, writer, "Header");
            if (group.Footer.TableRows != null && group.Footer.TableRows.Count > 0)
                WriteHeaderFooter(group.Footer, writer, "Footer");

            if (group.Grouping != null && group.Grouping.Name.Length > 0)
                WriteChild(group.Grouping, "Grouping", writer);
            if (group.Sorting != null)
                WriteChild(group.Sorting, "Sorting", writer);
            WriteChild(group.Visibility ?? new Visibility(), "Visibility", writer);
            // KeepTogether and the orphan settings for the group are written only when they differ
            // from the manager defaults.
            if (group.KeepTogether != Manager.Defaults.KeepTogetherDefault)
                WriterExtensions.WriteDDElementString(writer, "KeepTogether", XmlConvert.ToString(group.KeepTogether), Manager);
            if (group.PreventOrphanedFooter != Manager.Defaults.PreventOrphanedFooter)
                WriterExtensions.WriteDDElementString(writer, "PreventOrphanedFooter", XmlConvert.ToString(group.PreventOrphanedFooter), Manager);
            if (group.PreventOrphanedHeader != Manager.Defaults.PreventOrphanedHeader)
                WriterExtensions.WriteDDElementString(writer, "PreventOrphanedHeader", XmlConvert.ToString(group.PreventOrphanedHeader), Manager);
        }
        #endregion
    }
}
