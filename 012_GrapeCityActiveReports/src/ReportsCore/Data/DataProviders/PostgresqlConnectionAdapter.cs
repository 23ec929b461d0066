/*
 * Supplies PostgreSQL specifics to the shared parameter adapter base: @-prefixed parameter names,
 * credentials under Username and Password, and multi-value lists inlined as literals. Int32 values
 * stay bare, DateTime values become TIMESTAMP literals, and other values are single-quoted with
 * quotes doubled. An empty list becomes (NULL).
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	internal sealed class PostgresqlConnectionAdapter : GrapeCity.ActiveReports.Internal.ParameterAdapterBase
	{
		public PostgresqlConnectionAdapter() : base(-1) { }
		static public readonly PostgresqlConnectionAdapter Instance = new PostgresqlConnectionAdapter();

		public override bool IsCredentialsSupported => true;
		protected override string CreateParameterNamePattern(string name)
		{
			// "id" and "@id" both produce the pattern for "@id".
			return base.CreateParameterNamePattern(name.StartsWith("@") ? name : $"@{name}");
		}

		protected override string MultivalueParameterValueToString(object[] value)
		{
			return string.Join(",", value.Select(ParameterValueToString));
		}

		protected override string EmptyMultivalueParameterValueToString() => "(NULL)";

		static private string ParameterValueToString(object parameterValue)
		{
			// [3, "a'b"] joins to 3,'a''b'. Backslashes are kept as they are, unlike in the MySQL
			// adapter. A DateTime drops its fractional seconds.
			return
				!parameterValue.GetType().IsAssignableFrom(typeof(int)) ?
					!parameterValue.GetType().IsAssignableFrom(typeof(DateTime)) ?
						"'" + Convert.ToString(parameterValue, CultureInfo.InvariantCulture).Replace("'", "''") + "'" :
						$"TIMESTAMP '{((DateTime)parameterValue):yyyy-MM-dd HH:mm:ss}'" :
					Convert.ToString(parameterValue, CultureInfo.InvariantCulture);
		}

		public override void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connection.ConnectionString };
			builder["Username"] = credentials.Login;
			builder["Password"] = credentials.Password;
			connection.ConnectionString = builder.ConnectionString;
		}
	}
}
