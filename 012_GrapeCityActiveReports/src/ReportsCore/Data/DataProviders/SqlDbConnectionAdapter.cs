/*
 * Supplies SQL Server specifics to the shared parameter adapter base: @-prefixed parameter names,
 * credentials under user id and password, and multi-value lists inlined as Unicode N'...' literals
 * with single quotes doubled.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	internal sealed class SqlDbConnectionAdapter : GrapeCity.ActiveReports.Internal.ParameterAdapterBase
	{
		static public readonly SqlDbConnectionAdapter Instance = new SqlDbConnectionAdapter();

		protected override string MultivalueParameterValueToString(object[] parameterArrayValue)
		{
			// Every value, numbers and dates included, is converted with invariant culture and
			// quoted, so [5, "it's"] gives N'5',N'it''s'.
			return string.Join(",", parameterArrayValue.Select(parameterValue =>
				"N'" + Convert.ToString(parameterValue, CultureInfo.InvariantCulture).Replace("'", "''") + "'"));
		}

		protected override string CreateParameterNamePattern(string name)
		{
			// "x" and "@x" produce the same pattern for "@x".
			return base.CreateParameterNamePattern(name.StartsWith("@") ? name : $"@{name}");
		}

		public override void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connection.ConnectionString };
			// By specifying a user name and password in a SqlConnection connection string, the connection string will include the PWD keyword-value pair.
			builder["user id"] = credentials.Login;
			builder["password"] = credentials.Password;
			connection.ConnectionString = builder.ConnectionString;
		}
		public override bool IsCredentialsSupported => true;
		public SqlDbConnectionAdapter() : base(-1) { }
	}
}
