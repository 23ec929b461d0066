/*
 * Turns report parameters into SQL text for two adapter types, each exposed through a static
 * Instance. Both prefix parameter names with @ and join multivalue parameters into comma-separated
 * literals. StandardDbConnectionAdapter writes ints bare, DateTimes as TIMESTAMP literals and
 * everything else quoted, and it supports credentials. QuotedDbConnectionAdapter quotes every
 * value.
 */
#region usings

using System;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Data;

#endregion

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class StandardDbConnectionAdapter : DbConnectionAdapter
	{
		public override bool IsCredentialsSupported => true;

		protected override string CreateParameterNamePattern(string parameterName)
		{
			// For example, "id" becomes "@id" and "@id" is left as it is before the base class
			// builds the pattern.
			return base.CreateParameterNamePattern(parameterName.StartsWith("@") ? parameterName : $"@{parameterName}");
		}

		protected override string MultivalueParameterValueToString(object[] value)
		{
			return string.Join(",", value.Select(v => ValueToString(v)));
		}

		private static string ValueToString(object value)
		{
			// The runtime type of a boxed value is exact, so only an int passes this test; a long
			// 5 is written as '5' and not as 5.
			if (!value.GetType().IsAssignableFrom(typeof(int)))
			{
				return value.GetType().IsAssignableFrom(typeof(DateTime))
					? string.Format(CultureInfo.InvariantCulture, "TIMESTAMP '{0:yyyy-MM-dd HH:mm:ss}'", (DateTime)value)
					: "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
			}

			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public override void SetCredentials(DbConnection connection, string userId, string password)
		{
			// Round-tripping the string through the builder keeps its other keys while Username
			// and Password are added or replaced.
			DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder();

			connectionStringBuilder.ConnectionString = connection.ConnectionString;

			connectionStringBuilder["Username"] = userId;
			connectionStringBuilder["Password"] = password;

			connection.ConnectionString = connectionStringBuilder.ConnectionString;
		}

		public StandardDbConnectionAdapter() : base(-1)
		{
		}

		public static readonly StandardDbConnectionAdapter Instance = new StandardDbConnectionAdapter();
	}

	internal sealed class QuotedDbConnectionAdapter : DbConnectionAdapter
	{
		private QuotedDbConnectionAdapter() : base(-1)
		{
		}

		protected override string CreateParameterNamePattern(string parameterName)
		{
			return base.CreateParameterNamePattern(parameterName.StartsWith("@") ? parameterName : $"@{parameterName}");
		}

		protected override string MultivalueParameterValueToString(object[] value)
		{
			return string.Join(",", value.Select(v => ValueToString(v)));
		}

		private static string ValueToString(object value)
		{
			// For example, the values 5 and it's become '5','it''s'.
			return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
		}

		public static readonly QuotedDbConnectionAdapter Instance = new QuotedDbConnectionAdapter();
	}
}
