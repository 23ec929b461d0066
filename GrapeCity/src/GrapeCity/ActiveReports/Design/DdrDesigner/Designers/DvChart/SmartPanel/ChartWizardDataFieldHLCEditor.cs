/*
 * Shows one labelled expression editor for each of the high, low and close subfields of the
 * current data field. Each editor is bound to that subfield's Expression property, so edits go
 * straight to the subfield. The editors are built only when all three keys exist; otherwise the
 * panel stays empty and the layout step does nothing. ArrangeItems puts high and low side by side
 * with close under high, and runs again on every resize. ApplyProperties clears the selected
 * plot's value encodings once every subfield expression is empty.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.Enterprise.Data.Expressions;
using ARDesign = GrapeCity.ActiveReports.Design;
using RD = GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Editing Display HLC charts.
    /// </summary>
    internal class ChartWizardDataFieldHLCEditor : ChartWizardDataFieldEditorBase
    {
        /// <summary>
        /// These stay null unless the constructor found all three subfields. ArrangeItems tests
        /// only the high editor because all three are set together.
        /// </summary>
        private TypedValueEditor _highFieldName;
        private TypedValueEditor _lowFieldName;
        private TypedValueEditor _closeFieldName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider">ServiceProvider</param>
        /// <param name="designer">DvChartDesigner</param>
        public ChartWizardDataFieldHLCEditor(IServiceProvider serviceProvider, DvChartDesigner designer)
            : base(serviceProvider, designer)
        {
            AccessibleName = "DataFieldHLCPanel";
            // Each key is checked before First is called, since First throws when no subfield
            // matches.
            if (_currentDataField.Subfields.Any(cd => cd.Key == "high"))
            {
                if (_currentDataField.Subfields.Any(ce => ce.Key == "low"))
                {
                    if (_currentDataField.Subfields.Any(cg => cg.Key == "close"))
                    {
                        // ComponentProperty.Create binds the editor to the subfield's Expression
                        // property, so the editor reads and writes that subfield directly.
                        var highField = ComponentProperty.Create(_currentDataField.Subfields.First(ch => ch.Key == "high"), ExpressionPropertyName);
                        _highFieldName = new ARDesign.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RD.ChartWizardFieldHighLabel, highField);
                        _highFieldName.AccessibleName = "HighNamePanel";
                        var lowField = ComponentProperty.Create(_currentDataField.Subfields.First(ci => ci.Key == "low"), ExpressionPropertyName);
                        _lowFieldName = new ARDesign.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RD.ChartWizardFieldLowLabel, lowField);
                        _lowFieldName.AccessibleName = "LowNamePanel";
                        var closeField = ComponentProperty.Create(_currentDataField.Subfields.First(cp => cp.Key == "close"), ExpressionPropertyName);
                        _closeFieldName = new ARDesign.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RD.ChartWizardFieldCloseLabel, closeField);
                        _closeFieldName.AccessibleName = "CloseNamePanel";

                        Controls.Add(_highFieldName);
                        Controls.Add(_lowFieldName);
                        Controls.Add(_closeFieldName);

                        ArrangeItems();
                    }
                }
            }
        }

        /// <summary>
        /// Apply properties.
        /// </summary>
        public override void ApplyProperties()
        {
            // All returns true on an empty sequence, so a field with no subfields also clears the
            // encodings.
            if (_currentDataField.Subfields.All(a => a.Expression == ExpressionInfo.EmptyString))
            {
                ChartDesigner.SelectedPlot.Encodings.Values.ClearWithNotify();
            }
        }

        /// <summary>
        /// Rearranges the layout of the items.
        /// </summary>
        private void ArrangeItems()
        {
            if (_highFieldName != null)
            {
                var gutter = LayoutUtils.GetGutter(ControlRendering, _highFieldName, _lowFieldName);
                // The width is split into two equal columns around the gutter using integer
                // arithmetic. With Width 300 and a gutter of 10, each editor is 145 wide and the
                // low editor starts at 155.
                var itemWidth = Width / 2 - gutter / 2;

                _highFieldName.Top = 0;
                _highFieldName.Width = itemWidth;
                _highFieldName.Height = _highFieldName.GetDesiredSize(Size).Height;
                _lowFieldName.Top = _highFieldName.Top;
                _lowFieldName.Left = itemWidth + gutter;
                _lowFieldName.Width = itemWidth;
                _lowFieldName.Height = _lowFieldName.GetDesiredSize(Size).Height;
                // Close goes on a second row under high. Its Left is not set here.
                _closeFieldName.Top = _highFieldName.Bottom;
                _closeFieldName.Width = itemWidth;
                _closeFieldName.Height = _closeFieldName.GetDesiredSize(Size).Height;
                // The panel height follows its content and ends at the bottom of the close editor.
                Height = _closeFieldName.Bottom;
            }
        }
        
        /// <summary>
        /// Resizing recomputes the columns so the editors follow the panel width.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }
    }
}
