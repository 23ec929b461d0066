/*
 * Assembles smart-panel wizard groups for a report data source. BuildMainSmartPanel resets
 * ConnectionBuilderManager and then creates the main DataSourceWizardGroup.
 * BuildConnectionInformationSmartPanel chooses steps by the connection builder's runtime type.
 * JSON builders get a connection editor, a schema page and a connection-string page. Other
 * builders get an optional type-specific editor, the connection-string page and, when they offer
 * advanced properties, an advanced page. The nested Builder appends each step to one WizardGroup
 * in call order, so call order is wizard order.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// Helps to create ActiveReports specific wizard pages.
    /// </summary>
    internal static class DataSourceSmartPanelBuilder
    {
        public static WizardGroup BuildMainSmartPanel(IServiceProvider serviceProvider,
                                                      PageReportModel.DataSource dataSource,
                                                      DataSourceSmartPanelMode defaultPanelMode)
        {
            ConnectionBuilderManager.Reset();
            return new DataSourceWizardGroup(serviceProvider, dataSource, defaultPanelMode);
        }

        private static Control GetConnectionPropertiesEditor(IConnectionBuilder connBuilder, IServiceProvider serviceProvider, PageReportModel.DataSource dataSource)
        {
            // Dispatch is by runtime type. Any unlisted builder yields null, and the caller then
            // adds no properties step. The XML editor receives null where the JSON path passes its
            // schema page.
            switch (connBuilder)
            {
                case ConnectionBuilders.SqlConnectionBuilder sqlBuilder:
                    return new SqlConnectionEditor(serviceProvider, sqlBuilder, dataSource);
                case ConnectionBuilders.OleDbConnectionBuilder oldeBuilder:
                    return new OleDbConnectionEditor(serviceProvider, oldeBuilder, dataSource);
                case ConnectionBuilders.AnalysisServicesConnectionBuilder asBuilder:
                    return new AnalysisServicesConnectionEditor(serviceProvider, asBuilder);
                case ConnectionBuilders.XmlConnectionBuilder xmlBuilder:
                    return new XmlAndJsonDataProvider.ConnectionEditor(serviceProvider, xmlBuilder, null);
                default:
                    return null;
            }
        }

        public static WizardGroup BuildConnectionInformationSmartPanel(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource, IConnectionBuilder connBuilder)
        {
            var builder = new Builder(serviceProvider, dataSource);
            // JSON is handled before the general switch and returns early, so JSON never gets an
            // advanced-properties page.
            if (connBuilder is XmlAndJsonDataProvider.JsonConnectionBuilder jsonBuilder)
            {
                // The schema page is created first so the connection editor can be given it. It is
                // added as a step only after the editor.
                var pageSetup = new DataSourcePropertiesPage(serviceProvider, dataSource, new XmlAndJsonDataProvider.JsonSchemaEditorPage(serviceProvider, jsonBuilder));

                builder.AddStepControl(new XmlAndJsonDataProvider.ConnectionEditor(serviceProvider, jsonBuilder, pageSetup), DataSourceSmartPanel.JsonConnectionPropertiesPageTitle);
                builder.AddStepPage(pageSetup, DataSourceSmartPanel.DataSourceSchemaPageTitle, DataSourceSmartPanel.ConnectionProperties_16);
                builder.AddStepConnectionString(connBuilder);
                return builder.Group;
            }
            var control = GetConnectionPropertiesEditor(connBuilder, serviceProvider, dataSource);
            if (control != null)
            {
                builder.AddStepControl(control, DataSourceSmartPanel.DataSourceConnectionPropertiesPageTitle);
            }
            builder.AddStepConnectionString(connBuilder);
            var advancedConnBuilder = connBuilder as IAdvancedConnectionBuilder;
            var connTypeDescriptor = connBuilder as BaseCustomTypeDescriptor;
            // Requires that any builder implementing IAdvancedConnectionBuilder is also a
            // BaseCustomTypeDescriptor, because connTypeDescriptor is dereferenced without a null
            // check. An empty advanced property list adds no page.
            if (advancedConnBuilder != null && connTypeDescriptor.GetAdvancedProperties().Length != 0)
            {
                builder.AddStepPage(new DataSourceAdvancedPropertiesPage(serviceProvider, dataSource, advancedConnBuilder), DataSourceSmartPanel.DataSourceAdvancedPropertiesPageTitle, DataSourceSmartPanel.AdvancedConnection_16);
            }
            return builder.Group;
        }

        /// <summary>
        /// Maps the data source's stored DataProvider string to its smart-panel provider type
        /// through a new provider manager.
        /// </summary>
        public static SmartPanelProviderType GetTypeProvider(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource)
        {
            return SmartPanelDataProviderManager.Create(serviceProvider).
                GetSmartPanelProviderType(dataSource.ConnectionProperties.DataProvider);
        }

        private class Builder
        {
            private readonly PageReportModel.DataSource _dataSource;
            public readonly WizardGroup Group;

            public Builder(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource)
            {
                _dataSource = dataSource;
                Group = new WizardGroup(null, null, serviceProvider);
            }

            public void AddStepPage(DataSourcePageBase page, string title, System.Drawing.Bitmap image)
            {
                // Steps are appended, so the order of the Add calls is the order the wizard shows
                // them.
                Group.Steps.Add(new WizardStep(Group, page, title, image));
            }

            /// <summary>
            /// Wraps the control in a DataSourcePropertiesPage with the connection-properties icon.
            /// The page is returned so callers can reference it.
            /// </summary>
            public DataSourcePropertiesPage AddStepControl(Control control, string title)
            {
                var page = new DataSourcePropertiesPage(Group.ServiceProvider, _dataSource, control);
                AddStepPage(page, title, DataSourceSmartPanel.ConnectionProperties_16);
                return page;
            }

            public void AddStepConnectionString(IConnectionBuilder connBuilder)
            {
                AddStepPage(new DataSourceConnectionStringPage(Group.ServiceProvider,_dataSource, connBuilder),  DataSourceSmartPanel.DataSourceConnectionStringPageTitle, DataSourceSmartPanel.Connection_16);
            }
        }
    }
}
