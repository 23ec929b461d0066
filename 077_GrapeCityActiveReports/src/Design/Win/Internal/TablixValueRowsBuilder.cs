namespace GrapeCity.ActiveReports.Design.Win.Internal {
	using IStyleApplier = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.IStylePatch;
	using Action = global::System.Action;
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.PageReportModel;

/// <summary>
/// Converts a two-dimensional array of tablix values into tablix rows, retaining their order
///<br /> and the original row and column position of each value.
///</summary>
internal class TablixValueRowsBuilder : ElementsFactoryHolder, IBuilder<IEnumerable<TablixRow>>, IStyleApplier
{
    /// <summary>
    /// Rows come from the first dimension and cells within a row from the second, so a 2x3 array
    /// yields two rows of three cells each.
    /// </summary>
    private readonly TablixValue[,] _tablixValues;
    private readonly Length _rowHeight;
    private readonly List<Action> _stylePatch = new List<Action>();

    internal TablixValueRowsBuilder(TablixValue[,] tablixValues, Length rowHeight, TablixBuilder rwmToolBuilder)
        : base(rwmToolBuilder)
    {
        _tablixValues = tablixValues;
        _rowHeight = rowHeight;
    }

    /// <summary>
    /// Creates a tablix row for each row of the values array, with one cell per value.
    /// </summary>
    private IEnumerable<TablixRow> BuildValueRows()
    {
        // The sequence is lazy: no rows are built and no style patches are queued until the result
        // is enumerated, so ApplyStyle does nothing before that.
        for (int i = 0; i < _tablixValues.GetLength(0); i++)
        {
            var tableRow = ElementsFactory.CreateTablixRow(_rowHeight);
            for (int j = 0; j < _tablixValues.GetLength(1); j++)
            {
                // Copied into a local so each queued patch captures the value of its own cell, not
                // the loop variable.
                var currentValue = _tablixValues[i, j];
                var cell = CreateTablixCell(currentValue);
                if (cell.CellContents?.ReportItem is TextBox textBox)
                {
                    // TextBox style should be changed after builds because for proper style setting on UI TextBox should be a child of ReportBody
                    _stylePatch.Add(() =>
                    {
                        TextBoxStyleApplier.SetDefaultStyleToTextBox(textBox);
                        // Value cells are always left-aligned; only the format type comes from the
                        // value.
                        TextBoxStyleApplier.ApplyStylesToTextBox((AlignmentType.Left, currentValue.FormatType), textBox);
                    });
                }

                tableRow.TablixCells.Add(cell);
            }

            yield return tableRow;
        }
    }

    private TablixCell CreateTablixCell(TablixValue tablixValue)
    {
        return ElementsFactory.CreateTablixCell(string.Empty, tablixValue.ExpressionValue);
    }

    /// <summary>
    /// Converts tablix values into tablix rows.
    /// </summary>
    /// <returns>Tablix rows holding the value cells.</returns>
    public IEnumerable<TablixRow> Build()
    {
        return BuildValueRows();
    }

    /// <summary>
    /// Runs every queued patch in build order; call it after the built rows are enumerated and
    /// placed in the report body.
    /// </summary>
    void IStyleApplier.ApplyStyle()
    {
        foreach (var patch in _stylePatch)
        {
            patch();
        }
    }
}
}
