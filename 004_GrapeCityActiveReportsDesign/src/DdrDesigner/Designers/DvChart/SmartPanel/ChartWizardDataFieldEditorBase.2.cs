/*
 * Shared base for the value-field editors. It makes sure the selected plot has a value encoding
 * and exposes the first one as _currentDataField and the whole collection through Values.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    class ChartWizardDataFieldEditorBase : ChartWizardFieldEditorBase
    {
        protected ValueAggregateEncodingDesigner _currentDataField;
        public ChartWizardDataFieldEditorBase(IServiceProvider serviceProvider, DvChartDesigner chartDesigner)
            : base(serviceProvider, chartDesigner)
        {
            // The add happens only when the list exists and is empty; a null Encodings or Values
            // makes the comparison false.
            if (chartDesigner.SelectedPlot.Encodings?.Values?.Count == 0)
            {
                // A Count aggregate is added, and every value and subfield expression is then
                // blanked so the new entry starts empty in the editors.
                chartDesigner.AddValueToPlot(ExpressionInfo.EmptyString, AggregateType.Count);
                ChartDesigner.SelectedPlot.Encodings.Values[0].Value?.ForEach(listItem =>
                {
                    listItem.Expression = ExpressionInfo.EmptyString;
                });
                ChartDesigner.SelectedPlot.Encodings.Values[0].Subfields?.ForEach(listItem =>
                {
                    listItem.Expression = ExpressionInfo.EmptyString;
                });
            }
            _currentDataField = ChartDesigner.SelectedPlot.Encodings.Values[0];
        }

        /// <summary>
        /// Evaluates to null if the designer, plot, encodings or values are missing.
        /// </summary>
        protected ValueAggregateEncodingCollection Values => ChartDesigner?.SelectedPlot?.Encodings?.Values;
    }
}
