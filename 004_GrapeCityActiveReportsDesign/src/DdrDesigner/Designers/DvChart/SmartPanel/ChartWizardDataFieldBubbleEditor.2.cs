/*
 * Edits a bubble plot's data with three editors in equal columns. X and Y are bound to the first
 * two items of the first value encoding, and Size is bound to the first value of the plot's size
 * encoding. The constructor pads the value list to two items and adds a blank size value, so that
 * indexes 0 and 1 and Values[0] exist before the editors are bound. The editors write straight
 * into the model through ComponentProperty. ApplyProperties then cleans up empty encodings and
 * copies the X and Y display names onto default-titled axes.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    class ChartWizardDataFieldBubbleEditor : ChartWizardDataFieldEditorBase
    {
        private TypedValueEditor _xFieldName;
        private TypedValueEditor _yFieldName;
        private TypedValueEditor _sizeFieldName;
        private AggregateEncodingDesigner _currentSize;

        public ChartWizardDataFieldBubbleEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner)
            : base(serviceProvider, chartDesigner)
        {
            AccessibleName = "DataFieldBubblePanel";

            // X reads item 0 and Y reads item 1, so at least two items must exist.
            while (_currentDataField.Value.Count < 2)
            {
                _currentDataField.Value.AddNew();
            }

            _currentSize = ChartDesigner.SelectedPlot.Encodings.Size;

            // A blank size value is added only when the size list exists and is empty, so that
            // _currentSize.Values[0] can be bound below.
            if (ChartDesigner.SelectedPlot.Encodings?.Size?.Values?.Count == 0)
                ChartDesigner.AddSizeValueToPlot(ExpressionInfo.EmptyString);

            // Binding to the Expression property of the model item means edits land in the model
            // immediately; ApplyProperties reads them back from there.
            ComponentProperty xProperty = ComponentProperty.Create(_currentDataField.Value[0], ExpressionPropertyName);
            _xFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldXLabel, xProperty);
            _xFieldName.AccessibleName = "XNamePanel";

            ComponentProperty yProperty = ComponentProperty.Create(_currentDataField.Value[1], ExpressionPropertyName);
            _yFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldYLabel, yProperty);
            _yFieldName.AccessibleName = "YNamePanel";

            ComponentProperty sizeProperty = ComponentProperty.Create(_currentSize.Values[0], ExpressionPropertyName);
            _sizeFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldSizeLabel, sizeProperty);
            _sizeFieldName.AccessibleName = "SizeNamePanel";

            using (new Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_xFieldName);
                Controls.Add(_yFieldName);
                Controls.Add(_sizeFieldName);
            }

            ArrangeItems();
        }

        private void ArrangeItems()
        {
            if (_xFieldName != null)
            {
                int gutter = LayoutUtils.GetGutter(ControlRendering, _xFieldName, _yFieldName);
                // Integer division throughout. Example: with Width 300 and gutter 12, each column
                // is 100-4=96 wide. The columns start at 0, 100 and 200, and the last one ends at
                // 296.
                int controlWidth = Width / 3 - (gutter / 3);
                _xFieldName.Top = 0;
                _xFieldName.Width = controlWidth;
                // The height comes from each editor's desired size, and the panel height follows
                // the X editor.
                _xFieldName.Height = _xFieldName.GetDesiredSize(Size).Height;
                _yFieldName.Top = _xFieldName.Top;
                _yFieldName.Left = controlWidth + (gutter / 3);
                _yFieldName.Width = controlWidth;
                _yFieldName.Height = _yFieldName.GetDesiredSize(Size).Height;
                _sizeFieldName.Top = _xFieldName.Top;
                _sizeFieldName.Left = 2 * controlWidth + 2 * (gutter / 3);
                _sizeFieldName.Width = controlWidth;
                _sizeFieldName.Height = _sizeFieldName.GetDesiredSize(Size).Height;
                Height = _xFieldName.Bottom;
            }
        }

        public override void ApplyProperties()
        {
            // The size expression is read back from the model, which the size editor has already
            // updated.
            ExpressionInfo newSizeExpression = ChartDesigner.SelectedPlot.Encodings?.Size?.Values.FirstOrDefault().Expression;

            // An empty size field removes the size values instead of keeping a blank entry.
            if (newSizeExpression == ExpressionInfo.EmptyString)
                ChartDesigner.SelectedPlot.Encodings.Size.Values.ClearWithNotify();

            // The value encodings are cleared only when every item of the first series, X and Y
            // alike, is empty.
            if (Values.FirstOrDefault().Value.All(decimalEmpty=>decimalEmpty.Expression == ExpressionInfo.EmptyString))
                ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();

            // After a clear, Count can be zero, and the axis titles are then left alone.
            if (Values.Count > 0)
            {
                var series = Values[0];
                // Titles need both X (item 0) and Y (item 1).
                if (series.Value.Count > 1)
                {
                    var xProperty = series.Value[0];
                    var yProperty = series.Value[1];
                    string xDisplayableTitle = xProperty.Component.Value.GetDisplayName();
                    string yDisplayableTitle = yProperty.Component.Value.GetDisplayName();
                    var categoryAxis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Category && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
                    // Only the default "Category" title is replaced, so a title the user typed is
                    // kept.
                    if (categoryAxis != null && categoryAxis.Title == "Category")
                        categoryAxis.Title = ExpressionInfo.FromString(xDisplayableTitle);

                    var valueAxis = Chart.PlotArea.Axes.FirstOrDefault(a => a.Type == AxisType.Value && a.Plots.Contains(ChartDesigner.SelectedPlot.Name));
                    // Likewise, only the default "Value" title is replaced by the Y field's
                    // display name.
                    if (valueAxis != null && valueAxis.Title == "Value")
                        valueAxis.Title = ExpressionInfo.FromString(yDisplayableTitle);
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }
    }
}
