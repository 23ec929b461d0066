/*
 * Reads and writes a Grid as three lists: rows with a height and index, columns with a width and
 * index, and cells. Each cell places a named report item at a row and column index, with optional
 * spans. Each list is read by its own helper into a new List and then appended to the grid. Each
 * is written by a matching Save method that skips the list when it is null or empty. Children of
 * each row, column or cell are matched by name, so their order in the XML does not matter on
 * reading.
 */
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// Grid serializer
    /// </summary>
    internal sealed class GridSerializer : ReportItemSerializerBase<Grid>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="manager">The manager object</param>
        public GridSerializer(RdlSerializationContext manager)
            : base(manager, "Grid")
        {
        }

        /// <summary>
        /// Loads the object from reader.
        /// </summary>
        /// <param name="reader">The reader object.</param>
        /// <param name="obj">Grid object.</param>
        protected override void ReadProperties2(RdlXmlReader reader, Grid obj)
        {
            // The three list elements may come in any order, and each one's items are appended to
            // the grid's existing collection.
            ReadItemProperties(reader, obj, (grid, node, context) =>
            {
                switch (node.LocalName)
                {
                    case "GridColumns":
                        grid.Columns.AddRange(ReadGridColumns(node));
                        break;
                    case "GridRows":
                        grid.Rows.AddRange(ReadGridRows(node));
                        break;
                    case "GridCells":
                        grid.Cells.AddRange(ReadGridCells(node));
                        break;
                    default:
                        return false;
                }
                return true;
            }, null);
        }

        /// <summary>
        /// Reads collection of GridColumn
        /// </summary>
        private ICollection<GridColumn> ReadGridColumns(RdlXmlReader outerNode)
        {
            // Each GridColumn element yields a new GridColumn. Unknown children make the callback
            // return false, which marks them as not handled.
            return ReadNewItemCollection<GridColumn>(outerNode, new List<GridColumn>(), (XName)"GridColumn", (col, node, context) =>
            {
                switch (node.LocalName)
                {
                    case "Width":
                        col.Width = ReadLength(node, 0, 160);
                        break;
                    case "Index":
                        // Indexes pass 0 as ReadZIndex's second argument, while ColSpan and
                        // RowSpan pass 1; all pass int.MaxValue as the last.
                        col.Index = ReadZIndex(node, 0, int.MaxValue);
                        break;
                    default:
                        return false;
                }
                return true;
            }, null, false);
        }

        /// <summary>
        /// Reads collection of GridRow
        /// </summary>
        private ICollection<GridRow> ReadGridRows(RdlXmlReader outerNode)
        {
            return ReadNewItemCollection<GridRow>(outerNode, new List<GridRow>(), (XName)"GridRow", (row, node, context) =>
            {
                switch (node.LocalName)
                {
                    case "Height":
                        row.Height = ReadLength(node, 0, 160);
                        break;
                    case "Index":
                        row.Index = ReadZIndex(node, 0, int.MaxValue);
                        break;
                    default:
                        return false;
                }
                return true;
            }, null, false);
        }

        /// <summary>
        /// Reads collection of GridCell
        /// </summary>
        private ICollection<GridCell> ReadGridCells(RdlXmlReader outerNode)
        {
            return ReadNewItemCollection<GridCell>(outerNode, new List<GridCell>(), (XName)"GridCell", (cell, node, context) =>
            {
                switch (node.LocalName)
                {
                    case "ReportItemName":
                        cell.ReportItemName = node.ReadString();
                        break;
                    case "ColSpan":
                        // Spans pass 1 to ReadZIndex where the index fields pass 0.
                        cell.ColSpan = ReadZIndex(node, 1, int.MaxValue);
                        break;
                    case "RowSpan":
                        cell.RowSpan = ReadZIndex(node, 1, int.MaxValue);
                        break;
                    case "ColumnIndex":
                        cell.ColumnIndex = ReadZIndex(node, 0, int.MaxValue);
                        break;
                    case "RowIndex":
                        cell.RowIndex = ReadZIndex(node, 0, int.MaxValue);
                        break;
                    default:
                        return false;
                }
                return true;
            }, null, false);
        }

        /// <summary>
        /// Saves the object to the writer.
        /// </summary>
        /// <param name="writer">The writer object.</param>
        /// <param name="obj">Grid object.</param>
        protected override void WriteProperties2(XmlWriter writer, Grid obj)
        {
            // A null grid writes nothing, not even an empty Grid element.
            if (obj == null)
                return;

            writer.WriteStartElement("Grid");
            // Rows are written before columns and cells. The reader matches the three lists by
            // name, so this order is not needed to read them back.
            SaveGridRows(obj.Rows, writer);
            SaveGridColumns(obj.Columns, writer);
            SaveGridCells(obj.Cells, writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Saves GridRows
        /// </summary>
        private void SaveGridRows(IList<GridRow> rows, XmlWriter writer)
        {
            // A null or empty row list writes no GridRows element at all.
            if (rows == null || rows.Count == 0)
                return;

            writer.WriteStartElement("GridRows");
            foreach (var row in rows)
            {
                writer.WriteStartElement("GridRow");
                // Height is turned into text by the Length type's explicit string conversion.
                // Index uses XmlConvert, which formats independently of the current culture.
                writer.WriteElementString("Height", (string)row.Height);
                writer.WriteElementString("Index", XmlConvert.ToString(row.Index));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Saves GridColumns
        /// </summary>
        private void SaveGridColumns(IList<GridColumn> columns, XmlWriter writer)
        {
            if (columns == null || columns.Count == 0)
                return;

            writer.WriteStartElement("GridColumns");
            foreach (var col in columns)
            {
                writer.WriteStartElement("GridColumn");
                writer.WriteElementString("Width", (string)col.Width);
                writer.WriteElementString("Index", XmlConvert.ToString(col.Index));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Saves GridCells
        /// </summary>
        private void SaveGridCells(IList<GridCell> cells, XmlWriter writer)
        {
            if (cells == null || cells.Count == 0)
                return;

            writer.WriteStartElement("GridCells");

            foreach (var cell in cells)
            {
                // Each cell is written by SaveGridCell, which skips null entries.
                SaveGridCell(cell, writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Saves GridCell object
        /// </summary>
        private void SaveGridCell(GridCell cell, XmlWriter writer)
        {
            if (cell == null)
                return;
            writer.WriteStartElement("GridCell");
            // ReportItemName is left out only when it is null, so an empty name is still written
            // as an empty element.
            if (cell.ReportItemName != null)
                writer.WriteElementString("ReportItemName", cell.ReportItemName);
            // Spans equal to the defaults in Manager2.Defaults are left out. A cell whose spans
            // both match the defaults writes only its name and two indexes.
            if (cell.ColSpan != Manager2.Defaults.ColSpanDefault)
                writer.WriteElementString("ColSpan", XmlConvert.ToString(cell.ColSpan));
            if (cell.RowSpan != Manager2.Defaults.RowSpanDefault)
                writer.WriteElementString("RowSpan", XmlConvert.ToString(cell.RowSpan));
            // Column and row indexes are always written, even when they are zero.
            writer.WriteElementString("ColumnIndex", XmlConvert.ToString(cell.ColumnIndex));
            writer.WriteElementString("RowIndex", XmlConvert.ToString(cell.RowIndex));
            writer.WriteEndElement();
        }
    }
}
