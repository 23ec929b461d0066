using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	/// <summary>
	/// Data-access services used by the report wizard.
	/// </summary>
	internal interface IReportWizardService : IDataWizardService
	{
		/// <summary>
		/// Gets the factory for the given provider.
		/// </summary>
		/// <param name="providerName">A name of the data provider.</param>
		/// <returns>A <see cref="DbProviderFactory" /> for specified provider.</returns>
		DbProviderFactory GetFactory(string providerName);

		/// <summary>
		/// Tests the database connection with the given provider <see cref="string">connection string</see>.
		/// </summary>
		/// <remarks>Works with database providers.</remarks>
		/// <param name="providerName">A name of the data provider.</param>
		/// <param name="connectionString"><see cref="string">Connection string</see> corresponds to the given provider.</param>
		/// <returns>A <see cref="TestConnectionResult" />.</returns>
		Task<TestConnectionResult> TestConnectionAsync(string providerName, string connectionString);

		/// <summary>
		/// Validates a <see cref="WizardManager.QueryValidationSettings">query</see> and returns an <see cref="TestConnectionResult" />.
		/// </summary>
		/// <param name="queryValidationSettings"><see cref="WizardManager.QueryValidationSettings">Query</see> data to validate.</param>
		/// <param name="eval"><see cref="IExpressionEvaluatorService">ExpressionEvaluatorService</see> to resolve expression parameters.</param>
		/// <param name="isIntegratedSecurity">Indication whether it is necessary to skip the incoming data for parameters.</param>
		/// <returns>A <see cref="TestConnectionResult" />.</returns>
		Task<TestConnectionResult> ValidateAsync(WizardManager.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval, bool isIntegratedSecurity);

		/// <summary>
		/// Gets the report <see cref="IDataSourceSchemaProvider">schema provider</see>.
		/// </summary>
		IDataSourceSchemaProvider SchemaProvider { get; }

		/// <summary>
		/// Gets the sample reports provider.
		/// </summary>
		ISampleReportsProvider SampleReportsProvider { get; }

		/// <summary>
		/// Gets the report image analyzer.
		/// </summary>
		IOcrReportImageAnalyzer ReportImageAnalyzerService { get; }

		/// <summary>
		/// Gets the schema view for the specified data source.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="query">The query.</param>
		/// <param name="credentials">The credentials.</param>
		/// <param name="parameters">The parameters.</param>
		Task<ISchemaView> GetSchemaAsync(DataSource dataSource, Query query, Credentials credentials = default, IEnumerable<ParameterViewModel> parameters = null);

		/// <summary>
		/// Gets the schema for the specified database.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="credentials">The credentials.</param>
		/// <param name="parameters">The parameters.</param>
		Task<DataSchema> GetSchemaAsync(DataSource dataSource, Credentials credentials = default, IEnumerable<ParameterViewModel> parameters = null);

		/// <summary>
		/// Gets the <see cref="ResourceLocator">resource locator</see> for the report.
		/// </summary>
		ResourceLocator ResourceLocator { get; }

		/// <summary>
		/// Gets the service <see cref="IObjectDataSourceProvider">provides events for ObjectDataSource</see>.
		/// </summary>
		IObjectDataSourceProvider ObjectDataSourceProvider { get; }

		/// <summary>
		/// Gets the connection string settings.
		/// </summary>
		IReadOnlyCollection<ConnectionStringSettings> GetConnectionStringSettings();
	}
}
