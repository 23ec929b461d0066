/*
 * Hosts a shared reference editor for the given data source as its only child control.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
  internal partial class DataSourceSharedReferencePropertiesEditor : DesignerActionContainer
  {
    public DataSourceSharedReferencePropertiesEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
      : base(serviceProvider)
    {
      // The child uses this container's service provider, not the one passed in directly.
      this._dataSourceSharedReferenceEditor = new DataSourceSharedReferenceEditor(this.ServiceProvider, dataSource);
      this.Controls.Add((System.Windows.Forms.Control) this._dataSourceSharedReferenceEditor);
    }
  }
}
