using System;
using System.Data.Common;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Host services for the data wizard: provider factories, connection tests, query validation
    /// and schemas. The parameter checker may be omitted, in which case null is passed. Both
    /// GetSchemaAsync overloads take user-provided credentials. The overload that takes a Query
    /// yields a DataSchemaResult; the other yields a DataSchema for the whole data source.
    /// </summary>
    internal interface ProviderFactoryHost
    {
        /// <summary>
        /// Creates DbProviderFactory from connection string.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <returns>DbProviderFactory instance for that string.</returns>
        DbProviderFactory GetFactory(string connectionString);

        /// <summary>
        /// Tests connection to DB.
        /// </summary>
        /// <param name="providerId">Provider name.</param>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="parameters">The wizard model that checks the data set parameters, or null.</param>
        /// <returns>Result of the connection test.</returns>
        Task<OperationResult> TestConnectionAsync(string providerId, string connectionString, ParentViewModel parameters = null);

        /// <summary>
        /// Validates query.
        /// </summary>
        Task<OperationResult> ValidateAsync(DataSourceWizard.QueryValidationSettings query, IExpressionEvaluatorService expressionService, bool doExecute);

        /// <summary>
        /// Package where configurations are stored.
        /// </summary>
        IPackageService PackageService { get; }

        /// <summary>
        /// Data extensions provider.
        /// </summary>
        SchemaProvider SchemaProvider { get; }

        /// <summary>
        /// Service provider of the host.
        /// </summary>
        IServiceProvider ServiceProvider { get; }

        /// <summary>
        /// Gets schema information about data source.
        /// </summary>
        /// <param name="dataSource">Data source to get schema.</param>
        /// <param name="query">Query to get schema.</param>
        /// <param name="credentials">User provided credentials.</param>
        /// <returns>Schema for requested data source.</returns>
        Task<DataSchemaResult> GetSchemaAsync(DataSource dataSource, Query query, Credentials credentials);

        /// <summary>
        /// Gets schema information about data source.
        /// </summary>
        /// <param name="dataSource">Data source to get schema.</param>
        /// <param name="credentials">User provided credentials.</param>
        /// <returns>Schema for requested data source.</returns>
        Task<DataSchema> GetSchemaAsync(DataSource dataSource, Credentials credentials);
    }
}
