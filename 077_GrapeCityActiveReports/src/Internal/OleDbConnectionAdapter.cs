/*
 * Adapts parameters to OLE DB's positional ? markers. Each multi-value parameter replaces only the
 * first remaining ?, so lists are inlined in the order the parameters are processed. Credentials
 * go into the connection string, and Jet or ACE providers take the password under their
 * database-password key.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Data.Adapters;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
namespace GrapeCity.ActiveReports.Internal
{
	internal class OleDbConnectionAdapter : ParameterAdapterBase
	{
		private const string AccessPasswordKey = "Jet OLEDB:Database Password";
		public static readonly OleDbConnectionAdapter Instance = new OleDbConnectionAdapter();
		/// <summary>
		/// A replace count of 1 makes each SetMultiValueParameter call consume exactly one ?
		/// marker.
		/// </summary>
		public OleDbConnectionAdapter() : base(1)
		{
		}
		protected override string CreateParameterNamePattern(string a)
		{
			return "(\\?)";
		}
		protected override string MultivalueParameterValueToString(object[] a)
		{
			return string.Join(",", a.Select(ParameterValueToString));
		}
		public override bool IsCredentialsSupported => true;
		public override void SetCredentials(DbConnection a, LoginPasswordCredentials b)
		{
			var c = OleDbFactory.Instance.CreateConnectionStringBuilder();
			c.ConnectionString = a.ConnectionString;
			c["User Id"] = b.Login;
			var d = c["Provider"].ToString();
			if (d.IndexOf("Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0 || d.IndexOf("Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				c["Jet OLEDB:Database Password"] = b.Password;
			}
			else
			{
				c["Password"] = b.Password;
			}
			a.ConnectionString = c.ConnectionString;
		}
		private static string ParameterValueToString(object a)
		{
			// Runtime int values are written bare and DateTime values as #value# in invariant
			// form. Anything else is quoted with ' doubled, so [5, "O'Brien"] becomes
			// 5,'O''Brien'.
			if (!a.GetType().IsAssignableFrom(typeof(int)))
			{
				if (!a.GetType().IsAssignableFrom(typeof(DateTime)))
				{
					return "'" + Convert.ToString(a, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
				}
				return "#" + Convert.ToString(a, CultureInfo.InvariantCulture) + "#";
			}
			return Convert.ToString(a, CultureInfo.InvariantCulture);
		}
	}
}
