/*
 * Smart-panel page for an apply-parameters action. It hosts one grid editor bound to the
 * designer's Parameters collection, with Name, Type and Value columns, and keeps that grid filling
 * the whole panel.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal class ApplyParametersActionEditor : LayoutContainerPanel
    {
        private readonly DataGridCollectionEditor<PageReportModel.ApplyParameter, DesignApplyParameter> _grid;

        public ApplyParametersActionEditor(IServiceProvider serviceProvider, DesignApplyParametersAction designer)
            : base(serviceProvider)
        {
            _grid = new DataGridCollectionEditor<PageReportModel.ApplyParameter, DesignApplyParameter>(
                serviceProvider, designer.Parameters,
                CommonSmartPanel.ApplyParametersActionEditor_ParametersTitle);

            // The first argument names the row designer's property shown in the column, and the
            // second is its localized header.
            _grid.AddColumn("Name", CommonSmartPanel.ApplyParametersActionEditor_ParameterName);
            _grid.AddColumn("Type", CommonSmartPanel.ApplyParametersActionEditor_ParameterType);
            _grid.AddColumn("Value", CommonSmartPanel.ApplyParametersActionEditor_ParameterValue);

            Controls.Add(_grid);
        }

        /// <summary>
        /// Lays out the grid itself instead of calling the base. The grid always gets the full
        /// client area, so a 300×200 panel gives a grid at (0,0) of 300×200.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            var w = ClientRectangle.Width;
            var h = ClientRectangle.Height;

            _grid.SetBounds(0, 0, w, h);
        }
    }
}
