/*
 * Assembles the multi-page wizard used to edit a report data set, choosing which pages appear from
 * the kind of data source behind it. BuildDataSetWizard first makes sure a data set exists,
 * creating one bound to the data source when none is passed. It then reads the provider name,
 * following a shared data source reference if one is set. The General, Fields and Filters pages
 * are always added; the Query, Options and Parameters pages are added only for providers that
 * allow them. The static constructor injects resources and captures the General caption that
 * prefixes every page title, and EnsureDataSetDesigner attaches a DataSetDesigner to a data set
 * through the host's designer infrastructure.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
	internal static class DataSetWizard
	{
		/// <summary>
		/// Caption that starts every page title, set once in the static constructor after resources
		/// are injected.
		/// </summary>
		private static readonly string DataSetGeneralPage;

		static DataSetWizard()
		{
			// Resources are injected before any DataSetSmartPanel caption is read, so this must
			// precede the assignment below.
			EmbeddedResourceManager.InjectTo(typeof (DataSetSmartPanel), typeof (CommonSmartPanel));

			DataSetGeneralPage = DataSetSmartPanel.DataSetGeneralCaption;
		}

		public static IWizardNavigator BuildDataSetWizard(IServiceProvider serviceProvider, IDataSet dataset, DataSource dataSource, Report report)
		{
			// The CSV check comes before EnsureDataSet because a newly created data set for a CSV
			// source gets its fields from that source's schema.
			var csvDataSource = DataSetUtils.IsCsvDataSource(serviceProvider, dataSource);
			dataset = EnsureDataSet(dataset, dataSource, csvDataSource, serviceProvider);
			// Stays empty when there is no data source or it has no connection properties, so none
			// of the XML, JSON or EXCEL flags below is set in that case.
			var dataProviderName = string.Empty;
			if (dataSource != null)
			{
				var connectionProperties = dataSource.GetConnectionProperties(serviceProvider.GetService<ResourceLocator>());
				dataProviderName = connectionProperties?.DataProvider ?? string.Empty;
			}
			// These comparisons are exact and case-sensitive, unlike the case-insensitive provider
			// checks in DataSourceExtensions.
			var xmlDataSource = dataProviderName == "XML";
			var jsonDataSource = dataProviderName == "JSON";
			var excelDataSource = dataProviderName == "EXCEL";
			var wizard = new WizardGroup(null, null, serviceProvider);
			wizard.Steps.Add(new WizardStep(wizard, new DataSetGeneralPage(serviceProvider, dataset), GetPageCaption(CommonSmartPanel.General), CommonSmartPanel.General, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelGeneralIconSmall));
			// The Query page needs a data source and is left out for CSV sources and for nested
			// data sets.
			if (dataSource != null && !csvDataSource && !dataset.IsNested())
				wizard.Steps.Add(new WizardStep(wizard, new DataSetQueryPage(serviceProvider, dataset, dataSource, report), GetPageCaption(DataSetSmartPanel.DataSetQueryPageCaption), DataSetSmartPanel.DataSetQueryPageCaption, DataSetSmartPanel.Query_16));
			// The Options page is skipped for JSON, XML and CSV sources; an EXCEL source gets it
			// but, below, no Parameters page.
			if (!jsonDataSource && !xmlDataSource && !csvDataSource)
				wizard.Steps.Add(new WizardStep(wizard, new DataSetOptionsPage(serviceProvider, dataset), GetPageCaption(DataSetSmartPanel.DataSetOptionsPageCaption), DataSetSmartPanel.DataSetOptionsPageCaption, DataSetSmartPanel.DataSetOptions_16));
			var fieldsPage = new DatasetFieldsListPage(serviceProvider, dataset);
			wizard.Steps.Add(new WizardStep(wizard, fieldsPage, GetPageCaption(DataSetSmartPanel.DataSetFieldsPageCaption), DataSetSmartPanel.DataSetFieldsPageCaption, DataSetSmartPanel.Fields_16));
			// The Parameters page needs a data source and is skipped for JSON, CSV and EXCEL, so
			// an XML source keeps it even though it has no Options page.
			if (dataSource != null && !jsonDataSource && !csvDataSource && !excelDataSource)
				wizard.Steps.Add(new WizardStep(wizard, new DataSetParametersPage(serviceProvider, dataset), GetPageCaption(DataSetSmartPanel.DataSetParametersPageCaption), DataSetSmartPanel.DataSetParametersPageCaption, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelParametersIconSmall));
			var filtersPage = new DataSetFiltersPage(serviceProvider, dataset);
			wizard.Steps.Add(new WizardStep(wizard, filtersPage, GetPageCaption(DataSetSmartPanel.DataSetFiltersPageCaption), DataSetSmartPanel.DataSetFiltersPageCaption, CommonSmartPanel.Filters_16));
			return wizard;
		}


		/// <summary>
		/// Returns null when there is no designer host, when there is no container to add the data
		/// set to, or when the host still yields no DataSetDesigner. The DesignerAttribute is added
		/// first so the host can create a DataSetDesigner for this instance. If a designer already
		/// exists it lends its Site to the data set and is initialized again; otherwise adding the
		/// data set to the container sites it and lets the host create the designer.
		/// </summary>
		internal static DataSetDesigner EnsureDataSetDesigner(IServiceProvider serviceProvider, IDataSet dataset)
		{
			var designerHost = serviceProvider.GetService(typeof (System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
			if (designerHost == null)
				return null;
			System.ComponentModel.TypeDescriptor.AddAttributes(dataset, new System.ComponentModel.DesignerAttribute(typeof (DataSetDesigner)));
			if (designerHost.GetDesigner(dataset) is DataSetDesigner designer)
			{
				dataset.Site = designer.Site;
				designer.Initialize(dataset);
			}
			else
			{
				if (!(serviceProvider.GetService(typeof (System.ComponentModel.IContainer)) is System.ComponentModel.IContainer container))
					return null;
				container.Add(dataset);
				designer = designerHost.GetDesigner(dataset) as DataSetDesigner;
				if (designer == null)
					return null;
			}
			return designer;
		}

		/// <summary>
		/// Creates a data set only when none is given: its query names the data source, and for CSV
		/// sources its fields are filled from the source schema. An existing data set is returned
		/// unchanged.
		/// </summary>
		private static IDataSet EnsureDataSet(IDataSet dataSet, DataSource dataSource, bool csvDataSource, IServiceProvider serviceProvider)
		{
			if (dataSet == null)
			{
				dataSet = new GrapeCity.ActiveReports.PageReportModel.DataSet
				{
					Query = { DataSourceName = dataSource.Name }
				};
				if (csvDataSource)
					DataSetUtils.AddFieldsInDataSetFromSchema(serviceProvider, dataSet, dataSource);
			}
			return dataSet;
		}

		/// <summary>
		/// Formats the General caption, a spaced hyphen, then the page name, using the current UI
		/// culture; the General page's own title therefore repeats its caption on both sides.
		/// </summary>
		private static string GetPageCaption(string pageName)
		{
			return string.Format(CultureInfo.CurrentUICulture, "{0} - {1}", DataSetGeneralPage, pageName);
		}
	}
}
