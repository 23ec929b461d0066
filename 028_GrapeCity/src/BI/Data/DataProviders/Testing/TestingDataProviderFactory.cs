using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;

namespace GrapeCity.BI.Data.DataProviders.Testing
{
  /// <summary>
  /// Data provider to return a predefined set of data when queried
  /// </summary>
  /// <remarks>Use only for unit tests to construct a data source that will always contain predefined data.
  /// </remarks>
  public sealed class TestingDataProviderFactory : DbProviderFactory {
    /// <summary>
    /// The only instance is Instance. Its connections treat each command's text as the data to
    /// read.
    /// </summary>
    private TestingDataProviderFactory() { }
    ///<inheritdoc/>
    public override DbConnection CreateConnection() => new TextConnection();
    ///<inheritdoc/>
    public static TestingDataProviderFactory Instance { get; } = new TestingDataProviderFactory();
  }
}
