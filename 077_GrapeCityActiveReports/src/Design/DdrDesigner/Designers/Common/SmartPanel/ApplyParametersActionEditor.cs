/*
 * Hosts a data grid that edits the parameters of an apply-parameters action and fills the
 * control's whole client area. The grid is bound to the designer's parameter collection, and its
 * Name, Type and Value columns match the properties each DesignApplyParameter registers.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.Win.Internal;
using static GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
#pragma warning disable CA1303
    internal class ApplyParametersActionEditor : ServiceAwareControl
    {
        private readonly DataGridCollectionEditor<PageReportModel.ApplyParameter, DesignApplyParameter> _grid;

        public ApplyParametersActionEditor(IServiceProvider provider, DesignApplyParametersAction designer)
            : base(provider)
        {
            _grid = new DataGridCollectionEditor<PageReportModel.ApplyParameter, DesignApplyParameter>(provider, designer.Parameters, ApplyParametersActionEditor_ParametersTitle);
            _grid.AddColumn("Name", ApplyParametersActionEditor_ParameterName);
            _grid.AddColumn("Type", ApplyParametersActionEditor_ParameterType);
            _grid.AddColumn("Value", ApplyParametersActionEditor_ParameterValue);
            Controls.Add(_grid);
    }

        protected override void OnLayout(LayoutEventArgs evnt)
        {
            var clientWidth = ClientRectangle.Width;
            var tableHeight = ClientRectangle.Height;
            // Each layout pass stretches the grid over the full client rectangle with no margin.
            _grid.SetBounds(0, 0, clientWidth, tableHeight);
        }    }
}
