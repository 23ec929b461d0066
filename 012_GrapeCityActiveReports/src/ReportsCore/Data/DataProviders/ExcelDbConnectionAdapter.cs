/*
 * Adapts connections of the Excel provider. It adds a key entry to the connection string when one
 * is missing and rewrites a relative DataSource into an absolute path under the report's base
 * location. It also lets the caller supply data as streams. Parameters, multi-value parameters and
 * credentials are reported unsupported, and their members do nothing. SetDataSourceLocator works
 * by reflection on one specific connection type and installs a callback that forwards name lookups
 * to the caller's handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	internal class ExcelDbConnectionAdapter : IDbConnectionAdapter, IDbCommandParametersAdapter, IDbConnectionAdapterWithDataSource
	{
		const string LicenseKey = "<license-key>";
		static public readonly IDbConnectionAdapter Instance = new ExcelDbConnectionAdapter();

		public bool IsSetMultiValueParameterSupported => false;
		public void SetMultiValueParameter(DbCommand command, string parameterName, object[] value) { }

		public bool IsCredentialsSupported => false;
		public void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials) { }

		public bool IsSetConnectionStringSupported { get { return true; } }
		public void SetConnectionString(DbConnection connection, string connectionString, DbConnectionAdapterContext context)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
			// A key already given by the caller is kept; the constant is only added when the entry
			// is absent.
			if (!builder.ContainsKey("key")) builder["key"] = LicenseKey;

			if (builder.ContainsKey("DataSource"))
			{
				var dataSource = (string)builder["DataSource"];
				var basePath = context.ResourceLocator?.BaseUri?.GetLocalPath();

				// Rooted data sources are left as given. Relative ones are resolved only when a
				// base path exists. A path that fails validation, such as "..\..\x.xlsx" leaving
				// the base, stays as written.
				if (!Path.IsPathRooted(dataSource) && !string.IsNullOrEmpty(basePath))
				{
					if (PathValidator.ValidatePath(basePath, dataSource, out var absolutePath) == PathValidator.ValidationResult.Ok)
						builder["DataSource"] = absolutePath;
				}
			}
			connection.ConnectionString = builder.ConnectionString;
		}

		public void SetParameters(DbCommand command, IReadOnlyList<CommandParameter> queryParameters) { }

		public bool SetDataSourceLocator(IDbConnection connection, Action<LocateDataSourceArgs> func)
		{
			// Any other connection type throws ArgumentOutOfRangeException rather than returning
			// false.
			if (connection.GetType().FullName != "GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelConnection")
				throw new ArgumentOutOfRangeException(nameof(connection));

			var propInfo = connection.GetType().GetProperty("ResourceLocator");
			if (propInfo != null)
			{
				// The callback returns null when the handler set no data. Otherwise it casts Data
				// to Stream, which throws if the handler stored another type.
				Func<string, Stream> locator = name =>
				{
					var args = new LocateDataSourceArgs(name, Array.Empty<DbParameter>());

					func(args);

					if (!args.HasTheDataBeenSet) return null;

					return (Stream)args.Data;
				};
				propInfo.SetValue(connection, locator);
				return true;
			}

			// A connection of the right type but without a ResourceLocator property reports false.
			return false;
		}
	}
}
