/*
 * Builds the wizard for editing a report data set and picks its pages by data source kind.
 * BuildDataSetWizard first makes sure a data set exists, then reads the data source's provider
 * name. It then adds pages to a WizardGroup in a fixed order: General, Query, Options, Fields,
 * Parameters, Filters. Some of those pages are dropped for CSV, XML, JSON or Excel sources, for
 * nested data sets, or when no data source is given. EnsureDataSetDesigner separately finds or
 * creates the DataSetDesigner that the designer host links to a data set.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    /// <summary>
    /// Contains methods for constructing DataSet Designer for Winforms, based on the provided data source.
    /// </summary>
    internal static class DataSetSmartPanelBuilder
    {
        /// <summary>
        /// Prefix shared by every page caption built in GetPageCaption; it is set once in the
        /// static constructor.
        /// </summary>
        private static readonly string DataSetGeneralPage;

        static DataSetSmartPanelBuilder()
        {
            // The resource types must be injected before any caption is read from them, so this
            // call comes before the assignment below.
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(
                new Type[] { typeof(Resources.SmartPanels.DataSet), typeof(Resources.SmartPanels.Common) });
            DataSetGeneralPage = Resources.SmartPanels.DataSet.DataSetGeneralCaption;
        }

        /// <summary>
        /// Build associated wizard steps for DataSet designer.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="dataSet">Associated DataSet.</param>
        /// <param name="dataSource">Associated DataSource.</param>
        /// <param name="report">Specified report.</param>
        /// <returns>An object containing both the wizard steps, and the navigation links.</returns>
        public static IWizardNavigator BuildDataSetWizard(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSet dataSet, DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Report report)
        {
            // CSV detection happens before EnsureDataSet, because a newly created CSV data set
            // gets its fields filled from the source schema.
            var isCsv = DataSetUtils.IsCsvDataSource(serviceProvider, dataSource);
            dataSet = EnsureDataSet(dataSet, dataSource, isCsv, serviceProvider);
            // With no data source, or with connection properties that resolve to null, the
            // provider stays empty and none of the XML, JSON or Excel flags below becomes true.
            var provider = string.Empty;
            if (dataSource != null)
            {
                var connectionProperties = dataSource.GetConnectionProperties(serviceProvider);
                provider = connectionProperties?.DataProvider ?? string.Empty;
            }
            // Plain string equality, so it is case-sensitive: a provider named "xml" does not
            // match and the source is treated as a generic one.
            var isXml = provider == "XML";
            var isJson = provider == "JSON";
            var isExcel = provider == "EXCEL";
            var wizardGroup = new WizardGroup(null, null, serviceProvider);
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new DataSetGeneralPage(serviceProvider, dataSet), 
                                                 GetPageCaption(Resources.SmartPanels.Common.General), 
                                                 Resources.SmartPanels.Common.General,
                                                 Resources.SmartPanels.Common.ReportSmartPanelGeneralIconSmall));
            // The Query page needs a real, non-CSV data source, and it is left out for nested data
            // sets.
            if (dataSource != null && !isCsv && !dataSet.IsNested())
            {
                wizardGroup.Steps.Add(new WizardStep(wizardGroup, new DataSetQueryPage(serviceProvider, dataSet, dataSource, report), 
                                                     GetPageCaption(Resources.SmartPanels.DataSet.DataSetQueryPageCaption), 
                                                     Resources.SmartPanels.DataSet.DataSetQueryPageCaption,
                                                     Resources.SmartPanels.DataSet.Query_16));
            }
            // The Options page is left out for JSON, XML and CSV sources, but it is still added
            // when there is no data source at all.
            if (!isJson && !isXml && !isCsv)
            {
                wizardGroup.Steps.Add(new WizardStep(wizardGroup, new DataSetOptionsPage(serviceProvider, dataSet), 
                                                     GetPageCaption(Resources.SmartPanels.DataSet.DataSetOptionsPageCaption), 
                                                     Resources.SmartPanels.DataSet.DataSetOptionsPageCaption,
                                                     Resources.SmartPanels.DataSet.DataSetOptions_16));
            }
            // Fields and Filters are added unconditionally. For example, a non-nested JSON source
            // gives General, Query, Fields, Filters, while a SQL-style source gives all six pages.
            var fieldsPage = new DatasetFieldsListPage(serviceProvider, dataSet);
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, fieldsPage, 
                                                 GetPageCaption(Resources.SmartPanels.DataSet.DataSetFieldsPageCaption), 
                                                 Resources.SmartPanels.DataSet.DataSetFieldsPageCaption,
                                                 Resources.SmartPanels.DataSet.Fields_16));
            // XML keeps the Parameters page, while JSON, CSV and Excel lose it, as does a missing
            // data source.
            if (dataSource != null && !isJson && !isCsv && !isExcel)
            {
                wizardGroup.Steps.Add(new WizardStep(wizardGroup, new DataSetParametersPage(serviceProvider, dataSet), 
                                                     GetPageCaption(Resources.SmartPanels.DataSet.DataSetParametersPageCaption), 
                                                     Resources.SmartPanels.DataSet.DataSetParametersPageCaption,
                                                     Resources.SmartPanels.Common.ReportSmartPanelParametersIconSmall));
            }
            var filtersPage = new DataSetFiltersPage(serviceProvider, dataSet);
            wizardGroup.Steps.Add(new WizardStep(wizardGroup, filtersPage, 
                                                 GetPageCaption(Resources.SmartPanels.DataSet.DataSetFiltersPageCaption), 
                                                 Resources.SmartPanels.DataSet.DataSetFiltersPageCaption,
                                                 Resources.SmartPanels.Common.Filters_16));
            return wizardGroup;
        }

        /// <summary>
        /// Gets an instance of a DataSet designer, and ensures it matches the provided DataSet.
        /// </summary>
        /// <param name="serviceProvider">Panel provider</param>
        /// <param name="dataSet">DataSet.</param>
        /// <returns>An instance of a DataSet designer.</returns>
        internal static DataSetDesigner EnsureDataSetDesigner(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet)
        {
            // Returns null, rather than throwing, when there is no designer host.
            var host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
            {
                return null;
            }

            // Attaching the DesignerAttribute at run time lets the host create a DataSetDesigner
            // for this data set instance.
            TypeDescriptor.AddAttributes(dataSet, new DesignerAttribute(typeof(DataSetDesigner)));
            var designer = host.GetDesigner(dataSet) as DataSetDesigner;
            // A designer that already exists is reused: the data set takes on its site and the
            // designer is initialized again against it.
            if (designer != null)
            {
                dataSet.Site = designer.Site;
                designer.Initialize(dataSet);
            }
            else
            {
                // Without an existing designer, the data set is added to the container, and the
                // designer is then looked up again. Null is returned if either the container or
                // the designer is missing.
                var container = serviceProvider.GetService(typeof(IContainer)) as IContainer;
                if (container == null)
                {
                    return null;
                }
                container.Add(dataSet);
                designer = host.GetDesigner(dataSet) as DataSetDesigner;
                if (designer == null)
                {
                    return null;
                }
            }
            return designer;
        }

        /// <summary>
        /// Returns the given data set unchanged when it is not null. Otherwise it creates one bound
        /// to the data source by name, so a data source is needed whenever no data set is passed.
        /// </summary>
        private static GrapeCity.ActiveReports.PageReportModel.DataSet EnsureDataSet(
            GrapeCity.ActiveReports.PageReportModel.DataSet dataSet,
            DataSource dataSource,
            bool isCsv,
            IServiceProvider serviceProvider)
        {
            if (dataSet == null)
            {
                dataSet = new GrapeCity.ActiveReports.PageReportModel.DataSet
                {
                    Query =
                    {
                        DataSourceName = dataSource.Name
                    },
                };
                if (isCsv)
                {
                    DataSetUtils.AddFieldsInDataSetFromSchema(serviceProvider, dataSet, dataSource);
                }
            }
            return dataSet;
        }

        private static string GetPageCaption(string key)
        {
            // A page caption is the General caption and the page key joined by " - ". For example,
            // a prefix P and key K give "P - K", formatted with the current UI culture.
            return string.Format(CultureInfo.CurrentUICulture, "{0} - {1}", DataSetGeneralPage, key);
        }
    }
}
