/*
 * Edits a candlestick plot's four subfields (high, low, open and close) of the first value
 * encoding, placing one expression editor for each in a two-by-two grid. The editors are built
 * only when all four keys are present; otherwise the panel stays empty, and ArrangeItems does
 * nothing because _highFieldName is null. Edits go straight into the subfields through
 * ComponentProperty. ApplyProperties only clears the plot's value encodings when every subfield
 * expression is empty.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    class ChartWizardDataFieldCandleStickEditor : ChartWizardDataFieldEditorBase
    {
        private TypedValueEditor _highFieldName;
        private TypedValueEditor _lowFieldName;
        private TypedValueEditor _openFieldName;
        private TypedValueEditor _closeFieldName;

        public ChartWizardDataFieldCandleStickEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner)
            : base(serviceProvider, chartDesigner)
        {
            AccessibleName = "DataFieldCandleStickPanel";

            // All four keys are checked first because each First call below would throw when no
            // subfield matches.
            if (_currentDataField.Subfields.Any(g => g.Key == "high") && _currentDataField.Subfields.Any(h => h.Key == "low") &&
                _currentDataField.Subfields.Any(i => i.Key == "open") && _currentDataField.Subfields.Any(j => j.Key == "close"))
            {
                // When a key appears more than once, First binds the editor to the earliest match.
                ComponentProperty highProperty = ComponentProperty.Create(_currentDataField.Subfields.First(k => k.Key == "high"), ExpressionPropertyName);
                _highFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                        DvChartSmartPanel.ChartWizardFieldHighLabel, highProperty);
                _highFieldName.AccessibleName = "HighNamePanel";

                ComponentProperty lowProperty = ComponentProperty.Create(_currentDataField.Subfields.First(l => l.Key == "low"), ExpressionPropertyName);
                _lowFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                        DvChartSmartPanel.ChartWizardFieldLowLabel, lowProperty);
                _lowFieldName.AccessibleName = "LowNamePanel";

                ComponentProperty openProperty = ComponentProperty.Create(_currentDataField.Subfields.First(m => m.Key == "open"), ExpressionPropertyName);
                _openFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                        DvChartSmartPanel.ChartWizardFieldOpenLabel, openProperty);
                _openFieldName.AccessibleName = "OpenNamePanel";

                ComponentProperty closeProperty = ComponentProperty.Create(_currentDataField.Subfields.First(n => n.Key == "close"), ExpressionPropertyName);
                _closeFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                        DvChartSmartPanel.ChartWizardFieldCloseLabel, closeProperty);
                _closeFieldName.AccessibleName = "CloseNamePanel";

                Controls.Add(_highFieldName);
                Controls.Add(_lowFieldName);
                Controls.Add(_openFieldName);
                Controls.Add(_closeFieldName);

                // At construction Width may still be zero; OnResize reruns this layout once the
                // real size is known.
                ArrangeItems();
            }
        }

        public override void ApplyProperties()
        {
            // LINQ All returns true on an empty list, so a plot with no subfields also has its
            // value encodings cleared.
            if (_currentDataField.Subfields.All(a=>a.Expression == ExpressionInfo.EmptyString))
                ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
        }

        private void ArrangeItems()
        {
            if (_highFieldName != null)
            {
                int gutter = LayoutUtils.GetGutter(ControlRendering, _highFieldName, _lowFieldName);
                // Example: with Width 400 and gutter 10, each editor is 200-5=195 wide. High spans
                // 0..195 and low starts at 205, ending at 400.
                int controlWidth = Width / 2 - (gutter / 2);
                _highFieldName.Top = 0;
                _highFieldName.Width = controlWidth;
                _highFieldName.Height = _highFieldName.GetDesiredSize(Size).Height;
                _lowFieldName.Top = _highFieldName.Top;
                _lowFieldName.Left = controlWidth + gutter;
                _lowFieldName.Width = controlWidth;
                _lowFieldName.Height = _lowFieldName.GetDesiredSize(Size).Height;
                // The second row starts under the high editor, and its height sets the row
                // position for open and close.
                _openFieldName.Top = _highFieldName.Bottom;
                _openFieldName.Width = controlWidth;
                _openFieldName.Height = _openFieldName.GetDesiredSize(Size).Height;
                _closeFieldName.Top = _openFieldName.Top;
                // Close is aligned under low in the right column.
                _closeFieldName.Left = _lowFieldName.Left;
                _closeFieldName.Width = controlWidth;
                _closeFieldName.Height = _closeFieldName.GetDesiredSize(Size).Height;
                // The panel height ends at the bottom of the second row.
                Height = _openFieldName.Bottom;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }
    }
}
