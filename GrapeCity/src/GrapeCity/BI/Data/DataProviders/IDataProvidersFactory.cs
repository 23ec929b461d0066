/*
 * Looks up a DbProviderFactory and an IDbConnectionAdapter by the same provider name; being
 * Obsolete, any use raises a compiler warning.
 */
using System;
using System.Data.Common;
namespace GrapeCity.BI.Data.DataProviders {
	[Obsolete("Declare your own contract and use it.")]
	public interface IDataProvidersFactory {
		DbProviderFactory GetFactory(string dataProviderName);
		IDbConnectionAdapter GetAdapter(string dataProviderName);
	}
}
