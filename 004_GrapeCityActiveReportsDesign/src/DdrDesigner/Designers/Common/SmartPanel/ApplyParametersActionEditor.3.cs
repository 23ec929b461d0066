/*
 * Shows an apply-parameters action's parameters as an editable grid with name, type and value
 * columns. The constructor binds the grid to the action's Parameters collection once, and each
 * layout pass sizes it to the panel.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Windows.Forms;
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
	internal partial class ApplyParametersActionEditor:LayoutContainerPanel
	{
		public ApplyParametersActionEditor(IServiceProvider serviceProvider, DesignApplyParametersAction applyParametersAction)
			: base(serviceProvider)
		{
			_grid = new DataGridCollectionEditor<ApplyParameter, DesignApplyParameter>(serviceProvider, applyParametersAction.Parameters, CommonSmartPanel.ApplyParametersActionEditor_ParametersTitle);
			_grid.AddColumn("Name", CommonSmartPanel.ApplyParametersActionEditor_ParameterName);
			_grid.AddColumn("Type", CommonSmartPanel.ApplyParametersActionEditor_ParameterType);
			_grid.AddColumn("Value", CommonSmartPanel.ApplyParametersActionEditor_ParameterValue);
			Controls.Add(_grid);
		}
		
		protected override void OnLayout(LayoutEventArgs levent)
		{
			int width = ClientRectangle.Width;
			int height = ClientRectangle.Height;

			// Stretches the grid over the whole client rectangle, so the panel's own size decides
			// how much of the grid is visible.
			_grid.SetBounds(0, 0, width, height);

		}
		

	}
}
