/*
 * Gives the data-field editors a shared first value encoding. When the selected plot has no
 * values, the constructor adds one with an empty expression and no aggregate, and blanks the
 * expressions of its values and subfields. It then stores the plot's first encoding in
 * _currentDataField for derived editors to bind against. Values reads the collection through
 * null-conditional access.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartWizardDataFieldEditorBase : ChartWizardFieldEditorBase
    {
        protected ValueAggregateEncodingDesigner _currentDataField;

        public ChartWizardDataFieldEditorBase(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner)
        {
            // The ?? 0 treats a missing Encodings or Values collection the same as an empty one.
            if ((chartDesigner.SelectedPlot.Encodings?.Values?.Count ?? 0) == 0)
            {
                chartDesigner.AddValueToPlot(ExpressionInfo.EmptyString, AggregateType.None);
                Values[0].Value?.ForEach(ce => ce.Expression = ExpressionInfo.EmptyString);
                Values[0].Subfields?.ForEach(ce => ce.Expression = ExpressionInfo.EmptyString);
            }
            _currentDataField = ChartDesigner.SelectedPlot.Encodings.Values[0];
        }

        protected ValueAggregateEncodingCollection Values => ChartDesigner?.SelectedPlot?.Encodings?.Values;
    }
}
