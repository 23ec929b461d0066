using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using AR=GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Class used in the smart panel designer. This class provides editors for 
	/// the shared reference.
	/// </summary>
	internal class DataSourceSharedReferencePropertiesEditor : DesignerActionContainer
	{
		/// <summary>
		/// Data source associated with this editor instance.
		/// </summary>
		private readonly DataSourceSharedReferenceEditor _dataSourceSharedReferenceEditor;

		/// <summary>
		/// DataSourceSharedReferencePropertiesEditor instance constructor.
		/// </summary>
		/// <param name="serviceProvider"></param>
		/// <param name="dataSource"></param>
		public DataSourceSharedReferencePropertiesEditor(IServiceProvider serviceProvider, AR.PageReportModel.DataSource dataSource)
			: base(serviceProvider)
		{
			// The inner editor builds its own bound reference control. This container only hosts
			// it.
			this._dataSourceSharedReferenceEditor = new DataSourceSharedReferenceEditor(ServiceProvider, dataSource);
			this.Controls.Add(this._dataSourceSharedReferenceEditor);
		}
	}
}
