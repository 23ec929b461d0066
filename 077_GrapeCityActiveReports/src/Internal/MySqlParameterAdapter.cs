/*
 * Adapts report parameters for MySQL-style commands. Multi-value parameters are written into the
 * command text as comma-separated SQL literals at each @name. Credentials are merged into the
 * connection string as Uid and Pwd.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Data.Adapters;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using System;
using System.Data.Common;
using System.Globalization;
using System.Linq;
namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class MySqlParameterAdapter : ParameterAdapterBase
	{
		public static readonly MySqlParameterAdapter Instance = new MySqlParameterAdapter();
		private MySqlParameterAdapter() : base()
		{
		}
		public override bool IsCredentialsSupported => true;
		/// <summary>
		/// An empty value array becomes NULL here, instead of the base class's (NULL).
		/// </summary>
		protected override string EmptyMultivalueParameterValueToString()
		{
			return "NULL";
		}
		public override void SetCredentials(DbConnection a, LoginPasswordCredentials b)
		{
			var c = new DbConnectionStringBuilder();
			c.ConnectionString = a.ConnectionString;
			c["Uid"] = b.Login;
			c["Pwd"] = b.Password;
			a.ConnectionString = c.ConnectionString;
		}
		protected override string CreateParameterNamePattern(string a)
		{
			// A bare name gains the @ prefix, so Country and @Country both build the pattern
			// (@\bCountry\b).
			return base.CreateParameterNamePattern(!a.StartsWith("@") ? string.Format("@{0}", a) : a);
		}
		protected override string MultivalueParameterValueToString(object[] a)
		{
			return string.Join(",", a.Select(ParameterValueToString));
		}
		private static string ParameterValueToString(object a)
		{
			if (!a.GetType().IsAssignableFrom(typeof(DateTime)))
			{
				// Backslashes are doubled, then quotes, so O'Brien becomes 'O''Brien' and a\b
				// becomes 'a\\b'.
				return "'" + Convert.ToString(a, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("'", "''") + "'";
			}
			return string.Format("TIMESTAMP '{0:yyyy-MM-dd HH:mm:ss}'", (DateTime)a);
		}
	}
}
