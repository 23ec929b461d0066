/*
 * MySQL parameter adapter built on the shared parameter base. It prefixes parameter names with @,
 * renders multivalue parameters as comma-separated SQL literals, and writes login and password
 * into the connection string.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class MySqlDbAdapter : ParameterAdapterBase
	{
		public static readonly MySqlDbAdapter Instance = new MySqlDbAdapter();

		public MySqlDbAdapter() : base(-1)
		{
		}

		/// <inheritdoc />
		public override bool IsCredentialsSupported => true;

		/// <inheritdoc />
		protected override string CreateParameterNamePattern(string parameterName)
		{
			// Adds the @ prefix only when it is missing, so "id" and "@id" both become "@id".
			return base.CreateParameterNamePattern(parameterName.StartsWith("@") ? parameterName : $"@{parameterName}");
		}

		/// <inheritdoc />
		protected override string MultivalueParameterValueToString(object[] values)
		{
			return string.Join(",", System.Linq.Enumerable.Select(values, ParameterValueToString));
		}

		/// <inheritdoc />
		protected override string EmptyMultivalueParameterValueToString()
		{
			// An empty value list is rendered as (NULL) rather than as an empty list.
			return "(NULL)";
		}

		private static string ParameterValueToString(object value)
		{
			// Boxed ints are written bare, so 42 becomes 42.
			if (value.GetType().IsAssignableFrom(typeof(int)))
				return Convert.ToString(value, CultureInfo.InvariantCulture);

			if (value.GetType().IsAssignableFrom(typeof(DateTime)))
				return $"TIMESTAMP '{(DateTime)value:yyyy-MM-dd HH:mm:ss}'";

			// Backslashes are doubled before quotes, so O'Br\ien becomes 'O''Br\\ien'.
			return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("'", "''") + "'";
		}

		/// <inheritdoc />
		public override void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials)
		{
			// The existing connection string is parsed first, so its other keys survive and only
			// Username and Password are replaced or added.
			var builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connection.ConnectionString;
			builder["Username"] = credentials.Login;
			builder["Password"] = credentials.Password;
			connection.ConnectionString = builder.ConnectionString;
		}
	}
}
