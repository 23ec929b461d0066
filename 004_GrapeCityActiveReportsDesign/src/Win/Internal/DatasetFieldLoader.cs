/*
 * Loads a dataset's fields for the wizard. It builds a query from the dataset, fetches the schema
 * through the wizard service, stores that schema on the dataset and converts the schema fields
 * into DataSetFieldInfo entries with unique names. GetFieldsAsync is the entry point, and it calls
 * the other methods in that order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GcExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IDataWizardService = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IDataWizardService;
	internal sealed class DatasetFieldLoader
	{
		private IEnumerable<ParameterItem> _parameters;
		private readonly IDataWizardService _services;
		private readonly ExpressionBuilder _expressionBuilder;
		private WizardViewModelManager _wizardManager;

		public DatasetFieldLoader(IDataWizardService services, ExpressionBuilder expressionBuilder, WizardViewModelManager wizardManager, IEnumerable<ParameterItem> parameters)
		{
			_services = services;
			_expressionBuilder = expressionBuilder;
			_wizardManager = wizardManager;
			_parameters = parameters;
		}

		#region Helpers

		private Query GetQuery(DataSetDefinition dataset)
		{
			GcExpressionInfo expressionInfoCommand = _expressionBuilder.BuildExpressionValue(dataset.CommandText, EncodingParameters.Quotes);
			Query query = new Query()
			{
				CommandText = expressionInfoCommand,
				CommandType = dataset.CommandType,
			};

			// Each parameter of the root wizard becomes a query parameter bound to the report
			// parameter of the same name; for example, Year gets =Parameters!Year.Value. The cast
			// requires the root view model to be a ReportWizard2, and the schema request below
			// uses the constructor's parameters instead.
			foreach (ParameterItem parameter in ((ReportWizard2)_wizardManager.RootViewModel).Parameters.Items)
			{
				query.QueryParameters.Add(new QueryParameter()
				{
					Name = parameter.Name,
					Value = $"=Parameters!{parameter.Name}.Value"
				});
			}

			return query;
		}

		#endregion

		private async Task<DataSchema2> GetSchemaAsync(Query query, DataSource dataSource)
		{
			return await _services.GetSchemaAsync(dataSource, query, default(DataSourceCredentials), _parameters);
		}

		/// <summary>
		/// Loads the schema of the dataset and returns its fields.
		/// </summary>
		/// <param name="dataset">Dataset.</param>
		/// <param name="dataSource">Datasource.</param>
		/// <returns>Dataset fields.</returns>
		internal async Task<DataSetFieldInfo[]> GetFieldsAsync(DataSetDefinition dataset, DataSource dataSource)
		{
			Query query = GetQuery(dataset);
			var schema = await GetSchemaAsync(query, dataSource);
			// Overwrites the dataset's schema as a side effect before returning the fields.
			dataset.Schema = schema;
			return GetFields(schema);
		}

		private DataSetFieldInfo[] GetFields(DataSchema2 schema)
		{
			// Names accumulate inside the Select, so each GetValidFieldName call sees every name
			// already chosen; ToArray runs the query once.
			var existingNames = new List<string>();
			return schema.Fields
				.Where(x => x.DataType != typeof(IDataSet) && x.DataType != typeof(System.Data.IDataReader))
				.Select(f =>
				{
					string fieldName = DdrDesigner.Designers.DataSet.DataSetUtils.GetValidFieldName(f, existingNames);
					existingNames.Add(fieldName);
					return new DataSetFieldInfo(fieldName, f.Name, f.DataType);
				})
				.ToArray();
		}
	}
}
