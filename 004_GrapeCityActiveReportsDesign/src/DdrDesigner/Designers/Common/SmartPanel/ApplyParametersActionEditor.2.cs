/*
 * Shows the parameters of an apply-parameters action as an editable grid that fills the whole
 * panel. The constructor builds the grid over the action's Parameters collection and adds it as
 * the only child control. OnLayout resizes that grid to the client area on every layout pass.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal partial class ApplyParametersActionEditor : LayoutPanel2
    {
        public ApplyParametersActionEditor(IServiceProvider serviceProvider, DesignApplyParametersAction value)
            : base(serviceProvider)
        {
            // The grid edits value.Parameters directly, so rows added or changed here go into that
            // same collection; the title comes from the CommonSmartPanel resources.
            _grid = new DataGridCollectionEditor<global::GrapeCity.ActiveReports.PageReportModel.ApplyParameter, DesignApplyParameter>(serviceProvider, value.Parameters, CommonSmartPanel.ApplyParametersActionEditor_ParametersTitle);
            // The three columns are keyed by the property names Name, Type and Value, and each
            // takes its caption from the resources.
            _grid.AddColumn("Name", CommonSmartPanel.ApplyParametersActionEditor_ParameterName);
            _grid.AddColumn("Type", CommonSmartPanel.ApplyParametersActionEditor_ParameterType);
            _grid.AddColumn("Value", CommonSmartPanel.ApplyParametersActionEditor_ParameterValue);

            Controls.Add(_grid);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            var width = ClientRectangle.Width;
            var height = ClientRectangle.Height;
            // The grid always takes the full client size, so any other control added to this panel
            // would be covered by it.
            _grid.SetBounds(0, 0, width, height);
        }
    }
}
