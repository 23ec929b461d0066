/*
 * Adds ODBC credentials to the connection string as Uid and Pwd through the ODBC builder. It also
 * turns off inline multi-value expansion, so the base SetParameters passes an object[] value as
 * one ordinary parameter.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class OdbcConnectionAdapter : ParameterAdapterBase
	{
		public static readonly OdbcConnectionAdapter Instance = new OdbcConnectionAdapter();
		public OdbcConnectionAdapter() : base()
		{
		}
		public override bool IsCredentialsSupported => true;
		public override void SetCredentials(System.Data.Common.DbConnection a, LoginPasswordCredentials b)
		{
			var c = System.Data.Odbc.OdbcFactory.Instance.CreateConnectionStringBuilder();
			c.ConnectionString = a.ConnectionString;
			c["Uid"] = b.Login;
			c["Pwd"] = b.Password;
			a.ConnectionString = c.ConnectionString;
		}

		public override bool IsSetMultiValueParameterSupported => false;

		protected override string MultivalueParameterValueToString(object[] a)
		{
			// A direct SetMultiValueParameter call ends here. SetParameters never calls it,
			// because support is reported as false.
			throw new NotSupportedException();
		}
	}
}
