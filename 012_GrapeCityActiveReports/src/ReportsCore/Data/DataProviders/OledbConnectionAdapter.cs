/*
 * Supplies OLE DB specifics to the shared parameter adapter base. Parameters are positional
 * question marks and multi-value lists are inlined as literals. Credentials go under User Id plus
 * a password key that depends on the provider: Jet and ACE providers take "Jet OLEDB:Database
 * Password", and all others use Password.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	internal class OledbConnectionAdapter : GrapeCity.ActiveReports.Internal.ParameterAdapterBase
	{
		public OledbConnectionAdapter() : base(1) { }
		static public readonly OledbConnectionAdapter Instance = new OledbConnectionAdapter();

		protected override string CreateParameterNamePattern(string parameterName)
		{
			// The name is ignored, so every parameter matches a literal "?" as capture group 1.
			return @"(\?)";
		}

		protected override string MultivalueParameterValueToString(object[] value)
		{
			return string.Join(",", value.Select(ParameterValueToString));
		}

		public override bool IsCredentialsSupported => true;
		public override void SetCredentials(DbConnection connection, LoginPasswordCredentials credentials)
		{
			const string AccessPasswordKey = "Jet OLEDB:Database Password";
			var builder = new DbConnectionStringBuilder
			{
				ConnectionString = connection.ConnectionString
			};
			builder["User Id"] = credentials.Login;
			// A Provider entry must exist, since reading a missing key from
			// DbConnectionStringBuilder throws. The test is a case-insensitive substring match, so
			// "microsoft.ace.oledb.12.0;..." qualifies.
			if (builder["Provider"].ToString().IndexOf(@"Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				builder["Provider"].ToString().IndexOf(@"Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				builder[AccessPasswordKey] = credentials.Password;
			}
			else
			{
				builder["Password"] = credentials.Password;
			}
			connection.ConnectionString = builder.ConnectionString;
		}

		static private string ParameterValueToString(object parameterValue)
		{
			// Int32 values stay bare, DateTime values are wrapped in # using invariant formatting,
			// and other values are single-quoted with quotes doubled. For example [7, "O'Neil"]
			// joins to 7,'O''Neil'.
			return
				!parameterValue.GetType().IsAssignableFrom(typeof(int)) ?
					!parameterValue.GetType().IsAssignableFrom(typeof(DateTime)) ?
						"'" + Convert.ToString(parameterValue, CultureInfo.InvariantCulture).Replace("'", "''") + "'" :
						"#" + Convert.ToString(parameterValue, CultureInfo.InvariantCulture) + "#" :
					Convert.ToString(parameterValue, CultureInfo.InvariantCulture);
		}
	}
}
