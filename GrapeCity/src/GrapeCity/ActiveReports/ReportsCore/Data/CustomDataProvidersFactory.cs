/*
 * Resolves ADO.NET provider factories and connection adapters by invariant name from a configured
 * provider list, and falls back to the base DataProvidersFactory when the list has no usable
 * entry. Both lookups are built once in the constructor as Memoize-wrapped delegates over
 * ConfigureFactory and ConfigureParamAdapter. Connection string names go first to an optional
 * caller delegate, then to ConnectionStringNames.
 */
namespace GrapeCity.ActiveReports.ReportsCore.Data
{
	using System.ComponentModel;
	using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
	using System;
	using System.Data.Common;
	using System.Linq;
	using GrapeCity.ActiveReports.Configuration;
	using GrapeCity.ActiveReports.Rendering.Data;
	using GrapeCity.ActiveReports.Rendering.Tools;
	using GrapeCity.BI.Data.DataProviders;
	using GrapeCity.ActiveReports.Internal;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CustomDataProvidersFactory : DataProvidersFactory,IConnectionStringProvider
	{
		private readonly DataProviderInfoCollection _config;
		private Func<string, DbProviderFactory> _getCachedFactory;
		private Func<string, IDbConnectionAdapter> _getCachedParamAdapter;
		private readonly Func<string, string> _getConnectionStringMethod;

		public CustomDataProvidersFactory(DataProviderInfoCollection config, Func<string, string> getConnectionStringMethod = null)
			: base()
		{
			_config = config;
			_getCachedFactory = new Func<string, DbProviderFactory>(ConfigureFactory).Memoize();
			_getCachedParamAdapter = new Func<string, IDbConnectionAdapter>(ConfigureParamAdapter).Memoize();
			_getConnectionStringMethod = getConnectionStringMethod;
		}

		public override DbProviderFactory GetFactory(string name)
		{
			// A name absent from the configuration makes ConfigureFactory return null, so the base
			// factory answers instead.
			return _getCachedFactory(name) ?? base.GetFactory(name);
		}

		public override IDbConnectionAdapter GetAdapter(string name)
		{
			return _getCachedParamAdapter(name) ?? base.GetAdapter(name);
		}

		private DbProviderFactory ConfigureFactory(string name)
		{
			var providerInfo = _config.FirstOrDefault(by => by.InvariantName == name);
			// A name with no match is recognised by the default entry's null InvariantName, not by
			// a null result.
			if (providerInfo.InvariantName == null)
				return null;
			return ReportsCore.Data.DataProviders.DataProviderFactories.GetDataProviderFactory(providerInfo,null);
		}

		private IDbConnectionAdapter ConfigureParamAdapter(string name)
		{
			var providerInfo = _config.FirstOrDefault(by => by.InvariantName == name);

			if (providerInfo.InvariantName == null)
				return null;

			// A provider without an adapter type name gives null, which GetAdapter turns into the
			// base adapter.
			if (string.IsNullOrEmpty(providerInfo.AdapterAssemblyQualifiedName))
				return null;

			var adapterType = Type.GetType(providerInfo.AdapterAssemblyQualifiedName,false);

			// A public static Instance property or field of an IDbConnectionAdapter-compatible
			// type is preferred; otherwise a new instance is made through the parameterless
			// constructor.
			var paramAdapter = adapterType.GetStaticVal<IDbConnectionAdapter>("Instance") ??
							   (IDbConnectionAdapter)Activator.CreateInstance(adapterType);

			if (paramAdapter == null)
			{
				string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"The adapter type '{0}' associated with provider name '{1}' could not be initialized or does not implement '{2}'.",
					adapterType, providerInfo.InvariantName, typeof(DbProviderFactory).FullName);
			}

			return paramAdapter;
		}
		
		public string GetExternalConnectionString(string connectionString)
		{
			// If the delegate returns null, or there is no delegate, the name goes to
			// ConnectionStringNames, which checks the application config, then registered project
			// strings, then web config.
			if (_getConnectionStringMethod?.Invoke(connectionString) != null)
			{
				return _getConnectionStringMethod(connectionString);
			}

			return ConnectionStringNames.GetConnectionString(connectionString);
		}
	}
}
