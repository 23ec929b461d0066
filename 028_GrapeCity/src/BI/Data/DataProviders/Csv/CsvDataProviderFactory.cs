/*
 * Hands out CsvDbConnection objects through the single shared Instance; the private constructor
 * keeps other code from creating more factories.
 */
using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;

namespace GrapeCity.BI.Data.DataProviders.Csv
{
  public sealed class CsvDataProviderFactory : DbProviderFactory
  {
    private CsvDataProviderFactory()
    {
    }
    
    public override DbConnection CreateConnection() => new CsvDbConnection();

    public static CsvDataProviderFactory Instance { get; } = new CsvDataProviderFactory();
  }
}
