/*
 * Builds the tablix corner as a grid with one header row plus one extra row per column level
 * beyond the first, each row holding rowGroupsCount cells. The header row starts with a caption
 * cell built from the data set name and set to span the grid. The remaining cells are empty ones
 * without contents.
 */
using System;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	/// <summary>
	/// A bridge object that is responsible for building the model TablixCorner
	/// </summary>
	internal class TablixCornerBuilder : ElementsFactoryHolder, IBuilder<TablixCorner>
	{
		private readonly string _dataSetName;
		private readonly int _rowGroupsCount;
		private readonly int _columnLevelCount;

		public TablixCornerBuilder(string dataSetName, int rowGroupsCount, int columnLevelCount, TablixElementsFactory factory)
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
			// Column level counts of 0 or 1 need only the header row; 3 levels add 2 more rows.
			var countExtraRows = _columnLevelCount - 1;
			if (countExtraRows <= 0)
				return;

			for (int i = 0; i < countExtraRows; i++)
			{
				var row = ElementsFactory.CreateTablixCornerRow();
				for (var j = 0; j < _rowGroupsCount; j++)
				{
					row.TablixCornerCell.Add(ElementsFactory.CreateTablixCornerCell(string.Empty, string.Empty));
				}

				tablixCorner.TablixCornerRows.Add(row);
			}
		}

		private void AddHeaderCornerRow(TablixCorner tablixCorner)
		{
			var headerRow = BuildHeaderTablixCornerRow();
			tablixCorner.TablixCornerRows.Add(headerRow);
		}

		private TablixCornerRow BuildHeaderTablixCornerRow()
		{
			var headerRow = ElementsFactory.CreateTablixCornerRow();
			var headerCell = CreateDataSetNameTablixCornerCell();
			headerRow.TablixCornerCell.Add(headerCell);
			// The caption cell takes the first slot, so only rowGroupsCount - 1 empty cells
			// follow. Example: 2 row groups and 3 column levels give a header row of 2 cells plus
			// 2 rows of 2 empty cells each.
			for (var i = 0; i < _rowGroupsCount - 1; i++)
			{
				headerRow.TablixCornerCell.Add(ElementsFactory.CreateTablixCornerCell(string.Empty, string.Empty));
			}

			return headerRow;
		}

		private TablixCornerCell CreateDataSetNameTablixCornerCell()
		{
			var expression = CaptionConverter.Convert(_dataSetName);
			var datasetNameCell = ElementsFactory.CreateTablixCornerCell(string.Empty, expression);

			HeaderStyleHelper.ApplyDefaultHeaderStyle(datasetNameCell.CellContents?.ReportItem as TextBox);
			// Spans are set only when the count is above 1, and only if the cell got contents; the
			// factory leaves contents out when the converted caption is blank.
			if (_columnLevelCount > 1 && datasetNameCell.CellContents != null)
				datasetNameCell.CellContents.RowSpan = _columnLevelCount;

			if (_rowGroupsCount > 1 && datasetNameCell.CellContents != null)
				datasetNameCell.CellContents.ColSpan = _rowGroupsCount;

			return datasetNameCell;
		}

		public TablixCorner Build()
		{
			return BuildTablixCorner();
		}
	}
}
