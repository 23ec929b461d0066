/*
 * A container that hosts a DataSourceSharedReferenceEditor for the given data source, which lets
 * the shared-reference editing appear inside the smart panel.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.Shared;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal partial class DataSourceSharedReferencePropertiesEditor : DesignerActionContainer
	{
		public DataSourceSharedReferencePropertiesEditor(IServiceProvider provider, PageReportModel.DataSource dataSource)
			: base(provider)
		{
			// The child is given this container's ServiceProvider, so it finds the designer host
			// and report through the same services.
			_dataSourceSharedReferenceEditor = new DataSourceSharedReferenceEditor(ServiceProvider, dataSource);
			Controls.Add(_dataSourceSharedReferenceEditor);
		}
	}
}
