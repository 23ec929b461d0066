/*
 * Contract that returns, for a data provider name, its DbProviderFactory and an
 * IDbConnectionAdapter.
 */
using System;
using System.Data.Common;

namespace GrapeCity.BI.Data.DataProviders
{
  [Obsolete("Declare your own contract and use it.")]
  public interface IDataProvidersFactory
  {
    DbProviderFactory GetFactory(string dataProviderName);

    IDbConnectionAdapter GetAdapter(string dataProviderName);
  }
}
