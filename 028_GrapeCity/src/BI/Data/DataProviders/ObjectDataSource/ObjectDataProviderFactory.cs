using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;

namespace GrapeCity.BI.Data.DataProviders.ObjectDataSource
{
  /// <summary>
  /// Data provider to run queries on objects in memory
  /// </summary>
  /// <remarks>The object has to be set by programmer, and command acts as path to sub property, method or subobject inside this object.</remarks>
  public sealed class ObjectDataProviderFactory : DbProviderFactory {
    /// <summary>
    /// The only instance is Instance. Each new connection starts with no source object, so set
    /// SourceObject or LocateDataSource before executing commands.
    /// </summary>
    private ObjectDataProviderFactory() { }
    ///<inheritdoc/>
    public override DbConnection CreateConnection() => new ObjectDataConnection();
    ///<inheritdoc/>
    public static ObjectDataProviderFactory Instance { get; } = new ObjectDataProviderFactory();
  }
}
