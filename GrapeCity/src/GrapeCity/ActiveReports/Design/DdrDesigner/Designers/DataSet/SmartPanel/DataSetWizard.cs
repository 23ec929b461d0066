/*
 * Assembles the designer's data set wizard. BuildDataSetWizard finds the data source's provider
 * name, creates a data set when none is passed, and adds pages to a WizardGroup in a fixed order.
 * Pages that the provider (CSV, JSON, XML, Excel) or a nested data set cannot use are skipped.
 * Every page caption is prefixed with the general caption, which is read once in the static
 * constructor. EnsureDataSetDesigner separately attaches a DataSetDesigner to a data set through
 * the designer host, adding the data set to the container when no designer exists yet.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    /// <summary>
    /// This class is responsible for the Dataset's wizard pages creation.
    /// </summary>
    internal static class DataSetWizard
    {
        /// <summary>
        /// General caption cached once at type initialization; GetPageCaption puts it before every
        /// page name.
        /// </summary>
        private static readonly string DataSetGeneralPage;

        static DataSetWizard()
        {
            // Resources for both smart panel types are injected before any caption is read from
            // them.
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(new[] { typeof(DataSetSmartPanel), typeof(CommonSmartPanel) });

            DataSetGeneralPage = DataSetSmartPanel.DataSetGeneralCaption;
        }

        /// <summary>
        /// Builds data set wizard.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="dataSet">The data set.</param>
        /// <param name="dataSource">The data source.</param>
        /// <param name="report">The report.</param>
        /// <returns></returns>
        public static IWizardNavigator BuildDataSetWizard(IServiceProvider serviceProvider, IDataSet dataSet,
            DataSource dataSource, Report report)
        {
            // Computed before EnsureDataSet, which uses it to decide whether a newly created data
            // set takes its fields from the CSV schema.
            var isCsvDataSource = DataSetUtils.IsCsvDataSource(serviceProvider, dataSource);
            // When dataSet is null, a new one is created and bound to dataSource by name, so in
            // that case dataSource must not be null.
            dataSet = EnsureDataSet(dataSet, dataSource, isCsvDataSource, serviceProvider);
            var dataProvider = string.Empty;
            // Without a data source the provider stays the empty string, which matches none of the
            // provider names tested below.
            if (dataSource != null)
            {
                var dataSourceConnectionProperties = dataSource.GetConnectionProperties(serviceProvider.GetService<ResourceLocator>());
                // Shared data sources are resolved through the ResourceLocator service; missing
                // connection properties also leave the provider empty.
                dataProvider = dataSourceConnectionProperties != null ? dataSourceConnectionProperties.DataProvider : string.Empty;
            }

            // Names are compared exactly and case-sensitively here, so only upper-case "JSON",
            // "XML" and "EXCEL" switch pages off.
            bool isChoiceSchemaBylistsPanelSupported = dataProvider == "JSON" || dataProvider == "XML";
            bool isExcelDataProvider = dataProvider == "EXCEL";

            var wizard = new WizardGroup(null, null, serviceProvider);
            // The General page is always first.
            wizard.Steps.Add(new WizardStep(wizard, new DataSetGeneralPage(serviceProvider, dataSet), GetPageCaption(CommonSmartPanel.General), CommonSmartPanel.General, CommonResources.ReportSmartPanelGeneralIconSmall));

            // The Query page needs a data source that is not CSV and a data set that is not
            // nested.
            if (dataSource != null && !isCsvDataSource && !dataSet.IsNested())
            {
                wizard.Steps.Add(new WizardStep(wizard, new DataSetQueryPage(serviceProvider, dataSet, dataSource, report),
                    GetPageCaption(DataSetSmartPanel.DataSetQueryPageCaption), DataSetSmartPanel.DataSetQueryPageCaption, DataSetSmartPanel.Query_16));
            }

            // Left out for JSON, XML and CSV sources; with no data source it is still added.
            if (!isChoiceSchemaBylistsPanelSupported && !isCsvDataSource)
            {
                wizard.Steps.Add(new WizardStep(wizard, new DataSetOptionsPage(serviceProvider, dataSet),
                    GetPageCaption(DataSetSmartPanel.DataSetOptionsPageCaption), DataSetSmartPanel.DataSetOptionsPageCaption, DataSetSmartPanel.DataSetOptions_16));
            }
            var fieldsPage = new DatasetFieldsListPage(serviceProvider, dataSet);
            wizard.Steps.Add(new WizardStep(wizard, fieldsPage,
                GetPageCaption(DataSetSmartPanel.DataSetFieldsPageCaption), DataSetSmartPanel.DataSetFieldsPageCaption, DataSetSmartPanel.Fields_16));

            // Only for a data source that is not JSON, XML, CSV or Excel. Example: a JSON source
            // with a non-nested data set yields General, Query, Fields, Filters; a CSV source
            // yields General, Fields, Filters.
            if (dataSource != null &&
                !isChoiceSchemaBylistsPanelSupported &&
                !isCsvDataSource &&
                !isExcelDataProvider)
            {
                wizard.Steps.Add(new WizardStep(wizard, new DataSetParametersPage(serviceProvider, dataSet),
                    GetPageCaption(DataSetSmartPanel.DataSetParametersPageCaption), DataSetSmartPanel.DataSetParametersPageCaption, CommonResources.ReportSmartPanelParametersIconSmall));
            }

            // The Filters page is always added last.
            var filtersPage = new DataSetFiltersPage(serviceProvider, dataSet);
            wizard.Steps.Add(new WizardStep(wizard, filtersPage,
                GetPageCaption(DataSetSmartPanel.DataSetFiltersPageCaption), DataSetSmartPanel.DataSetFiltersPageCaption, CommonSmartPanel.Filters_16));

            return wizard;
        }

        /// <summary>
        /// Ensures the DataSet desinger.
        /// </summary>
        internal static DataSetDesigner EnsureDataSetDesigner(IServiceProvider serviceProvider, IDataSet dataSet)
        {
            // Returns null when no IDesignerHost service is available.
            var designerHost = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (designerHost == null)
            {
                return null;
            }

            // Registers DataSetDesigner as the designer type for this data set instance through
            // TypeDescriptor, which is where design-time hosts look when they create a designer.
            TypeDescriptor.AddAttributes(dataSet, new DesignerAttribute(typeof(DataSetDesigner)));

            // The cast assumes the data set is an IComponent. An existing designer is reused: the
            // data set takes the designer's site, and the designer is initialized with it again.
            var designer = designerHost.GetDesigner((IComponent)dataSet) as DataSetDesigner;
            if (designer != null)
            {
                dataSet.Site = designer.Site;
                designer.Initialize(dataSet);
            }
            else
            {
                // No designer yet: the data set is added to the IContainer service and the
                // designer is looked up again. Null is returned if that service is missing or the
                // result is not a DataSetDesigner.
                var cont = serviceProvider.GetService(typeof(IContainer)) as IContainer;
                if (cont == null)
                {
                    return null;
                }

                cont.Add(dataSet);
                designer = designerHost.GetDesigner((IComponent)dataSet) as DataSetDesigner;
                if (designer == null)
                {
                    return null;
                }
            }

            return designer;
        }

        private static IDataSet EnsureDataSet(IDataSet dataSet, DataSource dataSource, bool isCsvDataSource,  IServiceProvider serviceProvider)
        {
            if (dataSet == null)
            {
                // A data set that is passed in is returned unchanged; only a new one gets its
                // query pointed at dataSource by name.
                dataSet = new PageReportModel.DataSet { Query = { DataSourceName = dataSource.Name } };
                if (isCsvDataSource)
                {
                    // Only a new data set on a CSV source is pre-filled with fields from the
                    // source's schema.
                    DataSetUtils.AddFieldsInDataSetFromSchema(serviceProvider, dataSet, dataSource);
                }
            }

            return dataSet;
        }

        private static string GetPageCaption(string pageName)
        {
            // Formats the result under the current UI culture; a caption A and page name B give "A
            // - B".
            return string.Format(CultureInfo.CurrentUICulture, "{0} - {1}", DataSetGeneralPage, pageName);
        }
    }
}
