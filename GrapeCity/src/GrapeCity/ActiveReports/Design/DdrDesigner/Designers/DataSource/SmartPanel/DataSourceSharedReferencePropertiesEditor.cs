/*
 * Hosts a single DataSourceSharedReferenceEditor for the given data source. The container uses the
 * base constructor's default arguments and adds no layout or behaviour of its own.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal class DataSourceSharedReferencePropertiesEditor : DesignerActionContainer
    {
        private readonly DataSourceSharedReferenceEditor _dataSourceSharedReferenceEditor;
        public DataSourceSharedReferencePropertiesEditor(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource) : base(serviceProvider)
        {
            _dataSourceSharedReferenceEditor = new DataSourceSharedReferenceEditor(ServiceProvider, dataSource);
            Controls.Add(_dataSourceSharedReferenceEditor);
        }
    }
}
