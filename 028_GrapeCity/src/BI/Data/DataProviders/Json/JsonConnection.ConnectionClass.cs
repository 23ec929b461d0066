using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;

namespace GrapeCity.BI.Data.DataProviders.Json
{
  /// <summary>
  /// Provides a <see cref="DbProviderFactory"/> implementation specific to the Json Provider.
  /// </summary>
  public class JsonDataProviderFactory : DbProviderFactory
  {
    /// <summary>
    /// Gets a static instance of this class.
    /// </summary>
    public static JsonDataProviderFactory Instance { get; } = new JsonDataProviderFactory();

    /// <summary>
    /// Returns new instance of the provider's class that implements the
    /// <see cref="DbConnection"/> class.
    /// </summary>
    /// <returns>A new instance of <see cref="DbConnection"/>.</returns>
    public override DbConnection CreateConnection()
      => new JsonDbConnection();
  }
}
