/*
 * Supplies MySQL specifics to the shared parameter adapter base: @-prefixed parameter names,
 * credentials written as Uid and Pwd, and inline text for multi-value parameters. Each value
 * becomes a quoted literal with backslashes and single quotes doubled. DateTime values become
 * TIMESTAMP literals instead, and an empty list becomes NULL.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	internal sealed class MySqlConnectionAdapter : GrapeCity.ActiveReports.Internal.ParameterAdapterBase
	{
		private MySqlConnectionAdapter() : base(-1) { }
		static public readonly MySqlConnectionAdapter Instance = new MySqlConnectionAdapter();

		public override bool IsCredentialsSupported => true;
		protected override string EmptyMultivalueParameterValueToString() => "NULL";

		public override void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connection.ConnectionString };
			builder["Uid"] = credentials.Login;
			builder["Pwd"] = credentials.Password;
			connection.ConnectionString = builder.ConnectionString;
		}

		protected override string CreateParameterNamePattern(string name)
		{
			// "id" and "@id" both produce the pattern for "@id".
			return base.CreateParameterNamePattern(name.StartsWith("@") ? name : $"@{name}");
		}

		protected override string MultivalueParameterValueToString(object[] value)
		{
			// Values are joined with bare commas, e.g. 'a','b'.
			return string.Join(",", value.Select(ParameterValueToString));
		}

		static private string ParameterValueToString(object parameterValue)
		{
			// O'Brien gives 'O''Brien' and a\b gives 'a\\b'. A DateTime is written as TIMESTAMP
			// 'yyyy-MM-dd HH:mm:ss', dropping fractional seconds.
			return
				!parameterValue.GetType().IsAssignableFrom(typeof(DateTime)) ?
					"'" + Convert.ToString(parameterValue, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("'", "''") + "'" :
					$"TIMESTAMP '{((DateTime)parameterValue):yyyy-MM-dd HH:mm:ss}'";
		}
	}
}
