/*
 * Fetches the schema of a dataset query and turns it into dataset field models. GetFieldsAsync
 * builds a Query from the dataset's command text, with one parameter per wizard report parameter,
 * and asks the wizard service for the schema. It stores that schema on the dataset, then maps the
 * schema's fields to uniquely named models.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.DataRegion.Providers
{
	/// <summary>
	/// Provides only Schema fields from dataset using expression formulas
	/// </summary>
	internal sealed class DefaultSchemaFieldsProvider
	{
		private IEnumerable<ParameterViewModel> _parameters;
		private readonly IReportWizardService _services;

		private readonly IExpressionBuilder _expressionBuilder;
		private IWizardManager _wizardManager;

		public DefaultSchemaFieldsProvider(IReportWizardService services, IExpressionBuilder expressionBuilder,
			IWizardManager wizardManager, IEnumerable<ParameterViewModel> parameters)
		{
			_services = services;
			_expressionBuilder = expressionBuilder;
			_wizardManager = wizardManager;
			_parameters = parameters;
		}

		/// <summary>
		/// Each root-wizard parameter becomes a query parameter whose value is the expression
		/// =Parameters!Name.Value, so the query reads the report parameter of the same name. The
		/// root view model must be a ReportWizardViewModel, or the cast throws.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.Query GetQuery(DataSetModel dataset)
		{
			ExpressionInfo expressionInfo =
				_expressionBuilder.BuildExpressionValue(dataset.CommandText, EncodingParameters.Quotes);
			var query = new GrapeCity.ActiveReports.PageReportModel.Query
			{
				CommandText = expressionInfo,
				CommandType = dataset.CommandType,
			};
			var queryParameters = ((ReportWizardViewModel)_wizardManager.RootViewModel).Parameters.Items;
			foreach (var queryParameter in queryParameters)
			{
				query.QueryParameters.Add(new GrapeCity.ActiveReports.PageReportModel.QueryParameter
				{
					Name = queryParameter.Name,
					Value = "=Parameters!" + queryParameter.Name + ".Value",
				});
			}
			return query;
		}

		private async Task<ISchemaView> GetSchemaAsync(Query query, DataSource dataSource)
		{
			// Passes default credentials and the parameters given to the constructor, not the
			// root-wizard list used to build the query.
			var schema = await _services.GetSchemaAsync(
				dataSource,
				query,
				default(Credentials),
				_parameters);
			return schema;
		}

		private DataSetFieldModel[] GetFields(ISchemaView schema)
		{
			var existingNames = new List<string>();

			// Fields typed as IDataSet or IDataReader are dropped. existingNames grows inside
			// Select, and ToArray runs it once in order, so each name is made unique against the
			// names before it. Each model keeps both the unique name and the source name.
			var fields = schema.Fields
				.Where(x =>
					!(x.DataType == typeof(IDataSet)
					  || x.DataType == typeof(IDataReader)))
				.Select(f =>
				{
					var validName = DataSetUtils.GetValidFieldName(f, existingNames);
					existingNames.Add(validName);
					return new DataSetFieldModel(validName, f.Name, f.DataType);
				})
				.ToArray();

			return fields;
		}

		internal async Task<DataSetFieldModel[]> GetFieldsAsync(DataSetModel dataset, DataSource dataSource)
		{
			var query = GetQuery(dataset);

			var schema = await GetSchemaAsync(query, dataSource);
			dataset.Schema = schema;

			var fields = GetFields(schema);
			return fields;
		}
	}
}
