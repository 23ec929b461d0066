/*
 * Shows two labelled expression editors, start and end, bound to the Expression property of the
 * lower and upper subfields of the current data field. They are created only when both keys exist
 * and are then laid out side by side in two equal columns. A field that lacks either key leaves
 * the panel empty. ApplyProperties clears the selected plot's value encodings when every subfield
 * expression is empty, and each resize reruns the layout.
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
    /// Editing Display Gantt charts.
    /// </summary>
    internal class ChartWizardDataFieldRangeEditor : ChartWizardDataFieldEditorBase
    {
        /// <summary>
        /// Both editors are created together, so a null start editor means neither exists.
        /// </summary>
        private TypedValueEditor _startFieldName;
        private TypedValueEditor _endFieldName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider">ServiceProvider</param>
        /// <param name="designer">DvChartDesigner</param>
        public ChartWizardDataFieldRangeEditor(IServiceProvider serviceProvider, DvChartDesigner designer)
            : base(serviceProvider, designer)
        {
            AccessibleName = "DataFieldGanttPanel";
            // Both keys are tested first because First throws when nothing matches.
            if (_currentDataField.Subfields.Any(cc => cc.Key == "lower"))
            {
                if (_currentDataField.Subfields.Any(cd => cd.Key == "upper"))
                {
                    // The start editor edits the lower subfield and the end editor edits the upper
                    // one. The accessible names keep the lower/upper wording.
                    var fieldName = ComponentProperty.Create(_currentDataField.Subfields.First(ce => ce.Key == "lower"), ExpressionPropertyName);
                    _startFieldName = new ARDesign.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RD.ChartWizardFieldStartLabel, fieldName);
                    _startFieldName.AccessibleName = "LowerNamePanel";
                    var endField = ComponentProperty.Create(_currentDataField.Subfields.First(cg => cg.Key == "upper"), ExpressionPropertyName);
                    _endFieldName = new ARDesign.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RD.ChartWizardFieldEndLabel, endField);
                    _endFieldName.AccessibleName = "UpperNamePanel";

                    Controls.Add(_startFieldName);
                    Controls.Add(_endFieldName);

                    ArrangeItems();
                }
            }
        }

        /// <summary>
        /// Apply properties.
        /// </summary>
        public override void ApplyProperties()
        {
            // This is also true when there are no subfields, because All on an empty sequence
            // returns true.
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
            if (_startFieldName != null)
            {
                var gutter = LayoutUtils.GetGutter(ControlRendering, _startFieldName, _endFieldName);
                // With a 300-wide panel and a gutter of 10, each editor is 145 wide and the end
                // editor starts at 155.
                var itemWidth = Width / 2 - gutter / 2;

                _startFieldName.Top = 0;
                _startFieldName.Width = itemWidth;
                _startFieldName.Height = _startFieldName.GetDesiredSize(Size).Height;
                _endFieldName.Top = _startFieldName.Top;
                _endFieldName.Left = itemWidth + gutter;
                _endFieldName.Width = itemWidth;
                _endFieldName.Height = _endFieldName.GetDesiredSize(Size).Height;
                // Both editors share one row, so the panel height is taken from the start editor's
                // bottom.
                Height = _startFieldName.Bottom;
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
