/*
 * Produces a table's summary rows: one row per summary kind requested by any body column, with one
 * cell per column. Cells in columns that asked for that kind hold an aggregate expression
 * formatted by the column's format type; the other cells are empty text cells. Each cell's text
 * box then gets the column's summary style.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class SummaryRowFactory
	{
		internal static IEnumerable<TableRow> CreateSummaryRows(TableDefinition tableWizardSettings, TableBuilder tableElementsFactory)
		{
			int numberOfColumns = 0;
			if (tableWizardSettings.Body != null)
			{
				numberOfColumns = tableWizardSettings.Body.Count();
			}

			// A null or empty body yields a single row with one empty cell; a body whose columns
			// request no summaries yields no rows at all.
			if (numberOfColumns > 0)
			{
				var summaryMap = SummaryHelper.GetSummaryMap(tableWizardSettings.Body, numberOfColumns);

				foreach (var summaryPair in summaryMap)
				{
					var cells = new TableCell[numberOfColumns];
					for (int i = 0; i < cells.Length; i++)
					{
						var column = tableWizardSettings.Body.ElementAt(i);
						if (summaryPair.Value.Contains(i))
						{
							string sourceFieldName = column.Field.FieldName;
							string formatValue = StyleExpressions.CreateFormatExpression(column.FormatType);
							string sumExpression = SummaryHelper.GetSummaryExpression(summaryPair.Key, sourceFieldName, formatValue);

							cells[i] = tableElementsFactory.CreateTableCell(sourceFieldName, sumExpression, 1, "");
						}
						else
						{
							cells[i] = tableElementsFactory.CreateTableCell(string.Empty, false, 1);
						}
						// Index 0 is read from every new cell, so this step expects
						// CreateTableCell to put at least one report item in it.
						SummaryStyleApplier.ApplySummaryStyle(column, cells[i].ReportItems[0] as TextBox);
					}
					yield return tableElementsFactory.CreateTableRow(cells);
				}
			}
			else
			{
				yield return tableElementsFactory.CreateTableRow(new[] { tableElementsFactory.CreateTableCell(string.Empty, false, 1) });
			}
		}
	}
}
