/*
 * Builds the designer's smart-panel wizards for a report data source. The main panel resets
 * ConnectionBuilderManager and wraps the data source in a DataSourceWizardGroup. The
 * connection-information panel works in three steps: it parses the data source's connection
 * settings into a connection builder, picks a view model by the builder's runtime type, and then
 * adds wizard steps in order through the nested Builder. Each view model gets the designer's
 * Update delegate. CSV and JSON view models also get dialog callbacks that open their
 * connection-string editor forms.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using SmartPanels = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSource;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal static class DataSourceSmartPanelBuilder
    {
        public static WizardGroup BuildMainSmartPanel(
            IServiceProvider serviceProvider,PageReportModel.DataSource dataSource,DataSourceSmartPanelMode smartPanelMode)
        {
            // The reset runs on each call, before the wizard group for the new panel is
            // constructed.
            ConnectionBuilderManager.Reset();
            return new DataSourceWizardGroup(serviceProvider, dataSource, smartPanelMode);
        }

        /// <summary>
        /// For each connection type we have separate "connection properties" page.
        /// This method returns corresponding control
        /// </summary>
        private static Control? GetConnectionPropertiesEditor(IConnectionViewModel connectionViewModel, IServiceProvider serviceProvider)
        {
            // Only MS SQL, OLE DB and XML view models get a dedicated properties control. Every
            // other view model gets null, so the caller adds no properties step for it. JSON never
            // reaches this switch, because the caller handles it first.
            switch (connectionViewModel)
            {
                case MsSqlConnectionViewModel sqlVM:
                    return new SqlConnectionEditor(serviceProvider, sqlVM);
                case OleDbConnectionViewModel oleVM:
                    return new OleDbConnectionEditor(serviceProvider, oleVM);
                case XmlConnectionViewModel xmlVM:
                    return new XmlAndJsonDataProvider.XmlConnectionEditor(serviceProvider, xmlVM);
                default:
                    return null;
            }
        }

        public static WizardGroup BuildConnectionInformationSmartPanel(
            IServiceProvider serviceProvider,DataSourceDesigner dataSourceDesigner)
        {
            // The order matters: the builder comes from the data source's connection settings, and
            // the view model wraps that builder. Both must exist before any step can be added.
            var ds = dataSourceDesigner.Component;
            var builder = GetConnectionBuilder(serviceProvider, ds);
            var viewModel = GetConnectionViewModel(serviceProvider, builder, dataSourceDesigner);
            var b = new Builder(serviceProvider, ds);
            // JSON returns early with exactly three steps: connection editor, schema page, then
            // connection string. The advanced-properties check below is never reached for JSON
            // view models.
            if (viewModel is JsonConnectionViewModel jsonViewModel)
            {
                // The schema page is built first but added second. Steps appear in the order of
                // the Add calls, not the order in which the pages are created.
                var page = new DataSourcePropertiesPage(serviceProvider, ds, new XmlAndJsonDataProvider.JsonSchemaEditorPage(serviceProvider, jsonViewModel));
                b.AddStepControl(new JsonConnectionEditor(serviceProvider, jsonViewModel), SmartPanels.JsonConnectionPropertiesPageTitle);
                b.AddStepPage(page, SmartPanels.DataSourceSchemaPageTitle, SmartPanels.ConnectionProperties_16);
                b.AddStepConnectionString(viewModel);
                return b.Group;
            }

            // For non-JSON view models the step order is: the optional provider editor, the
            // connection-string page, and then the optional advanced page.
            var connectionEditor = GetConnectionPropertiesEditor(viewModel, serviceProvider);
            if (connectionEditor != null)
            {
                b.AddStepControl(connectionEditor, SmartPanels.DataSourceConnectionPropertiesPageTitle);
            }
            b.AddStepConnectionString(viewModel);

            // The advanced page is added only when the view model implements the
            // advanced-properties interface and its AdvancedProperties is non-null. Either
            // condition failing skips the step.
            if (viewModel is IConnectionWithAdvancedPropertiesViewModel advPropsVm && advPropsVm.AdvancedProperties != null)
            {
                b.AddStepPage(new DataSourceAdvancedPropertiesPage(serviceProvider, ds, advPropsVm.AdvancedProperties), SmartPanels.DataSourceAdvancedPropertiesPageTitle, SmartPanels.AdvancedConnection_16);
            }
            return b.Group;
        }

        private static IConnectionViewModel GetConnectionViewModel(
            IServiceProvider serviceProvider,IConnectionBuilder builder, DataSourceDesigner dsDesigner)
        {
            // The UI service is resolved once here. The CSV and JSON lambdas capture it and use it
            // later, when their view model invokes the wizard callback.
            var uiService = serviceProvider.GetService<IUIService>();
            // Case order decides the match. Concrete builder types are tested first, then
            // ICredentialsConnectionBuilder before IConnectionBuilderWithKeys, so a builder
            // implementing both gets the credentials view model. Anything unmatched falls through
            // to OtherConnectionViewModel.
            switch (builder)
            {
                case SqlConnectionBuilder sqlBuilder:
                    return new MsSqlConnectionViewModel(sqlBuilder,
                        dsDesigner.Component,new SqlServerBrowserLocal(),dsDesigner.Update);
                case OleDbConnectionBuilder oleDbBuilder:
                    return new OleDbConnectionViewModel(oleBuilder:oleDbBuilder,
                        dataSource:dsDesigner.Component, browser:new OleDbBrowser(),
                        updateReport: dsDesigner.Update);
                case CsvConnectionBuilder csvBuilder:
                    return new CsvConnectionViewModel(cb:csvBuilder, dataSource: dsDesigner.Component,updateReport:dsDesigner.Update,
                        wizard: (cs, rl) => RunCsvWizard(uiService, cs, rl));
                case JsonConnectionBuilder jsonBuilder:
                    // The JSON view model also gets a function that resolves named data resources
                    // to streams.
                    return new JsonConnectionViewModel(jsonBuilder, dsDesigner.Component,dsDesigner.Update,(cs,rl)=>RunJsonWizard(uiService, cs, rl), InitLocateDataSource(serviceProvider));
                case XmlConnectionBuilder xmlBuilder:
                    return new XmlConnectionViewModel(xmlBuilder, dsDesigner.Component,dsDesigner.Update);
                case ICredentialsConnectionBuilder credentialsConnectionBuilder:
                    return new ConnectionWithCredentialsViewModel(credentialsConnectionBuilder, dsDesigner.Component, dsDesigner.Update);
                case IConnectionBuilderWithKeys connectionBuilderWithKeys:
                    return new BaseConnectionViewModel(connectionBuilderWithKeys, dsDesigner.Component, dsDesigner.Update);
                default:
                    return new OtherConnectionViewModel(builder, dsDesigner.Component, dsDesigner.Update);
            }
        }

        private static Func<GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs, System.IO.Stream?> InitLocateDataSource(IServiceProvider serviceProvider)
        {
            // The locator is resolved once from the services, falling back to a
            // DefaultResourceLocator. The returned closure then captures it for every lookup.
            var resourceLocator = serviceProvider.GetService<GrapeCity.ActiveReports.ResourceLocator>()
                                    ?? new GrapeCity.ActiveReports.DefaultResourceLocator();

            return lds =>
            {
                // A null or empty name returns a null stream without querying the locator. For
                // example, a name of "" yields null.
                if (!string.IsNullOrEmpty(lds.Name))
                {
                    // The name is looked up as a Data-type resource, and the Value of the
                    // locator's result is returned as the stream.
                    GrapeCity.ActiveReports.ResourceInfo resInfo = new GrapeCity.ActiveReports.ResourceInfo(lds.Name, GrapeCity.ActiveReports.ResourceType.Data);
                    return resourceLocator.GetResource(resInfo).Value;
                }
                return null;
            };
        }

        private static WizardResult RunCsvWizard(IUIService uiService,string connectionString,GrapeCity.ActiveReports.ResourceLocator resourceLocator)
        {
            var frm = new CsvConnectionStringEditorForm(connectionString, resourceLocator);
            // Only DialogResult.OK produces a result carrying the form's edited connection string.
            // Any other dialog result yields WizardResult.Cancel.
            return uiService.ShowDialog(frm) == DialogResult.OK
                ? WizardResult.OkResult(frm.ConnectionString)
                : WizardResult.Cancel;
        }

        private static WizardResult RunJsonWizard(IUIService uiService, string connectionString, GrapeCity.ActiveReports.ResourceLocator resourceLocator)
        {
            // Same flow as the CSV wizard, using the JSON connection-string form.
            var frm = new JsonConnectionStringEditorForm(connectionString, resourceLocator);
            return uiService.ShowDialog(frm) == DialogResult.OK
                ? WizardResult.OkResult(frm.ConnectionString)
                : WizardResult.Cancel;
        }

        private static IConnectionBuilder GetConnectionBuilder(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource)
        {
            // Only a Custom connect-string type passes its actual string to the manager. Any other
            // type passes ExpressionInfo.EmptyString, so the builder is created from the data
            // provider name and an empty string.
            return ConnectionBuilderManager.Create(
                serviceProvider,
                dataSource.ConnectionProperties.ConnectStringType == PageReportModel.ConnectStringType.Custom
                    ? dataSource.ConnectionProperties.ConnectString :
                    GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
                dataSource.ConnectionProperties.DataProvider).ConnectionBuilder;
        }

        /// <summary>
        /// A new SmartPanelDataProviderManager is created on each call. It maps the data source's
        /// provider name to a panel provider type.
        /// </summary>
        public static SmartPanelProviderType GetTypeProvider(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource)
        {
            var spdpm = SmartPanelDataProviderManager.Create(serviceProvider);
            return spdpm.GetSmartPanelProviderType(dataSource.ConnectionProperties.DataProvider);
        }

        /// <summary>
        /// Adapts the synchronous SqlServerBrowser database lookup to the task-based
        /// ISqlServerBrowser interface that the MS SQL view model expects.
        /// </summary>
        private class SqlServerBrowserLocal : ISqlServerBrowser
        {
            public System.Threading.Tasks.Task<string[]> GetDbNames(
                string server,SqlServerBrowser.AuthenticationMode authenticationMode,
                string user,string password, System.Threading.CancellationToken token)
            {
                // Task.Run moves the blocking lookup onto the thread pool, so the caller can await
                // it. The cancellation token is passed through to GetDatabaseNames.
                return System.Threading.Tasks.Task.Run(() =>
                    SqlServerBrowser.GetDatabaseNames(server, authenticationMode, user, password, token));
            }
        }

        /// <summary>
        /// Builds one WizardGroup step by step. Each Add method appends to Group.Steps, so the
        /// wizard shows pages in call order.
        /// </summary>
        private class Builder
        {
            #region Fields
            public readonly WizardGroup Group;
            private readonly PageReportModel.DataSource _dataSource;
            #endregion

            public Builder(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource)
            {
                _dataSource = dataSource;
                Group = new WizardGroup(null, null, serviceProvider);
            }

            public void AddStepPage(DataSourcePageBase page, string title, Bitmap icon)
            {
                Group.Steps.Add(new WizardStep(Group, page, title, icon));
            }

            /// <summary>
            /// Wraps any control in a DataSourcePropertiesPage bound to this builder's data source,
            /// always with the connection-properties icon. It returns the created page.
            /// </summary>
            public DataSourcePropertiesPage AddStepControl(Control control, string title)
            {
                var page = new DataSourcePropertiesPage(Group.ServiceProvider, _dataSource, control);
                AddStepPage(page, title, SmartPanels.ConnectionProperties_16);
                return page;
            }

            /// <summary>
            /// The connection-string page is built from the view model rather than from the data
            /// source, so it reflects the state of that view model.
            /// </summary>
            public void AddStepConnectionString(IConnectionViewModel viewModel)
            {
                AddStepPage(new DataSourceConnectionStringPage(Group.ServiceProvider, viewModel),
                    SmartPanels.DataSourceConnectionStringPageTitle,
                    SmartPanels.Connection_16);
            }
        }
    }
}
