/*
 * Supplies ODBC specifics to the shared parameter adapter base. Credentials are written as Uid and
 * Pwd, after which a quoted driver name is rewritten back to its braced form. Multi-value
 * parameters are reported unsupported, and their formatting throws.
 */
using System;
using System.Data.Common;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	internal sealed class OdbcConnectionAdapter : GrapeCity.ActiveReports.Internal.ParameterAdapterBase
	{
		/// <summary>
		/// Matches, case-insensitively, a Driver value wrapped in double quotes around braces, and
		/// captures the name inside the braces.
		/// </summary>
		static private string driverEscapedPattern = @"(?i)driver=""\{(.*?)\}""";
		static private string driverNameReplacePattern = "Driver={$1}";

		public OdbcConnectionAdapter() : base(-1) { }
		static public readonly OdbcConnectionAdapter Instance = new OdbcConnectionAdapter();

		public override bool IsCredentialsSupported => true;

		public override void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connection.ConnectionString };
			// By specifying a user name and password in an OdbcConnection connection string, the connection string will include the PWD keyword-value pair.
			builder["Uid"] = credentials.Login;
			builder["Pwd"] = credentials.Password;
			connection.ConnectionString = builder.ConnectionString;

			// https://docs.microsoft.com/en-us/dotnet/framework/data/adonet/odbc-connection-string-keywords
			var replacedConnStr = Regex.Replace(builder.ConnectionString, driverEscapedPattern, driverNameReplacePattern);
			// When the builder has rendered the driver as Driver="{SQL Server}", the regex
			// rewrites it to Driver={SQL Server} before this final assignment.
			connection.ConnectionString = replacedConnStr;
		}

		public override bool IsSetMultiValueParameterSupported => false;

		protected override string MultivalueParameterValueToString(object[] value)
		{
			// Any call throws NotSupportedException.
			throw new NotSupportedException();
		}
	}
}
