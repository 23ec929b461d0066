/*
 * Edits the three subfields of the current data field, keyed "high", "low" and "close", for a
 * high/low/close plot. Each subfield gets its own expression editor. ApplyProperties clears every
 * value encoding of the selected plot when all subfield expressions are empty.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartWizardDataFieldHLCEditor : ChartWizardDataFieldEditorBase
    {
        public ChartWizardDataFieldHLCEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(
            serviceProvider, chartDesigner)
        {
            AccessibleName = "DataFieldHLCPanel";

            // Editors are built only when all three keys are present. Otherwise the fields stay
            // null and ArrangeItems does nothing, leaving the panel empty.
            if (_currentDataField.Subfields.Any(f => f.Key == "high") && _currentDataField.Subfields.Any(g => g.Key == "low") && _currentDataField.Subfields.Any(h => h.Key == "close"))
            {
                var fieldNameHighProperty = ComponentProperty.Create(_currentDataField.Subfields.First(i => i.Key == "high"), ExpressionPropertyName);
                _highFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldHighLabel, fieldNameHighProperty);
                _highFieldName.AccessibleName = "HighNamePanel";

                var fieldNameLowProperty = ComponentProperty.Create(_currentDataField.Subfields.First(j => j.Key == "low"), ExpressionPropertyName);
                _lowFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLowLabel, fieldNameLowProperty);
                _lowFieldName.AccessibleName = "LowNamePanel";

                var fieldNameCloseProperty = ComponentProperty.Create(_currentDataField.Subfields.First(k => k.Key == "close"), ExpressionPropertyName);
                _closeFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldCloseLabel, fieldNameCloseProperty);
                _closeFieldName.AccessibleName = "CloseNamePanel";

                Controls.Add(_highFieldName);
                Controls.Add(_lowFieldName);
                Controls.Add(_closeFieldName);

                ArrangeItems();
            }
        }

        public override void ApplyProperties()
        {
            // All is true for an empty Subfields collection too, so a field with no subfields also
            // clears the plot's values.
            if (_currentDataField.Subfields.All(a => a.Expression == ExpressionInfo.EmptyString))
            {
                ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
            }
        }

        /// <summary>
        /// Places high and low side by side on the first row and close alone on the left of the
        /// second row, each half the width less half the gutter. The panel's height ends at the
        /// close editor's bottom edge.
        /// </summary>
        private void ArrangeItems()
        {
            if (_highFieldName != null)
            {
                var gutter = LayoutUtils.GetGutter(ControlRendering, _highFieldName, _lowFieldName);
                var controlFullWidth = Width / 2 - gutter / 2;

                _highFieldName.Top = 0;
                _highFieldName.Width = controlFullWidth;
                _highFieldName.Height = _highFieldName.GetDesiredSize(Size).Height;

                _lowFieldName.Top = _highFieldName.Top;
                _lowFieldName.Left = controlFullWidth + gutter;
                _lowFieldName.Width = controlFullWidth;
                _lowFieldName.Height = _lowFieldName.GetDesiredSize(Size).Height;

                _closeFieldName.Top = _highFieldName.Bottom;
                _closeFieldName.Width = controlFullWidth;
                _closeFieldName.Height = _closeFieldName.GetDesiredSize(Size).Height;

                Height = _closeFieldName.Bottom;
            }
        }

        /// <summary>
        /// Re-lays out on every resize, since the editor widths depend on the panel's Width.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }
    }
}
