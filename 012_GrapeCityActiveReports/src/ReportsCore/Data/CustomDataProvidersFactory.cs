/*
 * Supplies ADO.NET provider factories and connection adapters by invariant name from a configured
 * provider list. It uses the memoized delegates built in the constructor, and whenever they yield
 * null the call falls back to DefaultDataProvidersFactory. Connection strings are resolved by an
 * optional caller-supplied delegate first, then by named lookup in ConnectionStringNames.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.BI.Data.DataProviders;
using IDataProvidersFactory = GrapeCity.ActiveReports.Core.Rendering.Data.IDataProvidersFactory;
using IDbConnectionAdapter = GrapeCity.ActiveReports.Core.Rendering.Data.IDbConnectionAdapter;

namespace GrapeCity.ActiveReports.ReportsCore.Data
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class CustomDataProvidersFactory : IDataProvidersFactory, IConnectionStringProvider
    {
        private readonly IEnumerable<DataProviderInfo> _providers;
        private Func<string, DbProviderFactory> _getCachedFactory;
        private Func<string, IDbConnectionAdapter> _getCachedParamAdapter;
        private readonly Func<string, string> _getConnectionStringMethod;

        public CustomDataProvidersFactory(IEnumerable<DataProviderInfo> providers, Func<string, string> getConnectionStringMethod = null)
        {
            _providers = providers;
            // Results are memoized per name, including null results, so each provider is looked up
            // and created at most once. The viewer shares one factory among the renders it runs at once.
            _getCachedFactory = new Func<string, DbProviderFactory>(ConfigureFactory).Memoize(true);
            _getCachedParamAdapter = new Func<string, IDbConnectionAdapter>(ConfigureParamAdapter).Memoize(true);
            _getConnectionStringMethod = getConnectionStringMethod;
        }

        /// <summary>
        /// A null from the cached lookup means the name is not configured here, or its factory
        /// could not be created, so the default factory is used.
        /// </summary>
        public DbProviderFactory GetFactory(string name) => _getCachedFactory(name) ?? DefaultDataProvidersFactory.Instance.GetFactory(name);
        public IDbConnectionAdapter GetAdapter(string name) => _getCachedParamAdapter(name) ?? DefaultDataProvidersFactory.Instance.GetAdapter(name);

        private DbProviderFactory ConfigureFactory(string name)
        {
            // With duplicate invariant names the first entry wins. No match is detected by a null
            // InvariantName on the returned value.
            var config = _providers.FirstOrDefault(x => x.InvariantName == name);
            return config.InvariantName == null ? null : DataProviderFactories.GetDataProviderFactory(config);
        }

        private IDbConnectionAdapter ConfigureParamAdapter(string name)
        {
            var config = _providers.FirstOrDefault(x => x.InvariantName == name);
            if (config.InvariantName == null)
            {
                return null;
            }
            // An entry without an adapter type name yields null, so GetAdapter falls back to the
            // default adapter.
            if (string.IsNullOrEmpty(config.AdapterAssemblyQualifiedName))
            {
                return null;
            }

            // Passing false makes an unloadable type name return null instead of throwing.
            var type = Type.GetType(config.AdapterAssemblyQualifiedName, false);
            if (type == null)
            {
                return null;
            }
            // Prefers a public static Instance property or field whose type is assignable to
            // IDbConnectionAdapter. Otherwise it creates the type with its parameterless
            // constructor.
            var adapter = StaticValueReflection.GetStaticVal<IDbConnectionAdapter>(type, "Instance") ?? (IDbConnectionAdapter)Activator.CreateInstance(type);
            if (adapter != null)
                return adapter;
            return null;
        }

        public string GetExternalConnectionString(string connectionString)
        {
            // If the delegate is absent or returns null, ConnectionStringNames tries app
            // configuration, then added strings, then web configuration. It can return null or an
            // empty string.
            return _getConnectionStringMethod?.Invoke(connectionString) ?? ConnectionStringNames.GetConnectionString(connectionString);
        }

    }
}
