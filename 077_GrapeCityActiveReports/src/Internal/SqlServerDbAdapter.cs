/*
 * SQL Server parameter adapter: it prefixes parameter names with @ and renders multivalue
 * parameters as Unicode string literals. It sets the user id and password through the SqlClient
 * connection-string builder.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class SqlServerDbAdapter : ParameterAdapterBase
	{
		public static readonly SqlServerDbAdapter Instance = new SqlServerDbAdapter();

		public SqlServerDbAdapter() : base(-1)
		{
		}

		/// <inheritdoc />
		protected override string MultivalueParameterValueToString(object[] values)
		{
			// Every value, numeric or not, becomes an N-prefixed quoted literal with quotes
			// doubled, so O'Brien and 5 give N'O''Brien',N'5'.
			return string.Join(",", System.Linq.Enumerable.Select(values, (Func<object, string>)(value => "N'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'")));
		}

		/// <inheritdoc />
		protected override string CreateParameterNamePattern(string parameterName)
		{
			// "x" becomes "@x", while "@x" is left as it is.
			return base.CreateParameterNamePattern(parameterName.StartsWith("@") ? parameterName : $"@{parameterName}");
		}

		/// <inheritdoc />
		public override void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials)
		{
			// The SqlClient builder parses the existing string with SQL Server's keyword set, so
			// other settings are kept and only the user id and password entries change.
			var builder = SqlClientFactory.Instance.CreateConnectionStringBuilder();
			builder.ConnectionString = connection.ConnectionString;
			builder["user id"] = credentials.Login;
			builder["password"] = credentials.Password;
			connection.ConnectionString = builder.ConnectionString;
		}

		/// <inheritdoc />
		public override bool IsCredentialsSupported => true;
	}
}
