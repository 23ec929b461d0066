using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.ActiveReports.Internal;
using System.Data.Common;
using System.Text.Json;
#if !REPORTDESIGNER
using GrapeCity.ActiveReports.PageReportModel;
#endif

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    /// <summary>
    ///     Connection adapter for CSV data provider connections.
    /// </summary>
    internal sealed class CsvDbConnectionAdapter : TextDbConnectionAdapter
    {
        private CsvDbConnectionAdapter()
        {
        }

        public static new readonly CsvDbConnectionAdapter Instance = new CsvDbConnectionAdapter();

        public override bool IsSetConnectionStringSupported => true;

        public override void SetConnectionString(DbConnection connection, string connectionString,
            Core.Rendering.Data.DbConnectionAdapterContext context)
        {
            var baseUri = context.ResourceLocator?.BaseUri;
            var basePath = baseUri != null ? UriExtensions.GetLocalPath(baseUri) : null;
            if (!string.IsNullOrEmpty(basePath) && !string.IsNullOrEmpty(connectionString))
            {
                var builder = new CsvConnectionString(connectionString);

                // translate absolute and relative paths to full path
                if (PathValidator.ValidatePath(basePath, builder.Path, out var fullPath) == PathValidator.ValidationResult.Ok)
                {
                    builder.Path = fullPath;
                }

                connectionString = builder.ToString();
            }

            connection.ConnectionString = connectionString;
        }
    }
}
