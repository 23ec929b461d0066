/*
 * Keeps a registry keyed by name that pairs a DbProviderFactory with an optional connection
 * adapter. Register stores the pair, and the two virtual getters each return one half of it, or
 * null when the name is not registered.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    public class DataProvidersFactory : IDataProvidersFactory
    {
        /// <summary>
        /// A shared instance. The dictionary is not synchronized, so registering while lookups run
        /// needs outside locking. It holds the built-in providers, which DefaultDataProvidersFactory registers.
        /// </summary>
        public static readonly DataProvidersFactory Default = new GrapeCity.ActiveReports.ReportsCore.Data.DataProviders.DefaultDataProvidersFactory();

        private readonly Dictionary<string, Tuple<DbProviderFactory, IDbConnectionAdapter>> _factories =
            new Dictionary<string, Tuple<DbProviderFactory, IDbConnectionAdapter>>();

        public void Register(string name, DbProviderFactory dbFactory, IDbConnectionAdapter adapter = null)
        {
            // The indexer replaces any earlier entry under the same name rather than throwing.
            // Names are matched case-sensitively.
            _factories[name] = new Tuple<DbProviderFactory, IDbConnectionAdapter>(dbFactory, adapter);
        }

        public virtual DbProviderFactory GetFactory(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            // An unknown name gives null, not an exception, so callers must check the result.
            if (!_factories.TryGetValue(name, out var factory))
                return null;

            return factory.Item1;
        }

        public virtual IDbConnectionAdapter GetAdapter(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            if (!_factories.TryGetValue(name, out var factory))
                return null;

            // This is null for a name registered without an adapter, so null here does not prove
            // the name is unknown.
            return factory.Item2;
        }
    }
}
