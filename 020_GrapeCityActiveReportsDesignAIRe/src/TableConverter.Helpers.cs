/*
 * Assembles a report table from column and group settings. CreateTable provides the table, and the
 * other Create methods here build its header, details, group and footer sections. The header and
 * the details both go through CreateColumnRow, which resizes existing table columns and adds any
 * missing ones, so both share one set of columns. Each cell holds one text box named through the
 * inherited CreateComponent. Its value is either a literal caption or a field expression from
 * ExpressionHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;
using TableGroup = GrapeCity.ActiveReports.PageReportModel.TableGroup;
using GrapeCity.Enterprise.Data.Expressions;
using Footer = GrapeCity.ActiveReports.PageReportModel.Footer;
using Header = GrapeCity.ActiveReports.PageReportModel.Header;
using Table = GrapeCity.ActiveReports.PageReportModel.Table;
using TableColumn = GrapeCity.ActiveReports.PageReportModel.TableColumn;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal class TableBuilder : ComponentFactoryBase
	{
		private ConverterSettings _converterSettings;

		public TableBuilder(ConverterSettings converterSettings)
			: base(converterSettings.NameCreationService)
		{
			_converterSettings = converterSettings;
		}
		public ConverterSettings TableConverterSettings => _converterSettings;

		internal Header CreateTableHeader(Table table, string dataSetName, IEnumerable<ColumnSettings> columnsSettings)
		{
			var header = new Header();

			// A null or empty column list still produces a one-column table: the caption spans one
			// cell and one empty column is added to match.
			var columnsCount = columnsSettings != null ? columnsSettings.Count() : 0;
			// The caption row spans every column; three column settings give one cell with ColSpan
			// 3.
			var dataSetRow = CreateDataSetRow(dataSetName, columnsCount <= 0 ? 1 : columnsCount);
			header.TableRows.Add(dataSetRow);

			if(columnsCount > 0)
			{
				var columnRow = CreateColumnRow(table, columnsSettings, CreateColumnHeaderTableCell);
				header.TableRows.Add(columnRow);
			}
			else
			{
				var tc = CreateEmptyTableColumn(table);
				table.TableColumns.Add(tc);
			}

			return header;
		}

		private TableRow CreateDataSetRow(string dataSetName, int columnsCount)
		{
			// The dataset name becomes a centered literal caption, e.g. "SalesOrders" shows as
			// "Sales Orders".
			var dataSetNameHumanized = CaptionConverter.Convert(dataSetName);
			var cell = CreateTableCell(dataSetNameHumanized, false, columnsCount);

			TextBoxStyling.ApplyStylesToTextBox("Center", string.Empty, (cell.ReportItems[0] as TextBox));

			return CreateTableRow(new[] { cell });
		}

		internal Details CreateTableDetails(Table table, IEnumerable<ColumnSettings> columnsSettings)
		{
			// Unlike the header, the details need a non-null column list, because CreateColumnRow
			// counts it.
			var detailsRow = CreateColumnRow(table, columnsSettings, CreateDetailColumnTableCell);
			var details = new Details();
			details.TableRows.Add(detailsRow);
			return details;
		}

		internal TableColumn CreateEmptyTableColumn(Table table)
		{
			return new TableColumn
			{ Width = ReportDefaults.ColumnWidth };
		}

		private TableRow CreateColumnRow(Table table, IEnumerable<ColumnSettings> columnsSettings, Func<ColumnSettings, TableCell> tableCellCreator)
		{
			var columnCount = columnsSettings.Count();
			var tcWidth = ReportDefaults.ColumnWidth;
			var cells = new TableCell[columnCount];
			for(int i = 0; i < columnCount; i++)
			{
				// Existing columns, such as those made by an earlier header pass, are resized
				// rather than duplicated; columns beyond them are appended.
				if(i + 1 <= table.TableColumns.Count)
				{
					table.TableColumns[i].Width = tcWidth;
				}
				else
				{
					table.TableColumns.Add(new TableColumn { Width = tcWidth });
				}
				// Each cell's text box is then styled from that column's alignment and format
				// type.
				var tcs = columnsSettings.ElementAt(i);
				cells[i] = tableCellCreator(tcs);
				var textBox = (cells[i]?.ReportItems[0] as TextBox);
				TextBoxStyling.ApplyStylesToTextBox((tcs.AlignmentType, tcs.FormatType), textBox);
			}
			return CreateTableRow(cells);
		}

		/// <summary>
		/// Header cells show the header text as a literal; detail cells reference the field, e.g.
		/// "Amount" gives "=Fields!Amount.Value".
		/// </summary>
		private Func<ColumnSettings, TableCell> CreateColumnHeaderTableCell => (tableColumnSettings) =>
		{
			return CreateTableCell(tableColumnSettings.HeaderText, false);
		};

		private Func<ColumnSettings, TableCell> CreateDetailColumnTableCell => (tableColumnSettings) =>
		{
			return CreateTableCell(tableColumnSettings.Field.FieldName);
		};

		internal Footer CreateTableFooter(IEnumerable<TableRow> footerSummaryRows)
		{
			var footer = new Footer();
			footer.TableRows.AddRange(footerSummaryRows);
			return footer;
		}

		internal TableGroup CreateTableGroup()
		{
			return new TableGroup();
		}

		internal Header CreateTableGroupHeader(GroupSettings groupSettings, int countColumns, string tableGroupSuffix, string tableName)
		{
			// The group header repeats on each new page that the group spans.
			var header = new Header { RepeatOnNewPage = true };

			var sourceFieldHumanized = CaptionConverter.Convert(groupSettings.SourceFieldName);
			var expressionValue = string.Format(ReportDefaults.HeaderFieldExpressionValuePattern, sourceFieldHumanized, ExpressionHelper.CreateDefaultExpression(groupSettings.SourceFieldName, false));
			// One centered cell spans all columns (at least one); e.g. field "OrderDate" supplies
			// caption "Order Date" and expression Fields!OrderDate.Value to the pattern.
			var cell = CreateTableCell(groupSettings.SourceFieldName, expressionValue, countColumns <= 0 ? 1 : countColumns, StyleExpressions.CreateAlignmentExpression(AlignmentType.Center));
			var row = CreateTableRow(new[] { cell });
			header.TableRows.Add(row);

			return header;
		}

		internal Footer CreateTableGroupFooter(GroupSettings groupSettings, IEnumerable<TableRow> footerSummaryRows)
		{
			var footer = new Footer { RepeatOnNewPage = true };
			footer.TableRows.AddRange(footerSummaryRows);

			return footer;
		}

		/// <summary>
		/// With isExpressionFields true the name becomes a field expression; with false the string
		/// itself is stored as the value, as for captions.
		/// </summary>
		internal TableCell CreateTableCell(string sourceFieldName, bool isExpressionFields = true, int colSpan = 1)
		{
			var cell = new TableCell { ColSpan = colSpan };
			var tb = CreateTextBoxForCell(sourceFieldName, isExpressionFields);
			cell.ReportItems.Add(tb);

			return cell;
		}

		internal TableCell CreateTableCell(string dataElementName, string expressionValue, int colSpan = 1, string alignText = "")
		{
			var cell = new TableCell { ColSpan = colSpan };
			var tb = CreateTextBoxForCell(dataElementName, expressionValue);
			// Blank alignment text keeps the alignment from the default style.
			if(!string.IsNullOrWhiteSpace(alignText))
			{
				tb.Style.TextAlign = alignText;
			}
			cell.ReportItems.Add(tb);

			return cell;
		}

		internal TableRow CreateTableRow(TableCell[] cells = null)
		{
			var row = new TableRow
			{ Height = UnitConverter.ConvertToUnit(ReportDefaults.RowHeight, _converterSettings.MeasurementUnits) };
			// Null or empty cells yield a row with the default height and no cells.
			if(cells != null && cells.Length > 0)
			{
				row.TableCells.AddRange(cells);
			}

			return row;
		}

		private TextBox CreateTextBoxForCell(string dataElementName, string expressionValue)
		{
			// Each text box draws a new name from the service, so with the default service they
			// are numbered TextBox1, TextBox2 in creation order.
			var tb = (TextBox)CreateComponent(typeof(TextBox));
			tb.Value = ExpressionInfo.FromString(expressionValue);
			TextBoxStyling.SetDefaultStyleToTextBox(tb);

			return tb;
		}

		private TextBox CreateTextBoxForCell(string sourceFieldName, bool isExpressionFields = true)
		{
			var tb = (TextBox)CreateComponent(typeof(TextBox));
			tb.Value = isExpressionFields ? ExpressionInfo.FromString(ExpressionHelper.CreateDefaultExpression(sourceFieldName)) : (ExpressionInfo)sourceFieldName;
			TextBoxStyling.SetDefaultStyleToTextBox(tb);

			return tb;
		}

		internal Table CreateTable()
		{
			return (Table)CreateComponent(typeof(Table));
		}
	}
}
