/*
 * Builds tablix value rows from a two-dimensional grid, using the first index as the row and the
 * second as the column, and each cell shows its value's expression. Styling is deferred: each
 * text-box cell queues an action that sets the default style, left alignment and the value's
 * format, and these actions run only when ApplyStyle is called.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IStyleApplier = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.IStylePatch;
	using Action = global::System.Action;
	internal class ValueRowsBuilder : TablixElementsBase, IBuilder<IEnumerable<TablixRow>>, IStyleApplier
	{
		private readonly TablixValue[,] _tablixValues;

		private readonly Length _rowHeight;

		private readonly List<Action> _stylePatch = new();

		internal ValueRowsBuilder(TablixValue[,] tablixValues, Length rowHeight, TablixFactory factory)
			: base(factory)
		{
			_tablixValues = tablixValues;
			_rowHeight = rowHeight;
		}

		/// <summary>
		/// This is lazy: rows are built and style actions queued only while the result is
		/// enumerated. Calling ApplyStyle earlier finds nothing queued, and enumerating a second
		/// time queues the actions again.
		/// </summary>
		private IEnumerable<TablixRow> BuildValueRows()
		{
			for (var row = 0; row < _tablixValues.GetLength(0); row++)
			{
				var tablixRow = ElementsFactory.CreateTablixRow(_rowHeight);
				for (var col = 0; col < _tablixValues.GetLength(1); col++)
				{
					var currentValue = _tablixValues[row, col];
					var tablixCell = CreateTablixCell(currentValue);

					var repItem = tablixCell.CellContents?.ReportItem;
					if (repItem is TextBox textBox)
					{
						_stylePatch.Add(() =>
						{
							TextBoxStyleHelper2.SetDefaultStyleToTextBox(textBox);
							TextBoxStyleHelper2.ApplyStylesToTextBox((AlignmentType.Left, currentValue.FormatType), textBox);
						}
						);
					}
					tablixRow.TablixCells.Add(tablixCell);
				}

				yield return tablixRow;
			}

		}

		private TablixCell CreateTablixCell(TablixValue value)
		{
			return ElementsFactory.CreateTablixCell(string.Empty, value.ExpressionValue);
		}

		public IEnumerable<TablixRow> Build()
		{
			return BuildValueRows();
		}

		void IStyleApplier.ApplyStyle()
		{
			foreach (var item in _stylePatch)
			{
				item();
			}
		}
	}
}
