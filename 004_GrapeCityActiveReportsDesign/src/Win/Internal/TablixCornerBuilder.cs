/*
 * Builds the tablix corner above the row-group headers. The first row starts with one cell showing
 * the title-cased dataset name, spanning all column levels and all row-group columns, followed by
 * empty padding cells. One row of empty cells follows for each extra column level, so the grid
 * stays rectangular. The rows are appended to whatever corner the factory returns.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixCornerBuilder : TablixElementsBase, IBuilder<TablixCorner>
	{
		private readonly string _dataSetName;

		private readonly int _rowGroupsCount;

		private readonly int _columnLevelCount;

		public TablixCornerBuilder(string dataSetName, int rowGroupsCount, int columnLevelCount, TablixFactory factory)
			: base(factory)
		{
			_dataSetName = dataSetName;
			_rowGroupsCount = rowGroupsCount;
			_columnLevelCount = columnLevelCount;
		}

		private TablixCorner BuildTablixCorner()
		{
			var tablixCorner = ElementsFactory.GetOrCreateCorner();
			AddHeaderCornerRow(tablixCorner);
			AddEmptyCornerRows(tablixCorner);
			return tablixCorner;
		}

		private void AddEmptyCornerRows(TablixCorner tablixCorner)
		{
			// With 3 column levels and 2 row groups this adds 2 rows of 2 empty cells, giving 3
			// rows to match a row span of 3.
			var rowsCount = _columnLevelCount - 1;
			if (rowsCount <= 0)
			{
				return;
			}
			for (var i = 0; i < rowsCount; i++)
			{
				var cornerRow = ElementsFactory.CreateTablixCornerRow();
				for (var j = 0; j < _rowGroupsCount; j++)
				{
					cornerRow.TablixCornerCell.Add(ElementsFactory.CreateTablixCornerCell(String.Empty, String.Empty));
				}
				tablixCorner.TablixCornerRows.Add(cornerRow);
			}
		}

		private void AddHeaderCornerRow(TablixCorner tablixCorner)
		{
			var cornerRow = BuildHeaderTablixCornerRow();
			tablixCorner.TablixCornerRows.Add(cornerRow);
		}

		private TablixCornerRow BuildHeaderTablixCornerRow()
		{
			var cornerRow = ElementsFactory.CreateTablixCornerRow();
			var firstTablixCornerCell = CreateDataSetNameTablixCornerCell();
			cornerRow.TablixCornerCell.Add(firstTablixCornerCell);
			// Pads the header row to _rowGroupsCount cells; when the count is 0 the row keeps only
			// the dataset cell.
			for (var j = 0; j < _rowGroupsCount - 1; j++)
			{
				cornerRow.TablixCornerCell.Add(ElementsFactory.CreateTablixCornerCell(string.Empty, string.Empty));
			}
			return cornerRow;
		}

		private TablixCornerCell CreateDataSetNameTablixCornerCell()
		{
			var dataSetName = TitleCaseConverter.Convert(_dataSetName);
			var firstCornerCell = ElementsFactory.CreateTablixCornerCell(string.Empty, dataSetName);
			TextBoxStyleHelper.ApplyDefaultHeaderStyle(firstCornerCell.CellContents?.ReportItem as TextBox);
			// Spans are set only above 1, so a single level or group keeps the default span.
			if (_columnLevelCount > 1)
			{
				firstCornerCell.CellContents.RowSpan = _columnLevelCount;
			}

			if (_rowGroupsCount > 1)
			{
				firstCornerCell.CellContents.ColSpan = _rowGroupsCount;
			}
			return firstCornerCell;
		}

		public TablixCorner Build()
		{
			return BuildTablixCorner();
		}
	}
}
