/*
 * Makes relative data and schema locations in a JSON connection string absolute against the
 * report's base location, then applies the string to the connection. Without a base path the
 * string passes through unchanged.
 */
using System.Data.Common;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.BI.Data.DataProviders.Json;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	internal sealed class JsonDbConnectionAdapter : TextDbConnectionAdapter
	{
		private JsonDbConnectionAdapter() { }

		static public readonly JsonDbConnectionAdapter Instance = new JsonDbConnectionAdapter();

		public override bool IsSetConnectionStringSupported => true;

		public override void SetConnectionString(DbConnection connection, string connectionString, DbConnectionAdapterContext context)
		{
			var basePath = context.ResourceLocator?.BaseUri?.GetLocalPath();

			if (!string.IsNullOrEmpty(basePath))
			{
				// constructing absolute paths base on current ones
				var builder = JsonConnectionString.FromString(connectionString);
				if (PathValidator.ValidatePath(basePath, builder.Uri, out var absolutePath) == PathValidator.ValidationResult.Ok)
					builder.Uri = absolutePath;
				if (PathValidator.ValidatePath(basePath, builder.SchemaUri, out var absoluteSchemaPath) == PathValidator.ValidationResult.Ok)
					builder.SchemaUri = absoluteSchemaPath;

				connectionString = builder.ToString();
			}

			connection.ConnectionString = connectionString;
		}
	}
}
