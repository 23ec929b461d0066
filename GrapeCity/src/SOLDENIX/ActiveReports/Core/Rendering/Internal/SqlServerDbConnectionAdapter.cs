/*
 * Adapts report parameters and credentials for SQL Server. It adds the @ prefix to parameter
 * names, writes multivalue parameters as Unicode N'...' literals, and stores the user and password
 * through SqlConnectionStringBuilder.
 */
#region usings

using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Data;

#endregion

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class SqlServerDbConnectionAdapter : DbConnectionAdapter
	{
		public static readonly SqlServerDbConnectionAdapter Instance = new SqlServerDbConnectionAdapter();

		public SqlServerDbConnectionAdapter() : base(-1)
		{
		}

		public override bool IsCredentialsSupported => true;

		protected override string CreateParameterNamePattern(string parameterName)
		{
			return base.CreateParameterNamePattern(parameterName.StartsWith("@") ? parameterName : $"@{parameterName}");
		}

		protected override string MultivalueParameterValueToString(object[] value)
		{
			// Every value is quoted, even a number: 5 and a'b become N'5',N'a''b'.
			return string.Join(",", value.Select(v => $"N'{Convert.ToString(v, CultureInfo.InvariantCulture).Replace("'", "''")}'"));
		}

		public override void SetCredentials(DbConnection connection, string userId, string password)
		{
			// The builder parses the existing string, so its other keys stay while user id and
			// password are set.
			SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connection.ConnectionString) { ["user id"] = userId, ["password"] = password };
			connection.ConnectionString = connectionStringBuilder.ConnectionString;
		}
	}
}
