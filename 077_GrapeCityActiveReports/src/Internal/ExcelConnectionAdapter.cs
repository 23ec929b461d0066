/*
 * Prepares connections for an Excel data provider. The connection string gets a default key entry,
 * and a relative DataSource is resolved against the base folder. SetDataSourceLocator hooks a
 * callback into the connection through reflection, so named data sources can be supplied as
 * streams. Credentials, multi-value values and command parameters are accepted and ignored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Core.Rendering.Data;
namespace GrapeCity.ActiveReports.Internal
{
	internal class ExcelConnectionAdapter : IDbConnectionAdapter, IDbCommandParametersAdapter, IDbConnectionAdapterWithDataSource
	{
		public static readonly IDbConnectionAdapter Instance = new ExcelConnectionAdapter();
		public bool IsSetMultiValueParameterSupported => false;
		public void SetMultiValueParameter(DbCommand a, string b, object[] c)
		{
		}
		public bool IsCredentialsSupported => false;
		public void SetCredentials(DbConnection a, GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials b)
		{
		}
		public bool IsSetConnectionStringSupported => true;
		public void SetConnectionString(DbConnection a, string b, DbConnectionAdapterContext c)
		{
			var f = new DbConnectionStringBuilder();
			f.ConnectionString = b ?? string.Empty;
			const string LicenseKey = "YOUR-LICENSE-KEY";
			// Connection string keys compare case-insensitively, so an existing Key entry in any
			// casing is kept.
			if (!f.ContainsKey("key"))
			{
				f["key"] = LicenseKey;
			}
			if (f.ContainsKey("DataSource"))
			{
				var d = (string)f["DataSource"];
				var p = c.ResourceLocator?.BaseUri?.GetLocalPath();
				// Rooted paths stay as written. A relative DataSource is replaced only when there
				// is a base folder and the result is Ok.
				if (!Path.IsPathRooted(d) && !string.IsNullOrEmpty(p) && PathValidator.ValidatePath(p, d, out var g) == PathValidator.ValidationResult.Ok)
				{
					f["DataSource"] = g;
				}
			}
			a.ConnectionString = f.ConnectionString;
		}
		public void SetParameters(DbCommand a, IReadOnlyList<CommandParameter> b)
		{
		}
		public bool SetDataSourceLocator(IDbConnection a, Action<LocateDataSourceArgs> b)
		{
			Action<LocateDataSourceArgs> func = b;
			var f = a.GetType();
			if (f.FullName != "GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelConnection")
			{
				throw new ArgumentOutOfRangeException("connection");
			}

			var d = f.GetProperty("ResourceLocator");
			if (d != (PropertyInfo)null)
			{
				// Wraps each requested name in a LocateDataSourceArgs with no parameters and runs
				// the callback. It returns the callback's Data as a Stream, or null when no data
				// was set.
				Func<string, Stream> e = (string c) =>
				{
					var g = new LocateDataSourceArgs(c, Array.Empty<DbParameter>());
					func(g);
					if (!g.HasTheDataBeenSet)
					{
						return null;
					}
					return (Stream)g.Data;
				};
				d.SetValue(a, e);
				return true;
			}
			return false;
		}
	}
}
