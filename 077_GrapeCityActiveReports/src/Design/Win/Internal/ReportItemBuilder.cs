/*
 * Turns the data-binding wizard's settings into report content. BuildReport hands Bind to
 * ReportLoaderSelector. Bind applies page settings and, when a data source was chosen, adds report
 * parameters, the data source, datasets with fields and child datasets, and then the selected data
 * region to the body. The BuildReportItem extension instead builds a single data region for an
 * existing creation request. It picks the builder from the wizard model's type and unwraps
 * DataRegionModel wrappers recursively.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ReportItemBuilder
	{
		/// <summary>
		/// Builds a chart for preview only, from the settings, style, palette and size, with no
		/// report or creation request involved.
		/// </summary>
		public static GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart BuildPreviewChart(ChartSettings chart, Style style, string[] palette, DesignSize chartSize)
		{
			ChartReportItemBuilder chartManager = new ChartReportItemBuilder(chart);
			return chartManager.BuildPreview(style, palette, chartSize);
		}

		/// <summary>
		/// Each private builder wraps exactly one builder class; bindingState is null when called
		/// from ProcessSelectedDataRegion.
		/// </summary>
		private static ReportItem BuildChart(Report report, ChartSettings chart, ItemCreationRequest bindingState = null)
		{
			IReportItemBuilder chartManager = new ChartReportItemBuilder(chart);
			return chartManager.Build(report, bindingState);
		}

		private static ReportItem BuildTable(Report report, TableDataSettings table, ItemCreationRequest bindingState = null)
		{
			IReportItemBuilder tableManager = new ReportTableBuilder(table);
			return tableManager.Build(report, bindingState);
		}

		private static ReportItem BuildTablix(Report report, ChartDataSettings tablix, ItemCreationRequest bindingState = null)
		{
			IReportItemBuilder tableManager = new TablixBuilder2(tablix);
			return tableManager.Build(report, bindingState);
		}

		internal static void ProcessPageSettings(Report report, DataSourceWizardModel settings)
		{
			PageSettingsCoordinator reportHandler = new PageSettingsCoordinator(settings.ReportType, settings.PageSettings);
			reportHandler.ConfigurePageSettings(report);
		}

		/// <summary>
		/// Starts from the root view model's model; a null root gives a null model, which
		/// GetComponentType rejects with ArgumentException.
		/// </summary>
		public static ReportItem BuildReportItem(this WizardManager controller, Report report, ItemCreationRequest bindingState)
		{
			return controller.BuildReportItem(report, controller.RootViewModel?.Model, bindingState);
		}

		/// <summary>
		/// Maps a wizard model to the report item type to create; ChartDataSettings maps to Tablix,
		/// not to a chart. Any other model, including null, throws.
		/// </summary>
		private static Type GetComponentType(IReportWizardModel viewModel)
		{
			if (viewModel is TableDataSettings) return typeof(Table);
			if (viewModel is ChartDataSettings) return typeof(Tablix);
			if (viewModel is ChartSettings) return typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart);
			throw new ArgumentException("model");
		}

		private static ReportItem BuildReportItem(this WizardManager controller,
		                                          Report report, IReportWizardModel viewModel, ItemCreationRequest bindingState)
		{
			// Wrappers skip this block and recurse below, so the control type is set or the item
			// created only for the innermost model.
			if (viewModel is DataRegionModel == false)
			{
				Type type = GetComponentType(viewModel);
				// For a request already marked skipped and created, only the control type is
				// recorded and the caller receives null instead of an item.
				if (bindingState.SkippedAndCreated)
				{
					bindingState.ControlType = type;
					return null;
				}
				// An item already held by the request is reused; otherwise one of the mapped type
				// is created before the builder runs.
				if (bindingState.Item == null && type != null)
					bindingState.CreateItem(type);
			}
			switch (viewModel)
			{
				case TableDataSettings table:
					return BuildTable(report, table, bindingState);
				case ChartDataSettings tablix:
					return BuildTablix(report, tablix, bindingState);
				case ChartSettings chart:
					return BuildChart(report, chart, bindingState);
				case DataRegionModel manager:
					return BuildReportItem(controller, report, manager.SubModel, bindingState);
				default:
					throw new Exception("manager");
			}
		}

		public static object BuildReport(this WizardManager controller, Designer designer, IWizardContext reportBuilder)
		{
			// Returns null and leaves the designer untouched when the root model is not a
			// DataSourceWizardModel or the context is not an IWizardDataService.
			DataSourceWizardModel settings = controller.RootViewModel?.Model as DataSourceWizardModel;

			if (settings == null || !(reportBuilder is IWizardDataService builder))
				return null;

			new ReportLoaderSelector(builder.SampleReportsProvider, settings, Bind).Load(designer);

			// Marks the designer dirty so the generated report counts as an unsaved change.
			designer.IsDirty = true;
			return designer.Report;
		}

		/// <summary>
		/// Page settings are applied even without a data source; everything after the null check
		/// needs one. The data source joins the report before CreateDatasets, whose datasets name
		/// it as their source.
		/// </summary>
		public static void Bind(Report report, DataSourceWizardModel settings, IServiceProvider serviceProvider)
		{
			if (settings.PageSettings != null)
				ProcessPageSettings(report, settings);
			if (settings.DataSource == null)
				return;

			var reportParameters = CreateReportParameters(settings);
			report.ReportParameters.AddRange(reportParameters);

			// Converts each dataset's command text into an expression value against the wizard's
			// parameters in CreateDatasets.
			ExpressionBuilder2 builder = new ParameterExpressionBuilder(settings.Parameters);

			DataSource dataSource = CreateDataSource(report, settings);
			report.DataSources.Add(dataSource);
			if (settings.DataSets != null)
				CreateDatasets(report, settings, builder, dataSource, serviceProvider);
			ProcessSelectedDataRegion(report, settings.SubModel);
		}

		/// <summary>
		/// Unlike BuildReportItem, passes no creation request and ignores unknown models, in which
		/// case nothing is added to the body.
		/// </summary>
		private static void ProcessSelectedDataRegion(Report report, IReportWizardModel viewModel)
		{
			ReportItem reportItem = null;
			switch (viewModel)
			{
				case TableDataSettings table:
					reportItem = BuildTable(report, table);
					break;
				case ChartDataSettings tablix:
					reportItem = BuildTablix(report, tablix);
					break;
				case ChartSettings chart:
					reportItem = BuildChart(report, chart);
					break;
				case DataRegionModel manager: ProcessSelectedDataRegion(report, manager.SubModel);
					break;
			}
			if (reportItem != null)
				ReportLayoutHelper.AddReportItemToReportBody(report, reportItem);
		}

		/// <summary>
		/// Names already in the report seed the used-name list, and each new dataset is appended,
		/// so nested datasets get unique names while top-level ones keep theirs. Parents must come
		/// before their children in settings.DataSets, because a child's source string reads the
		/// parent's DataSetName, which may be changed here.
		/// </summary>
		private static void CreateDatasets(Report report, DataSourceWizardModel settings,
		                                   ExpressionBuilder2 builder, DataSource dataSource, IServiceProvider serviceProvider)
		{
			List<string> dataSetsNames = report.DataSets.Select(dataSet => dataSet.Name).ToList();
			foreach (DataSetNode settingsDataSet in settings.DataSets)
			{
				bool hasParent = settingsDataSet.Parent != null;
				var dataSet = new DataSet
				{
					Query = new Query
					{
						DataSourceName = GetDataSource(settingsDataSet, dataSource.Name),
						CommandText = builder.BuildExpressionValue(settingsDataSet.CommandText, EncodingParameters.Quotes),
						CommandType = settingsDataSet.CommandType,
						Timeout = 0
					},
					Name = hasParent
						? GetValidNestedDataSetName(dataSetsNames, settingsDataSet.DataSetName)
						: settingsDataSet.DataSetName,
				};
				// Writes the final name back so children handled later reference it in their
				// $dataset source.
				settingsDataSet.DataSetName = dataSet.Name;
				settingsDataSet.QueryParameters?.ForEach(p => dataSet.Query.QueryParameters.Add(p));
				foreach (var pair in settingsDataSet.CustomFields)
				{
					dataSet.Fields.Add(
						new GrapeCity.ActiveReports.PageReportModel.Field() {Name = pair.Key, DataField = pair.Value});
				}
				report.DataSets.Add(dataSet);
				dataSetsNames.Add(dataSet.Name);
				// Schema fields are added after the custom fields and after the dataset has joined
				// the report.
				AddFieldsToDataSet(dataSet, dataSource, settings, serviceProvider);
				AddNestedDataSets(dataSource, report, dataSet, serviceProvider);
			}
		}

		/// <summary>
		/// Only JSON and XML providers get child datasets derived from the schema; a null schema is
		/// passed on as empty field sequences.
		/// </summary>
		private static void AddNestedDataSets(DataSource dataSource, Report report, DataSet dataSet,
		                                IServiceProvider serviceProvider)
		{
		    if (dataSource.ConnectionProperties.DataProvider == "JSON" ||
		        dataSource.ConnectionProperties.DataProvider == "XML")
		    {
		        var schema = new ReportDataSourceService(serviceProvider).GetSchema(dataSource, dataSet, default(Credentials2));

		        DataSetUtils.CreateChildDataSets(report.DataSets, dataSet,
		                                         schema?.Fields ?? Enumerable.Empty<ISchemaField>(),
		                                         DataSetUtils.GetFieldsFromSchema(schema?.Fields ?? Enumerable.Empty<ISchemaField>()));
		    }
		}

		private static string GetValidNestedDataSetName(List<string> dataSetsNames, string dataSetName)
		{
			return DataSetUtils.GetUniqueValidName(dataSetsNames, dataSetName, "DataSet", true);
		}

		/// <summary>
		/// Top-level datasets read from the report data source; a child reads from its parent, e.g.
		/// parent Orders with field Items gives $dataset:Orders/Items.
		/// </summary>
		private static string GetDataSource(DataSetNode childDataSetViewModel, string rootDataSourceName)
			=> childDataSetViewModel.Parent == null 
			    ? rootDataSourceName 
			    : $"$dataset:{childDataSetViewModel.Parent.DataSetName}/{childDataSetViewModel.ParentFieldName}";

		private static void AddFieldsToDataSet(DataSet dataSet, DataSource dataSource, DataSourceWizardModel settings,
		                                       IServiceProvider serviceProvider)
		{
			// Substitution is needed when either the command text or the connection string is a
			// non-constant, non-empty expression.
			bool canSubstituteParameters = dataSet.Query.CommandText.IsExpression && !dataSet.Query.CommandText.IsConstant && !dataSet.Query.CommandText.IsEmptyString ||
			                               dataSource.ConnectionProperties.ConnectString.IsExpression && !dataSource.ConnectionProperties.ConnectString.IsConstant && !dataSource.ConnectionProperties.ConnectString.IsEmptyString;
			if (canSubstituteParameters)
			{
				var connectionString = dataSource.ConnectionProperties.ConnectString;
				var commandText = dataSet.Query.CommandText;
				// Parameters are replaced only for the schema fetch; the original expressions are
				// restored right after, so the report keeps them.
				dataSource.ConnectionProperties.ConnectString =
					ParameterSubstitutor.SubstituteParameters(dataSource.ConnectionProperties.ConnectString, settings.Parameters);
				dataSet.Query.CommandText =
					ParameterSubstitutor.SubstituteParameters(dataSet.Query.CommandText, settings.Parameters);

				DataSetUtils.AddFieldsInDataSetFromSchema(serviceProvider, dataSet, dataSource);

				dataSource.ConnectionProperties.ConnectString = connectionString;
				dataSet.Query.CommandText = commandText;
			}
			else
			{
				// For XML, each query parameter value is swapped for the matching wizard
				// parameter's testing value during the schema fetch, then restored from the map.
				// Two query parameters with the same name make Dictionary.Add throw.
				if (dataSource.ConnectionProperties.DataProvider == DataSourceDescriptor.XML.Provider)
				{
					var queryParameterMap = new Dictionary<string, ExpressionInfo>();
					foreach (var queryParameter in dataSet.Query.QueryParameters)
					{
						queryParameterMap.Add(queryParameter.Name, queryParameter.Value);
						queryParameter.Value = settings.Parameters.FirstOrDefault(i => i.Name == queryParameter.Name).TestingValue;
					}

					DataSetUtils.AddFieldsInDataSetFromSchema(serviceProvider, dataSet, dataSource);
					foreach (var queryParameter in dataSet.Query.QueryParameters)
					{
						queryParameter.Value = queryParameterMap[queryParameter.Name];
					}
				}
				else
				{
					DataSetUtils.AddFieldsInDataSetFromSchema(serviceProvider, dataSet, dataSource);
				}
			}
		}

		/// <summary>
		/// A named connection wins: a set ConnectionName becomes the connect string with type Key;
		/// otherwise ConnectionString is used with type String.
		/// </summary>
		private static DataSource CreateDataSource(Report report, DataSourceWizardModel settings)
		{
			var dataSource = new DataSource();
			dataSource.Name = ReportExplorer2.GetDefaultDataSourceName(report);
			dataSource.ConnectionProperties.ConnectString = !string.IsNullOrEmpty(settings.ConnectionName)
				? settings.ConnectionName
				: settings.ConnectionString;
			dataSource.ConnectionProperties.ConnectStringType = string.IsNullOrEmpty(settings.ConnectionName)
				? ConnectStringType.String
				: ConnectStringType.Key;
			dataSource.ConnectionProperties.DataProvider = settings.DataSource.Provider;
			dataSource.ConnectionProperties.IntegratedSecurity = settings.IsIntegratedSecurity;
			return dataSource;
		}

		/// <summary>
		/// Lazily yields one nullable, prompted parameter per wizard parameter with a non-empty
		/// name. Programmatic ones are hidden, string ones allow blanks, and the testing value
		/// becomes the single default value.
		/// </summary>
		private static IEnumerable<ReportParameter> CreateReportParameters(DataSourceWizardModel settings)
		{
			if (settings.Parameters == null)
				yield break;
			foreach (var p in settings.Parameters)
			{
				if (string.IsNullOrEmpty(p.Name))
					continue;
				var reportParameter = new ReportParameter()
				{
					Name = p.Name,
					Nullable = true,
					DataType = p.DataType,
					Hidden = p.InputSource == InputSource.Programmatic,
					DefaultValue = new DefaultValue(),
					Prompt = p.Name,
					DateOnly = false
				};
				if (reportParameter.DataType == ReportParameterDataType.String)
				{
					reportParameter.AllowBlank = true;
				}
				reportParameter.DefaultValue.Values.Add(p.TestingValue);
				yield return reportParameter;
			}
		}
	}
}
