/*
 * Builds the smart-panel wizard groups for a page-report data source. The main panel resets
 * ConnectionBuilderManager and then creates a DataSourceWizardGroup. The connection panel derives
 * a connection builder from the data source's connect string and provider, maps that builder to a
 * connection view model, and adds wizard steps in order. JSON sources get an editor page, a schema
 * page and a connection-string page. Other sources get an optional type-specific editor page, the
 * connection-string page, and an advanced-properties page when the view model exposes advanced
 * properties. CSV and JSON view models receive callbacks that open modal editor forms.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing;
using System.Windows.Forms;
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal static class DataSourceSmartPanelBuilder
    {
        public static WizardGroup BuildMainSmartPanel(IServiceProvider serviceProvider,
            GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, DataSourceSmartPanelMode mode)
        {
            ConnectionBuilderManager.Reset();
            return new DataSourceWizardGroup(serviceProvider, dataSource, mode);
        }

        /// <summary>
        /// Only SQL Server, OLE DB and XML view models have a dedicated editor here. Every other
        /// view model yields null, and the caller then skips the editor step.
        /// </summary>
        private static Control GetConnectionPropertiesEditor(IConnectionViewModel viewModel, IServiceProvider serviceProvider)
        {
            switch (viewModel)
            {
                case MsSqlConnectionViewModel sqlConnection:
                    return new SqlConnectionEditor(serviceProvider, sqlConnection);
                case OleDbConnectionViewModel oleDbConnection:
                    return new OleDbConnectionEditor(serviceProvider, oleDbConnection);
                case XmlConnectionViewModel xmlConnection:
                    return new XmlAndJsonDataProvider.XmlConnectionEditor(serviceProvider, xmlConnection);
                default:
                    return null;
            }
        }

        public static WizardGroup BuildConnectionInformationSmartPanel(IServiceProvider serviceProvider, DataSourceDesigner designer)
        {
            var dataSource = designer.Component;
            // The builder must be created first, because the view model type is chosen from the
            // builder's runtime type.
            var connectionBuilder = GetConnectionBuilder(serviceProvider, dataSource);
            var connectionViewModel = GetConnectionViewModel(serviceProvider, connectionBuilder, designer);
            var builder = new Builder(serviceProvider, dataSource);

            // JSON returns early, so it never receives the generic editor or the
            // advanced-properties step. Its steps are the connection editor, then the schema page,
            // then the connection string.
            if (connectionViewModel is JsonConnectionViewModel jsonConnectionViewModel)
            {
                var jsonSchemaEditor = new JsonSchemaEditorPage(serviceProvider, jsonConnectionViewModel);
                var schemeEditorPage = new DataSourcePropertiesPage(serviceProvider, dataSource, jsonSchemaEditor);

                builder.AddStepControl(new JsonConnectionEditor(serviceProvider, jsonConnectionViewModel),
                    DataSourceSmartPanel.JsonConnectionPropertiesPageTitle);
                builder.AddStepPage(schemeEditorPage, DataSourceSmartPanel.DataSourceSchemaPageTitle, DataSourceSmartPanel.ConnectionProperties_16);
                builder.AddStepConnectionString(connectionViewModel);

                return builder.Group;
            }

            var connectionEditor = GetConnectionPropertiesEditor(connectionViewModel, serviceProvider);
            if (connectionEditor != null)
            {
                builder.AddStepControl(connectionEditor, DataSourceSmartPanel.DataSourceConnectionPropertiesPageTitle);
            }
            builder.AddStepConnectionString(connectionViewModel);
            // The property pattern matches only when AdvancedProperties is non-null, so a view
            // model with null advanced properties gets no extra page.
            if (connectionViewModel is IConnectionWithAdvancedPropertiesViewModel { AdvancedProperties: { } advancedProperties })
            {
                builder.AddStepPage(new DataSourceAdvancedPropertiesPage(serviceProvider, dataSource, advancedProperties), DataSourceSmartPanel.DataSourceAdvancedPropertiesPageTitle, DataSourceSmartPanel.AdvancedConnection_16);
            }

            return builder.Group;
        }

        private static IConnectionViewModel GetConnectionViewModel(IServiceProvider serviceProvider, IConnectionBuilder builder, DataSourceDesigner designer)
        {
            // The first matching case wins. Concrete builder types are tested before the
            // interfaces, and a builder implementing both ICredentialsConnectionBuilder and
            // IConnectionBuilderWithKeys gets the credentials view model; anything unmatched falls
            // to OtherConnectionViewModel.
            switch (builder)
            {
                case SqlConnectionBuilder sqlBuilder:
                    return new MsSqlConnectionViewModel(sqlBuilder, designer.Component, new SqlServerBrowserLocal(), designer.Update);
                case OleDbConnectionBuilder oleDbBuilder:
                    return new OleDbConnectionViewModel(oleDbBuilder, designer.Component, new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.Services.OleDbBrowser(), designer.Update);
                case CsvConnectionBuilder csvConnectionBuilder:
                    return new CsvConnectionViewModel(csvConnectionBuilder, designer.Component, designer.Update, RunCsvWizard);
                case JsonConnectionBuilder jsonConnectionBuilder:
                    return new JsonConnectionViewModel(jsonConnectionBuilder, designer.Component, designer.Update, RunJsonWizard, GetResourceFn(serviceProvider));
                case XmlConnectionBuilder xmlConnectionBuilder:
                    return new XmlConnectionViewModel(xmlConnectionBuilder, designer.Component, designer.Update);
                case ICredentialsConnectionBuilder credentialsConnectionBuilder:
                    return new ConnectionWithCredentialsViewModel(credentialsConnectionBuilder, designer.Component, designer.Update);
                case IConnectionBuilderWithKeys builderWithKeys:
                    return new BaseConnectionViewModel(builderWithKeys, designer.Component, designer.Update);
                default:
                    return new OtherConnectionViewModel(builder, designer.Component, designer.Update);
            }
        }

        private static Func<string, Stream> GetResourceFn(IServiceProvider serviceProvider)
        {
            // Falls back to DefaultResourceLocator when no ResourceLocator service is registered.
            // The returned function resolves each URI as a data file and returns the stream held
            // in the result's Value.
            var resourceLocator = serviceProvider.GetService<ResourceLocator>() ?? new DefaultResourceLocator();
            return uri => resourceLocator.GetResource(new ResourceInfo(uri, ResourceType.DataFile)).Value;
        }

        /// <summary>
        /// Opens the CSV connection-string form modally; only an OK result carries the edited
        /// connection string, and any other dialog result becomes WizardResult.Cancel.
        /// </summary>
        private static WizardResult RunCsvWizard(string file, ResourceLocator resourceLocator)
        {
            var commandWizard = new Design.Controls.CsvDataSourceEditor.CsvConnectionStringEditorForm(file, resourceLocator);
            if(commandWizard.ShowDialog() == DialogResult.OK)
            {
                return WizardResult.OkResult(commandWizard.ConnectionString);
            }

            return WizardResult.Cancel;
        }

        /// <summary>
        /// Same flow as RunCsvWizard, using the JSON connection-string form.
        /// </summary>
        private static WizardResult RunJsonWizard(string file, ResourceLocator resourceLocator)
        {
            var commandWizard = new Design.Controls.JsonDataSourceEditor.JsonConnectionStringEditorForm(file, resourceLocator);
            if(commandWizard.ShowDialog() == DialogResult.OK)
            {
                return WizardResult.OkResult(commandWizard.ConnectionString);
            }

            return WizardResult.Cancel;
        }

        private static IConnectionBuilder GetConnectionBuilder(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
        {
            // The stored connect string is passed only when its type is Expression; for any other
            // type the builder is created from an empty expression string.
            var connectString = dataSource.ConnectionProperties.ConnectStringType == DataSourceConnectStringType.Expression
                ? dataSource.ConnectionProperties.ConnectString
                : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
            
            var commonData = ConnectionBuilderManager.Create(serviceProvider, connectString, dataSource.ConnectionProperties.DataProvider);
            return commonData.ConnectionBuilder;
        }

        /// <summary>
        /// Maps the data source's stored provider name to a smart-panel provider type through a
        /// newly created manager.
        /// </summary>
        public static SmartPanelProviderType GetTypeProvider(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
        {
            var providerManager = SmartPanelDataProviderManager.Create(serviceProvider);
            return providerManager.GetSmartPanelProviderType(dataSource.ConnectionProperties.DataProvider);
        }

        private sealed class SqlServerBrowserLocal : ISqlServerBrowser
        {
            public Task<string[]> GetDbNames(string server, SqlServerBrowser.AuthenticationMode authenticationMode, string user, string password, CancellationToken token)
            {
                // Runs the blocking database-name lookup on the thread pool and passes the
                // cancellation token through to it.
                return Task.Run(() => SqlServerBrowser.GetDatabaseNames(server, authenticationMode, user, password, token));
            }
        }

        /// <summary>
        /// Collects wizard steps for one group; each Add call appends to Group.Steps, so steps keep
        /// the order of the calls.
        /// </summary>
        private class Builder
        {
            private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;
            public readonly WizardGroup Group;
            public Builder(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
            {
                _dataSource = dataSource;
                Group = new WizardGroup(null, null, serviceProvider);
            }

            public void AddStepPage(DataSourcePageBase dataSourcePage, string name, Bitmap step) => Group.Steps.Add(new WizardStep(Group, dataSourcePage, name, step));

            /// <summary>
            /// Wraps any control in a DataSourcePropertiesPage with the connection-properties icon
            /// and returns that page; the callers here ignore the returned value.
            /// </summary>
            public DataSourcePropertiesPage AddStepControl(Control content, string name)
            {
                var sqlConnectionEditorPage = new DataSourcePropertiesPage(Group.ServiceProvider, _dataSource, content);
                AddStepPage(sqlConnectionEditorPage, name, DataSourceSmartPanel.ConnectionProperties_16);
                return sqlConnectionEditorPage;
            }

            /// <summary>
            /// Appends the connection-string page for the given view model, using the connection
            /// icon.
            /// </summary>
            public void AddStepConnectionString(IConnectionViewModel connectionViewModel)
            {
                var connectionStringPage = new DataSourceConnectionStringPage(Group.ServiceProvider, connectionViewModel);
                AddStepPage(connectionStringPage, DataSourceSmartPanel.DataSourceConnectionStringPageTitle, DataSourceSmartPanel.Connection_16);
            }
        }
    }
}
