/*
 * Edits a scatter plot's X and Y expressions through two side-by-side editors bound to the first
 * two entries of the current data field's Value list. When fewer than two entries exist, entries
 * are added first. Unlike the range and HLC panels, these editors are always built.
 * ApplyProperties clears the selected plot's value encodings when every expression in the first
 * Values entry is empty. Then, if that entry holds at least two expressions, it replaces default
 * axis titles with the display names of the X and Y expressions.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;
using ARDesign = GrapeCity.ActiveReports.Design;
using RD = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using AxisType = GrapeCity.DataVisualization.Options.AxisType;
    /// <summary>
    /// Editing Display Scatter charts.
    /// </summary>
    internal class ChartWizardDataFieldScatterEditor : ChartWizardDataFieldEditorBase
    {
        /// <summary>
        /// Always set by the constructor, so ArrangeItems lays them out whenever it runs.
        /// </summary>
        private TypedValueEditor _xFieldName;
        private TypedValueEditor _yFieldName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider">ServiceProvider</param>
        /// <param name="designer">DvChartDesigner</param>
        public ChartWizardDataFieldScatterEditor(IServiceProvider serviceProvider, DvChartDesigner designer)
            : base(serviceProvider, designer)
        {
            AccessibleName = "DataFieldScatterPanel";
            // Pads the list so that indexes 0 and 1 exist. A list with one entry gets one new
            // entry, and an empty list gets two. This changes the data field as soon as the panel
            // is built.
            while (_currentDataField.Value.Count < 2)
            {
                _currentDataField.Value.AddNew();
            }

            // Index 0 is always the X expression and index 1 the Y expression. ApplyProperties
            // reads them back in the same order.
            var xField = ComponentProperty.Create(_currentDataField.Value[0], ExpressionPropertyName);
            _xFieldName = new ARDesign.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RD.ChartWizardFieldXLabel, xField);
            _xFieldName.AccessibleName = "XNamePanel";
            var yField = ComponentProperty.Create(_currentDataField.Value[1], ExpressionPropertyName);
            _yFieldName = new ARDesign.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RD.ChartWizardFieldYLabel, yField);
            _yFieldName.AccessibleName = "YNamePanel";

            Controls.Add(_xFieldName);
            Controls.Add(_yFieldName);

            ArrangeItems();
        }

        /// <summary>
        /// Rearranges the layout of the items.
        /// </summary>
        private void ArrangeItems()
        {
            if (_xFieldName != null)
            {
                var gutter = LayoutUtils.GetGutter(ControlRendering, _xFieldName, _yFieldName);
                // With Width 300 and a gutter of 10, each editor is 145 wide and Y starts at 155.
                var itemWidth = Width / 2 - gutter / 2;

                _xFieldName.Top = 0;
                _xFieldName.Width = itemWidth;
                _xFieldName.Height = _xFieldName.GetDesiredSize(Size).Height;
                _yFieldName.Top = _xFieldName.Top;
                _yFieldName.Left = itemWidth + gutter;
                _yFieldName.Width = itemWidth;
                _yFieldName.Height = _yFieldName.GetDesiredSize(Size).Height;
                // Both editors sit in one row, so the panel is as tall as the X editor.
                Height = _xFieldName.Bottom;
            }
        }

        /// <summary>
        /// Apply properties.
        /// </summary>
        public override void ApplyProperties()
        {
            // An empty Values has no first entry to read, so nothing is cleared then.
            if (Values.Count > 0 && Values.FirstOrDefault().Value.All(a => a.Expression == ExpressionInfo.EmptyString))
            {
                ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
            }

            if (Values.Count > 0)
            {
                var values = Values[0];
                // Guards the two index reads below.
                if (values.Value.Count > 1)
                {
                    ExpressionDesigner xExprepssion = values.Value[0];
                    ExpressionDesigner yExpression = values.Value[1];

                    string xExpr = xExprepssion.Component.Value.GetDisplayName();
                    string yExpr = yExpression.Component.Value.GetDisplayName();

                    // Picks the first X axis that lists the selected plot by name. A chart with no
                    // such axis keeps its titles.
                    Axis xAxis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.X && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
                    // Only the default title "Category" is replaced, so a title the user already
                    // changed is left alone. If the X expression displays as Sales, the title
                    // becomes Sales.
                    if (xAxis != null && xAxis.Title == ExpressionInfo.FromString("Category"))
                    {
                        xAxis.Title = ExpressionInfo.FromString(xExpr);
                    }
                    // The Y axis follows the same rule and replaces only the default title
                    // "Value".
                    Axis yAxis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Y && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
                    if (yAxis != null && yAxis.Title == ExpressionInfo.FromString("Value"))
                    {
                        yAxis.Title = ExpressionInfo.FromString(yExpr);
                    }
                }
            }
        }
        
        /// <summary>
        /// Resizing recomputes the two columns.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }
    }
}
