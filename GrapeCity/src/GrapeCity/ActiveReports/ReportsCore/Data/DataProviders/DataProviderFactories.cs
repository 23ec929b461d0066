using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    /// <summary>
    /// Provides a collection of singleton static instances of 
    /// ADO.NET Data Providers (implementations of <see cref="DbProviderFactory"/>), 
    /// names of which are listed in the '&lt;datasources&gt;' section of a specific host's (CoreProcessor or Designer) configuration.
    /// </summary>
    public static class DataProviderFactories
    {
        /// <summary>
        /// Finds a <see cref="DbProviderFactory"/>, associated with a given <paramref name="providerName"/> based on settings provided in <paramref name="dataProviders"/>
        /// </summary>
        /// <param name="providerName">Invariant name of a ADO.NET Data Provider, registered in <paramref name="dataProviders"/></param>
        /// <param name="dataProviders">List of data providers</param>
        /// <param name="resourceLocator">Will not be used</param>
        /// <returns>Singleton instance of <see cref="DbProviderFactory"/>, if one was found, <code>null</code> otherwise</returns>
        public static DbProviderFactory GetFactory(string providerName, DataProviderInfo[] dataProviders, ResourceLocator resourceLocator = null)
        {
            if (string.IsNullOrEmpty(providerName))
            {
                return null;
            }

            // Lookup is by exact, case-sensitive invariant name; the first match wins when names
            // repeat.
            var info = dataProviders.Get(providerName);
            // A missing provider or one without an invariant name yields null rather than an
            // exception.
            return info?.InvariantName == null ? null : GetDataProviderFactory(info, resourceLocator);
        }

        internal static DbProviderFactory GetDataProviderFactory(this DataProviderInfo provider, ResourceLocator resourceLocator = null)
        {
            // Resolution is just the configured assembly-qualified name; the resource locator
            // plays no part.
            string ResolveType()
            {
                return provider.AssemblyQualifiedName;
            }

            var providerType = ResolveType();
            if (string.IsNullOrEmpty(providerType))
            {
                FormattableString message = $"The provider type '{provider.AssemblyQualifiedName}' associated with provider name '{provider.InvariantName}' could not be resolved.";
                return null;
            }

            // Passing true makes an unloadable type throw instead of returning null, so only an
            // empty type name reaches the null path above.
            var type = Type.GetType(providerType, true);
            // obtain singleton instance via static "Instance" property
            var result = type.GetStaticVal<DbProviderFactory>("Instance")
            ?? Activator.CreateInstance(type) as DbProviderFactory;
            // A null here means neither the static "Instance" value nor a new instance produced a
            // DbProviderFactory.
            if (result != null)
            {
                return result;
            }

            FormattableString message2 = $"The provider type '{provider.AssemblyQualifiedName}' associated with provider name '{provider.InvariantName}' could not be initialized or does not implement '{typeof(DbProviderFactory).FullName}'.";
            return null;
        }

        /// <summary>
        /// Finds an <seealso cref="DataProviderInfo"/> by its name
        /// </summary>
        /// <param name="dataProviders">Collection of registered <see cref="DataProviderInfo"/> providers</param>
        /// <param name="name">Name of the ADO.NET data provider to find</param>
        /// <returns>If provider was found, returns <seealso cref="DataProviderInfo"/>, <code>null</code> - otherwise</returns>
        public static DataProviderInfo Get(this IEnumerable<DataProviderInfo> dataProviders, string name)
        {
            // A null name matches only providers whose invariant name is also null.
            return dataProviders.FirstOrDefault(provider => string.Equals(name, provider.InvariantName, StringComparison.InvariantCulture));
        }
    }
}
