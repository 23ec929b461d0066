/*
 * Turns a two-dimensional array of cell values into tablix body rows: one row per first-index
 * entry and one cell per second-index entry, all with the same height. Each cell shows its value's
 * expression and is styled first with the defaults and then by its format type.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	/// <summary>
	/// A bridge object that is responsible for building the model TablixColumn, TablixRow
	/// associated with values
	/// </summary>
	internal class TablixValueRowsBuilder : ElementsFactoryHolder, IBuilder<IEnumerable<TablixRow>>
	{
		private readonly TablixCellValue[,] _tablixValues;
		private readonly Length _rowHeight;

		internal TablixValueRowsBuilder(TablixCellValue[,] tablixValues, Length rowHeight, TablixElementsFactory factory)
			: base(factory)
		{
			_tablixValues = tablixValues;
			_rowHeight = rowHeight;
		}

		private IEnumerable<TablixRow> BuildValueRows()
		{
			// Rows are yielded lazily, so components are created only as Build's result is
			// enumerated, and enumerating it again creates a fresh set.
			for (var i = 0; i < _tablixValues.GetLength(0); i++)
			{
				var tablixRow = ElementsFactory.CreateTablixRow(_rowHeight);
				for (var j = 0; j < _tablixValues.GetLength(1); j++)
				{
					var modelValue = _tablixValues[i, j];
					var valueCell = CreateTablixCell(modelValue);
					if(valueCell.CellContents?.ReportItem is TextBox textBox)
					{
						TextBoxStyling.SetDefaultStyleToTextBox(textBox);
						TextBoxStyling.ApplyStylesToTextBox((AlignmentType.NotSet, modelValue.FormatType), textBox);
					}

					tablixRow.TablixCells.Add(valueCell);
				}

				yield return tablixRow;
			}
		}

		private TablixCell CreateTablixCell(TablixCellValue value)
		{
			return ElementsFactory.CreateTablixCell(string.Empty, value.ExpressionValue);
		}

		public IEnumerable<TablixRow> Build()
		{
			return BuildValueRows();
		}
	}
}
