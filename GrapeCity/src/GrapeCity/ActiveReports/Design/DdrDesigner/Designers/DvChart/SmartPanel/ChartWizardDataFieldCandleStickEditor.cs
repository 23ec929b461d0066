/*
 * Builds the candlestick data-field panel of the chart wizard. The base constructor first makes
 * sure the selected plot has a first value encoding. This constructor then creates four expression
 * editors bound to that encoding's "high", "low", "open" and "close" subfields, but only when all
 * four keys are present. ArrangeItems lays the editors out as a two-by-two grid, with high and low
 * on the top row and open and close below, and sizes the panel to fit. It runs once after
 * construction and again on every resize. ApplyProperties clears the plot's value encodings when
 * every subfield expression is still empty.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartWizardDataFieldCandleStickEditor : ChartWizardDataFieldEditorBase
    {
        /// <summary>
        /// These four fields are either all set together or all left null, so ArrangeItems tests
        /// only _highFieldName before touching the other three.
        /// </summary>
        TypedValueEditor _highFieldName;
        TypedValueEditor _lowFieldName;
        TypedValueEditor _openFieldName;
        TypedValueEditor _closeFieldName;

        public ChartWizardDataFieldCandleStickEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner)
        {
            AccessibleName = "DataFieldCandleStickPanel";
            // The nested checks require all four keys. If any one is missing, no editor is created
            // and the panel keeps no child controls. Because Any has confirmed each key, the First
            // calls below cannot throw for want of a match.
            if (_currentDataField.Subfields.Any(ce => ce.Key == "high"))
            {
                if (_currentDataField.Subfields.Any(cg => cg.Key == "low"))
                {
                    if (_currentDataField.Subfields.Any(ch => ch.Key == "open"))
                    {
                        if (_currentDataField.Subfields.Any(ci => ci.Key == "close"))
                        {
                            // Each editor edits the property named by ExpressionPropertyName on
                            // its own subfield, with the label drawn above the input.
                            var highProp = ComponentProperty.Create(_currentDataField.Subfields.First(cp => cp.Key == "high"), ExpressionPropertyName);
                            _highFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                                DvChartSmartPanel.ChartWizardFieldHighLabel, highProp);
                            _highFieldName.AccessibleName = "HighNamePanel";

                            var lowProp = ComponentProperty.Create(_currentDataField.Subfields.First(cr => cr.Key == "low"), ExpressionPropertyName);
                            _lowFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                                DvChartSmartPanel.ChartWizardFieldLowLabel, lowProp);
                            _lowFieldName.AccessibleName = "LowNamePanel";

                            var openProp = ComponentProperty.Create(_currentDataField.Subfields.First(cs => cs.Key == "open"), ExpressionPropertyName);
                            _openFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                                DvChartSmartPanel.ChartWizardFieldOpenLabel, openProp);
                            _openFieldName.AccessibleName = "OpenNamePanel";

                            var closeProp = ComponentProperty.Create(_currentDataField.Subfields.First(cx => cx.Key == "close"), ExpressionPropertyName);
                            _closeFieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                                DvChartSmartPanel.ChartWizardFieldCloseLabel, closeProp);
                            _closeFieldName.AccessibleName = "CloseNamePanel";

                            Controls.Add(_highFieldName);
                            Controls.Add(_lowFieldName);
                            Controls.Add(_openFieldName);
                            Controls.Add(_closeFieldName);
                            // This first layout runs once the four controls exist; later layouts
                            // come from OnResize.
                            ArrangeItems();
                        }
                    }
                }
            }
        }

        public override void ApplyProperties()
        {
            // All returns true for an empty Subfields collection, so an encoding with no subfields
            // also leads to the clear below. An encoding left blank, such as the one the base
            // constructor adds when the plot had none, is therefore not kept.
            if (_currentDataField.Subfields.All(subfield => subfield.Expression == ExpressionInfo.EmptyString))
            {
                // This clears the whole Values collection, not only the first encoding that the
                // panel edits.
                ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
            }
        }

        private void ArrangeItems()
        {
            if (_highFieldName != null)
            {
                // Integer division splits the width around the gutter. For example, with Width 301
                // and a gutter of 9, halfWidth is 150 - 4 = 146, the right column starts at 155,
                // and it ends at 301.
                int gutterSize = LayoutUtils.GetGutter(ControlRendering, _highFieldName, _lowFieldName);
                int halfWidth = Width / 2 - gutterSize / 2;

                _highFieldName.Top = 0;
                _highFieldName.Width = halfWidth;
                _highFieldName.Height = _highFieldName.GetDesiredSize(Size).Height;

                _lowFieldName.Top = _highFieldName.Top;
                _lowFieldName.Left = halfWidth + gutterSize;
                _lowFieldName.Width = halfWidth;
                _lowFieldName.Height = _lowFieldName.GetDesiredSize(Size).Height;

                // The second row starts at the bottom of the high editor only; the low editor's
                // height is not consulted.
                _openFieldName.Top = _highFieldName.Bottom;
                _openFieldName.Width = halfWidth;
                _openFieldName.Height = _openFieldName.GetDesiredSize(Size).Height;

                _closeFieldName.Top = _openFieldName.Top;
                _closeFieldName.Left = _lowFieldName.Left;
                _closeFieldName.Width = halfWidth;
                _closeFieldName.Height = _closeFieldName.GetDesiredSize(Size).Height;

                // Setting Height raises Resize and so calls ArrangeItems again. The second pass
                // computes the same height, so the cycle stops after one repeat.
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
