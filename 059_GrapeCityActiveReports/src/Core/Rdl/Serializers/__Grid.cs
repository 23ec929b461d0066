/*
 * Converts a Grid report item between its object model and XML. On read, the inherited Read drives
 * ReadElement for each child element; ReadElement hands GridColumns, GridRows and GridCells to
 * SubnodeEnumerator with a per-item handler and adds the results to the Grid's lists. On write,
 * the override emits a Grid element holding rows, columns and cells in that order. It leaves out
 * any empty section, and any cell span equal to its Manager.Defaults value.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
#region Imports...
using System;
using System.Xml;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
#endregion

sealed class __Grid : ReportItemSerializerBase<Grid>
{
	public __Grid(ImportManager manager)
		:
		base(manager, "Grid")
	{
	}

	protected override void __nb79e42a475410b686db8a2fd(RdlXmlReader reader, Grid output)
	{
		// No attribute callback is passed (null), unlike __Grouping, which passes one to pick up
		// the Name attribute, so every child goes through ReadElement alone.
		Read(reader, output, ReadElement, null);
	}

	/// <summary>
	/// Returns true once the element is consumed and false for any other name, leaving it to the
	/// caller; the three sections may come in any order, and a repeated section is added to what is
	/// already there.
	/// </summary>
	bool ReadElement(Grid output, RdlXmlReader reader, ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid> controller)
	{
		switch (reader.LocalName)
		{
			case ("GridColumns"):
				output.Columns.AddRange(ReadColumns(reader));
				return true;
		}
		switch (reader.LocalName)
		{
			case ("GridRows"):
				output.Rows.AddRange(ReadRows(reader));
				return true;
		}
		switch (reader.LocalName)
		{
			case ("GridCells"):
				output.Cells.AddRange(ReadCells(reader));
				break;
			default:
				return false;
		}
		return true;
	}

	protected override void __nad17648709a960734596332d(System.Xml.XmlWriter writer, Grid output)
	{
		if (output == null)
			return;
		// Rows are written before columns while ReadElement accepts either order, so a
		// read-then-write round trip can reorder the sections.
		writer.WriteStartElement("Grid");
		WriteRows(output.Rows, writer);
		WriteColumns(output.Columns, writer);
		WriteCells(output.Cells, writer);
		writer.WriteEndElement();
	}

	void WriteRows(IList<GridRow> rows, XmlWriter writer)
	{
		// A null or empty list writes nothing, not even the GridRows wrapper.
		if (rows == null || rows.Count == 0)
			return;
		writer.WriteStartElement("GridRows");
		foreach (var row in rows)
		{
			writer.WriteStartElement("GridRow");
			writer.WriteElementString("Height", (string)row.Height);
			// XmlConvert gives culture-invariant text for the integer index.
			writer.WriteElementString("Index", XmlConvert.ToString(row.Index));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	void WriteColumns(IList<GridColumn> columns, XmlWriter writer)
	{
		if (columns == null || columns.Count == 0)
			return;
		writer.WriteStartElement("GridColumns");
		foreach (var column in columns)
		{
			writer.WriteStartElement("GridColumn");
			writer.WriteElementString("Width", (string)column.Width);
			writer.WriteElementString("Index", XmlConvert.ToString(column.Index));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	ICollection<GridColumn> ReadColumns(RdlXmlReader reader)
	{
		// Collects each GridColumn child through ReadColumn into a fresh list, which ReadElement
		// then adds to Grid.Columns.
		return SubnodeEnumerator(reader, new List<GridColumn>(), "GridColumn", ReadColumn, null, false);
	}

	static bool ReadColumn(GridColumn output, RdlXmlReader reader, ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid> controller)
	{
		switch (reader.LocalName)
		{
			case ("Width"):
				// Width is read as a dimension bounded by the 0 and 160 passed here; Index below
				// must fall between 0 and Int32.MaxValue.
				output.Width = ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid>.DimensionP(reader, 0, 160);
				return true;
		}
		switch (reader.LocalName)
		{
			case ("Index"):
				output.Index = ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid>.Integer(reader, 0, Int32.MaxValue);
				break;
			default:
				return false;
		}
		return true;
	}

	ICollection<GridRow> ReadRows(RdlXmlReader reader)
	{
		return SubnodeEnumerator(reader, new List<GridRow>(), "GridRow", ReadRow, null, false);
	}

	bool ReadRow(GridRow output, RdlXmlReader reader, ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid> controller)
	{
		switch (reader.LocalName)
		{
			case ("Height"):
				output.Height = ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid>.DimensionP(reader, 0, 160);
				return true;
		}
		switch (reader.LocalName)
		{
			case ("Index"):
				output.Index = ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid>.Integer(reader, 0, Int32.MaxValue);
				break;
			default:
				return false;
		}
		return true;
	}

	void WriteCells(IList<GridCell> cells, XmlWriter writer)
	{
		if (cells == null || cells.Count == 0)
			return;
		writer.WriteStartElement("GridCells");
		foreach (GridCell cell in cells)
			WriteCell(cell, writer);
		writer.WriteEndElement();
	}

	void WriteCell(GridCell cell, XmlWriter writer)
	{
		// Null entries are skipped, so a list holding only nulls still yields an empty GridCells
		// element.
		if (cell == null)
			return;
		writer.WriteStartElement("GridCell");
		if (cell.ReportItemName != null)
			writer.WriteElementString("ReportItemName", cell.ReportItemName);
		// Spans equal to the Manager defaults are left out, so only non-default spans appear,
		// while ColumnIndex and RowIndex are always written.
		if (cell.ColSpan != Manager.Defaults.ColSpanDefault)
			writer.WriteElementString("ColSpan", XmlConvert.ToString(cell.ColSpan));
		if (cell.RowSpan != Manager.Defaults.RowSpanDefault)
			writer.WriteElementString("RowSpan", XmlConvert.ToString(cell.RowSpan));
		writer.WriteElementString("ColumnIndex", XmlConvert.ToString(cell.ColumnIndex));
		writer.WriteElementString("RowIndex", XmlConvert.ToString(cell.RowIndex));
		writer.WriteEndElement();
	}

	ICollection<GridCell> ReadCells(RdlXmlReader reader)
	{
		return SubnodeEnumerator(reader, new List<GridCell>(), "GridCell", ReadCell, null, false);
	}

	bool ReadCell(GridCell output, RdlXmlReader reader, ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid> controller)
	{
		switch (reader.LocalName)
		{
			case ("ColSpan"):
				// Spans are read with a lower bound of 1, while the index fields further down
				// allow 0.
				output.ColSpan = ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid>.Integer(reader, 1, Int32.MaxValue);
				return true;
		}
		switch (reader.LocalName)
		{
			case ("RowSpan"):
				output.RowSpan = ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid>.Integer(reader, 1, Int32.MaxValue);
				return true;
		}
		switch (reader.LocalName)
		{
			case ("ColumnIndex"):
				output.ColumnIndex = ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid>.Integer(reader, 0, Int32.MaxValue);
				return true;
			case ("RowIndex"):
				output.RowIndex = ElementReader<GrapeCity.ActiveReports.PageReportModel.Grid>.Integer(reader, 0, Int32.MaxValue);
				return true;
			case ("ReportItemName"):
				// ReportItemName is taken as plain text, not as an expression.
				output.ReportItemName = reader.ReadString();
				break;
			default:
				return false;
		}
		return true;
	}
}
}
