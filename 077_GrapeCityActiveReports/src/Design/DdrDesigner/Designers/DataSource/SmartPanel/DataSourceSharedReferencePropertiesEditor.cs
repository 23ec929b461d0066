/*
 * Hosts one DataSourceSharedReferenceEditor for the given data source as the only child of a
 * DesignerActionContainer.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal class DataSourceSharedReferencePropertiesEditor : DesignerActionContainer
    {
        private readonly DataSourceSharedReferenceEditor _dataSourceSharedReferenceEditor;

        public DataSourceSharedReferencePropertiesEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource) :
            base(serviceProvider)
        {
            // The child receives this container's ServiceProvider property, not the constructor
            // argument directly.
            _dataSourceSharedReferenceEditor = new DataSourceSharedReferenceEditor(ServiceProvider, dataSource);
            Controls.Add(_dataSourceSharedReferenceEditor);
        }
    }
}
