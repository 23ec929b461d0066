/*
 * Supplies database provider factories and connection adapters for a configured list of data
 * providers, and falls back to the default factory for names it cannot resolve. Lookups by
 * invariant name go through delegates that are wrapped with Memoize when the instance is built.
 * Connection strings are resolved first by an optional caller-supplied delegate and then by
 * ConnectionStringNames.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders;

namespace GrapeCity.ActiveReports.ReportsCore.Data
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CustomDataProvidersFactory : IDataProvidersFactory, IConnectionStringProvider
    {
        private readonly IEnumerable<DataProviderInfo> _providers;
        private Func<string, DbProviderFactory> _getCachedFactory;
        private Func<string, IDbConnectionAdapter> _getCachedParamAdapter;
        private readonly Func<string, string> _getConnectionStringMethod;

        public CustomDataProvidersFactory(
            IEnumerable<DataProviderInfo> providers, Func<string, string> getConnectionStringMethod = null)
        {
            _providers = providers;
            // Both lookups are wrapped once here, and GetFactory and GetAdapter call only these
            // wrappers.
            _getCachedFactory = new Func<string, DbProviderFactory>(ConfigureFactory).Memoize(true);
            _getCachedParamAdapter = new Func<string, IDbConnectionAdapter>(ConfigureParamAdapter).Memoize(true);
            _getConnectionStringMethod = getConnectionStringMethod;
        }

        public DbProviderFactory GetFactory(string name)
        {
            // A null result, meaning no configured provider matched or none could be built, falls
            // back to the default factory.
            return _getCachedFactory(name) ?? DefaultDataProvidersFactory.Instance.GetFactory(name);
        }

        public IDbConnectionAdapter GetAdapter(string name)
        {
            return _getCachedParamAdapter(name) ?? DefaultDataProvidersFactory.Instance.GetAdapter(name);
        }

        DbProviderFactory ConfigureFactory(string name)
        {
            var provider = _providers.FirstOrDefault(a => a.InvariantName == name);
            // When no entry matches, FirstOrDefault returns a value whose InvariantName is null,
            // which leads to a null result.
            return provider.InvariantName == null ? null : DataProviderFactories.GetDataProviderFactory(provider, null);
        }

        IDbConnectionAdapter ConfigureParamAdapter(string name)
        {
            var provider = _providers.FirstOrDefault(a => a.InvariantName == name);
            if (provider.InvariantName == null) return null;
            // A provider has no adapter if it lacks an adapter type name or if its type cannot be
            // loaded, since GetType is called with throwOnError set to false.
            if (string.IsNullOrEmpty(provider.AdapterAssemblyQualifiedName)) return null;
            var adapterType = Type.GetType(provider.AdapterAssemblyQualifiedName, false);
            if (adapterType == null) return null;

            // A public static Instance property or field is preferred. Otherwise a new instance is
            // created through the parameterless constructor, and a type that is not an
            // IDbConnectionAdapter yields null.
            var adapter = adapterType.GetStaticVal<IDbConnectionAdapter>("Instance") ?? Activator.CreateInstance(adapterType) as IDbConnectionAdapter;
            if (adapter != null)
                return adapter;

            string.Format(CultureInfo.InvariantCulture,
                "The adapter type '{0}' associated with provider name '{1}' could not be initialized or does not implement '{2}'.",
                adapterType,
                provider.InvariantName, typeof(DbProviderFactory).FullName);
            return null;
        }

        public string GetExternalConnectionString(string connectionString)
        {
            // The caller's delegate takes precedence, and a null from it defers to the named
            // connection strings lookup.
            if (_getConnectionStringMethod != null)
            {
                var external = _getConnectionStringMethod(connectionString);
                if (external != null)
                {
                    return external;
                }
            }

            return ConnectionStringNames.GetConnectionString(connectionString);
        }
    }
}
