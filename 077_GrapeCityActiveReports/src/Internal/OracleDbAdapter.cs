/*
 * Oracle parameter adapter: it prefixes parameter names with a colon and renders multivalue
 * parameters as comma-separated literals, with float, double and decimal values, timestamps and
 * other values each formatted in their own way. It writes credentials under User Id and Password.
 * Before the base class binds parameters, it switches the command to binding by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class OracleDbAdapter : ParameterAdapterBase
	{
		public static readonly OracleDbAdapter Instance = new OracleDbAdapter();

		public OracleDbAdapter() : base(-1)
		{
		}

		/// <inheritdoc />
		protected override string MultivalueParameterValueToString(object[] values)
		{
			return string.Join(",", values.Select(ParameterValueToString));
		}

		/// <inheritdoc />
		protected override string CreateParameterNamePattern(string parameterName)
		{
			// Adds the colon only when it is missing, so "id" and ":id" both become ":id".
			return base.CreateParameterNamePattern(parameterName.StartsWith(":") ? parameterName : $":{parameterName}");
		}

		private static string ParameterValueToString(object value)
		{
			// Floating-point and decimal values are quoted with the dot replaced by a comma, so
			// 1.5 becomes '1,5'.
			if (IsFloatingPointType(value))
				return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace(".", ",") + "'";

			if (value.GetType().IsAssignableFrom(typeof(DateTime)))
				return $"TIMESTAMP '{(DateTime)value:yyyy-MM-dd HH:mm:ss}'";

			// Any other value is quoted with single quotes doubled.
			return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
		}

		private static bool IsFloatingPointType(object value)
		{
			return value.GetType().IsAssignableFrom(typeof(float))
				|| value.GetType().IsAssignableFrom(typeof(double))
				|| value.GetType().IsAssignableFrom(typeof(decimal));
		}

		/// <inheritdoc />
		public override void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials)
		{
			var builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connection.ConnectionString;
			// The existing connection string is parsed first, so its other keys are kept.
			builder["User Id"] = credentials.Login;
			builder["Password"] = credentials.Password;
			connection.ConnectionString = builder.ConnectionString;
		}

		/// <inheritdoc />
		public override void SetParameters(DbCommand command, IReadOnlyList<CommandParameter> commandParameters)
		{
			// enable Oracle.ManagedDataAccess.Client.OracleCommand.BindByName
			command.GetType().GetProperty("BindByName")?.SetValue(command, true);
			// The reflection lookup above needs no compile-time reference to the Oracle provider;
			// for commands without a BindByName property it finds nothing and sets nothing.
			base.SetParameters(command, commandParameters);
		}

		/// <inheritdoc />
		public override bool IsCredentialsSupported => true;
	}
}
