/*
 * Adapts DbCommand and DbConnection setup for multi-value parameters, credentials and connection
 * strings; each setter is paired with an Is…Supported property reporting whether that operation is
 * available, and the Obsolete mark makes every use a compiler warning.
 */
using System;
using System.Data.Common;
namespace GrapeCity.BI.Data.DataProviders {
	[Obsolete("Declare your own contract and use it.")]
	public interface IDbConnectionAdapter {
		bool IsSetMultiValueParameterSupported { get; }
		void SetMultiValueParameter(DbCommand command, string parameterName, object[] value);
		bool IsCredentialsSupported { get; }
		void SetCredentials(DbConnection connection, string userName, string password);
		bool IsSetConnectionStringSupported { get; }
		void SetConnectionString(DbConnection connection, string connectionString);
	}
}
