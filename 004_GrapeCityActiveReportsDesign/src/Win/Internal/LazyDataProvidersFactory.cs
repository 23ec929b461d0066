/*
 * Defers building the custom data providers factory until a provider is first requested, then
 * forwards every call to it.
 */
using System;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.ReportsCore.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class LazyDataProvidersFactory : IDataProvidersFactory
	{
		private readonly Lazy<IDataProvidersFactory> _dataProviders;

		private LazyDataProvidersFactory(Func<CustomDataProvidersFactory> func)
		{
			// Passing true makes creation thread-safe, so the factory is built once. An exception
			// thrown while building it is cached and rethrown on later calls.
			_dataProviders = new Lazy<IDataProvidersFactory>(func, true);
		}

		public static IDataProvidersFactory Create(IServiceProvider serviceProvider)
		{
			// Providers come from the registered configuration manager, or else from a
			// ReportingConfiguration built over the registered provider. When a package service
			// exists, connection names resolve only through its settings, matching exactly and
			// yielding null when nothing matches; ConnectionStringNames is not used as a fallback.
			return new LazyDataProvidersFactory(() => new CustomDataProvidersFactory(
				(serviceProvider.GetService(typeof(IConfigurationManager)) as IConfigurationManager ?? new ReportingConfiguration((IConfigurationProvider)serviceProvider.GetService(typeof(IConfigurationProvider))))
				.DataProviders.ToArray(), connectionString => (serviceProvider.GetService(typeof(IPackageService)) is IPackageService service)
					? service.GetConnectionStringSettings()?.FirstOrDefault(x => x.Name == connectionString)?.ConnectionString
					: ConnectionStringNames.GetConnectionString(connectionString)));
		}

		public DbProviderFactory GetFactory(string dataProviderName)
		{
			return _dataProviders.Value.GetFactory(dataProviderName);
		}

		public IDbConnectionAdapter GetAdapter(string dataProviderName)
		{
			return _dataProviders.Value.GetAdapter(dataProviderName);
		}
	}
}
