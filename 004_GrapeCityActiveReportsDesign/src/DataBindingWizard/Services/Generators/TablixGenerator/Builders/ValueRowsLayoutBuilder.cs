using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.TablixBuilder;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders
{
	#region Documentation Tags
	/// <summary>
	///   Creates a collection of rows for the values of a tablix. Each value will be in a different cell. 
	/// </summary>
	#endregion
	internal class ValueRowsLayoutBuilder : TablixElementsBuilder, ITablixBuilder<IEnumerable<TablixRow>>, IStylePatch
	{
		private readonly Length _rowHeight;
		private readonly TablixValue[,] _tablixValues;
		private readonly List<Action> _stylePatch = new List<Action>();


		#region Documentation Tags
		/// <summary>
		///   Constructor of the ValueRowsLayoutBuilder class.
		/// </summary>
		///  <param name="tablixValues">
		///   Information for the tablix values.
		/// </param>
		/// <param name="rowHeight">
		///   Height of the tablix row.
		/// </param>
		/// <param name="factory">
		///  Factory for creating elements.
		/// </param>
		#endregion
		internal ValueRowsLayoutBuilder(TablixValue[,] tablixValues, Length rowHeight, TablixElementsFactory factory)
			: base(factory)
		{
			_tablixValues = tablixValues;
			_rowHeight = rowHeight;
		}

		#region Documentation Tags
		/// <summary>
		///   Generates layout of rows of values which are presented in the tablix.
		/// </summary>
		/// <returns>
		///   Collection of tablix rows for values.
		/// </returns>
		#endregion
		private IEnumerable<TablixRow> BuildValueRows()
		{
			// Dimension 0 of the array is rows and dimension 1 is cells, so a 2x3 array yields two
			// rows of three cells each.
			for (int i = 0; i < _tablixValues.GetLength(0); i++)
			{
				TablixRow row = ElementsFactory.CreateTablixRow(_rowHeight);
				for (int j = 0; j < _tablixValues.GetLength(1); j++)
				{
					TablixValue currentValue = _tablixValues[i, j];
					TablixCell tablixCell = CreateTablixCell(currentValue);
					if (tablixCell.CellContents?.ReportItem is TextBox tb)
					{
						// Styling is deferred instead of applied now; the actions run only when
						// IStylePatch.ApplyStyle is called, and only for cells already enumerated
						// at that time.
						_stylePatch.Add(() =>
						{
							StyleTools.SetDefaultStyleToTextBox(tb);
							// Value cells are always left aligned; only the format type varies per
							// value.
							StyleTools.ApplyStylesToTextBox((AlignmentType.Left, currentValue.FormatType), tb);
						});
					}

					row.TablixCells.Add(tablixCell);
				}

				// Rows are produced lazily, so cells and their style actions are created only as
				// the caller enumerates, and enumerating twice adds every style action twice.
				yield return row;
			}
		}

		#region Documentation Tags
		/// <summary>
		///   Creates a new tablix cell with TextBox value.
		/// </summary>
		/// <param name="value">
		///   Description for of the value.
		/// </param>
		/// <returns>
		///  Created tablix cell.
		/// </returns>
		#endregion
		private TablixCell CreateTablixCell(TablixValue value)
		{
			return ElementsFactory.CreateTablixCell(string.Empty, value.ExpressionValue);
		}

		#region Documentation Tags
		/// <summary>
		///   Build layout of the rows.
		/// </summary>
		/// <returns>
		///  Collection of configured rows.
		/// </returns>
		#endregion
		public IEnumerable<TablixRow> Build()
		{
			// Enumerate the result before calling ApplyStyle, otherwise the style list is still
			// empty.
			return BuildValueRows();
		}

		/// <summary>
		/// Runs the deferred styling actions in the order the cells were created.
		/// </summary>
		void IStylePatch.ApplyStyle()
		{
			foreach (Action action in _stylePatch)
				action();
		}
	}
}
