/*
 * Contract for provider-specific changes to commands and connections. Each Set method is paired
 * with an Is…Supported flag that callers can check before calling it.
 */
using System;
using System.Data.Common;

namespace GrapeCity.BI.Data.DataProviders
{
  [Obsolete("Declare your own contract and use it.")]
  public interface IDbConnectionAdapter
  {
    bool IsSetMultiValueParameterSupported { get; }

    /// <summary>
    /// value holds every value for the one parameter named by parameterName.
    /// </summary>
    void SetMultiValueParameter(DbCommand command, string parameterName, object[] value);

    bool IsCredentialsSupported { get; }

    void SetCredentials(DbConnection connection, string userName, string password);

    bool IsSetConnectionStringSupported { get; }

    void SetConnectionString(DbConnection connection, string connectionString);
  }
}
